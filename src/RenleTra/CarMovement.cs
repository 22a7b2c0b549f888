/*
 * Moves a 2D car kinematically by setting its Rigidbody2D velocity and rotation directly each
 * physics step, with lights, wheel sprites and sounds following the input. Update samples forward
 * speed into _currentSpeed. FixedUpdate calls Run only after StartCar has set _activing, which
 * Start does when selfRun is set. Run reads the axes, drives engine sound and lights, turns the
 * body and front wheels, then asks CalcVelocity for the new forward speed; that call also toggles
 * the braking sound through _braking. StopCar clears _activing and silences both sounds.
 */
using UnityEngine;

namespace RenleTra
{
    public class CarMovement : MonoBehaviour
    {
        [Header("Lights")]
        public bool useRawInput;

        public GameObject l_wheel;
        public GameObject r_wheel;

        public GameObject l_fwdLight;
        public GameObject r_fwdLight;

        public GameObject l_brakingLight;
        public GameObject r_brakingLight;

        public bool selfRun;

        [Header("Forward moving")]
        public float acceleration = 0.3f;
        public float maxSpeed = 6;

        [Header("Reverse moving")]
        public float maxReverseSpeed = 4f;
        public float reverseAcceleration = 0.3f;

        [Header("Braking")]
        public float braking = 0.3f;

        [Header("Idle moving")]
        public float idleResist = 0.1f;

        [Header("Steering")]
        public float steering = 4;

        [Header("Debug Info")]
        public bool showDebugInfo = true;

        [Header("Audio")]
        public int engineSound_Id;
        public int brakingSound_Id;

        private float debug_velocity;
        private float debug_v;

        /// <summary>
        /// Velocity along the car's local up axis: positive when driving forward, negative when
        /// reversing.
        /// </summary>
        private float _currentSpeed;
        /// <summary>
        /// Dead zone around zero used to tell moving from stopped; set in Start.
        /// </summary>
        private float _smallSpeed;

        /// <summary>
        /// Set by CalcVelocity each step; _braking also persists across steps so the braking sound
        /// starts once per braking spell.
        /// </summary>
        private bool _reverse;
        private bool _braking;
        private bool _idleMoving;

        public float CurSpeed
        {
            get { return _currentSpeed; }
        }

        private bool _activing;

        public void StartCar()
        {
            Debug.Log("StartCar");
            _activing = true;
        }

        public void StopCar()
        {
            Debug.Log("StopCar");
            _activing = false;
            SoundManager.instance.StopSound(engineSound_Id);
            SoundManager.instance.StopSound(brakingSound_Id);
        }

        // Use this for initialization
        void Start()
        {
            // Dead zone is 5% of maxSpeed, e.g. maxSpeed 6 gives 0.3.
            _smallSpeed = maxSpeed * 0.05f;

            if (selfRun)
            {
                StartCar();
            }
        }

        void ShowBrakingLights(bool show)
        {
            // Switches only when the state changes, so SetActive isn't called every frame; the
            // right light follows the left one's state.
            if (l_brakingLight != null && l_brakingLight.activeSelf != show)
            {
                l_brakingLight.SetActive(show);
                r_brakingLight.SetActive(show);
            }
        }

        void ShowForwardLights(bool show)
        {
            if (l_fwdLight != null && l_fwdLight.activeSelf != show)
            {
                l_fwdLight.SetActive(show);
                r_fwdLight.SetActive(show);
            }
        }

        void StartBraking()
        {
            Debug.Log("StartBraking");
            SoundManager.instance.PlaySelfSound(brakingSound_Id, 0.9f, 0, gameObject, false);
        }

        void EndBraking()
        {
            SoundManager.instance.StopSound(brakingSound_Id);
        }

        /// <summary>
        /// Returns the next forward speed from a throttle in [-1,1] and _currentSpeed. Throttle
        /// against the current motion brakes: it adds throttle*braking and returns early, keeping
        /// _braking set. Every other path stops any braking sound and clears _braking. E.g. speed
        /// 5, throttle -1, braking 0.3 gives 4.7 and starts braking.
        /// </summary>
        float CalcVelocity(float trottle)
        {
            float velocity = _currentSpeed;
            _reverse = false;
            _idleMoving = false;

            if (trottle > 0)
            {
                // Forward throttle accelerates unless the car is clearly reversing, e.g. speed 2,
                // throttle 1, acceleration 0.3 gives 2.3, capped at maxSpeed.
                if (_currentSpeed > -_smallSpeed)
                {
                    velocity += trottle * acceleration;
                    if (velocity > maxSpeed)
                    {
                        velocity = maxSpeed;
                    }
                }
                else
                {
                    // Braking out of reverse: throttle is positive and speed negative, so speed
                    // moves toward zero, e.g. -3 + 1*0.3 = -2.7.
                    velocity += trottle * braking;
                    if (!_braking)
                    {
                        Debug.Log("StartBraking01");
                        StartBraking();
                    }
                    _braking = true;
                    return velocity;
                }

            }
            else if (_currentSpeed > _smallSpeed)
            {
                // Here throttle is zero or negative and the car is moving forward faster than the
                // dead zone.
                if (trottle == 0)
                {
                    _idleMoving = true;
                    // Coasting loses idleResist each step, e.g. speed 2 and idleResist 0.1 give 1.9.
                    velocity -= idleResist;
                }
                else
                {
                    velocity += trottle * braking;
                    if (!_braking)
                    {
                        Debug.Log("StartBraking02");
                        StartBraking();
                    }
                    _braking = true;
                    return velocity;
                }
            }
            else
            {
                // Near standstill or already reversing: zero throttle leaves speed unchanged,
                // negative throttle drives backward.
                if (trottle == 0)
                {
                    velocity += trottle * acceleration;
                    if (velocity > maxSpeed)
                    {
                        velocity = maxSpeed;
                    }
                }
                else
                {
                    _reverse = true;
                    velocity += trottle * reverseAcceleration;
                    // The reverse cap checks magnitude, e.g. -3.9 + -0.3 = -4.2 is set to -4 with
                    // maxReverseSpeed 4.
                    if (Mathf.Abs(velocity) > maxReverseSpeed)
                    {
                        velocity = -maxReverseSpeed;
                    }
                }

            }

            // Reached only when this step isn't braking, so a braking spell ends here and its
            // sound stops once.
            if (_braking)
            {
                EndBraking();
            }

            _braking = false;

            return velocity;
        }

