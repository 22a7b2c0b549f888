/*
 * Keeps the bloodlust level in TalentsManager2, saves it in PlayerPrefs, and when applied copies
 * the level's baseModValue and modValue2 into the manager's bloodlustValue and bloodlustChance
 * fields.
 */
using UnityEngine;

namespace RenleTra
{
    [CreateAssetMenu(fileName = "BloodlustTalent", menuName = "SOA/Talents/BloodlustTalent")]
    public class BloodlustTalent : BaseTalent 
    {
        private const string BLOODLUST_TALENT = "BLOODLUST_TALENT";

        public override void OpenLevel(int level)
        {
            TalentsManager2.Instance().BloodlustLevel = level;
        }

        public override int GetCurLevel()
        {
            return TalentsManager2.Instance().BloodlustLevel;
        }

        public override void Save()
        {
            // Save Talent Level And Values
            PlayerPrefs.SetInt(BLOODLUST_TALENT, GetCurLevel());
        }

        public override void LoadTalent()
        {
            // Gives -1 when no level was saved.
            OpenLevel(PlayerPrefs.GetInt(BLOODLUST_TALENT, -1));
        }

        public override void ApplyTalent(bool reset = false)
        {
            // When not resetting and the level is -1, neither branch runs, so the manager's
            // previous bloodlust values stay as they were.
            if(!reset && GetCurLevel() >= 0)
            {
                TalentsManager2.Instance().bloodlustValue = levels[GetCurLevel()].baseModValue;
                TalentsManager2.Instance().bloodlustChance = levels[GetCurLevel()].modValue2;
            }

            if (reset)
            {
                TalentsManager2.Instance().bloodlustValue = 0.0f;
                TalentsManager2.Instance().bloodlustChance = 0.0f;
            }
        }

        public override void UpdateRegenTalent()
        {
            // NO REGEN NEED
        }
    }
}
