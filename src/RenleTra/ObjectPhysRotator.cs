/*
 * Gives the 2D rigidbody one random spin at start, between Torques.x and Torques.y, with either
 * direction equally likely.
 */
using UnityEngine;

namespace RenleTra
{
	public class ObjectPhysRotator : MonoBehaviour
	{
		public Vector2 Torques;
		
		void Start()
		{
			float coeff = 1.0f;
			
			if(Random.Range(0, 100) < 50) 
			{
				coeff = -1.0f;
			}
			
			gameObject.GetComponent<Rigidbody2D>().AddTorque(Random.Range(Torques.x * coeff, Torques.y * coeff));
		}
	}
}
