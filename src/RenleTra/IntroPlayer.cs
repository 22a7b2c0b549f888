/*
 * Plays an intro audio clip when enabled, then hands off to the current stage. LoadLevel runs
 * either after the clip's length has elapsed or as soon as a skip input arrives. It fades out the
 * music, finishes the state with code 0 and teleports to the current stage. OnEnable bypasses the
 * intro completely when a stage id above zero is already set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
	public class IntroPlayer : GameState
	{
		public GameObject mainmenuAnim;
		public GameObject intro;
		public GameObject loadingImage;
		public float fadeOutTime = 2.0f;
		public string startScene = "GlobalMap";
		private bool _canSkip = true;

		/// <summary>
		/// Skipping is checked every frame until LoadLevel starts; a skip press stops
		/// PlayIntro and starts LoadLevel in its place, so the stage teleport happens once.
		/// </summary>
		private void Update () {
			if (!_canSkip)
				return;

			if (Input.GetButtonUp (JoystickManager.pauseButtonName) ||
				Input.GetKeyDown ("space") || Input.GetKeyDown (KeyCode.KeypadEnter) ||
				Input.GetKeyDown ("enter") || Input.GetKeyDown(KeyCode.Return) ||
				Input.GetMouseButtonDown(0))
				Skip ();
		}

		private IEnumerator PlayIntro() 
		{
			_canSkip = true;
			intro.gameObject.GetComponent<AudioSource>().Play();
			yield return new WaitForSeconds (intro.gameObject.GetComponent<AudioSource>().clip.length);
			yield return StartCoroutine (LoadLevel ());
		}

		private IEnumerator LoadLevel()
		{
			// Clearing _canSkip first stops Update from calling Skip during the one-frame yield
			// below, which would restart LoadLevel.
			_canSkip = false;
			Singleton<GameSettings>.Instance.StopCurrentMusic(fadeOutTime);
			// Yielding one frame lets the music fade begin before the state finishes and the
			// teleport starts.
			yield return 0;
			StateFinish(0, string.Empty);
			Singleton<GameSettings>.Instance.OnLeaveScene.Invoke (0);
			GameManager.instance.StageTeleport (StageManager.CurrentStageId, false, false, false);
		}

		private void Skip()
		{
			StopAllCoroutines ();
			StartCoroutine (LoadLevel ());
		}

		void OnEnable()
		{
			if (mainmenuAnim != null)
				mainmenuAnim.SetActive (false);
			var stageId = StageManager.CurrentStageId;
			if (stageId > 0) {
				Skip ();
				return;
			}
			loadingImage.SetActive (false);
			intro.SetActive (true);

			StartCoroutine (PlayIntro ());
		}
	}
}
