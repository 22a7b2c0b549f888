/*
 * Each frame rotates this object toward the target's position with the given damping, doing
 * nothing while the target is null.
 */
using UnityEngine;
using UnityEngine.Events;
using RenleTra;

namespace RenleTra{
	public class TurnToTarget:MonoBehaviour {
		public Transform target;
		public float rotateDamping = 30;

		void Update () {
			if(target != null){
				CommonFuncs.SlerpLookAt2D(gameObject, target.position, rotateDamping);
			}
		}
	}
}
