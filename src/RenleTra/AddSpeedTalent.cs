/*
 * Keeps the speed talent's bought level in TalentsManager2, saves and loads it under its own
 * PlayerPrefs key, and applies the level's baseModValue as a percent modifier on the session's
 * SPEED attribute. Level -1 means unbought and gives a zero bonus through GetCurModValue.
 */
using UnityEngine;

namespace RenleTra
{
    [CreateAssetMenu(fileName = "AddSpeedTalent", menuName = "SOA/Talents/AddSpeedTalent")]
    public class AddSpeedTalent : BaseTalent
    {
        private const string ADDSPEED_TALENT = "ADDSPEED_TALENT";

        public override void OpenLevel(int level)
        {
            TalentsManager2.Instance().AddSpeedTalentLevel = level;
        }

        public override int GetCurLevel()
        {
            return TalentsManager2.Instance().AddSpeedTalentLevel;
        }

        public override void Save()
        {
            // Save Talent Level And Values
            PlayerPrefs.SetInt(ADDSPEED_TALENT, GetCurLevel());
        }

        public override void LoadTalent()
        {
            // A missing save key gives -1, so the talent starts unbought.
            OpenLevel(PlayerPrefs.GetInt(ADDSPEED_TALENT, -1));
        }

        public override void ApplyTalent(bool reset = false)
        {
            var attr = GamerController.Session.AttributeByType(ERPGAttributeType.SPEED);
            // Unbought gives GetCurModValue 0 and a reset passes 0, so the percent bonus becomes 0.
            attr.SetModPercent(reset ? 0f : GetCurModValue(), true);
        }

        public override void UpdateRegenTalent()
        {
            // NO REGEN
        }
    }
}
