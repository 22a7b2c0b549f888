using System.Collections.Generic;
using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// Runs its states in turn: enters the first on Start, and when the current one finishes exits
	/// it and enters the next in the list (the previous for -1).
	/// </summary>
	public class BaseFSM : MonoBehaviour
	{
		public List<GameState> states = new List<GameState>();
		GameState _current;

		public virtual void Init()
		{
		}

		void Start()
		{
			Init();
			if (states.Count > 0)
				Enter(states[0]);
		}

		void Enter(GameState state)
		{
			_current = state;
			state.finished = false;
			state.gameObject.SetActive(true);
			state.StateEnter();
		}

		public virtual void Update()
		{
			if (_current == null || !_current.finished)
				return;

			GameState done = _current;
			int i = states.IndexOf(done) + (done.finishCode == -1 ? -1 : 1);
			GameState next = i >= 0 && i < states.Count ? states[i] : null;

			_current = null;
			done.StateExit();
			done.gameObject.SetActive(false);
			if (next != null)
				Enter(next);
		}
	}
}
