/*
 * Drives a patrol car along a PatrolRoute with a state machine that runs every physics step. After
 * Init registers it with the route, the car picks the nearest patrol point. It then follows a path
 * from the inherited FindPath, searching again on a timer. Coming within patrolPointRadius of the
 * point selects the next one, looping or ping-ponging as the route specifies. Smooth movement
 * turns toward the next path node and pushes the Rigidbody2D along its up axis. Otherwise the car
 * moves its transform straight there.
 */
namespace RenleTra
{
	using UnityEngine;

	public class PatrolCarAI:Pathfinding2D
	{
		[HideInInspector]
		public PatrolRoute patrolRoute;
		public float patrolPointRadius=0.5f;
		public float Speed=2;
		public float rotateDamping=3.0f;

		enum AIStates
		{
			SPAWNED,
			GET_NEAREST_POINT,
			GET_NEXT_POINT,
			SEARCH_PATH,
			MOVE_TO_POINT,
			ATTACK,
			TEST_SEARCH,
			GOOD_PATH,
			BAD_PATH
		}

		

		AIStates _curState;
		int _nextPatrolPoint;
		float _searchTime;
		bool smoothMoving=true;

		/// <summary>
		/// +1 walks the route forward and -1 backward. Only ping-pong routes flip it.
		/// </summary>
		int _patrolDirection=1; 

		void SetState(AIStates st)
		{
			_curState=st;
		}

		/// <summary>
		/// Must run before the first FixedUpdate, because the first states read patrolRoute. It
		/// also resets the search timer and restarts the state machine.
		/// </summary>
		public void Init(PatrolRoute route)
		{
			patrolRoute=route;
			_searchTime=0;

			// register ourselves to the route
			patrolRoute.Register(gameObject);
			SetState(AIStates.SPAWNED);
		}

		void OnEnable()
		{
		}

		void OnDestroy()
		{
			patrolRoute.UnRegister(gameObject);
		}

	
		void FixedUpdate()
		{
			CheckState();
		}

		void CheckState()
		{
			// States with no case here, such as ATTACK or SEARCH_PATH, leave the car idle.
			switch(_curState)
			{
			case AIStates.SPAWNED:
				SetState(AIStates.GET_NEAREST_POINT);
				break;
			case AIStates.GET_NEAREST_POINT:
				_nextPatrolPoint=patrolRoute.GetClosestPatrolPoint(transform.position);
				SetState(AIStates.MOVE_TO_POINT);
				break;
			case AIStates.GET_NEXT_POINT:
				GetNextPatrolPoint();
				SetState(AIStates.MOVE_TO_POINT);
				break;
			case AIStates.MOVE_TO_POINT:
				MoveToNextPatrolPoint();
				break;
			}
		}

		bool SearchPath(Vector3 targetPos)
		{
			FindPath(transform.position,targetPos);
			if(Path.Count>0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Searches again every 4 seconds, or every 0.1 s while no path is held. It drops the first
		/// node once within 0.2 units and steers at the next node.
		/// </summary>
		void MoveToPosAndSearch(Vector3 targetPos)
		{
			// call every N secs
			
			_searchTime+=Time.deltaTime;

			float searchInterval=4;
			if(Path==null ||Path.Count==0)
				searchInterval=0.1f;

			if(_searchTime>searchInterval)
			{
				_searchTime=0;
				if(!SearchPath(targetPos))return;

			}

			if(Path.Count>0 &&  Vector3.Distance(transform.position,Path[0])<0.2f)
				Path.RemoveAt(0);
			
			if(Path.Count<1)
			{
				 // An empty path pushes the timer past both intervals, so the next call searches
				 // at once.
				 _searchTime=10;
				return;
			}

			MoveToPos(new Vector3(Path[0].x,Path[0].y,0));
		}

		void MoveToNextPatrolPoint()
		{
			if(patrolRoute==null || patrolRoute.patrolPoints.Count==0)return;

			Vector3 dir=patrolRoute.patrolPoints[_nextPatrolPoint].position-transform.position;
			if(dir.sqrMagnitude<patrolPointRadius*patrolPointRadius)
			{
				// A timer above 4 makes the first call toward the new point search a fresh path
				// instead of following the old one.
				_searchTime=10.0f;
				SetState(AIStates.GET_NEXT_POINT);
				return;
			}
			if(dir.sqrMagnitude>1)
				dir.Normalize();

			MoveToPosAndSearch(patrolRoute.patrolPoints[_nextPatrolPoint].position);
		}

		void GetNextPatrolPoint()
		{
			// Example with 4 points and ping-pong: 0,1,2,3, then index 4 sets the direction to -1
			// and jumps to 2, going down to 0. Then -1 becomes 1, going forward again. Without
			// ping-pong, 4 wraps to 0.
			_nextPatrolPoint+=_patrolDirection;

			if(_nextPatrolPoint<0)
			{
				_nextPatrolPoint=1;
				_patrolDirection=1;
			}

			if(_nextPatrolPoint>=patrolRoute.patrolPoints.Count)
			{
				if(patrolRoute.pingPong)
				{
					_patrolDirection=-1;
					_nextPatrolPoint=patrolRoute.patrolPoints.Count-2;
				}
				else
					_nextPatrolPoint=0;
			}		
		}

		void MoveToPos(Vector3 targetPos)
		{
			MoveTo(targetPos);
		}
		void MoveToPoint()
		{
			if(patrolRoute==null || patrolRoute.patrolPoints.Count==0)return;
			MoveToPos(patrolRoute.patrolPoints[_nextPatrolPoint].position);
		}
		public virtual void MoveTo(Vector3 target)
		{
			if(smoothMoving)
			{
				// The -90 lines the angle up with the transform's up axis, which is the axis
				// AddForce pushes along below.
				float angle = Mathf.Atan2(target.y - transform.position.y, target.x - transform.position.x) * Mathf.Rad2Deg-90;

				if(angle<0.0f)
					angle=360.0f+angle;

				float headingError=Mathf.Abs(transform.eulerAngles.z-angle);
				// The error is taken the short way round, so 359 and 1 are 2 degrees apart.
				if(headingError>180.0f)
					headingError=360.0f-headingError;

				Quaternion targetRotation = Quaternion.AngleAxis(angle, Vector3.forward);
				transform.rotation = Quaternion.Slerp(transform.rotation,  targetRotation, Time.deltaTime * rotateDamping);
				float vel=Speed;

				// The push shrinks while the car turns: with Speed 2 and 20 degrees of error the
				// force is 0.1. Under 1 degree of error, full Speed is used.
				if(headingError>1)
					vel=Speed/headingError;

				GetComponent<Rigidbody2D>().AddForce(gameObject.transform.up*vel);
			}
			else
			{
				transform.position = Vector3.MoveTowards(transform.position, target, Time.deltaTime*Speed);
			}
		}
		public virtual void LookAt(Vector3 nextPos)
		{
			Vector3 dir=nextPos-transform.position;
			float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			Quaternion target = Quaternion.AngleAxis(angle, Vector3.forward);
			transform.rotation = Quaternion.Slerp(transform.rotation,  target, Time.deltaTime * rotateDamping);
		}
		public void OnDrawGizmos()
		{
			// Draws the current path as red segments between consecutive nodes.
			Vector3 prev=Vector3.zero;
			// debug found path
			foreach(var v in Path)
			{
				if(prev!=Vector3.zero)
				{
					Gizmos.color = Color.red;
					Gizmos.DrawLine(prev,v);
				}
				prev=v;
			}

		}
	}

}
