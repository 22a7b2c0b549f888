/*
 * On hardcore difficulty this stage freezes the hero, fades in a popup and finishes after the
 * continue button fades the popup out. On other difficulties it finishes at once. Both paths call
 * CheckEndGame before StateFinish.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace RenleTra
{
    public class TutorHardcoreSaluts : GameState
    {
        public Canvas popupCanvas;
        public Image popupImage;
        public float fadeInTime = 0.5f;
        public float fadeOutTime = 0.5f;

        public TutorHardcoreSaluts()
        {

        }

        public override void StateEnter()
        {
            base.StateEnter();
            if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.HARDCORE)
            {
                StartCoroutine(VictoryCutScene());
            }
            else
                Finish();

        }

        /// <summary>
        /// Stops the hero's controller, health, animation and damage effects, and disables every 2D
        /// collider under the hero. The time scale is set to 0 and back to 1 within this call, so
        /// it ends at normal speed.
        /// </summary>
        private void HeroGodMode()
        {
            Time.timeScale = 0f;
            HeroController hc = GameManager.instance.GetHeroController();
            HeroHealth hh = hc.GetComponent<HeroHealth>();

            hc.SetAnimatorSpeed(0f);

            hh.damageImage.gameObject.SetActive(false);
            hh.StopBlinks();

            hc.enabled = false;
            hh.enabled = false;

            Collider2D[] colliders = hc.transform.GetComponentsInChildren<Collider2D>();
            foreach (Collider2D col in colliders)
            {
                col.enabled = false;
            }

            Time.timeScale = 1f;
        }

        IEnumerator VictoryCutScene()
        {
            HeroGodMode();

            popupCanvas.gameObject.SetActive(true);
            popupImage.gameObject.SetActive(true);

            CommonFuncs.CrossFadeAlphaImages(popupImage, 0f, 1f, fadeInTime);

            yield return new WaitForSeconds(fadeInTime);
        }

        public void PressContinueButton()
        {
            // A press while the fade-out is already running changes nothing.
            if (IsInvoking("PopupOff"))
            {
                return;
            }
        	CommonFuncs.CrossFadeAlphaImages(popupImage,1f,0f,fadeOutTime);
            // Finishing is delayed by fadeOutTime, the same length that is passed to the fade.
            Invoke("PopupOff", fadeOutTime);
        }

        void PopupOff()
        {
            Finish();
        }

        void Finish()
        {
            GameManager.instance.CheckEndGame();

            StateFinish(0, string.Empty);
        }
    }
}
