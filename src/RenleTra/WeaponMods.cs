using System;
using UnityEngine;

namespace RenleTra
{
    /// <summary>
    /// Weapon mods bought with dollars (GlobalParams.weaponModsData). Each level adds levelValue
    /// percent to its stat (crit: chance points); WeaponModsManager keeps the bought level.
    /// </summary>
    [CreateAssetMenu(fileName = "WeaponMods", menuName = "SOA/WeaponMods")]
    public class WeaponMods : ScriptableObject
    {
        public enum ModType
        {
            DAMAGE,
            FIRE_RATE,
            CRIT,
            RANGE,
            BULLET_SPEED
        }

        [Serializable]
        public class WeaponMod
        {
            public ModType modType;
            public string modName_id;
            public Sprite modImage;

            public int baseCost;
            public int costStep;
            public float levelValue;
            // CRIT: damage multiplier (modValue1) and death-impulse multiplier (modValue2).
            public float modValue1;
            public float modValue2;

            [HideInInspector]
            public int level;

            public string ModName
            {
                get { return LocalizManager.Instance.GetLocalizedValue(modName_id); }
            }

            public int NextLevelCost
            {
                get { return baseCost + costStep * level; }
            }

            public float ModValue
            {
                get { return levelValue * level; }
            }
        }

        public WeaponMod[] mods;
    }
}
