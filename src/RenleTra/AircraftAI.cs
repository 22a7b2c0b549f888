/*
 * Drives a flying enemy toward the hero through a three-state loop: approach the hero, overshoot
 * in a locked straight line, then arc back around. Each tick sets the Rigidbody2D velocity and
 * eases the z rotation toward a target point. Movement is gated by _canUpdate, which only the
 * after-spawn coroutine switches on. That coroutine starts when the object is re-enabled, not on
 * its first enable after Awake, and smoothMoving picks whether Update or FixedUpdate does the
 * moving.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

namespace RenleTra
{
	public class AircraftAI : MonoBehaviour 
	{
    public enum States
    {
      ENTER_AWAKE,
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

    public enum FlyState
    {
      FLY_TOPLAYER,
      FLAY_FORWARD,
      FLAY_TURN,
    }

    public FlyState flyState = FlyState.FLY_TOPLAYER;
    /// <summary>
    /// Overshoot distance. Past it, forward flight starts turning, and turning ends below turnDist
    /// minus 2, so the default of 3 turns back in at under 1 unit.
    /// </summary>
    public float turnDist = 3.0f;

    public Transform Player;
    public bool smoothMoving = false;

    [Header("Private")]
    public bool search = true;
    public bool _canMoving = true;
    public float searchDamping = 1.0f;

    [Header("Moving")]
    public float Speed = 20.0f;
    public float rotateDamping = 3.0f;
    public float startBreakDist = 2.0f;
    public float stopDist = 0.2f;
    public float minDistToPoint = 0.2f;
    public float _curSpeed = 20.0f;
    public float accelDuration = 1.0f;

    [Header("Animation")]
    public Animator animator;

    Rigidbody2D _rb2D;

    public bool CanSearching
    {
      get { return _canSearching; }
      set { _canSearching = value; }
    }

    private Vector3 _stopPosition = Vector3.zero;

    public States curstate = States.ENTER_AWAKE;

    public List<string> ai_log;

		void Awake () 
		{
      _tr = transform;
      _rb2D = GetComponent<Rigidbody2D>();

      ai_log = new List<string>();

      curstate = States.ENTER_AWAKE;

      _enemy = GetComponent<Enemy>();
		}

    void Init()
    {
      _curSpeed = Speed;

      Player = GameManager.instance.hero.transform;
    }

    void Start()
    {
      curstate = States.ENTER_START;
    }

    public float tempDistance = 0.0f;
    public float searchTimer = 0.0f;

    public bool _canSearching = false;

    void CheckStop()
    {
      float distanceToPlayer = Vector3.Distance(_tr.position, Player.position);

      _canMoving = true;

      if(distanceToPlayer < stopDist)
      {
        _curSpeed = 0.0f;
      }
    }

    void AnimateMove(float sp)
    {
      _enemy.SetAnimSpeed(sp);
    }

    void Fly()
    {
      MoveTo();
    }

    /// <summary>
    /// Stays false until AfterSpawnMove finishes; while it is false, neither Update nor FixedUpdate
    /// moves the aircraft.
    /// </summary>
    bool _canUpdate = false;

		void Update () 
		{
      if(_canUpdate == false)
        return;

      // Exactly one of Update and FixedUpdate calls Fly, chosen by smoothMoving.
      if(smoothMoving == false)
      {
        Fly();
      }
		}

    void FixedUpdate()
    {
      if(_canUpdate == false)
        return;

      if(smoothMoving)
      {
        Fly();
      }

    }

    Vector3 _oldHeroPos;

    Vector3 _fwdDir;

    /// <summary>
    /// One step of the flight loop. Each state either sets velocity and heading or, when its
    /// distance test passes, switches state and leaves the velocity as it was for that tick.
    /// </summary>
    public virtual void MoveTo()
    {
      Vector3 toPlayer = Player.position - _tr.position;

      switch(flyState)
      {
        case FlyState.FLY_TOPLAYER:
        {
          // Inside 1.5 units the current direction to the hero is frozen as the straight-line
          // heading.
          if(toPlayer.magnitude < 1.5f)
          {
            toPlayer.Normalize();
            flyState = FlyState.FLAY_FORWARD;
            _fwdDir = toPlayer;
            break;
          }

          toPlayer.Normalize();
          _fwdDir = toPlayer;

          _rb2D.velocity = toPlayer * Speed;
          LookAt(Player.position);
          break;
        }
        case FlyState.FLAY_FORWARD:
        {
          if(toPlayer.magnitude > turnDist)
          {
            flyState = FlyState.FLAY_TURN;
            break;
          }

          _rb2D.velocity = _fwdDir * Speed;
          LookAt(_tr.position + _fwdDir * 30.0f);
          break;
        }
        case FlyState.FLAY_TURN:
        {
          if(toPlayer.magnitude < turnDist - 2.0f)
          {
            flyState = FlyState.FLY_TOPLAYER;
            break;
          }

          // LookAt aims the local x axis at its target, so flying along right while turning toward
          // the hero traces an arc.
          _rb2D.velocity = _tr.right * Speed;
          LookAt(Player.position);
          break;
        }
      }
    }

    /// <summary>
    /// Runs MoveTo every frame for maxTime seconds with the Update paths held off, then opens them
    /// and resets the search fields and the fly state.
    /// </summary>
    public IEnumerator AfterSpawnMove(Vector3 target, float maxTime)
    {
      curstate = States.ENTER_AFTERSPAWN;
      _canUpdate = false;

      float time = 0;
      Vector3 dir = target - _tr.position;
      dir.Normalize();

      flyState = FlyState.FLY_TOPLAYER;

      while(time < maxTime)
      {
        time += Time.deltaTime;

        MoveTo();
        LookAt(Player.position);
        AnimateMove(1.0f);

        yield return new WaitForEndOfFrame();
      }

      _canUpdate = true;

      _canSearching = true;
      search = true;
      searchDamping = 1.0f;
      searchTimer = 100.0f;

      curstate = States.EXIT_AFTERSPAWN;

      flyState = FlyState.FLY_TOPLAYER;
    }

    void OnEnable()
    {
      // Unity calls OnEnable straight after Awake, so the first enable only initialises; later
      // enables also start the after-spawn move.
      bool isAwake = (curstate == States.ENTER_AWAKE);

      curstate = States.ENTER_ENABLE;

      Init();

      if(isAwake)
        return;

      StartCoroutine(AfterSpawnMove(Player.transform.position, 1.0f));     
    }


    void OnDisable()
    {
      curstate = States.ENTER_DISABLE;

      // A disable during AfterSpawnMove leaves _canUpdate false until the next enable restarts it.
      StopAllCoroutines();
    }

    public virtual void LookAt(Vector3 nextPos)
    {
      Vector3 dir = nextPos - _tr.position;
      float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
      Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);

      // Each call covers a deltaTime times rotateDamping share of the remaining angle; for
      // example, 1/60 s with damping 3 moves 5% of the way.
      _tr.rotation = Quaternion.Slerp(_tr.rotation, rotation, Time.deltaTime * rotateDamping);
    }

    private Enemy _enemy;

    private Transform _tr;

	}
}
