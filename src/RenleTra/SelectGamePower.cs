/*
 * Shows a difficulty-choice panel with a fade-in on state entry and finishes with a code for the
 * choice: 0 for normal, 1 for hardcore, -1 when the pause button backs out. Hardcore also resets
 * the current stage to 0 and clears talent data. The difficulty is set on the session at once,
 * while StateFinish waits for the panel's fade-out to end.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace RenleTra
{
	public class SelectGamePower : GameState
	{
		public GameObject powerPanel;
		public GameObject background;
		public float fadeInTime = 1.0f;
		public float fadeOutTime = 1.0f;

		public void Start()
		{
			
		}
		
		IEnumerator SetGameDifficulty(int code)
		{
			CommonFuncs.CrossFadeAlphaImages (powerPanel.GetComponent<Image>(), 1.0f, 0f, fadeOutTime);
			yield return new WaitForSeconds (fadeOutTime);
			powerPanel.SetActive (false);
			StateFinish (code, string.Empty);
		}
		
		IEnumerator Back()
		{
			powerPanel.SetActive (false);
			StateFinish (-1, string.Empty);
			yield return null;
		}

		private void Update () {
			if (Input.GetButtonUp (JoystickManager.pauseButtonName)) {
				StartCoroutine (Back ());
			}
		}
		
		public void Power01()
		{
			GamerController.Session.SetDifficulty (GameSettings.EGameDifficulty.NORMAL);
			StartCoroutine (SetGameDifficulty (0));
		}
		
		public void Power02()
		{
			GamerController.Session.SetDifficulty (GameSettings.EGameDifficulty.HARDCORE);
			StageManager.SetCurrentStageId(0);
			TalentsManager2.Instance ().ResetData ();
			StartCoroutine (SetGameDifficulty (1));
		}

		void OnEnable()
		{
			
		}

		IEnumerator FadeInPowerPanel()
		{
			// Zeroing the alpha instantly before activation keeps the panel from appearing fully
			// opaque for a frame before the fade-in starts.
			CommonFuncs.CrossFadeAlphaImages (powerPanel.GetComponent<Image>(), 0f, 0f, 0f);
			powerPanel.SetActive (true);
			CommonFuncs.CrossFadeAlphaImages (powerPanel.GetComponent<Image>(), 0f, 1f, fadeInTime);
			yield return new WaitForSeconds (fadeInTime);
		}
		
		public override void StateEnter()
		{
			base.StateEnter ();
			StartCoroutine (FadeInPowerPanel());
		}
	}
}
