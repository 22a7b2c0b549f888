/*
 * A turret that invokes its after-death events before the normal death handling.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using RenleTra;

namespace RenleTra{
	public class Generator : Turret {
		public UnityEvent eventsAfterDeath;
		float _deadTime;

		public override void OnDead(){
			// Repeated death calls within one second are ignored, so the events fire once per
			// death.
			if(Time.time - _deadTime < 1f){
				return;
			}
			_deadTime = Time.time;

			eventsAfterDeath.Invoke();
			base.OnDead();
		}

		override protected IEnumerator Start () {
			yield return StartCoroutine(base.Start());
		}
	}
}
