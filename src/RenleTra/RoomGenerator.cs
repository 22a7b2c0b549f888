/*
 * On Awake, reads the bounds of its BoxCollider2D and then disables the collider; Generate is
 * empty. ObjRules describes placement of one prefab: a seed type of GRID, CIRCLE or POSITIONS with
 * parameters for each, plus quantity and rotation ranges.
 */
using UnityEngine;

namespace RenleTra
{
	public class RoomGenerator : MonoBehaviour {


	
		public ObjRules[] rules;
		


		void Generate () 
		{
		}

		void Init()
		{
			var coll = GetComponent<BoxCollider2D>();
			Bounds bounds = coll.bounds;
			coll.enabled = false;
		}
		
		void Awake () 
		{
		    Init();
		}

		[System.Serializable]
		public class ObjRules
		{

			public enum SeedType
			{
				GRID,
				CIRCLE,
				POSITIONS
			}


			public GameObject prefab;
			public SeedType seedType;

			//grid
			public Vector2 grid;
			public float gridCellRadius;

			//circle 
			public float circleCenter;
			public float circleRadius;

			//positions
			public Transform[] positions;

			//quantity
			public Vector2 quantityRange;

			//randomize params
			public Vector2 rotationRange;

		}
	}

}
