/*
 * Game state that freezes the hero and camera, shows the talents panel with a fade-in after
 * popupDelay, and waits for the panel's confirm callback. Once fadeInTime has passed since the
 * state began, a confirm restores time scale and reports the total talents to the stats manager.
 * It then fades the panel out and unpauses unless SetNotUnPause was called. After fadeOutTime it
 * re-enables the hero and camera, hides the popup and finishes the state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RenleTra
{
	public class TutorStateTalents : GameState 
	{
		public float popupDelay = 1.0f;

		Canvas popupCanvas;
		UnityEngine.UI.Image popupImage;

		public float fadeInTime = 0.5f;
		public float fadeOutTime = 0.5f;
		HeroController hc;
		HeroHealth hh;

		[HideInInspector]
		public bool hideResetButton;

		float _startTime;

		APCamera apcamera;

		/// <summary>
		/// Cleared by SetNotUnPause for a single confirm; OnPressConfirm sets it back to true each
		/// time.
		/// </summary>
		private bool canunpause = true;

		void Awake ()
		{
			apcamera = Camera.main.GetComponent<APCamera>();
			
		}

		System.Collections.IEnumerator ShowTalents()
		{
			apcamera.CameraStop();

			// The animator is stopped and the controller and health components are disabled until
			// Finish re-enables them.
			hc.SetAnimatorSpeed(0);
			hc.enabled = false;
			hh.enabled = false;

			yield return new WaitForSeconds(popupDelay);

			InitPopup();

			TalentsPanelUI2 panel = popupImage.gameObject.GetComponent<TalentsPanelUI2>();
			panel.Init(fadeInTime + 1, false);
			panel.onPressConfirm = OnPressConfirm;

			if (hideResetButton)
			{
				panel.resetButton.gameObject.SetActive(false);
				panel.CenterConfirmButton();
			}

			CommonFuncs.CrossFadeAlphaImages(popupImage, 0, 1, fadeInTime);

			yield return new WaitForSeconds(fadeInTime);
		}

		void InitPopup()
		{
			popupCanvas = BonusCanvasManager.instance.Canvas;
			popupImage = BonusCanvasManager.instance.TalenstPanel;

			popupCanvas.gameObject.SetActive(true);
			popupImage.gameObject.SetActive(true);
		}

		public override void StateEnter ()
		{
			base.StateEnter();

			_startTime = Time.time;
			hc = GameManager.instance.GetHeroController();
			hh = GameManager.instance.GetHeroHealth();
			StartCoroutine(ShowTalents());
		}

		public void SetNotUnPause()
		{
			canunpause = false;
		}
		
		void OnPressConfirm()
		{
			// Measured from StateEnter, not from when the popup appears: with popupDelay 1 and
			// fadeInTime 0.5, the panel already accepts input when it shows.
			if (Time.time - _startTime < fadeInTime)
				return;

			Time.timeScale = 1;
			Singleton<FenvoLio.SOAStatsAchivesManager>.Instance.OnGameStateChange(FenvoLio.SOAStatsAchivesManager.EGameState.k_EGameTalents, TalentsManager2.Instance().TotalTalents());

			CommonFuncs.CrossFadeAlphaImages(popupImage, 1, 0, fadeOutTime);

			// Finish runs by name after the fade-out, so the state ends only once the panel has
			// faded.
			Invoke("Finish", fadeOutTime);

			if (canunpause)
			{
				UnityEngine.Debug.Log("OnPressConfirm set pause false");

				Singleton<GameSettings>.Instance.SetPause(false);
			}

			canunpause = true;
		}

		void Finish()
		{
			// Unlike the mods state, this ends without calling GameManager.PauseGame.
			if (hc != null)
			{
				hc.enabled = true;
				hh.enabled = true;
			}

			apcamera.CameraStart();

			popupImage.gameObject.SetActive(false);
			popupCanvas.gameObject.SetActive(false);
			StateFinish(0, string.Empty);
		}
	}
}
