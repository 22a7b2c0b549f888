/*
 * Steers a 2D enemy along Pathfinding2D paths toward the hero and stops closing in once the hero
 * is inside its attack range. UpdateSearch looks for a new path on a timer, and MoveAI follows
 * Path. moveType decides whether MoveTo sets the Rigidbody2D velocity, adds force or steps the
 * transform, and also whether Update or FixedUpdate drives the search. Awake reads the attack
 * range from BaseEnemy according to the session difficulty. AfterSpawnMove holds _canUpdate false
 * while it homes straight at the hero; OnEnable starts it on re-enables, and on the first enable
 * too when notUseTrashman is set.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RenleTra;

public class SniperAI : Pathfinding2D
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
	
	/// <summary>
	/// How MoveTo applies motion; MOVE_TOWARDS also moves the search loop from FixedUpdate to
	/// Update.
	/// </summary>
	public enum MoveType
	{
		VELOCITY = 0,
		ADD_FORCE,
        MOVE_TOWARDS
	}
	
	#region CONTROLS
	[Header("Search")]
	public float SearchPerSecond = 1f;
	public float SearchDistance = 20f;

	[Header("Moving")]
	public MoveType moveType = MoveType.VELOCITY;
	public float Speed = 20f;
	public float rotateDamping = 3f;
	public float startBreakDist = 2f;
	public float stopDist = 0.2f;
	public float minDistToPoint = 0.2f;
	/// <summary>
	/// Init sets this to Speed, and CheckStop zeroes it near the hero; MoveTo moves at Speed.
	/// </summary>
	public float _curSpeed = 20f;
	public float accelDuration = 1f;
	public Transform Player = null;
	public bool smartMoving = true;
	public bool smoothMoving = false;
        
	[Header ("Animation")]
	public Animator animator;
        
	[Header("Private")]
	public bool search = true;
	private Vector3 _moveTarget;
	private bool _canUpdate;
	public bool _canMoving = true;
	/// <summary>
	/// Divides into the search interval; SmartMove multiplies it by 0.99, and a found path resets
	/// it to 1.
	/// </summary>
	public float searchDamping = 1f;
	Vector3 _oldHeroPos;
	Vector3 _oldSelfPos;
	#endregion

	/// <summary>
	/// When true, even the first enable after Awake runs the three-second AfterSpawnMove.
	/// </summary>
	public bool notUseTrashman = false;
	public States curstate = States.ENTER_AWAKE;
	public List<string> ai_log;

	
	public float tempDistance = 0;
	public float searchTimer = 0f;
	
	private Vector3 _stopPosition;
	public bool _canSearching;
	public bool canLog;
	
	public bool CanSearching {
		get {
			return _canSearching;
		}
		set {
			_canSearching = value;
		}
	}
	
	private void AddAiLog (string log) {
	}
	
	private BaseEnemy _enemy;
	private Transform _tr;
	private Rigidbody2D _rb2D;

	void Awake () {
		_tr = transform;
		_rb2D = GetComponent<Rigidbody2D>();
		ai_log = new List<string> ();
		curstate = States.ENTER_AWAKE;
		AddAiLog (curstate.ToString ());
		_enemy = GetComponent<BaseEnemy> ();
		_oldSelfPos = transform.position;

	    BaseEnemy enemy = GetComponent<BaseEnemy>();
	    // Uses the hard mode range unless the session difficulty is NORMAL, in which case it uses
	    // the normal one.
	    _attackRange = enemy.hardcoreAttackRange;
        if (GamerController.Session.Difficulty == GameSettings.EGameDifficulty.NORMAL)
        {
            _attackRange = enemy.attackRange;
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
		Player = RenleTra.GameManager.instance.hero.transform;
		_oldSelfPos = transform.position;
	}
	
	void Start () {
		curstate = States.ENTER_START;
		AddAiLog (curstate.ToString ());
		_oldSelfPos = transform.position;
    }
    
    /// <summary>
    /// Re-allows movement and zeroes _curSpeed inside stopDist; _curSpeed goes back to Speed only
    /// in Init.
    /// </summary>
    private void CheckStop () {
		var tempDistance = Vector3.Distance (_tr.position, Player.position);
		if (tempDistance < startBreakDist) {
		}
		
		_canMoving = true;
        if (tempDistance < stopDist)
        {
            _curSpeed = 0;
		}
	}
	
	private void AnimateMove (float sp) {
		_enemy.SetAnimSpeed (sp);
	}
	
	/// <summary>
	/// With smartMoving off, the enemy idles, and each call divides by 0.99 once more, stretching
	/// the search interval. With it on, the enemy homes on the hero for one interval through
	/// AfterSpawnMove.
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

            // With searching off, only the animation stops; the Rigidbody2D velocity is left as it
            // is.
            if (!CanSearching) {
                AnimateMove(0f);
                return;
            }

            tempDistance = Vector3.Distance (_tr.position, Player.position);
            searchTimer += Time.deltaTime;
			search = false;
			// SearchPerSecond 1 with searchDamping 0.5 gives a 2 s interval; search is true only
			// on the tick that passes it.
			if (searchTimer > 1 / (SearchPerSecond * searchDamping)) {
				search = true;
				searchTimer = 0;
			}
			if (search) {
				if (SearchDistance <= 0 || tempDistance < SearchDistance) {
                    // Keeps the old path, and skips MoveAI on this tick, when the enemy has moved
                    // more than 0.1 and the hero less than 0.1 since the last checks.
                    if (Vector3.Distance(_oldSelfPos, _tr.position) > 0.1f && Path != null && Path.Count > 0 && Vector3.Distance(_oldHeroPos, Player.position) < 0.1f) {
						_oldSelfPos = _tr.position;
						return;
					}
					FindPath (_tr.position, Player.position);
					_oldHeroPos = Player.transform.position;
					_oldSelfPos = _tr.position;
					curstate = States.ENTER_SEARCH;
					AddAiLog (curstate.ToString ());
					if (Path.Count > 0) {
						searchDamping = 1;
						AddAiLog ("Path.count1: " + Path.Count);
					}
				}
			}
			// The stored path is followed on every tick, whether or not a search ran; an empty
			// path leaves the enemy idle and facing the hero.
			if (Path.Count > 0) {
				if (curstate != States.GOOD_SEARCH) {
					curstate = States.GOOD_SEARCH;
					AddAiLog (curstate.ToString ());
					AddAiLog ("Path.count2: " + Path.Count);
				}
				MoveAI ();
			} else {
				if (curstate != States.BAD_SEARCH) {
					curstate = States.BAD_SEARCH;
					AddAiLog (curstate.ToString ());
				}
				AnimateMove (0);
				LookAt (Player.position);
			}

		}
		
	}
	
	void Update () {
        // MOVE_TOWARDS steps the transform once per frame; the physics modes need the fixed step.
        if (moveType == MoveType.MOVE_TOWARDS)
            UpdateSearch();
	}
	
	void FixedUpdate () {
        if (moveType != MoveType.MOVE_TOWARDS)
            UpdateSearch();
	}
	
	IEnumerator SearchTimer () {
		search = false;
		yield return new WaitForSeconds (1 / SearchPerSecond);
		search = true;		
	}

	void MoveAI () {
        
		// The range of SearchDistance + 1 lets the enemy keep following a hero just outside the
		// search range, for example at 20.5 with SearchDistance 20.
		if (SearchDistance <= 0 || tempDistance < SearchDistance + 1) {
			AnimateMove (1);
			// Drops one waypoint per call when the enemy is within 0.3 of it, or when the waypoint
			// is farther from the hero than the enemy is.
			if (Vector3.Distance (_tr.position, Path [0]) < 0.3f || tempDistance < Vector3.Distance(Path [0], Player.position)) {
				
				AddAiLog ("RemoveAt0 Path.count: " + Path.Count + " " + curstate.ToString ());
				Path.RemoveAt (0);
				_canSearching = true;
			}
			if (Path.Count < 1) {
				return;
			}
			// The target keeps the enemy's z.
			var target = new Vector3 (Path [0].x, Path [0].y, _tr.position.z);

            CheckStop ();
			if (_canMoving) {
				MoveTo (target);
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
		}
	}
    /// <summary>
    /// Set in Awake; before that it is 0, which lets MoveTo move at any distance.
    /// </summary>
    private float _attackRange = 0;
    
	/// <summary>
	/// Inside _attackRange the enemy holds back: the target is not stored and no motion is applied.
	/// Once the body's speed is below 0.5, the animation speed follows it; 0.3 sets 0.3. Outside
	/// that range it moves toward target at Speed in the way moveType selects.
	/// </summary>
	public virtual void MoveTo (Vector3 target) {
        
        var distance = Vector3.Distance(Player.position, _tr.position);
	    if (distance < _attackRange)
	    {
	        if (GetComponent<Rigidbody2D>().velocity.magnitude < 0.5f)
	        {
	            AnimateMove(GetComponent<Rigidbody2D>().velocity.magnitude);
	        }
	        return;
	    }

        _moveTarget = target;
		var dir = target - _tr.position;
		dir.Normalize ();
        switch (moveType)
		{
			case MoveType.VELOCITY:
                // VELOCITY sets a constant speed; ADD_FORCE adds Speed on each physics step with
                // no cap; MOVE_TOWARDS steps at most Speed * deltaTime.
                _rb2D.velocity = dir * Speed;
				break;
			case MoveType.ADD_FORCE:
                _rb2D.AddForce (dir * Speed);
				break;
            case MoveType.MOVE_TOWARDS:
                _tr.position = Vector3.MoveTowards(_tr.position, target, Time.deltaTime * Speed);
                break;
		}
	}
	
	/// <summary>
	/// Homes on the hero for maxTime seconds of frame time while _canUpdate is false; MoveTo still
	/// holds back inside the attack range. When done, it resets the search state, and because
	/// searchTimer 100 is past the interval, the next UpdateSearch looks for a path at once.
	/// </summary>
	public IEnumerator AfterSpawnMove (Vector3 target, float maxTime) {
		curstate = States.ENTER_AFTERSPAWN;
		AddAiLog (curstate.ToString ());
		_canUpdate = false;
		float time = 0;
		var dir = target - _tr.position;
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
		AddAiLog (curstate.ToString ());
	}
	
	private void OnEnable () {
		var firstTime = curstate == States.ENTER_AWAKE;
		curstate = States.ENTER_ENABLE;
		AddAiLog (curstate.ToString ());
		Init ();
		// Returns on the first enable after Awake unless notUseTrashman is set; every other enable
		// starts a three-second AfterSpawnMove.
		if (firstTime && !notUseTrashman) {
			return;
		}
		StartCoroutine (AfterSpawnMove (Player.transform.position, 3));
	}
	
	private void OnDisable () {
		curstate = States.ENTER_DISABLE;
		AddAiLog (curstate.ToString ());
		// Ends an unfinished AfterSpawnMove with _canUpdate still false; the next enable starts
		// another one.
		StopAllCoroutines ();
	}

	/// <summary>
	/// Rotates +X toward nextPos. Atan2 of (1, 1) gives 45 degrees, and Slerp covers Time.deltaTime
	/// * rotateDamping of the remaining gap per call.
	/// </summary>
	public virtual void LookAt (Vector3 nextPos) {
		Vector3 vectorToNext = nextPos - _tr.position;
		float angle = Mathf.Atan2 (vectorToNext.y, vectorToNext.x) * Mathf.Rad2Deg;
		Quaternion quatForeward = Quaternion.AngleAxis (angle, Vector3.forward);
		_tr.rotation = Quaternion.Slerp (_tr.rotation, quatForeward, Time.deltaTime * rotateDamping);
	}
	
	public void OnDrawGizmos () {
		// _tr is set in Awake, so it is null when Awake has not run, such as in the editor outside
		// play mode. A zero _moveTarget means nothing has been targeted yet.
		if (_moveTarget == Vector3.zero || _tr == null) {
			return;
		}
		Gizmos.color = Color.green;
		Gizmos.DrawLine (_tr.position, _moveTarget);
	}
}
