/*
 * Shows a tooltip for a stage selection button: it fills a localized format with the stage number,
 * its anarchy level and a weapon name, and places the shared messenger panel beside the button.
 * Selection shows and hides the tooltip every time, while pointer enter, exit and down act only
 * when the showStageBtnTooltip setting is on. Awake takes the messenger from GameManager and Start
 * reads the stage data by id, so the events depend on both having run.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace RenleTra
{
    public class StageButton : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        UI_Messanger messanger;
        /// <summary>
        /// Index into stagesDataV2.stages, shown to the player one-based.
        /// </summary>
        public int id;
        public Vector3 msgOffset;
        StagesDataV2.StageData stage;
        HeroWeaponUpgradeManager weaponManager;
        void Awake()
        {
            this.messanger = GameManager.instance.Messanger;
        }

        void Start()
        {
            this.stage = Singleton<GameSettings>.Instance.GlobalParams.stagesDataV2.stages[this.id];
            this.weaponManager = GameManager.instance.heroWeaponUpgradeManager;
        }

        public void OnSelect(BaseEventData eventData)
        {
            this.ShowTooltip();

        }

        public void OnDeselect(BaseEventData eventData)
        {
            this.messanger.ShowMsg(false);
        }

        private void ShowTooltip()
        {
            // The default weapon text is the one-based index, e.g. weaponIndex 2 shows "3"; it is
            // replaced by the localized name only when a weapon manager exists.
            string weaponNameStr = (this.stage.weaponIndex + 1).ToString();
            if (this.weaponManager != null)
            {
                // An index past the end of w_names is logged, and then no tooltip is shown.
                if (this.stage.weaponIndex >= Singleton<GameSettings>.Instance.local.w_names.Length)
                {
                    Debug.LogError("weapon index out of range localization.w_names!");
                    return;
                }
                weaponNameStr = Singleton<GameSettings>.Instance.local.w_names[this.stage.weaponIndex];
            }

            string tooltipFormat = Singleton<LocalizManager>.Instance.GetLocalizedValue("st_btn_tooltip");
            // The format receives the one-based stage number, the one-based anarchy level and the
            // weapon text, in that order, e.g. id 4 and level 0 give 5 and 1.
            string msg = string.Format(tooltipFormat, this.id + 1, this.stage.anarchyLevel + 1, weaponNameStr);
            this.messanger.SetMsgText(msg);
            // msgOffset is added to the button's transform position, in the same space.
            this.messanger.SetMsgPos(this.transform.position + this.msgOffset);
            this.messanger.ShowMsg(true);
        }

        #region IPointerHandler

        public void OnPointerEnter(PointerEventData data)
        {
            if (!Singleton<GameSettings>.Instance.GlobalParams.showStageBtnTooltip)
                return;

            this.ShowTooltip();
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (!Singleton<GameSettings>.Instance.GlobalParams.showStageBtnTooltip)
                return;

            this.messanger.ShowMsg(false);
        }

        /// <summary>
        /// Pressing the button hides the tooltip, just as leaving it does.
        /// </summary>
        public void OnPointerDown(PointerEventData data)
        {
            if (!Singleton<GameSettings>.Instance.GlobalParams.showStageBtnTooltip)
                return;

            this.messanger.ShowMsg(false);
        }

        #endregion

    }
}
