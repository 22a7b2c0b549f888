/*
 * Mods is read from GameSettings' GlobalParams on every access, so the levels live on those shared
 * WeaponMod objects and the manager itself holds no state besides its instance. BuyMod and
 * ResetData change levels and heroDollars in place. Nothing reaches PlayerPrefs until SaveData.
 * LoadData overwrites every level from keys made of WEAPON_MOD_ and the mod type's name, for
 * example WEAPON_MOD_CRIT. The bonus getters turn a mod's ModValue into a percentage of a base
 * value that the caller passes.
 */
using System.Text;
using UnityEngine;

namespace RenleTra
{
    /// <summary>
    /// Lazy singleton over the WeaponMods data: buys mod levels with the hero's dollars (up to
    /// GlobalParams.maxModLevel), saves them in PlayerPrefs and gives the weapon bonuses.
    /// </summary>
    public class WeaponModsManager
    {
        const string WEAPON_MOD = "WEAPON_MOD_";

        static WeaponModsManager _instance;

        public static WeaponModsManager Instance()
        {
            if (_instance == null)
                _instance = new WeaponModsManager();

            return _instance;
        }

        public WeaponMods.WeaponMod[] Mods
        {
            get { return Singleton<GameSettings>.Instance.GlobalParams.weaponModsData.mods; }
        }

        /// <summary>
        /// Returns the first mod of that type, so a second entry with the same type is never used;
        /// returns null when no mod has the type.
        /// </summary>
        WeaponMods.WeaponMod GetMod(WeaponMods.ModType type)
        {
            foreach (var m in Mods)
            {
                if (m.modType == type)
                    return m;
            }

            return null;
        }

        float GetModValue(WeaponMods.ModType type)
        {
            var m = GetMod(type);
            // A type missing from the data yields 0, so its bonus is 0 rather than an error.
            return m == null ? 0f : m.ModValue;
        }

        public WeaponMods.WeaponMod GetCritMod()
        {
            return GetMod(WeaponMods.ModType.CRIT);
        }

        public float GetCritBonus()
        {
            return GetModValue(WeaponMods.ModType.CRIT);
        }

        public float GetFireRateModValue()
        {
            return GetModValue(WeaponMods.ModType.FIRE_RATE);
        }

        public float GetFireRateBonus(float fireRate)
        {
            // Returns only the added amount, not the new rate: a fireRate of 4 with a ModValue of
            // 10 gives 4 * 10 / 100 = 0.4.
            return fireRate * GetFireRateModValue() / 100f;
        }

        public float GetDamageBonus(float baseDamage)
        {
            return baseDamage * GetModValue(WeaponMods.ModType.DAMAGE) / 100f;
        }

        public float GetRangeBonus(float baseRange)
        {
            return baseRange * GetModValue(WeaponMods.ModType.RANGE) / 100f;
        }

        public float GetBulletSpeedBonus(float baseSpeed)
        {
            return baseSpeed * GetModValue(WeaponMods.ModType.BULLET_SPEED) / 100f;
        }

        public bool CanBuyMod(WeaponMods.WeaponMod mod)
        {
            // The level must be below maxModLevel, so the highest level a purchase can reach is
            // maxModLevel itself.
            return mod.level < Singleton<GameSettings>.Instance.GlobalParams.maxModLevel
                && Singleton<GameSettings>.Instance.heroDollars >= mod.NextLevelCost;
        }

        public bool CanBuyAnyMod()
        {
            foreach (var m in Mods)
            {
                if (CanBuyMod(m))
                    return true;
            }

            return false;
        }

        public bool BuyMod(WeaponMods.WeaponMod mod)
        {
            if (!CanBuyMod(mod))
                return false;

            // The cost is read before level++, so it is the price of the level being bought.
            Singleton<GameSettings>.Instance.heroDollars -= mod.NextLevelCost;
            mod.level++;
            return true;
        }

        public int TotalMods()
        {
            int total = 0;
            foreach (var m in Mods)
                total += m.level;

            return total;
        }

        public string GetInfo()
        {
            var sb = new StringBuilder("Mods:");
            foreach (var m in Mods)
                sb.AppendFormat(" {0}:{1}({2})", m.modType, m.level, m.ModValue);

            return sb.Append('\n').ToString();
        }

        public void SaveData()
        {
            foreach (var m in Mods)
                PlayerPrefs.SetInt(WEAPON_MOD + m.modType, m.level);
        }

        public void LoadData()
        {
            // A key that was never saved reads as 0, so that mod starts at level 0.
            foreach (var m in Mods)
                m.level = PlayerPrefs.GetInt(WEAPON_MOD + m.modType, 0);
        }

        /// <summary>Drops every mod to level 0; with refund the money spent on them comes back.</summary>
        public void ResetData(bool refund)
        {
            foreach (var m in Mods)
            {
                while (m.level > 0)
                {
                    // Decrementing first means NextLevelCost is read at the level BuyMod read it
                    // at before its increment, so each step refunds what that purchase took.
                    m.level--;
                    if (refund)
                        Singleton<GameSettings>.Instance.heroDollars += m.NextLevelCost;
                }
            }
        }

        public void ResetSaveData()
        {
            // Zeroes the levels without a refund, then writes the zeros over the saved levels.
            ResetData(false);
            SaveData();
        }
    }
}
