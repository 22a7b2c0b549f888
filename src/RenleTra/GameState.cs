using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// A step of a BaseFSM. It sits on its own GameObject, which the machine activates while it is
	/// the current state; StateFinish tells the machine to go on.
	/// </summary>
	public class GameState : MonoBehaviour
	{
		internal bool finished;
		internal int finishCode;
		internal string nextStateName;

		public virtual void StateEnter()
		{
		}

		public virtual void StateExit()
		{
		}

		/// <summary>
		/// code -1 goes back to the previous state, any other code on to the next one; a non-empty
		/// name picks the state of that name instead. The machine switches on its next Update.
		/// </summary>
		public void StateFinish(int code, string nextState)
		{
			finished = true;
			finishCode = code;
			nextStateName = nextState;
		}
	}
}
