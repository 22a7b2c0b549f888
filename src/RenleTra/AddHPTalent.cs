/*
 * Keeps the bought level of the flat HP talent in the TalentsManager2 singleton, saves it as a
 * PlayerPrefs integer, and turns it into a modifier on the session's HP attribute. A level is an
 * index into the inherited levels array, and -1 means nothing is bought, so LoadTalent has to run
 * before ApplyTalent for a saved level to take effect.
 */
using UnityEngine;

namespace RenleTra
{
    [CreateAssetMenu(fileName = "AddHPTalent", menuName = "SOA/Talents/AddHPTalent")]
    public class AddHPTalent : BaseTalent
    {
        private const string ADDHP_TALENT = "ADDHP_TALENT";

        public override void OpenLevel(int level)
        {
            TalentsManager2.Instance().AddHPTalentLevel = level;
        }

        public override int GetCurLevel()
        {
            return TalentsManager2.Instance().AddHPTalentLevel;
        }

        public override void Save()
        {
            // Save Talent Level And Values
            PlayerPrefs.SetInt(ADDHP_TALENT, GetCurLevel());
        }

        public override void LoadTalent()
        {
            // A missing key yields -1, so the talent starts unbought.
            OpenLevel(PlayerPrefs.GetInt(ADDHP_TALENT, -1));
        }

        public override void ApplyTalent(bool reset = false)
        {
            var mod = 0f;
            var regen = true;

            if (!reset && GetCurLevel() >= 0)
            {
                // When entering the bank, the bonus is set with false as SetMod's second argument
                // instead of true.
                if (GameSettings.gameStatus == GameStatus.ENTER_TO_BANK)
                {
                    regen = false;
                }

                mod = levels[GetCurLevel()].baseModValue;
            }

            // After a reset, or at level -1, mod stays 0, so the HP modifier is set to 0.
            var attr = GamerController.Session.AttributeByType(ERPGAttributeType.HP);
            attr.SetMod(mod, regen);
        }

        public override void UpdateRegenTalent()
        {
            // NO REGEN
        }
    }
}
