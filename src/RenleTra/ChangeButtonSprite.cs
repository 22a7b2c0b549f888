/*
 * Skins a UI button with the shared button sprite from GameSettings on Start, and sets its child
 * "Text" label from localization. The localization key is txt_id, or the name of txType when
 * txt_id is empty.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    public class ChangeButtonSprite : MonoBehaviour
    {
        /// <summary>
        /// Member names are used as localization keys whenever txt_id is empty, so renaming one
        /// changes the key that is looked up.
        /// </summary>
        public enum ButonTxtType
        {
            BTXT_START_GAME,
            BTXT_EXIT_GAME,
            BTXT_CONTINUE_GAME,
            BTXT_RESTART_GAME,
            BTXT_REVIVE_HERO,
            BTXT_POWER_0,
            BTXT_POWER_1,
            BTXT_ENDLEVEL_CONTINUE,
            BTXT_STAGES_BACK,
            BTXT_LEARN_TALENT,
            BTXT_RESET_TALENTS,
            BTXT_CONFIRM_TALENTS,
            BTXT_RESET_SAVE,
            BTXT_BUY_WEAPON_MOD,
            BTXT_TALENTS,
            BTXT_MODS,
        }

        public ButonTxtType txType;
        public string txt_id;

        void Start()
        {

            var image = gameObject.GetComponent<Image>();
            image.sprite = Singleton<GameSettings>.Instance.GlobalParams.button_image;
            
            // The button must have a child named exactly "Text" that carries a Text component.
            var txt = transform.FindChild("Text").GetComponent<Text>();
            var txtStr = txt_id;
            if (string.IsNullOrEmpty(txtStr))
            {
                txtStr = txType.ToString();
            }
            txt.text = Singleton<LocalizManager>.Instance.GetLocalizedValue(txtStr);
        }     

    }

}
