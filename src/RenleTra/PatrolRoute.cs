using System.Collections.Generic;
using UnityEngine;

namespace RenleTra
{
	/// <summary>
	/// A route of patrol points, driven in list order (or back and forth with pingPong); keeps the
	/// objects that patrol it.
	/// </summary>
	public class PatrolRoute : MonoBehaviour
	{
		public int routeId;
		public bool pingPong;
		public List<Transform> patrolPoints = new List<Transform>();

		List<GameObject> _patrollers = new List<GameObject>();

		public void Register(GameObject patroller)
		{
			if(!_patrollers.Contains(patroller))
				_patrollers.Add(patroller);
		}

		public void UnRegister(GameObject patroller)
		{
			_patrollers.Remove(patroller);
		}

		/// <summary>
		/// Index of the patrol point nearest to pos (0 for an empty route).
		/// </summary>
		public int GetClosestPatrolPoint(Vector3 pos)
		{
			int closest = 0;
			float best = float.MaxValue;
			for(int i = 0; i < patrolPoints.Count; i++)
			{
				float d = (patrolPoints[i].position - pos).sqrMagnitude;
				if(d < best)
				{
					best = d;
					closest = i;
				}
			}
			return closest;
		}
	}
}
