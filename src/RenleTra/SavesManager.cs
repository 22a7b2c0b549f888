/*
 * Persists hero progress in PlayerPrefs (level, XP, money and the highest opened stage) and
 * delegates talents and weapon mods to their own managers. Save writes everything for a session.
 * Load restores it once, until Reset or SoftReset clears the _loaded flag. Reset overwrites the
 * stored values with zeros. A version string is written on every Save and Reset, and Load checks
 * it only to log a warning.
 */
using UnityEngine;

namespace RenleTra
{
    public static class SavesManager
    {
        const string HERO_LEVEL = "HERO_LEVEL";
        const string HERO_XP = "HERO_XP";
        const string HERO_MONEY = "HERO_MONEY";
        const string OPEN_STAGES = "OPEN_STAGES";
        const string OPEN_TALENTS = "OPEN_TALENTS";
        const string TALENT_ID = "TALENT_ID";

        const string VERSION = "VERSION";
        const string version_id = "2.0";

        /// <summary>
        /// Makes Load a no-op after its first success. Reset and SoftReset clear it, so the next
        /// Load reads PlayerPrefs again.
        /// </summary>
        private static bool _loaded = false;

        public static void Reset()
        {
            PlayerPrefs.SetString(VERSION, version_id);

            PlayerPrefs.SetInt(HERO_LEVEL, 0);
            PlayerPrefs.SetInt(HERO_XP, 0);
            PlayerPrefs.SetInt(OPEN_STAGES, 0);
            PlayerPrefs.SetInt(OPEN_TALENTS, 0);
            PlayerPrefs.SetInt(HERO_MONEY, 0);
            TalentsManager2.Instance().ResetData();
            TalentsManager2.Instance().SaveTalents();
            WeaponModsManager.Instance().ResetSaveData();
            _loaded = false;
        }
        public static void SaveTalents()
        {
            TalentsManager2.Instance().SaveTalents();
        }

        /// <summary>
        /// Money is stored as an int, so a fractional heroDollars is rounded; Mathf.RoundToInt
        /// rounds halves to even, so 12.5 becomes 12 and 13.5 becomes 14.
        /// </summary>
        public static void SaveXPandMoney(GamerSession session)
        {
            PlayerPrefs.SetInt(HERO_XP, session.Exp);
            int currentMoney = Mathf.RoundToInt(Singleton<GameSettings>.Instance.heroDollars);
            PlayerPrefs.SetInt(HERO_MONEY, currentMoney);

        }

        public static void LoadXPandMoney(GamerSession session)
        {
            int heroLevel = PlayerPrefs.GetInt(HERO_LEVEL, 0);
            Singleton<GameSettings>.Instance.heroDollars = PlayerPrefs.GetInt(HERO_MONEY, 0);
            int heroXp = PlayerPrefs.GetInt(HERO_XP, 0);
            // Zero XP counts as no saved progress: level 0 is set and the hero is not healed, even
            // if a higher level was stored.
            if (heroXp > 0)
            {
                // saveAllXp selects the call that also receives the stored XP. Otherwise only the
                // level is passed.
                if (Singleton<GameSettings>.Instance.GlobalParams.saveAllXp)
                {
                    session.SetLevelAndExp(heroLevel, heroXp, false);
                }
                else
                {
                    session.SetLevelAndExp(heroLevel);
                }
                RPGAttribute hp = GameManager.instance.GetHeroAttribute(ERPGAttributeType.HP);
                hp.HealFull();
            }
            else
            {
                session.SetLevelAndExp(0);
            }
        }

        public static void SoftReset()
        {
            _loaded = false;
        }
        public static void Save(GamerSession session)
        {
            if (session == null)
            {
                return;
            }
            PlayerPrefs.SetString(VERSION, version_id);
            PlayerPrefs.SetInt(HERO_LEVEL, session.Level);
            SaveXPandMoney(session);
            // OPEN_STAGES only ever grows, because a lower current stage leaves the stored value
            // alone.
            if (StageManager.CurrentStageId > GetOpenStages())
            {
                PlayerPrefs.SetInt(OPEN_STAGES, StageManager.CurrentStageId);
            }
            TalentsManager2.Instance().SaveTalents();
            WeaponModsManager.Instance().SaveData();
        }

        public static int GetHeroLevel()
        {
            return PlayerPrefs.GetInt(HERO_LEVEL, 0);
        }
        public static int GetOpenStages()
        {
            return PlayerPrefs.GetInt(OPEN_STAGES, 0);
        }

        public static void Load(GamerSession session)
        {
            if (_loaded)
            {
                return;
            }
            if(session == null)
            {
                return;
            }
            // A mismatched or missing version only logs a warning, and loading continues with the
            // stored values.
            string savedVersion = PlayerPrefs.GetString(VERSION, "0");
            if (savedVersion != version_id)
            {
                Debug.LogWarning("version error");
            }
            LoadXPandMoney(session);
            // Each manager's ResetData runs before its load call, so loading starts from the reset
            // state.
            TalentsManager2.Instance().ResetData();
            TalentsManager2.Instance().LoadTalents();
            WeaponModsManager.Instance().ResetData(false);
            WeaponModsManager.Instance().LoadData();
            _loaded = true;
        }
    }
}
