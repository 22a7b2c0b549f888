/*
 * Shows a level-end popup that counts up the level's kills and the hero's dollars, then waits for
 * the continue button before the stage finishes. StateEnter resets the press guard and starts
 * Enter. Enter wires the popup from BonusCanvasManager, hides the close button, runs StartPopup to
 * completion and only then shows the button. PressContinueButton fades the image out and calls
 * PopupOff after fadeOutTime. PopupOff hides the popup, sets levelEndPressContinue and finishes
 * the stage.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace RenleTra
{
    public class BonusesGame : GameState
    {
        public float popupDelay = 1f;
        public float fadeInTime = 0.5f;
        public float fadeOutTime = 0.5f;
        public float delayBetweenStat = 0.5f;
        public int statsSound;

        private Canvas popupCanvas;
        private Image popupImage;
        private Text headerText, killsText, moneyText;
        private Button closeButton;

        private HeroController hc;
        private HeroHealth hh;

        private bool _pressing;

        public BonusesGame() 
        {
        }

        private void DeactivateHero()
        {
            hc = GameManager.instance.GetHeroController();
            hc.enabled = false;

            hh = hc.GetComponent<HeroHealth>();

            hc.SetAnimatorSpeed(0f);

            hh.damageImage.gameObject.SetActive(false);
            hh.StopBlinks();
            hh.enabled = false;
        }

        private void ActivateHero()
        {
            if (hc != null)
            {
                hc.enabled = true;
                hh.enabled = true;
            }
        }

        private void InitPopup()
        {
            popupCanvas = BonusCanvasManager.instance.Canvas;
            popupImage = BonusCanvasManager.instance.LevelEndScreen;
            headerText = BonusCanvasManager.instance.Le_Text01;
            killsText = BonusCanvasManager.instance.Le_Text02;
            moneyText = BonusCanvasManager.instance.Le_Text03;
            closeButton = BonusCanvasManager.instance.Le_CloseButton;

            // The stage enters more than once, so the listener of an earlier entry is removed
            // before it is added again; _pressing guards against a second click.
            closeButton.onClick.RemoveListener(PressContinueButton);
            closeButton.onClick.AddListener(PressContinueButton);

            popupCanvas.gameObject.SetActive(false);
            popupImage.gameObject.SetActive(false);
        }

        IEnumerator StartPopup()
        {
            yield return new WaitForSeconds(popupDelay);

            popupCanvas.gameObject.SetActive(true);
            popupImage.gameObject.SetActive(true);

            // The header gets the stage id plus one, so stage 0 is shown as 1.
            headerText.text = string.Format(Singleton<LocalizManager>.Instance.GetLocalizedValue("le_headerTxt"), StageManager.CurrentStageId + 1);
            killsText.text = string.Format(Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt02"), 0);
            moneyText.text = string.Format(Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt03"), 0);

            CommonFuncs.CrossFadeAlphaImages(popupImage, 0f, 1f, fadeInTime);

            var kills = GamerController.Statistics.GetTotalKills();

            // This is the step of the count-up: a frame is yielded only when i is a multiple of
            // it, which spreads the count over about 15 frames whatever the total. For example, 45
            // kills gives 3, so frames are yielded at 0, 3, …, 45, which is 16 frames. A total
            // below 15 divides to 0, which is forced to 1 so the modulo never divides by zero and
            // each number gets its own frame.
            var countAnimation = kills / 15;
            if (countAnimation == 0) countAnimation = 1;

            for (int i=0;i<=kills; i++)
            {
                killsText.text = string.Format(Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt02"), i);

                if (i % countAnimation == 0)
                    yield return null;
            }

            SoundManager.instance.PlaySelfSound(statsSound);

            yield return new WaitForSeconds(delayBetweenStat);


            // Dollars are rounded to a whole number so the same count-up loop can step through
            // them, with the step derived as for kills.
            var money = Mathf.RoundToInt(Singleton<GameSettings>.Instance.heroDollars);
            countAnimation = money / 15;
            if (countAnimation == 0) countAnimation = 1;

            for (int i = 0; i <= money; i++)
            {
                moneyText.text = string.Format(Singleton<LocalizManager>.Instance.GetLocalizedValue("le_txt03"), i);

                if (i % countAnimation == 0)
                    yield return null;
            }

            SoundManager.instance.PlaySelfSound(statsSound);

            yield return new WaitForSeconds(0.1f);
        }

        IEnumerator Enter()
        {
            InitPopup();
            closeButton.gameObject.SetActive(false);

            hc = GameManager.instance.GetHeroController();
            hh = hc.GetComponent<HeroHealth>();

            yield return StartCoroutine(StartPopup());
            yield return new WaitForSeconds(0f);
            // The close button appears only after the whole count-up and its sounds have finished,
            // so the popup cannot be closed mid-animation.
            closeButton.gameObject.SetActive(true);
        }

        public void PressContinueButton()
        {
            if (_pressing) return;
            _pressing = true;

            // Normal time scale is restored before PopupOff is scheduled, because Invoke counts
            // scaled time and would not fire at a zero scale.
            Time.timeScale = 1f;

            CommonFuncs.CrossFadeAlphaImages(popupImage, 1f, 0f, fadeOutTime);
            Invoke("PopupOff", fadeOutTime);
        }

        void PopupOff()
        {
            popupImage.gameObject.SetActive(false);
            popupCanvas.gameObject.SetActive(false);

            Singleton<GameSettings>.Instance.levelEndPressContinue = true;

            StateFinish(0, string.Empty);
        }

        public override void StateEnter()
        {
            base.StateEnter();
            // The guard is reset on each entry so that the button works again after an earlier
            // entry left it true.
            _pressing = false;
            StartCoroutine(Enter());
        }

        public override void StateExit()
        {
            base.StateExit();
        }
    }
}
