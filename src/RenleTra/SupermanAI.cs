/*
 * Flies a 2D enemy straight at the hero without following any path: Fly turns the transform toward
 * the hero's position and moves it there on every call. smoothMoving chooses both the loop and the
 * kind of motion: with it set, FixedUpdate runs Fly and moves the Rigidbody2D with forces; without
 * it, Update runs Fly and steps the transform with MoveTowards. Init runs from OnEnable, takes the
 * hero from GameManager and keeps the search settings in range. Fly waits on _canUpdate, which
 * only AfterSpawnMove sets true, and OnEnable starts that coroutine on every enable except the
 * first one after Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

namespace RenleTra {
    /// <summary>
    /// Data for this component should be in prefab
    /// </summary>
    public class SupermanAI : Pathfinding2D
    {
        /// <summary>
        /// Stages recorded in curstate. Awake must leave it at ENTER_AWAKE, because OnEnable
        /// compares against that value to tell the first enable from later ones.
        /// </summary>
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
        /// Chooses how MoveTo drives the Rigidbody2D when smoothMoving is set; HELICOPTER pushes
        /// with a force capped by MaxSpeed.
        /// </summary>
        public enum MoveType {
            HELICOPTER,
            AIRCRAFT
        }

        #region CONTROLS
        [Header("Search")]
        public float SearchPerSecond = 1f;
        public float SearchDistance = 20f;

        [Header("Moving")]
        public MoveType moveType = MoveType.HELICOPTER;
        /// <summary>
        /// Units per second for MoveTowards, or the force applied on each physics step in
        /// HELICOPTER mode.
        /// </summary>
        public float Speed = 20f;
        /// <summary>
        /// Velocity cap for HELICOPTER; a value of 0.01 or less means no cap.
        /// </summary>
        public float MaxSpeed = 0;
        public float turnDist = 4;
        public float rotateDamping = 3f;
        public float startBreakDist = 2f;
        /// <summary>
        /// CheckStop sets _curSpeed to 0 when the hero is closer than this.
        /// </summary>
        public float stopDist = 0.2f;
        public float minDistToPoint = 0.2f;
        public float _curSpeed = 20f;
        public float accelDuration = 1f;
        /// <summary>
        /// Init replaces this with the hero's transform on every enable, so a value set in the
        /// prefab does not last.
        /// </summary>
        public Transform Player = null;
        public bool smoothMoving = false;

        [Header("Animation")]
        public Animator animator;
        
        [Header("Private")]
        public bool search = true;
        /// <summary>
        /// Last point passed to MoveTo; OnDrawGizmos draws a line to it.
        /// </summary>
        private Vector3 _moveTarget;
        private Vector3 _pointB;
        /// <summary>
        /// Starts false and becomes true only when AfterSpawnMove completes; Update and FixedUpdate
        /// do nothing while it is false.
        /// </summary>
        private bool _canUpdate;
        public bool _canMoving = true;
        public float searchDamping = 1f;
        Vector3 _oldHeroPos;
        #endregion

        public States curstate = States.ENTER_AWAKE;
        public List<string> ai_log;


        public float tempDistance = 0;
        public float searchTimer = 0f;

        private Vector3 _stopPosition;
        public bool _canSearching;

        public bool CanSearching
        {
            get
            {
                return _canSearching;
            }

            set
            {
                _canSearching = value;
            }
        }

        private void AddAiLog(string log)
        {
        }

        private Enemy _enemy;
        private Transform _tr;
        private Rigidbody2D _rb2D;

        /// <summary>
        /// Caches the components and marks ENTER_AWAKE; this runs before the first OnEnable, which
        /// relies on that state to skip the after-spawn move.
        /// </summary>
        void Awake()
        {
            _tr = transform;
            _rb2D = GetComponent<Rigidbody2D>();
            ai_log = new List<string>();
            curstate = States.ENTER_AWAKE;
            _enemy = GetComponent<Enemy>();
        }

        public void EnableSearching()
        {
            CanSearching = true;
        }

        public void DisableSearching()
        {
            CanSearching = false;
        }

        private void Init()
        {
            _curSpeed = Speed;
            if (SearchPerSecond == 0)
                SearchPerSecond = 1;

            if (SearchDistance < 0)
                SearchDistance = 0;

            // Needs GameManager.instance and its hero to exist whenever the component is enabled.
            Player = GameManager.instance.hero.transform;
        }

        void Start()
        {
            curstate = States.ENTER_START;
        }

        /// <summary>
        /// Re-allows movement and zeroes _curSpeed inside stopDist; with stopDist 0.2 and the hero
        /// 0.15 away, _curSpeed becomes 0. The local tempDistance hides the field of the same name.
        /// </summary>
        private void CheckStop()
        {
            float tempDistance = Vector3.Distance(_tr.position, Player.position);
            if (tempDistance < startBreakDist)
            {
            }

            _canMoving = true;
            if (tempDistance < stopDist)
            {
                _curSpeed = 0;
            }
        }

        private void AnimateMove(float sp)
        {
            _enemy.SetAnimSpeed(sp);
        }

        private void Fly () {
            LookAt(Player.position);
            MoveTo(Player.position);
        }

        void Update()
        {
            if ( ! _canUpdate) {

                return;
            }
            if (!smoothMoving)
            {
                Fly();
            }
        }

        /// <summary>
        /// Physics forces belong in FixedUpdate, so the smooth path runs here and the transform
        /// path runs in Update.
        /// </summary>
        void FixedUpdate()
        {
            if ( ! _canUpdate) {

                return;
            }
            if (smoothMoving)
            {
                Fly();
            }
        }

        /// <summary>
        /// Clears search for one interval and then sets it again; SearchPerSecond 2 gives 0.5 s. It
        /// only works when started with StartCoroutine.
        /// </summary>
        IEnumerator SearchTimer()
        {
            search = false;
            yield return new WaitForSeconds(1 / SearchPerSecond);
            search = true;
        }

        public virtual void MoveTo(Vector3 target)
        {
            _moveTarget = target;
            if (smoothMoving)
            {
                var dir = target - _tr.position;
                dir.Normalize();
				switch (moveType)
				{
					case MoveType.HELICOPTER:
						_rb2D.AddForce(dir * Speed);
						// When the resulting speed is above MaxSpeed, the velocity is divided by
						// their ratio. For example, speed 30 with MaxSpeed 20 gives coeff 1.5 and
						// a new speed of 20 in the same direction.
						var speed = Vector3.Magnitude(_rb2D.velocity);
						if (MaxSpeed > 0.01f && speed > MaxSpeed)
						{
							var coeff = speed / MaxSpeed;
							_rb2D.velocity = _rb2D.velocity/coeff;
						}
						break;
					case MoveType.AIRCRAFT:
						break;
				}
            }
            else {
                // MoveTowards moves at most Time.deltaTime * Speed and stops on the target; Speed
                // 20 at 0.02 s per frame moves 0.4 units.
                _tr.position = Vector3.MoveTowards(_tr.position, target, Time.deltaTime * Speed);
            }
        }

        /// <summary>
        /// Chases the hero for maxTime seconds while _canUpdate is held false, so Update and
        /// FixedUpdate do not move the enemy as well. Each pass homes on the hero's live position
        /// rather than on target. When it finishes, it turns updates back on, resets the search
        /// fields and sets EXIT_AFTERSPAWN.
        /// </summary>
        public IEnumerator AfterSpawnMove(Vector3 target, float maxTime)
        {
            curstate = States.ENTER_AFTERSPAWN;
            _canUpdate = false;
            var fixedupdate = new WaitForFixedUpdate();
            float time = 0;
            var dir = target - _tr.position;
            dir.Normalize();
            while (time < maxTime)
            {
                // time adds Time.deltaTime once per pass, so maxTime 3 ends after about three
                // seconds at any frame rate.
                time += Time.deltaTime;
                MoveTo(Player.position);
                LookAt(Player.position);
                AnimateMove(1);
                // The wait matches the motion used: fixed steps for forces, one pass per frame for
                // MoveTowards.
                if (smoothMoving)
                {
                    yield return fixedupdate;
                }
				else {
					yield return new WaitForEndOfFrame();
				}
            }
            _canUpdate = true;
            _canSearching = true;
            search = true;
            searchDamping = 1;
            searchTimer = 100;
            curstate = States.EXIT_AFTERSPAWN;

        }

        /// <summary>
        /// The first enable after Awake only runs Init; every later enable also starts a
        /// three-second AfterSpawnMove.
        /// </summary>
        private void OnEnable()
        {
			var first = curstate == States.ENTER_AWAKE;
            curstate = States.ENTER_ENABLE;
            Init();
            if (first)
            {
                return;
            }
            StartCoroutine(AfterSpawnMove(Player.transform.position, 3));
        }

        private void OnDisable()
        {
            curstate = States.ENTER_DISABLE;
            // This ends an unfinished AfterSpawnMove and leaves _canUpdate false until the next
            // enable starts a fresh one.
            StopAllCoroutines();
        }

        /// <summary>
        /// Rotates about Z so that local +X points at nextPos. Atan2 gives the angle; a target
        /// straight above gives 90 degrees. Slerp covers Time.deltaTime * rotateDamping of the
        /// remaining turn, about 5 percent per frame at 60 fps with damping 3.
        /// </summary>
        public virtual void LookAt(Vector3 nextPos)
        {
            Vector3 vectorToNext = nextPos - _tr.position;
            float angle = Mathf.Atan2(vectorToNext.y, vectorToNext.x) * Mathf.Rad2Deg;
            Quaternion quatForeward = Quaternion.AngleAxis(angle, Vector3.forward);
            _tr.rotation = Quaternion.Slerp(_tr.rotation, quatForeward, Time.deltaTime * rotateDamping);
        }

        /// <summary>
        /// Vector3.zero means no target has been set yet, so nothing is drawn before MoveTo runs.
        /// </summary>
        public void OnDrawGizmos()
        {
            if (_moveTarget == Vector3.zero)
            {
                return;
            }
            Gizmos.color = Color.green;
            Gizmos.DrawLine(_tr.position, _moveTarget);
        }
    }
}