        void SteerWheels(float angle)
        {
            l_wheel.transform.localEulerAngles = new Vector3(0, 0, angle);
            r_wheel.transform.localEulerAngles = l_wheel.transform.localEulerAngles;
        }

        /// <summary>
        /// Turns the front wheel sprites by input degrees per step and clamps the z angle to ±45°.
        /// Unity reports the angle in 0–360, so 45..100 means steered past +45 and 100..315 means
        /// past -45 (315 is -45). Releasing the raw axis snaps the wheels straight.
        /// </summary>
        void RotateWheels(float input, float raw_input)
        {
            Vector3 lWheelAngles = l_wheel.transform.localEulerAngles;
            lWheelAngles.z -= input;
            if (lWheelAngles.z < 100 && lWheelAngles.z > 45)
            {
                lWheelAngles.z = 45;
            }
            if (lWheelAngles.z > 100 && lWheelAngles.z < 315)
            {
                lWheelAngles.z = 315;
            }
            if (Mathf.Abs(raw_input) <= 0.0001f)
            {
                lWheelAngles.z = 0;
            }
            l_wheel.transform.localEulerAngles = lWheelAngles;
            r_wheel.transform.localEulerAngles = lWheelAngles;
        }

        /// <summary>
        /// Forward throttle lights the forward lights and negative throttle the braking lights;
        /// each stays on until throttle returns to zero, which turns both off.
        /// </summary>
        void ShowLights(float trottle)
        {
            if (trottle == 0)
            {
                ShowForwardLights(false);
                ShowBrakingLights(false);
            }
            else if (trottle > 0)
            {
                ShowForwardLights(true);
            }
            else
            {
                ShowBrakingLights(true);
            }
        }

        void FixedUpdate()
        {
            if (selfRun && _activing)
            {
                Run();
            }
        }

        void EngineSound(float trottle)
        {
            // Pitch grows with speed, e.g. speed 3 of maxSpeed 6 gives 0.5 and a pitch argument of
            // 1.0.
            float speedPitch = Mathf.Clamp01(Mathf.Abs(_currentSpeed) / maxSpeed);
            if (Mathf.Abs(trottle) > 0.01f)
            {
                SoundManager.instance.PlaySelfSound(engineSound_Id, 1f, speedPitch + 0.5f, gameObject, false);
            }
            else
            {
                SoundManager.instance.StopSound(engineSound_Id);
            }
        }

        public void Run()
        {
            float h = Input.GetAxis("Horizontal");
            float v = Input.GetAxis("Vertical");
            float raw_v = Input.GetAxisRaw("Vertical");

            EngineSound(v);

            debug_v = v;

            if (useRawInput)
            {
                ShowLights(raw_v);
            }
            else
            {
                ShowLights(v);
            }

            // angle

            float steerSign = 1;

            // Reversing flips steering, so backing up turns the car the way a real car turns when
            // backing.
            if (_currentSpeed < 0)
            {
                steerSign = -1;
            }

            // Negative h raises z and turns the car counterclockwise, e.g. z 10, h -1, steering 4
            // gives 14.
            float newAngle = transform.localEulerAngles.z - h * steering * steerSign;
            // The body turns only while moving faster than 0.2, so the car doesn't spin in place.
            if (GetComponent<Rigidbody2D>().velocity.magnitude > 0.2f)
            {
                transform.localEulerAngles = new Vector3(0, 0, newAngle);
            }

            RotateWheels(h, Input.GetAxisRaw("Horizontal"));

            // velocity
            float velocity = CalcVelocity(v);

            debug_velocity = velocity;
            // Velocity is set along the car's facing, which discards any sideways slide. Angular
            // velocity is zeroed, so rotation comes only from the transform edit above and not
            // from collisions.
            GetComponent<Rigidbody2D>().velocity = transform.up * velocity;
            GetComponent<Rigidbody2D>().angularVelocity = 0;
        }

        void Update()
        {
            // Projects world velocity onto the car's local axes, where y is speed along its
            // facing. It is sampled in Update, so Run in FixedUpdate reads the latest frame's
            // value.
            _currentSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody2D>().velocity).y;
        }

        void OnGUI()
        {
            if (!_activing)
            {
                return;
            }
            if (!showDebugInfo)
                return;

            GUI.color = new Color(0, 0, 0);
            GUILayout.Label("CurrentSpeed \t" + _currentSpeed.ToString("F2"));


            GUILayout.Label("VelocityY \t" + debug_velocity.ToString("F2"));
            GUILayout.Label("Braking \t" + _braking.ToString());
            GUILayout.Label("Reverse \t" + _reverse.ToString());
            GUILayout.Label("IdleMoving \t" + _idleMoving.ToString());
            GUILayout.Label("Trottle \t" + debug_v.ToString("F2"));
            GUILayout.Label("Angle \t" + transform.localEulerAngles.z.ToString("F2"));
        }
    }
}
