/*
 * Runs the stage-selection screen. A stage button hides tooltips and the panel, stores the chosen
 * stage id and finishes with code 0, while back input or the back button finishes with -1. On
 * hardcore difficulty the panel stays hidden and StateEnter finishes at once with code 1, skipping
 * selection. Resetting progress clears saves and re-initialises the level list found on the
 * panel's canvas.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RenleTra
{
	public class SelectStage : GameState
	{
		public GameObject stagePanel;
		public bool useStageButtonId = false;

		private void Awake ()
		{
			
		}

		public void PressStageButton(int number)
		{
			GameManager.instance.HideTooltips ();
			stagePanel.SetActive (false);
			StageManager.SetCurrentStageId(number);
			StateFinish(0, string.Empty);
		}

		public void PressStageButton2(StageButton sb)
		{
			GameManager.instance.HideTooltips ();
			stagePanel.SetActive (false);
			StageManager.SetCurrentStageId(sb.id);
			StateFinish(0, string.Empty);
		}
		
		private void Finish0()
		{
			StateFinish (0, string.Empty);
		}
		
		private void Back()
		{
			GameManager.instance.HideTooltips ();
			stagePanel.SetActive (false);
			StateFinish (-1, string.Empty);
		}

		public void PressBackButton()
		{
			Back ();
		}

		public void ResetProgressButton()
		{
			SavesManager.Reset ();
			var im = stagePanel.GetComponent<Image> ();
			// The level list component is looked up on the canvas that holds the stage panel's
			// image.
			GameLevelsV2 gl = im.canvas.GetComponent<GameLevelsV2> ();
			gl.Init ();
		}

		private void Update () {
			if(Singleton<JoystickManager>.Instance.CheckPressBack ())
				Back();
		}
		
		public override void StateEnter()
		{
			base.StateEnter ();
			GameManager.instance.HideTooltips ();
			if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.HARDCORE) {
				stagePanel.SetActive (false);
				StateFinish (1, string.Empty);
			}
		}

		void OnEnable()
		{
			if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.HARDCORE)
				return;
			stagePanel.SetActive (true);
		}
	}
}
