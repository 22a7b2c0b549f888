/*
 * Drives the title screen. StateEnter resets weapons, marks the game as starting and runs Init,
 * which shows the start and exit buttons and fades in the title. Begin, bound to the start button,
 * fades the title out and finishes the state with code 0, while Exit quits the application. The
 * movie-title variants play a looping MovieTexture in place of the static title and stop it when
 * finishing. In the init coroutines, fadeOutTime serves as the length of both the fade-in and the
 * fade-out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace RenleTra
{	
	public class StartGameState : GameState
	{
		public GameObject titleScreen;
		public GameObject BtnStart;
		public GameObject BtnExit;
		public float fadeInTime;
		public float fadeOutTime;
		public GameObject nextScreen;
		public Image titleImage;
		public RawImage movieTitleImage;
		
		public void Exit()
		{
			Application.Quit();
		}

		IEnumerator Finish()
		{
			BtnStart.SetActive(false);
			BtnExit.SetActive(false);
			// When fadeOutTime is zero, the sprite fade is skipped and the cross-fade and wait
			// below complete immediately.
			if(fadeOutTime > 0)
				yield return StartCoroutine(CommonFuncs.FadeOutSpriteRender(titleScreen, fadeOutTime));
			CommonFuncs.CrossFadeAlphaImages (titleImage, 1.0f, 0f, fadeOutTime);
			// The wait matches the cross-fade duration, so the image is hidden only once it is
			// fully transparent.
			yield return new WaitForSeconds (fadeOutTime);
			titleImage.gameObject.SetActive (false);
			StateFinish (0, string.Empty);
		}

		IEnumerator FinishMovieTitle()
		{
			var mt = (movieTitleImage.texture as MovieTexture);
			if (fadeOutTime > 0)
				yield return StartCoroutine (CommonFuncs.FadeInOutRender (movieTitleImage.gameObject, fadeOutTime, 1f, 0f));
			yield return new WaitForSeconds (fadeOutTime);
			titleImage.gameObject.SetActive (false);
			// The movie is stopped only after its fade-out and wait, so it keeps playing while it
			// fades.
			mt.Stop ();
			movieTitleImage.gameObject.SetActive (false);
			BtnStart.SetActive(false);
			BtnExit.SetActive(false);
			StateFinish (0, string.Empty);
		}

		IEnumerator FinishWithoutFade()
		{
			yield return new WaitForSeconds (fadeOutTime);
			titleImage.gameObject.SetActive (false);
			BtnStart.SetActive(false);
			BtnExit.SetActive(false);
			StateFinish (0, string.Empty);
		}
		
		IEnumerator Init()
		{
			BtnStart.SetActive(true);
			BtnExit.SetActive(true);
			titleImage.gameObject.SetActive(true);
			if (fadeOutTime > 0)
				yield return StartCoroutine (CommonFuncs.FadeInSpriteRender (titleScreen, fadeOutTime));
			// After any sprite fade, Init waits another fadeOutTime before it ends.
			yield return new WaitForSeconds (fadeOutTime);
		}

		IEnumerator InitMovieTitle()
		{
			BtnStart.SetActive(true);
			BtnExit.SetActive(true);
			titleImage.gameObject.SetActive(true);
			movieTitleImage.gameObject.SetActive (true);
			var mt = (movieTitleImage.texture as MovieTexture);
			// The title movie loops until FinishMovieTitle stops it.
			mt.loop = true;
			mt.Play();
			if (fadeOutTime > 0)
				yield return StartCoroutine (CommonFuncs.FadeInOutRender (movieTitleImage.gameObject, fadeOutTime, 0f, 1f));
			yield return new WaitForSeconds (fadeOutTime);
		}

		IEnumerator InitMovieTitleWithoutFade()
		{
			BtnStart.SetActive(true);
			BtnExit.SetActive(true);
			titleImage.gameObject.SetActive(true);
			movieTitleImage.gameObject.SetActive (true);
			var mt = (movieTitleImage.texture as MovieTexture);
			mt.loop = true;
			mt.Play();
			yield return new WaitForSeconds (fadeOutTime);
			yield break;
		}

		public void Begin()
		{
			Singleton<GameSettings>.Instance.SetGameStatus (GameStatus.START_GAME);
			StartCoroutine (Finish());
		}

		IEnumerator FadeInTitleImage()
		{
			CommonFuncs.CrossFadeAlphaImages (titleImage, 0f, 1f, fadeInTime);
			yield return new WaitForSeconds (fadeInTime);
		}
		
		public override void StateEnter ()
		{
			base.StateEnter ();
			DualWieldController.ResetWeapons();
			Singleton<GameSettings>.Instance.SetGameStatus (GameStatus.START_GAME);
			StartCoroutine(Init ());
		}
	}
}
