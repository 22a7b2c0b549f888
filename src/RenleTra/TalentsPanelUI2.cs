using System;
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    /// <summary>
    /// Talents screen: one button per TalentsData2 talent (same order) learns its next level for a
    /// point; shows the free points and the level of the next point; reset and confirm buttons.
    /// </summary>
    public class TalentsPanelUI2 : MonoBehaviour
    {
        public Button[] talentButtons;
        public Text pointsText;
        public Text nextPointsText;
        public Button confirmButton;
        public Button resetButton;

        public Action onPressConfirm;

        bool _canTooltip;
        bool _listened;

        /// <summary>Fills the screen and fades its items in over fadeTime (real time).</summary>
        public void Init(float fadeTime, bool canTooltip)
        {
            _canTooltip = canTooltip;
            if (!_listened)
            {
                _listened = true;
                for (int i = 0; i < talentButtons.Length; i++)
                {
                    int id = i;
                    talentButtons[i].onClick.AddListener(() => OnPressTalent(id));
                    var tooltip = talentButtons[i].GetComponent<TooltipElement>();
                    if (tooltip != null)
                    {
                        tooltip.elementId = i;
                        tooltip.onPointerEnter = OnTalentTooltip;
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
            var tm = TalentsManager2.Instance();
            var talents = tm.Talents;
            for (int i = 0; i < talentButtons.Length; i++)
            {
                var t = talents[i];
                var shown = t.GetCurTalentLevel() ?? t.GetNextTalentLevel();
                if (shown != null)
                {
                    talentButtons[i].image.sprite = shown.talentImage;
                    talentButtons[i].image.color = shown.imgColor;
                    talentButtons[i].GetComponentInChildren<Text>().text =
                        string.Format("{0} {1}/{2}", shown.TalentName, t.GetCurLevel() + 1, t.levels.Length);
                }
                talentButtons[i].interactable = tm.CanLearn(t);
            }

            var loc = LocalizManager.Instance;
            pointsText.text = string.Format(loc.GetLocalizedValue(LocalizManager.POINTS_TALENTS), tm.GetFreePoints());
            int next = tm.GetNextPointsLevel();
            nextPointsText.text = next < 0 ? string.Empty : string.Format(loc.GetLocalizedValue(LocalizManager.NEXT_TALENT_POINTS_LEVEL), next);
        }

        void OnPressTalent(int id)
        {
            if (TalentsManager2.Instance().LearnTalent(TalentsManager2.Instance().Talents[id]))
                UpdateView();
        }

        void OnTalentTooltip(int id)
        {
            if (!_canTooltip) return;

            var t = TalentsManager2.Instance().Talents[id];
            var level = t.GetNextTalentLevel() ?? t.GetCurTalentLevel();
            if (level != null)
                talentButtons[id].GetComponent<TooltipElement>().SetTooltipText(level.Description);
        }

        void OnPressReset()
        {
            TalentsManager2.Instance().ResetData();
            UpdateView();
        }

        void OnPressConfirm()
        {
            if (onPressConfirm != null)
                onPressConfirm();
        }
    }
}
