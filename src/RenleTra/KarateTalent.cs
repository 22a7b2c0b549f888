/*
 * Stores the karate level in TalentsManager2 and saves it in PlayerPrefs. When applied, it writes
 * the level's baseModValue as karateDamage and modValue2 as karateImpulse into that manager. The
 * asset's own fields hold settings that do not change with the level.
 */
using UnityEngine;

namespace RenleTra
{
    [CreateAssetMenu(fileName = "KarateTalent", menuName = "SOA/Talents/KarateTalent")]
    public class KarateTalent : BaseTalent
    {
        private const string KARATE_TALENT = "KARATE_TALENT";

        /// <summary>
        /// Substrings that KarateController matches against enemy object names; only matching
        /// enemies are hit.
        /// </summary>
        public string[] enemyFilter;
        public float stunningTime = 0.2f;
        /// <summary>
        /// x and y are the minimum and maximum of the random torque given to a pushed enemy.
        /// </summary>
        public Vector2 torqueRange;

        public override void OpenLevel(int level)
        {
            TalentsManager2.Instance().KarateTalentLevel = level;
        }

        public override int GetCurLevel()
        {
            return TalentsManager2.Instance().KarateTalentLevel;
        }

        public override void Save()
        {
            // Save Talent Level And Values
            PlayerPrefs.SetInt(KARATE_TALENT, GetCurLevel());
        }

        public override void LoadTalent()
        {
            OpenLevel(PlayerPrefs.GetInt(KARATE_TALENT, -1));
        }

        public override void ApplyTalent(bool reset = false)
        {
            if (!reset && GetCurLevel() >= 0)
            {
                TalentsManager2.Instance().karateDamage = levels[GetCurLevel()].baseModValue;
                TalentsManager2.Instance().karateImpulse = levels[GetCurLevel()].modValue2;
            }

            if (reset)
            {
                TalentsManager2.Instance().karateDamage = 0.0f;
                TalentsManager2.Instance().karateImpulse = 0.0f;
            }
        }

        public override void UpdateRegenTalent()
        {
            // NO REGEN NEED
        }
    }
}
