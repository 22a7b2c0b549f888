/*
 * On init, resets game settings and destroys any leftover object named HeroData.
 */
using UnityEngine;


namespace RenleTra
{
	public class StartGameFSM : BaseFSM {
		public override void Init()
		{
			Singleton<GameSettings>.Instance.Reset ();
			GameObject heroData = GameObject.Find ("HeroData");
			if (heroData != null)
				Destroy (heroData);
		}
	}
}
