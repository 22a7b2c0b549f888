using System;
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    /// <summary>
    /// Base of the talents and weapon mods screens: one button per item (same order), a tooltip per
    /// item once allowed, reset and confirm buttons; Open fills the screen and fades it in.
    /// </summary>
    public abstract class UpgradePanelUI : MonoBehaviour
    {
        public Button confirmButton;
        public Button resetButton;

        public Action onPressConfirm;

        protected bool _canTooltip;
        bool _listened;

        protected abstract Button[] ItemButtons { get; }
        protected abstract void OnPressItem(int id);
        protected abstract void OnItemTooltip(int id);
        protected abstract void OnPressReset();
        protected abstract void UpdateView();

        /// <summary>Fills the screen and fades its items in over fadeTime (real time).</summary>
        protected void Open(float fadeTime, bool canTooltip)
        {
            _canTooltip = canTooltip;
            if (!_listened)
            {
                _listened = true;
                Button[] buttons = ItemButtons;
                for (int i = 0; i < buttons.Length; i++)
                {
                    int id = i;
                    buttons[i].onClick.AddListener(() => OnPressItem(id));
                    var tooltip = buttons[i].GetComponent<TooltipElement>();
                    if (tooltip != null)
                    {
                        tooltip.elementId = i;
                        tooltip.onPointerEnter = OnItemTooltip;
                    }
                }
                resetButton.onClick.AddListener(OnPressReset);
                confirmButton.onClick.AddListener(OnPressConfirm);
            }

            UpdateView();

            foreach (var g in GetComponentsInChildren<Graphic>())
            {
                if (g.gameObject == gameObject) continue;
                g.CrossFadeAlpha(0f, 0f, true);
                g.CrossFadeAlpha(1f, fadeTime, true);
            }
        }

        public void SetCanTooltip()
        {
            _canTooltip = true;
        }

        public void CenterConfirmButton()
        {
            var rt = (RectTransform)confirmButton.transform;
            rt.anchoredPosition = new Vector2(0f, rt.anchoredPosition.y);
        }

        void OnPressConfirm()
        {
            if (onPressConfirm != null)
                onPressConfirm();
        }
    }
}
