/*
 * Every frame casts a diagonal line through the object's position and tests whether each hit
 * collider's bounds contain that position; the inside branch is empty.
 */
using UnityEngine;

namespace RenleTra
{
	public class TestEdgeCollider : MonoBehaviour {

		public float dist = 0.1f;

		// Use this for initialization
		void Start () {
		
		}

		void Test()
		{
			var distance =dist;
			var posPlayerX =transform.position.x;
			var posPlayerY	=transform.position.y;

			// With dist 0.1 at (0,0) the line runs from (-0.1,-0.1) to (0.1,0.1).
			var hits = Physics2D.LinecastAll( new Vector2(posPlayerX-distance, posPlayerY-distance),
					new Vector2(posPlayerX+distance, posPlayerY+ distance));

			foreach(var hit in hits)
			{
				var collider = hit.collider;
				if (collider.bounds.Contains(new Vector3(posPlayerX, posPlayerY)))
				{
					//coord inside collider
				}
			}
		}

		// Update is called once per frame
		void Update () 
		{
			  
			Test ();
		}
	}

}
