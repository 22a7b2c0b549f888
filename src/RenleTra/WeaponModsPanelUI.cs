using System;
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    /// <summary>
    /// Weapon mods screen: one button per WeaponMods mod (same order) buys its next level with
    /// dollars; shows the money left; reset (refunds the mods) and confirm buttons.
    /// </summary>
    public class WeaponModsPanelUI : MonoBehaviour
    {
        public Button[] modButtons;
        public Text moneyText;
        public Button confirmButton;
        public Button resetButton;

        public Action onPressConfirm;

        bool _canTooltip;
        bool _listened;

        /// <summary>Fills the screen and fades its items in over fadeTime (real time).</summary>
        public void Init(float fadeTime)
        {
            _canTooltip = false;
            if (!_listened)
            {
                _listened = true;
                for (int i = 0; i < modButtons.Length; i++)
                {
                    int id = i;
                    modButtons[i].onClick.AddListener(() => OnPressMod(id));
                    var tooltip = modButtons[i].GetComponent<TooltipElement>();
                    if (tooltip != null)
                    {
                        tooltip.elementId = i;
                        tooltip.onPointerEnter = OnModTooltip;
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

        void UpdateView()
        {
            var mm = WeaponModsManager.Instance();
            var mods = mm.Mods;
            var loc = LocalizManager.Instance;
            for (int i = 0; i < modButtons.Length; i++)
            {
                var m = mods[i];
                modButtons[i].image.sprite = m.modImage;
                modButtons[i].GetComponentInChildren<Text>().text = string.Format("{0} {1}/{2}", m.ModName, m.level,
                    Singleton<GameSettings>.Instance.GlobalParams.maxModLevel);
                modButtons[i].interactable = mm.CanBuyMod(m);
            }

            moneyText.text = string.Format(loc.GetLocalizedValue(LocalizManager.MONEY_WEAPON_MODS),
                Mathf.RoundToInt(Singleton<GameSettings>.Instance.heroDollars));
        }

        void OnPressMod(int id)
        {
            if (!WeaponModsManager.Instance().BuyMod(WeaponModsManager.Instance().Mods[id]))
                return;

            int sId = Singleton<GameSettings>.Instance.GlobalParams.applyModSoundId;
            if (sId >= 0)
                SoundManager.instance.PlaySelfSound(sId);
            UpdateView();
        }

        void OnModTooltip(int id)
        {
            if (!_canTooltip) return;

            var m = WeaponModsManager.Instance().Mods[id];
            modButtons[id].GetComponent<TooltipElement>().SetTooltipText(
                string.Format(LocalizManager.Instance.GetLocalizedValue(LocalizManager.NEXT_LEVEL_MOD_COST), m.NextLevelCost));
        }

        void OnPressReset()
        {
            WeaponModsManager.Instance().ResetData(true);
            UpdateView();
        }

        void OnPressConfirm()
        {
            if (onPressConfirm != null)
                onPressConfirm();
        }
    }
}
