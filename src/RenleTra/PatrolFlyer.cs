/*
 * Flies an object around one of GameManager's patrol routes, chosen by patrolRouteId. Start waits
 * 0.3 s before fetching the route and the hero, and nothing flies until the hero transform is
 * known. On every step, CheckPoint decides whether the current point was reached or passed. It
 * then picks the next point in order, at random within searchRadius, or at random from the whole
 * route. The flyer turns toward that point and moves to it. ADD_FORCE pushes the Rigidbody2D in
 * FixedUpdate, and MOVE_TOWARDS moves the transform in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace RenleTra
{
	public class PatrolFlyer : MonoBehaviour
	{
		public enum RouteType
		{
			NORMAL,
			RANDOM_IN_RADIUS,
			FULL_RANDOM
		}

		public enum MoveType
		{
			ADD_FORCE,
			MOVE_TOWARDS
		}
		public int patrolRouteId;
		public MoveType moveType;
		public RouteType routeType;

		PatrolRoute patrolRoute;
		
		public float speed=20.0f;
		public float rotateDamping=3.0f;
		public float nearRadius = 1.5f;
		public float pointRadius = 0.5f;
		public float searchRadius = 10.0f;

		Transform _tr;
		int pointIndex;
		bool _run=false;
		float _lastDist=1000;

		
		/// <summary>
		/// Distance covered in one physics step, e.g. speed 20 with a 0.02 s step gives 0.4.
		/// CheckPoint uses it as the overshoot tolerance.
		/// </summary>
		public float DistPerFrame()
		{
			return speed*Time.fixedDeltaTime;
		}

		void FindRoute()
		{
			if(patrolRouteId>=GameManager.instance.patrolRouts.Length)
			{
				Debug.LogErrorFormat("Error patrolRouteId in " + name);
			}

			patrolRoute=GameManager.instance.patrolRouts[patrolRouteId];
		}

		void Awake()
		{
			_tr=transform;
			// The candidate list is created only for the two random route types, which are the
			// only ones that use it.
			if(routeType==RouteType.RANDOM_IN_RADIUS || routeType==RouteType.FULL_RANDOM)
			{
				_searchList=new System.Collections.Generic.List<int>();
			}
		}

		Transform _player;

		IEnumerator Start ()
		{
			yield return new WaitForSeconds(0.3f);

			FindRoute ();
			_player = GameManager.instance.hero.transform;
		}

		void FixedUpdate()
		{
			if(moveType==MoveType.ADD_FORCE)
			{
				if(_run && _player!=null)
				{
					Fly();
				}
			}
		}
		void Fly()
		{
			CheckPoint();

			LookAt(patrolRoute.patrolPoints[pointIndex].position);
			MoveTo(patrolRoute.patrolPoints[pointIndex].position);
		}
		
		void Update ()
		{
			if(moveType==MoveType.MOVE_TOWARDS)
			{
				if(_run && _player!=null)
				{
					Fly();
				}
			}
		}

		void OnEnable () {
			_run=true;
		}

		void SearchNormal()
		{
			pointIndex++;

			if(pointIndex>=patrolRoute.patrolPoints.Count)
			{
				pointIndex=0;
			}
		}

		/// <summary>
		/// Candidates are points within searchRadius, leaving out the current and the previous
		/// point. One is chosen at random, and the current point becomes the previous. With no
		/// candidate, the next index in order is taken.
		/// </summary>
		void SearchInRadius()
		{
			_searchList.Clear();

			for(int i=0;i<patrolRoute.patrolPoints.Count;i++)
			{
				if(i==pointIndex)
					continue;

				if(i==_lastPoint)
					continue;

				float dist= (patrolRoute.patrolPoints[i].position-_tr.position).magnitude;
				if(dist<=searchRadius)
				{
					_searchList.Add(i);
				}
			}

			if(_searchList.Count==0)
			{
				pointIndex++;
			}
			else
			{
				int rndIdx=UnityEngine.Random.Range(0,_searchList.Count);
				_lastPoint=pointIndex;
				pointIndex=_searchList[rndIdx];
			}

			if(pointIndex>=patrolRoute.patrolPoints.Count)
			{
				pointIndex=0;

				// If the wrap would land on point 0, which was just left, point 1 is taken
				// instead when the route has one.
				if(_lastPoint==0 && patrolRoute.patrolPoints.Count>1)
					pointIndex=1;
			}

		}

		/// <summary>
		/// Works like SearchInRadius, but any point except the current and previous qualifies. On a
		/// two-point route both may be excluded, so the next index in order is used.
		/// </summary>
		void SearchFullRandom()
		{
			_searchList.Clear();
			
			for(int i=0;i<patrolRoute.patrolPoints.Count;i++)
			{
				if(i==pointIndex)
					continue;
				
				if(i==_lastPoint)
					continue;
				
				_searchList.Add(i);
			}
			
			if(_searchList.Count==0)
			{
				pointIndex++;
			}
			else
			{
				int rndIdx=UnityEngine.Random.Range(0,_searchList.Count);
				_lastPoint=pointIndex;
				pointIndex=_searchList[rndIdx];
			}
			
			if(pointIndex>=patrolRoute.patrolPoints.Count)
			{
				pointIndex=0;
			}
			
		}

		void CheckPoint()
		{
			Vector3 toPoint= patrolRoute.patrolPoints[pointIndex].position-_tr.position;
			float dist=toPoint.magnitude;
			// Over means the distance grew by more than one step of travel, so the point was
			// passed. E.g. last 3.0, now 3.5, step 0.4: 3.5 > 3.4 counts as reached.
			bool over=dist>_lastDist+DistPerFrame();
			_lastDist=dist;

			if(dist<=pointRadius || over)
			{
				switch(routeType)
				{
				case PatrolFlyer.RouteType.NORMAL:
					SearchNormal();
					break;
				case PatrolFlyer.RouteType.RANDOM_IN_RADIUS:
					SearchInRadius();
					break;
				case PatrolFlyer.RouteType.FULL_RANDOM:
					SearchFullRandom();
					break;
				}

				// Reset high so that the first comparison against the new point cannot read as an
				// overshoot.
				_lastDist=1000;
			}
		}

		List<int> _searchList;
		int _lastPoint;

		/// <summary>
		/// ADD_FORCE pushes with a constant magnitude of speed along the unit direction.
		/// MOVE_TOWARDS moves at most speed*deltaTime per frame and never passes the target.
		/// </summary>
		public virtual void MoveTo(Vector3 target)
		{
			if(moveType==MoveType.ADD_FORCE)
			{
				Vector3 dir=target-_tr.position;
				dir.Normalize();
				GetComponent<Rigidbody2D>().AddForce(dir*speed);
			}
			else
			{
				transform.position = Vector3.MoveTowards(_tr.position, target, Time.deltaTime*speed);
			}

		}

		/// <summary>
		/// Turns the transform's x axis toward the point, covering Time.deltaTime*rotateDamping of
		/// the remaining rotation on each call.
		/// </summary>
		public virtual void LookAt(Vector3 nextPos)
		{
			Vector3 dir=nextPos-_tr.position;
			float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			Quaternion target = Quaternion.AngleAxis(angle, Vector3.forward);
			_tr.rotation = Quaternion.Slerp(_tr.rotation,  target, Time.deltaTime * rotateDamping);
		}

		private void OnDrawGizmos()
		{
			if(gameObject==null || _tr==null || patrolRoute==null)return;

			Gizmos.color = Color.green;
			Gizmos.DrawWireSphere(_tr.position, searchRadius);

			Gizmos.DrawSphere(patrolRoute.patrolPoints[pointIndex].position,0.4f);
		}
	}

}
