/*
 * Generic tooltip trigger that gets its text from its owner through a callback. On pointer enter
 * or select it clears the text, calls onPointerEnter with elementId, and shows the shared
 * messenger panel only if that callback supplied text through SetTooltipText. Exit and pointer
 * down pass elementId to their callbacks and hide the panel, and deselect only hides it. With
 * onlyForGamePad set, the tooltip appears only while JoystickManager reports a gamepad active.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace RenleTra
{
    public class TooltipElement : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {        
        public int elementId;
        public Vector3 msgOffset;
        /// <summary>
        /// Handlers here are expected to call SetTooltipText; without that, no tooltip appears.
        /// </summary>
        public Action<int> onPointerEnter;
        public Action<int> onPointerExit;
        public Action<int> onPointerDown;
        public bool onlyForGamePad = false;

        string _tooltipText;
        UI_Messanger messanger;
        void Awake()
        {
            this.messanger = GameManager.instance.Messanger;
            if(this.messanger == null)
            {
                Debug.LogWarning("cant find UI_Messanger");
            }
        }

        public void Start()
        {
        }

        public void SetTooltipText(string txt) { _tooltipText = txt; }

        public void OnSelect(BaseEventData eventData)
        {   
            ShowTooltip();
        }

        void ShowTooltip()
        {
            if (!JoystickManager.Actived && onlyForGamePad)
                return;

            // Clearing first stops text from a previous hover from showing when the callback sets
            // none.
            SetTooltipText(string.Empty);
            if (this.onPointerEnter != null)
                this.onPointerEnter(this.elementId);

            if (_tooltipText != string.Empty)
            {
                this.messanger.SetMsgText(_tooltipText);
                this.messanger.SetMsgPos(this.transform.position + this.msgOffset);
                this.messanger.ShowMsg(true);
            }
        }

        public void OnDeselect(BaseEventData eventData)
        {
            this.messanger.ShowMsg(false);
        }


        #region IPointerHandler

        public void OnPointerEnter(PointerEventData data)
        {
            ShowTooltip();
        }

        public void OnPointerExit(PointerEventData data)
        {
            if (this.onPointerExit != null)
                this.onPointerExit(this.elementId);

            this.messanger.ShowMsg(false);
        }

        public void OnPointerDown(PointerEventData data)
        {
            if (this.onPointerDown != null)
                this.onPointerDown(this.elementId);

            this.messanger.ShowMsg(false);
        }

        #endregion
    }
}
