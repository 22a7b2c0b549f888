/*
 * Talents screen on top of UpgradePanelUI. Init calls Open, which hooks the buttons up once and
 * then calls UpdateView. UpdateView draws each button from the TalentsManager2 talent at the same
 * index, along with the free points and the next point level. Learning a level and resetting both
 * go through TalentsManager2 and then redraw the screen.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
    /// <summary>
    /// Talents screen: one button per TalentsData2 talent (same order) learns its next level for a
    /// point; shows the free points and the level of the next point; reset and confirm buttons.
    /// </summary>
    public class TalentsPanelUI2 : UpgradePanelUI
    {
        public Button[] talentButtons;
        public Text pointsText;
        public Text nextPointsText;

        protected override Button[] ItemButtons
        {
            get { return talentButtons; }
        }

        public void Init(float fadeTime, bool canTooltip)
        {
            Open(fadeTime, canTooltip);
        }

        protected override void UpdateView()
        {
            var tm = TalentsManager2.Instance();
            var talents = tm.Talents;
            // Button i shows Talents[i], so Talents must hold at least as many entries as
            // talentButtons.
            for (int i = 0; i < talentButtons.Length; i++)
            {
                var t = talents[i];
                var shown = t.GetCurTalentLevel();
                // A talent with no bought level shows its next level instead.
                if (shown == null)
                    shown = t.GetNextTalentLevel();
                if (shown != null)
                {
                    talentButtons[i].image.sprite = shown.talentImage;
                    talentButtons[i].image.color = shown.imgColor;
                    // The count is the bought level plus one, so an unbought talent at -1 with
                    // three levels reads "0/3".
                    talentButtons[i].GetComponentInChildren<Text>().text =
                        string.Format("{0} {1}/{2}", shown.TalentName, t.GetCurLevel() + 1, t.levels.Length);
                }
                talentButtons[i].interactable = tm.CanLearn(t);
            }

            var loc = LocalizManager.Instance;
            pointsText.text = string.Format(loc.GetLocalizedValue(LocalizManager.POINTS_TALENTS), tm.GetFreePoints());
            int next = tm.GetNextPointsLevel();
            // A -1 from GetNextPointsLevel means no later level gives a point, so the text is left
            // blank.
            nextPointsText.text = next < 0 ? string.Empty : string.Format(loc.GetLocalizedValue(LocalizManager.NEXT_TALENT_POINTS_LEVEL), next);
        }

        protected override void OnPressItem(int id)
        {
            if (TalentsManager2.Instance().LearnTalent(TalentsManager2.Instance().Talents[id]))
                UpdateView();
        }

        protected override void OnItemTooltip(int id)
        {
            if (!_canTooltip) return;

            var t = TalentsManager2.Instance().Talents[id];
            // The tooltip describes the level a press would buy and falls back to the current
            // level when there is no next one.
            var level = t.GetNextTalentLevel();
            if (level == null)
                level = t.GetCurTalentLevel();
            if (level != null)
                talentButtons[id].GetComponent<TooltipElement>().SetTooltipText(level.Description);
        }

        protected override void OnPressReset()
        {
            TalentsManager2.Instance().ResetData();
            UpdateView();
        }
    }
}
