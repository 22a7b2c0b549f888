/*
 * Moves a 2D enemy along paths to the hero that the Pathfinding2D base finds. UpdateSearch runs
 * from FixedUpdate when smoothMoving is set and from Update otherwise. It looks for a new path
 * SearchPerSecond * searchDamping times per second while the hero is within SearchDistance, and
 * MoveAI then walks Path one waypoint at a time, either setting the Rigidbody2D velocity or
 * stepping the transform. _canUpdate gates all of this: AfterSpawnMove holds it false while it
 * homes straight at the hero, and DisableAI and RestoreAI switch it together with the animator.
 * Trigger zones tagged EnemySlowMove scale the speed by slowCoeff.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using RenleTra;

using Object = UnityEngine.Object;

public class SimpleAI2D : Pathfinding2D
{
	public enum States
	{
		ENTER_AWAKE = 0,
		ENTER_ENABLE,
		ENTER_DISABLE,
		ENTER_START,
		ENTER_AFTERSPAWN,
		EXIT_AFTERSPAWN,
		ENTER_SEARCH,
		BAD_SEARCH,
		GOOD_SEARCH,
		ENTER_STOP,
	}
	
	#region CONTROLS
	[Header("Search")]
	public float SearchPerSecond = 1f;
	public float SearchDistance = 20f;
	
	[Header("Moving")]
	public float Speed = 20f;
	public float rotateDamping = 3f;
	public float startBreakDist = 2f;
	public float stopDist = 0.2f;
	public float minDistToPoint = 0.2f;
	/// <summary>
	/// Speed multiplier while slowMode is set; 0.5 halves the speed.
	/// </summary>
	public float slowCoeff = 0.5f;
	public float _curSpeed = 20f;
	public float accelDuration = 1f;
	/// <summary>
	/// When false, SmartMove only idles the animation and lowers the search rate instead of homing
	/// on the hero.
	/// </summary>
	public bool smartMoving = true;
	public Transform Player = null;
	public bool smoothMoving = false;
	
	[Header("Animation")]
	public Animator animator;
	
	[Header("Private")]
	public bool search = true;
	private Vector3 _moveTarget;
	private bool _canUpdate;
	public bool _canMoving = true;
	/// <summary>
	/// Divides into the search interval; SmartMove lowers it by 1 percent per call, and finding a
	/// path resets it to 1.
	/// </summary>
	public float searchDamping = 1f;
	/// <summary>
	/// Hero and enemy positions at the last pathfinding, used to skip a search while the old path
	/// still fits.
	/// </summary>
	Vector3 _oldHeroPos;
	Vector3 _oldSelfPos;
	public bool _canSearching;
	
	private Transform _tr;
	private Vector3 _stopPosition;
	private Rigidbody2D _rigidbody;
    private bool slowMode;

    /// <summary>
    /// Whether the animator was enabled in Awake; RestoreAI puts this back after DisableAI turned
    /// the animator off.
    /// </summary>
    private bool startingAnimatorEnabled = true;

	public bool CanSearching {
		get {
			return _canSearching;
		}
		set {
			_canSearching = value;
		}
	}
	#endregion

	public States curstate = States.ENTER_AWAKE;

	public List<string> ai_log;
	private Enemy _enemy;
	
	private void AddAiLog (string log) {
	}
	
	void Awake () {
		_tr = transform;
		ai_log = new List<string> ();
		// Falls back to an Animator on this object when none was assigned.
		if (animator == null) {
			animator = GetComponent<Animator> ();
		}
		curstate = States.ENTER_AWAKE;
		_enemy = GetComponent<Enemy> ();
		_oldSelfPos = _tr.position;
	    _rigidbody = GetComponent<Rigidbody2D>();
        startingAnimatorEnabled = (animator != null && animator.enabled);
	}
	
	/// <summary>
	/// Setting true also sets searchTimer to 100, which is past any normal interval, so the next
	/// UpdateSearch looks for a path at once.
	/// </summary>
	public void SetCanUpdate(bool canUpdate){
		_canUpdate = canUpdate;
		if(_canUpdate){
			searchTimer = 100;
		}
	}

	public void EnableSearching () {
		CanSearching = true;
	}

	public void DisableSearching () {
		CanSearching = false;
	}

	private void Init () {
        _curSpeed = Speed;
        
        if (SearchPerSecond == 0)
            SearchPerSecond = 1;
        
        if (SearchDistance < 0)
            SearchDistance = 0;

        Player = GameManager.instance.hero.transform;
		_oldSelfPos = _tr.position;
	}
	
	void Start () {
		curstate = States.ENTER_START;
		_oldSelfPos = _tr.position;
	}
	
	private void CheckStop () {
		float tempDistance = Vector3.Distance (_tr.position, Player.position);
		if (tempDistance < startBreakDist) {
		}
		
		_canMoving = true;
		_curSpeed = Speed;
		if (tempDistance < stopDist) {
			_curSpeed = 0;
		}
	}
	
	private void AnimateMove (float sp) {
		_enemy.SetAnimSpeed (sp);
	}
	
	/// <summary>
	/// With smartMoving off, the enemy idles and searchDamping 1 becomes 0.99, which stretches a 1
	/// s interval to about 1.0101 s. Otherwise it homes on the hero through AfterSpawnMove for one
	/// search interval.
	/// </summary>
	private void SmartMove () {
		if(!smartMoving){
			AnimateMove (0);
			searchDamping *= 0.99f;
			return;
		}
		StartCoroutine (AfterSpawnMove (Player.transform.position, 1 / (SearchPerSecond * searchDamping)));
	}

	void UpdateSearch () {

		if ( ! _canUpdate) {

            return;
        }
		
		if (Player != null) {

            // With searching off, the enemy idles and, in smooth mode, loses its velocity so it
            // does not drift.
            if (!CanSearching) {
                AnimateMove(0);
                if (smoothMoving) {
                    _rigidbody.velocity = Vector2.zero;
                }
                return;
            }

            tempDistance = Vector3.Distance(_tr.position, Player.position);
            // searchTimer counts up to 1 / (SearchPerSecond * searchDamping); 2 searches per
            // second at damping 1 gives 0.5 s. search is true only on the tick that passes that
            // interval.
            searchTimer += Time.deltaTime;
			search = false;
			if (searchTimer > 1 / (SearchPerSecond * searchDamping)) {
				search = true;
				searchTimer = 0;
			}
			if (search) {
				// A SearchDistance of 0 or less means unlimited range.
				if (SearchDistance <= 0 || tempDistance < SearchDistance) {
                    // Keeps the current path when the enemy has moved more than 0.1 since the last
                    // check and the hero has moved less than 0.1 since the last pathfinding; this
                    // tick then ends without calling MoveAI.
                    if (Vector3.Distance(_oldSelfPos, _tr.position) > 0.1f && Path != null && Path.Count > 0 && Vector3.Distance(_oldHeroPos, Player.position) < 0.1f) {
						_oldSelfPos = _tr.position;
						return;
					}
					FindPath (_tr.position, Player.position);
					_oldHeroPos = Player.transform.position;
					_oldSelfPos = _tr.position;
					curstate = States.ENTER_SEARCH;
					// A found path resets searchDamping to 1; an empty path leaves it as it is.
					if (Path.Count > 0) {
						searchDamping = 1;
					}
				}
			}
			// The stored path stays in use between searches, so the enemy keeps following it on
			// ticks that do not look for a path.
			if (Path.Count > 0) {
				if (curstate != States.GOOD_SEARCH) {
					curstate = States.GOOD_SEARCH;
				}
				MoveAI ();
			} else {
				if (curstate != States.BAD_SEARCH) {
					curstate = States.BAD_SEARCH;
				}
				AnimateMove (0);
				// A velocity left from smooth moving would slide the idle enemy on.
				if (smoothMoving) {
					_rigidbody.velocity = Vector2.zero;
				}
				LookAt (Player.position);
			}

		}
		
	}
	
	void Update () {
		// Smooth mode sets the velocity, so the loop runs on physics steps; transform moves run
		// once per frame.
		if(!smoothMoving){
			UpdateSearch();
		}
	}
	
	void FixedUpdate () {
		if(smoothMoving){
			UpdateSearch();
		}
	}

	IEnumerator SearchTimer () {
		search = false;
		yield return new WaitForSeconds (1 / SearchPerSecond);
		search = true;		
	}

	/// <summary>
	/// Follows Path[0] while the hero is within SearchDistance + 1, one unit beyond the search
	/// range. For example, with SearchDistance 20 and the hero at 20.5, no new search runs, but the
	/// enemy keeps following.
	/// </summary>
	void MoveAI () {
		
		if (SearchDistance <= 0 || tempDistance < SearchDistance + 1) {
			AnimateMove (1);
			// Drops the current waypoint when the enemy is within 0.3 of it, or when the enemy is
			// already nearer the hero than the waypoint is (for example 2 units from the hero with
			// the waypoint 3 away). At most one waypoint is dropped per call.
			if (Vector3.Distance (_tr.position, Path [0]) < 0.3f || tempDistance < Vector3.Distance(Path [0], Player.position)) {
				Path.RemoveAt (0);
				_canSearching = true;
			}

			// Removing the last waypoint leaves nothing to steer toward on this tick.
			if (Path.Count < 1) {
				return;
			}
			// Keeps the enemy's own z so movement stays in its plane.
			Vector3 target = new Vector3 (Path [0].x, Path [0].y, _tr.position.z);

            CheckStop();

			if (_canMoving) {
				MoveTo (target);
				// While attacking, the enemy faces the hero; otherwise it faces the waypoint it is
				// moving toward.
				if (_enemy.IsItAttacking) {
					LookAt (Player.position);
				} else {
					LookAt (Path [0]);
				}
			} else {
				LookAt (Player.position);
			}
		} else {
			AnimateMove (0);
			if (smoothMoving) {
				_rigidbody.velocity = Vector2.zero;
			}
		}
	}

    public virtual void MoveTo(Vector3 target) {
    
        _moveTarget = target;
		// slowMode is set while inside an EnemySlowMove trigger and cleared on enable and disable.
		// _curSpeed is Speed, or 0 once CheckStop finds the hero within stopDist.
		float curspeed = slowMode ? _curSpeed*slowCoeff : _curSpeed;

	    if (smoothMoving) {
		    Vector3 dir = target - _tr.position;
		    dir.Normalize ();
		    // The velocity is set outright on each physics step, so speed stays constant and turns
		    // are instant.
		    _rigidbody.velocity = dir*curspeed;
	    }
	    else {
		    _tr.position = Vector3.MoveTowards (_tr.position, target, Time.deltaTime * curspeed);
	    }

	}
	
	/// <summary>
	/// Homes straight at the hero's live position for maxTime seconds, once per frame, with
	/// _canUpdate false so UpdateSearch stays out. When it finishes, it turns updates and searching
	/// back on. searchTimer 100 and a fresh _oldSelfPos make the next UpdateSearch look for a path
	/// at once.
	/// </summary>
	public IEnumerator AfterSpawnMove (Vector3 target, float maxTime) {
        curstate = States.ENTER_AFTERSPAWN;
		AddAiLog (curstate.ToString ());
		_canUpdate = false;
		float time = 0;
		Vector3 dir = target - _tr.position;
		dir.Normalize ();
		while (time < maxTime) {
			time += Time.deltaTime;
			MoveTo (Player.position);
			LookAt (Player.position);
			AnimateMove (1);
			yield return new WaitForEndOfFrame ();
		}
		_canUpdate = true;
		_canSearching = true;
		search = true;
		searchDamping = 1;
		searchTimer = 100;
		curstate = States.EXIT_AFTERSPAWN;
		_oldSelfPos = _tr.position;
	}
	
	/// <summary>
	/// The first enable after Awake only runs Init; later enables also start a three-second
	/// AfterSpawnMove.
	/// </summary>
	private void OnEnable () {
        slowMode = false;
		var firstTime = curstate == States.ENTER_AWAKE;
		curstate = States.ENTER_ENABLE;
		Init ();
		if (firstTime) {
			return;
		}
		StartCoroutine (AfterSpawnMove (Player.transform.position, 3));
	}
	
	private void OnDisable () {
        slowMode = false;
		curstate = States.ENTER_DISABLE;
		// Ends any unfinished AfterSpawnMove; _canUpdate keeps whatever value it had.
		StopAllCoroutines ();
	}

    private void OnTriggerEnter2D(Collider2D other)
    {
        // Only colliders tagged EnemySlowMove toggle slowMode. It is a flag, not a count, so
        // leaving one of two overlapping zones clears it.
        if (other.tag.Equals("EnemySlowMove"))
            slowMode = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.tag.Equals("EnemySlowMove"))
            slowMode = false;
    }

	/// <summary>
	/// Turns +X toward nextPos by a Slerp fraction of Time.deltaTime * rotateDamping.
	/// </summary>
	public virtual void LookAt (Vector3 nextPos) {
		Vector3 vectorToNext = nextPos - _tr.position;
		float angle = Mathf.Atan2 (vectorToNext.y, vectorToNext.x) * Mathf.Rad2Deg;
		Quaternion quatForeward = Quaternion.AngleAxis (angle, Vector3.forward);
		_tr.rotation = Quaternion.Slerp (_tr.rotation, quatForeward, Time.deltaTime * rotateDamping);
	}

	public void OnDrawGizmos () {
		if (_moveTarget == Vector3.zero) {
			return;
		}
		Gizmos.color = Color.green;
		Gizmos.DrawLine (_tr.position, _moveTarget);
	}
	
	public float tempDistance = 0;
	public float searchTimer = 0f;

	private delegate void Task ();
	/// <summary>
	/// Invoke looks the method up by name on this component, so task must name a method of this
	/// class, as RestoreAI does.
	/// </summary>
	private void MyInvoke (Task task, float time) {
		Invoke (task.Method.Name, time);
	}

	/// <summary>
	/// Also returns true while AfterSpawnMove runs, because that coroutine holds _canUpdate false.
	/// </summary>
	public bool IsDisabledAI () {
		return ! _canUpdate;
	}
	
	public void RestoreAIByDelay (float delay) {
		MyInvoke (RestoreAI, delay);
	}

	/// <summary>
	/// Stops UpdateSearch and the animator, but coroutines keep running; an AfterSpawnMove in
	/// progress still sets _canUpdate true when it ends.
	/// </summary>
	public void DisableAI () {
		if (animator != null) {
			animator.enabled = false;
		}
		SetCanUpdate (false);
	}
	
	/// <summary>
	/// Puts the animator back in its Awake state and resumes updates with an immediate search
	/// through SetCanUpdate.
	/// </summary>
	private void RestoreAI () {
		if (animator != null) {
			animator.enabled = startingAnimatorEnabled;
		}
		SetCanUpdate (true);
	}
}
