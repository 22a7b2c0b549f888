/*
 * Game state that saves talents on entry. When the close-pause confirmation setting is on, it then
 * fully unpauses; otherwise it only updates the panel, with time scale set to a tiny nonzero value
 * so the game stays almost frozen.
 */
using UnityEngine;

namespace RenleTra
{
	public class unpauseState : GameState 
	{
		public override void StateEnter ()
		{
			base.StateEnter();
			Debug.Log("unpauseState StateEnter");
			SavesManager.SaveTalents();
			if (Singleton<GameSettings>.Instance.GlobalParams.comfirmClosePauseScreen)
			{
				GameManager.instance.UpdatePanel();
				Singleton<GameSettings>.Instance.SetPause(false);
				GameManager.instance.PauseGame(false, true, true);
			}
			else
			{
				Time.timeScale = 0.0001f;
				GameManager.instance.UpdatePanel();
			}
			
		}
	}
}
