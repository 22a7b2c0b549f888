/*
 * Fills UpgradePanelUI's hooks for weapon mods. Button i stands for WeaponModsManager's Mods[i],
 * and UpdateView, OnPressItem and OnItemTooltip all index Mods by that id, so there must be no
 * more buttons than mods. UpdateView redraws every button after each purchase or reset, because
 * money spent changes which mods can still be bought.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    /// <summary>
    /// Weapon mods screen: one button per WeaponMods mod (same order) buys its next level with
    /// dollars; shows the money left; reset (refunds the mods) and confirm buttons.
    /// </summary>
    public class WeaponModsPanelUI : UpgradePanelUI
    {
        public Button[] modButtons;
        public Text moneyText;

        protected override Button[] ItemButtons
        {
            get { return modButtons; }
        }

        public void Init(float fadeTime)
        {
            Open(fadeTime, false);
        }

        protected override void UpdateView()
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
                // A button is greyed out at the maximum level, or when heroDollars fall short of
                // that mod's next cost.
                modButtons[i].interactable = mm.CanBuyMod(m);
            }

            // heroDollars is rounded to the nearest whole number before it fills the localized
            // money line.
            moneyText.text = string.Format(loc.GetLocalizedValue(LocalizManager.MONEY_WEAPON_MODS),
                Mathf.RoundToInt(Singleton<GameSettings>.Instance.heroDollars));
        }

        protected override void OnPressItem(int id)
        {
            // A refused purchase plays no sound and leaves the view unchanged.
            if (!WeaponModsManager.Instance().BuyMod(WeaponModsManager.Instance().Mods[id]))
                return;

            int sId = Singleton<GameSettings>.Instance.GlobalParams.applyModSoundId;
            // A negative applyModSoundId means no sound is played.
            if (sId >= 0)
                SoundManager.instance.PlaySelfSound(sId);
            UpdateView();
        }

        protected override void OnItemTooltip(int id)
        {
            if (!_canTooltip) return;

            var m = WeaponModsManager.Instance().Mods[id];
            modButtons[id].GetComponent<TooltipElement>().SetTooltipText(
                string.Format(LocalizManager.Instance.GetLocalizedValue(LocalizManager.NEXT_LEVEL_MOD_COST), m.NextLevelCost));
        }

        protected override void OnPressReset()
        {
            // Refunds every level bought, then redraws so the buttons and the money show the
            // zeroed levels.
            WeaponModsManager.Instance().ResetData(true);
            UpdateView();
        }
    }
}
