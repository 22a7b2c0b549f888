/*
 * Predicts where the hero will be: after one second it samples GameManager's hero every 0.2 s and
 * stores position plus velocity times dist, drawn as a red gizmo line.
 */
using UnityEngine;
using System.Collections;

namespace RenleTra
{

	public class TestAdvancedShoot : MonoBehaviour {

		GameObject hero;
		Vector3 calcPos;
		public float dist = 2f;
		// Use this for initialization
		IEnumerator Start () {

			yield return new WaitForSeconds(1);
			hero = GameManager.instance.hero;
			while (true) {
				Vector2 pos = hero.transform.position;
				calcPos =  pos + hero.GetComponent<Rigidbody2D> ().velocity * dist;
				yield return new WaitForSeconds(0.2f);
			}


		}
	
		// Update is called once per frame
		void Update () {
		
		}

		public void OnDrawGizmos()
		{
			if (hero != null) {
				Gizmos.color = Color.red;
				Gizmos.DrawLine(hero.transform.position, calcPos);
			}

		}
	}

}
