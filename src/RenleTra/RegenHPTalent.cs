/*
 * Keeps the HP regeneration level in TalentsManager2 and saves it in PlayerPrefs. Instead of a
 * lasting modifier, it heals the session's HP attribute by the level's baseModValue whenever more
 * than regenInterval seconds have built up across UpdateRegenTalent calls.
 */
using UnityEngine;

namespace RenleTra
{
    [CreateAssetMenu(fileName = "RegenHPTalent", menuName = "SOA/Talents/RegenHPTalent")]
    public class RegenHPTalent : BaseTalent
    {
        private const string REGENHP_TALENT = "REGENHP_TALENT";

        public float regenInterval = 1.0f;

        /// <summary>
        /// Seconds built up since the last heal; ApplyTalent restarts the count at 0.
        /// </summary>
        private float _regenTime;

        public override void OpenLevel(int level)
        {
            TalentsManager2.Instance().RegenHPTalentLevel = level;
        }

        public override int GetCurLevel()
        {
            return TalentsManager2.Instance().RegenHPTalentLevel;
        }

        public override void Save()
        {
            // Save Talent Level And Values
            PlayerPrefs.SetInt(REGENHP_TALENT, GetCurLevel());
        }

        public override void LoadTalent()
        {
            OpenLevel(PlayerPrefs.GetInt(REGENHP_TALENT, -1));
        }

        public override void ApplyTalent(bool reset = false)
        {
            _regenTime = 0f;
        }

        public override void UpdateRegenTalent()
        {
            if (GetCurLevel() < 0)
            { 
                return;
            }

            _regenTime += Time.deltaTime;

            // The test is strictly greater: with the default interval of 1 and 0.5-second frames,
            // the heal lands on the third frame at 1.5 seconds, and the leftover time is dropped.
            if (_regenTime > regenInterval)
            {
                _regenTime = 0f;
                var attr = GamerController.Session.AttributeByType(ERPGAttributeType.HP);
                var mod = GetCurModValue();
                attr.HealDamage(mod);
            }
        }
    }
}
