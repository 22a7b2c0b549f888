/*
 * Fills this object's Text component with a localized string whose key is the name of txType. It
 * runs on both OnEnable and Start, so the text refreshes each time the object is enabled. The two
 * hero-level entries treat the localized string as a format pattern.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    public class ChangeGUIText : MonoBehaviour
    {
        /// <summary>
        /// These names are the localization keys, so renaming a member changes what is looked up.
        /// </summary>
        public enum TxtType
        {
            TXT_SELECT_POWER,
            TXT_NORMALMODE_HEROLEVEL,
            TXT_HARDMODE_HEROLEVEL,
            TXT_STAGES_HEADER,
            TXT_TALENTS,
            TXT_HARCOREGAME_CONGRATULATIONS,
            TXT_WEAPON_MODS,
            TXT_LOADING,
        }

        public TxtType txType;

        private void OnEnable()
        {
            SelectText();
        }

        private void SelectText()
        {
            var txt = transform.GetComponent<Text>();
            var restxt = Singleton<LocalizManager>.Instance.GetLocalizedValue(txType.ToString());

            switch (txType)
            {
                // The saved level is shown plus one, so a saved 0 appears as 1.
                case TxtType.TXT_NORMALMODE_HEROLEVEL:
                    int heroLevel = SavesManager.GetHeroLevel();
                    txt.text = string.Format(restxt, (heroLevel+1));
                    break;
                // In hard mode the level shown is always 1, whatever is saved.
                case TxtType.TXT_HARDMODE_HEROLEVEL:
                    txt.text = string.Format(restxt, (1));
                    break;
                default:
                    txt.text = restxt;
                    break;
            }           
            
        }

        void Start()
        {
            SelectText();
        }
    }
}
