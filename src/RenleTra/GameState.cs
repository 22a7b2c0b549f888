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

		public virtual void StateEnter()
		{
		}

		public virtual void StateExit()
		{
		}

		/// <summary>
		/// code -1 goes back to the previous state, any other code on to the next one (every state
		/// passes an empty name). The machine switches on its next Update.
		/// </summary>
		public void StateFinish(int code, string nextState)
		{
			finished = true;
			finishCode = code;
		}
	}
}
