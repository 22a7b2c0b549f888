using UnityEngine;

namespace RenleTra
{
    [CreateAssetMenu(fileName = "AddRageLevelTalent", menuName = "SOA/Talents/AddRageLevelTalent")]
    public class AddRageLevelTalent : BaseTalent
    {
        private const string ADDRAGE_TALENT = "ADDRAGE_TALENT";

        public override void OpenLevel(int level)
        {
            TalentsManager2.Instance().AddRageLLevel = level;
        }

        public override int GetCurLevel()
        {
            return TalentsManager2.Instance().AddRageLLevel;
        }

        public override void Save()
        {
            // Save Talent Level And Values
            PlayerPrefs.SetInt(ADDRAGE_TALENT, GetCurLevel());
        }

        public override void LoadTalent()
        {
            OpenLevel(PlayerPrefs.GetInt(ADDRAGE_TALENT, -1));
        }

        public override void ApplyTalent(bool reset = false)
        {
            // The level's baseModValue is a 1-based rage level; for example a value of 2 selects
            // rageLevels index 1. With nothing bought or a reset the value is 0, giving index -1,
            // which disables rage.
            RageManager.Instance.RageLevelIndex = (reset ? 0 : (int)GetCurModValue()) - 1;
        }

        public override void UpdateRegenTalent()
        {
        }
    }
}
