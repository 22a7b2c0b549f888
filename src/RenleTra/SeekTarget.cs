/*
 * Steers a Rigidbody2D toward playerGO each physics step with an arrive rule: force is desired
 * velocity minus current velocity, clamped to MAX_MOVE_DISTANCE times the step, and the object
 * then turns to face the target. Debug rays show force in blue and velocity in yellow.
 */
using UnityEngine;

namespace RenleTra
{
public class SeekTarget : MonoBehaviour {

		public GameObject playerGO;

		public const float MAX_MOVE_DISTANCE= 500f;
		public const float DECELERATION_FACTOR = 0.6f;
		// Use this for initialization
		public void Start ()
		{
		    
		}
		
		void FixedUpdate ()
		{

			// Inside FixedUpdate deltaTime is the fixed step, so at 0.02 s the force cap is 500 ×
			// 0.02 = 10.
			float moveDistance = MAX_MOVE_DISTANCE * Time.deltaTime;

			Vector3 source = transform.position;
			Vector3 target = playerGO.transform.position;
			
			var force = Arrive(source, target);
			force = CommonFuncs.ClampMagnitude(force, moveDistance); //move on max moveDistance
			GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Force);

			CommonFuncs.SlerpLookAt2D(gameObject, playerGO.transform.position, 1.0f);


			CommonFuncs.DebugRay(transform.position, force, Color.blue);
			CommonFuncs.DebugRay(transform.position, GetComponent<Rigidbody2D>().velocity, Color.yellow);

		}

		private Vector3 Seek(Vector3 source, Vector3 target, float moveDistance)
		{
			var unit = Vector3.Normalize(target - source);
			var desiredVelocity = moveDistance * unit;

			return desiredVelocity - (Vector3)GetComponent<Rigidbody2D>().velocity;
		}

		private Vector3 Arrive(Vector3 source, Vector3 target)
		{
			var dist  = Vector3.Distance(source, target);
			// At the target the difference is zero and Normalize returns a zero vector, so desired
			// velocity is zero and the force only cancels current velocity.
			var unit = Vector3.Normalize(target - source);
			// Desired speed grows with distance and falls to zero on arrival: at 3 units it is 3 /
			// 0.6 = 5.
			var seconds = dist / DECELERATION_FACTOR;
			var desiredVelocity = seconds * unit; 

			return desiredVelocity - (Vector3)GetComponent<Rigidbody2D>().velocity;
		}

		public void EndRotate()
		{
		}
	}

}
