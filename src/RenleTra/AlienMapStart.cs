/*
 * GameState that finishes as soon as it is entered: StateFinish(0, empty) follows the base
 * StateEnter.
 */
using UnityEngine;

namespace RenleTra
{
	public class AlienMapStart :  GameState 
	{

		public AlienMapStart()
		{

		}

		public override void StateEnter()
		{
			base.StateEnter();
			StateFinish (0, string.Empty);
		}

		public override void StateExit()
		{
			base.StateExit();

		}

	}
}
