using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace RenleTra
{
	/// <summary>
	/// Call some actions after start and specified time
	/// </summary>
	public class DelayedActions : MonoBehaviour 
	{
		public float startDelay;

		public UnityEvent actions;

		IEnumerator Run()
		{
			yield return new WaitForSeconds(startDelay);

			actions.Invoke();
		}

		/// <summary>
		/// Each enable restarts the countdown. Disabling before startDelay cancels the actions.
		/// </summary>
		void OnEnable () {
			StartCoroutine(Run());
		}
	
		void OnDisable()
		{
			StopAllCoroutines();
		}
	}
}
