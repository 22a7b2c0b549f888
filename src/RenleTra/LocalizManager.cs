/*
 * Resolves the player's language folder, loads that language's JSON under
 * StreamingAssets/Localization into a text dictionary and a sound-id dictionary, and serves
 * lookups by key. GetCurrentLangFolder picks the folder from PlayerPrefs or from the system
 * language, GetFname appends the data file name, and LoadData hands that relative path to
 * LoadLocalizedText. LoadLocalizedText must run before any lookup, because it creates both
 * dictionaries. Eight properties keep common strings in fields that each reload clears.
 * CheckAllKeys compares a translation's key order against a reference file, and LocItem,
 * SoundLocItem and LocalizationData give the JSON shape that JsonUtility fills.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using UnityEngine;

namespace RenleTra
{
    public class LocalizManager : Singleton<LocalizManager>
    {
        /// <summary>
        /// These fields hold the values for the eight cached getters below. Null means not yet
        /// looked up, and LoadLocalizedText sets all of them back to null.
        /// </summary>
        private string heroHp;
        private string shortHeroHp;
        private string heroLevel;
        private string shortheroLevel;
        private string heroKills;
        private string shortheroKill;
        private string anarchyLevel;
        private string shortAnarchyLevel;


        /// <summary>
        /// These JSON keys are read only through the cached getters.
        /// </summary>
        private const string HERO_HP = "heroHp";
        private const string SHORT_HERO_HP = "shortHeroHp";
        private const string HERO_LEVEL = "heroLevel";
        private const string SHORT_HERO_LEVEL = "shortheroLevel";
        private const string HERO_KILLS = "heroKills";
        private const string SHORT_HERO_KILL = "shortheroKill";
        private const string ANARCHY_LEVEL = "anarchyLevel";
        private const string SHORT_ANARCHY_LEVEL = "shortAnarchyLevel";

        /// <summary>
        /// Keys for callers to pass to GetLocalizedValue. Each must equal an Id_txt in the loaded
        /// data file, or the lookup returns the not-found text.
        /// </summary>
        public const string HERO_NEW_LEVEL = "heroNewLevel";
        public const string POINTS_TALENTS = "pointsTalents";
        public const string NEXT_TALENT_POINTS_LEVEL = "nextTalentPointsLevel";
        public const string CRIT_TEXT = "critText";
        public const string ST_BTN_TOOLTIP = "st_btn_tooltip";
        public const string HINT_PRESS_SPACE = "hintPressSpace";
        public const string HINT_NEED_CHAR = "hintNeedCar";
        public const string HINT_GO_TO_BANK = "hintGoToBank";
        public const string HINT_VICTORY_CRAY = "hintVictoryCray";
        public const string HINT_RAGE_READY = "hintRageReady";
        public const string HINT_SPECIAL_WEAPON_KEY = "hintSpecialWeaponKey";
        public const string MONEY_WEAPON_MODS = "moneyWeaponMods";
        public const string NEXT_LEVEL_MOD_COST = "nextLevelModCost";
        public const string LE_HEADER_TXT = "le_headerTxt";
        public const string LE_TXT02 = "le_txt02";
        public const string LE_TXT03 = "le_txt03";
        public const string NEW_WEAPON = "new_weapon";

        /// <summary>
        /// Every section of the data file is merged into this one map, so a key must be unique
        /// across all nine sections. The first occurrence wins.
        /// </summary>
        private Dictionary<string, string> localizedText;
        /// <summary>
        /// Filled only from the newWeaponPopups section, mapping its ids to sound_id.
        /// </summary>
        private Dictionary<string, int> localizedSound;
        /// <summary>
        /// Set true by LoadLocalizedText and never set back to false in this class.
        /// </summary>
        private bool isReady;

        /// <summary>
        /// These getters cache the first lookup until the next LoadLocalizedText, and a missing key
        /// caches the "not found" message.
        /// </summary>
        public string HeroHp
        {
            get
            {
                return GetCachedValue(HERO_HP, ref heroHp);
            }
        }
        public string ShortHeroHp
        {
            get
            {
                return GetCachedValue(SHORT_HERO_HP, ref shortHeroHp);
            }
        }
        public string HeroLevel
        {
            get
            {
                return GetCachedValue(HERO_LEVEL, ref heroLevel);
            }
        }
        public string ShortheroLevel
        {
            get
            {
                return GetCachedValue(SHORT_HERO_LEVEL, ref shortheroLevel);
            }
        }
        public string HeroKills
        {
            get
            {
                return GetCachedValue(HERO_KILLS, ref heroKills);
            }
        }
        public string ShortheroKills
        {
            get
            {
                return GetCachedValue(SHORT_HERO_KILL, ref shortheroKill);
            }
        }
        public string AnarchyLevel
        {
            get
            {
                return GetCachedValue(ANARCHY_LEVEL, ref anarchyLevel);
            }
        }
        public string ShortAnarchyLevel
        {
            get
            {
                return GetCachedValue(SHORT_ANARCHY_LEVEL, ref shortAnarchyLevel);
            }
        }


        /// <summary>
        /// Looks up only when the cached value is null or empty. A key whose localized value is an
        /// empty string is therefore looked up again on every call, with no warning. A non-empty
        /// result, including the not-found message, is reused.
        /// </summary>
        private string GetCachedValue(string key, ref string cachedValue)
        {
            if (!string.IsNullOrEmpty(cachedValue))
            {
                return cachedValue;
            }
            cachedValue = GetLocalizedValue(key);
            return cachedValue;
        }

        /// <summary>
        /// Adds each item's id and text to localizedText in array order. A key already present,
        /// from this section or an earlier one, logs a warning and the later value is dropped.
        /// </summary>
        private void LoadItems(LocItem[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                string key = items[i].Id_txt;
                if(localizedText.ContainsKey(key))
                {
                    Debug.LogWarningFormat("duplicat key: <color=red>{0}</color>", key);
                    continue;
                }
                localizedText.Add(key, items[i].Value_txt);
            }
        }

        private void LoadSounds(LocItem[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                // The cast holds because LocalizationData.newWeaponPopups is a SoundLocItem array,
                // passed in here as LocItem[] through array covariance.
                SoundLocItem soundItem = (SoundLocItem)items[i];
                string key = soundItem.Id_txt;
                if (localizedSound.ContainsKey(key))
                {
                    Debug.LogWarningFormat("duplicat key: <color=red>{0}</color>", key);
                    continue;
                }
                localizedSound.Add(key, soundItem.sound_id);
            }
        }

        /// <summary>
        /// Stores the language folder name under the LANG PlayerPrefs key, and GetCurrentLangFolder
        /// returns it on later calls without scanning.
        /// </summary>
        public static void SaveLang(string lang)
        {
            PlayerPrefs.SetString(LANG, lang);
        }
        public static string LoadLang()
        {
            return PlayerPrefs.GetString(LANG, string.Empty);
        }

        /// <summary>
        /// Returns the saved folder if there is one. Otherwise it scans the subfolders of
        /// StreamingAssets/Localization for one whose name equals the enum name of
        /// Application.systemLanguage; for example, SystemLanguage.French matches a folder named
        /// French. The match, or the English fallback, is saved, so the scan runs only once until
        /// the preference changes.
        /// </summary>
        public static string GetCurrentLangFolder()
        {
            string result = LoadLang();
            if (!string.IsNullOrEmpty(result))
            {
                return result;
            }
            string localizationPath = Path.Combine(Application.streamingAssetsPath, "Localization");
            string[] langsDirs = Directory.GetDirectories(localizationPath);
            Debug.Log(Path.GetFileName(langsDirs[0]));
            string path = string.Empty;
            for (int i = 0; i < langsDirs.Length; i++)
            {
                path = langsDirs[i];
                path = Path.GetFileName(langsDirs[i]);
                if (path.CompareTo(Application.systemLanguage.ToString()) == 0)
                {
                    SaveLang(path);
                    return path;
                }
            }
            // The fallback is saved even when no folder named English exists.
            path = "English";
            SaveLang(path);
            return path;
        }

        /// <summary>
        /// Yields a path relative to the Localization folder; for example, English plus data.json
        /// gives English/data.json, which LoadLocalizedText then combines with
        /// StreamingAssets/Localization.
        /// </summary>
        public static string GetFname()
        {
            string folder = LocalizManager.GetCurrentLangFolder();
            return Path.Combine(folder, dataFileName);

        }
        /// <summary>
        /// After SaveLang, calling this loads the new language and clears the cached getters.
        /// </summary>
        public void LoadData()
        {
            LoadLocalizedText(LocalizManager.GetFname());
        }


        /// <summary>
        /// Compares by position, not by set, so one inserted key shifts every later pair and each
        /// shifted pair counts as an error. The loop stops at the end of the shorter array.
        /// </summary>
        private static int CheckKeys(LocItem[] items, LocItem[] items2)
        {
            // Worked example: items a,b,c against a,x,b,c adds 1 for the count mismatch. Then b vs
            // x and c vs b mismatch at indexes 1 and 2, for 3 in total, and the trailing c is
            // never compared.
            int result = 0;
            if (items.Length != items2.Length)
            {
                Debug.LogWarningFormat("Different counts {0} {1}", items.Length, items2.Length);
                result++;
            }
            for (int i = 0; i < items.Length && i < items2.Length; i++)
            {
                string key1 = items[i].Id_txt;
                string key2 = items2[i].Id_txt;
                Debug.LogFormat("key1:{0} key2:{1}", key1, key2);
                if (key1.CompareTo(key2) != 0)
                {
                    Debug.LogWarningFormat("Different keys {0} {1}", key1, key2);
                    result++;
                }
            }
            return result;

        }


        /// <summary>
        /// Compares StreamingAssets/CheckedKeys/data.json, the reference, with fileName under
        /// StreamingAssets/Localization (for example German/data.json). It goes section by section
        /// in the same order LoadLocalizedText reads them and returns the summed mismatch count.
        /// When the file under Localization is missing, nothing is compared and the result is 0.
        /// </summary>
        public static int CheckAllKeys(string fileName)
        {
            string path = Path.Combine(Application.streamingAssetsPath, "CheckedKeys");
            string filePath = Path.Combine(path, dataFileName);
            LocalizationData rootData = null;
            int result = 0;
            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);
                rootData = JsonUtility.FromJson<LocalizationData>(dataAsJson);
            }
            // The path variable is reused here, now pointing at the translations folder.
            path = Path.Combine(Application.streamingAssetsPath, "Localization");
            filePath = Path.Combine(path, fileName);
            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);
                LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);
                result += CheckKeys(rootData.commons, loadedData.commons);
                result += CheckKeys(rootData.gui_texts, loadedData.gui_texts);
                result += CheckKeys(rootData.buttons, loadedData.buttons);
                result += CheckKeys(rootData.hints, loadedData.hints);
                result += CheckKeys(rootData.weapon_names, loadedData.weapon_names);
                result += CheckKeys(rootData.talents, loadedData.talents);
                result += CheckKeys(rootData.weapon_mods, loadedData.weapon_mods);
                result += CheckKeys(rootData.loadHints, loadedData.loadHints);
                result += CheckKeys(rootData.newWeaponPopups, loadedData.newWeaponPopups);
            }

            Debug.Log("Errors:" + result);

            return result;
        }
        /// <summary>
        /// This replaces both dictionaries and clears the cached getters before reading. A missing
        /// file therefore leaves them empty but still sets isReady, and every lookup afterwards
        /// returns the not-found text or -1.
        /// </summary>
        public void LoadLocalizedText(string fileName)
        {
            // Fresh dictionaries are created, so a reload drops every key from the previous
            // language.
            localizedText = new Dictionary<string, string>();
            localizedSound = new Dictionary<string, int>();
            // Without this reset, the getters would keep returning the previous language's
            // strings.
            heroHp = shortHeroHp = heroLevel = shortheroLevel = heroKills = shortheroKill = anarchyLevel = shortAnarchyLevel = null;
            string path = Path.Combine(Application.streamingAssetsPath, "Localization");
            string filePath = Path.Combine(path, fileName);

            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);
                LocalizationData loadedData = JsonUtility.FromJson<LocalizationData>(dataAsJson);
                // The call order decides which section wins a duplicate key: commons beats every
                // later section.
                LoadItems(loadedData.commons);
                LoadItems(loadedData.gui_texts);
                LoadItems(loadedData.buttons);
                LoadItems(loadedData.hints);
                LoadItems(loadedData.weapon_names);
                LoadItems(loadedData.talents);
                LoadItems(loadedData.weapon_mods);
                LoadItems(loadedData.loadHints);
                LoadItems(loadedData.newWeaponPopups);
                // newWeaponPopups is read twice, so its ids land in both dictionaries: the text
                // through LoadItems and the sound ids here.
                LoadSounds(loadedData.newWeaponPopups);
                
            }
            else
            {
                Debug.LogErrorFormat("Cannot find file {0}!", filePath);
            }

            isReady = true;
        }

        /// <summary>
        /// GetLocalizedValue appends the key to this text; for example, key heroHp gives "Localized
        /// text not found, key: heroHp".
        /// </summary>
        const string missingTextString = "Localized text not found";
        /// <summary>
        /// The file name is shared by GetFname and by the reference path in CheckAllKeys.
        /// </summary>
        const string dataFileName = "data.json";
        /// <summary>
        /// A null or empty key returns an empty string with no lookup and no warning. A missing key
        /// logs a warning and returns the not-found text with the key appended.
        /// </summary>
        public string GetLocalizedValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            string result = missingTextString + ", key: " + key;
            if (localizedText.ContainsKey(key))
            {
                result = localizedText[key];
            }
            else
            {
                Debug.LogWarningFormat("key {0} not found", key);
            }
            return result;
        }

        /// <summary>
        /// Returns the sound id for a newWeaponPopups key, or -1 after a warning when the key is
        /// absent.
        /// </summary>
        public int GetLocalizedSoundValue(string key)
        {
            int result = -1;
            if (localizedSound.ContainsKey(key))
            {
                result = localizedSound[key];
            }
            else
            {
                Debug.LogWarningFormat("key {0} not found", key);
            }
            return result;
        }

        public bool GetIsReady()
        {
            return isReady;
        }
        /// <summary>
        /// The PlayerPrefs key used by SaveLang and LoadLang.
        /// </summary>
        const string LANG = "LANG";

        public static class MemberInfoGetting
        {
            /// <summary>
            /// Returns the name of the member read by a lambda; for example, () =&gt; player.heroHp
            /// gives heroHp. The lambda's body must be a field or property access, since any other
            /// body makes the cast throw InvalidCastException.
            /// </summary>
            public static string GetMemberName<T>(Expression<Func<T>> memberExpression)
            {
                MemberExpression expressionBody = (MemberExpression)memberExpression.Body;
                return expressionBody.Member.Name;
            }
        }
    }

    /// <summary>
    /// One key and text pair as JsonUtility reads it from the data file. The JSON names are the
    /// field names id_txt and value_txt, and SerializeField lets the private id be filled.
    /// </summary>
    [Serializable]
    public class LocItem
    {
        [SerializeField]
        private string id_txt;
        [Multiline]
        [SerializeField]
        public string value_txt;

        public string Id_txt
        {
            get
            {
                return id_txt;
            }
        }
        public string Value_txt
        {
            get
            {
                return value_txt;
            }
        }
    }
    /// <summary>
    /// An entry that also carries a sound id, used for the newWeaponPopups section.
    /// </summary>
    [Serializable]
    public class SoundLocItem : LocItem
    {
        public int sound_id;
    }

    /// <summary>
    /// The root of data.json. Each field name must match a top-level JSON array name for
    /// JsonUtility to fill it.
    /// </summary>
    [Serializable]
    public class LocalizationData
    {
        public LocItem[] commons;
        public LocItem[] gui_texts;
        public LocItem[] buttons;
        public LocItem[] hints;
        public LocItem[] weapon_names;
        public LocItem[] talents;
        public LocItem[] weapon_mods;
        public LocItem[] loadHints;
        public SoundLocItem[] newWeaponPopups;
    }
}
