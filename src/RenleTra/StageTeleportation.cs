using UnityEngine;

namespace RenleTra
{
	//Telports hero to stage from room
	public class StageTeleportation : GameState 
	{
		/// <summary>
		/// Finishes on the same frame it is entered.
		/// </summary>
		public override void StateEnter ()
		{
			GameManager.instance.StageTeleport();
			StateFinish(0, string.Empty);
		}
	}
}
