using UnityEngine;

namespace RenleTra
{
    /// <summary>
    /// Base of the physics cars (CarVersion5/6/7): reads the input and the forward speed each Run,
    /// plays the engine and brake sounds, and drives the hero's car as its IMotor.
    /// </summary>
    public abstract class BasePhysCar2D : MonoBehaviour, IMotor
    {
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

        protected float H_input;
        protected float V_input;
        protected float V_rawinput;

        private float _currentSpeed;
        private bool _activing;

        public float CurSpeed
        {
            get { return _currentSpeed; }
        }

        // Speeds within 5% of maxSpeed of zero count as stopped when picking brake or reverse.
        public float SmallSpeed
        {
            get { return maxSpeed * 0.05f; }
        }

        public float GetMaxSpeed()
        {
            return CurSpeed < 0 ? maxReverseSpeed : maxSpeed;
        }

        public virtual void StartCar()
        {
            Debug.Log("StartCar");
            _activing = true;
        }

        public virtual void StopCar()
        {
            Debug.Log("StopCar");
            _activing = false;
            SoundManager.instance.StopSound(engineSound_Id);
            SoundManager.instance.StopSound(brakingSound_Id);
        }

        protected void StartBraking()
        {
            Debug.Log("StartBraking");
            SoundManager.instance.PlaySelfSound(brakingSound_Id, 0.9f, 0, gameObject, false);
        }

        protected void EndBraking()
        {
            SoundManager.instance.StopSound(brakingSound_Id);
        }

        protected abstract float CalcVelocity(float trottle);

        /// <summary>
        /// Subclasses call this first, then steer and drive from H_input, V_input and CurSpeed.
        /// </summary>
        public virtual void Run()
        {
            H_input = Input.GetAxis("Horizontal");
            V_input = Input.GetAxis("Vertical");
            V_rawinput = Input.GetAxisRaw("Vertical");
            _currentSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody2D>().velocity).y;

            PlaySoundEngine();
        }

        public virtual void ShowGUI()
        {
        }

        void Start()
        {
            if (selfRun)
            {
                StartCar();
            }
        }

        void FixedUpdate()
        {
            if (selfRun)
            {
                Run();
            }
        }

        void OnGUI()
        {
            if (!_activing || !showDebugInfo)
                return;
            ShowGUI();
        }

        #region IMotor

        public int EngineSoundId
        {
            get { return engineSound_Id; }
        }

        public float CurrentSpeed
        {
            get { return CurSpeed; }
        }

        public float GetSpeedFactor
        {
            get { return Mathf.Abs(CurSpeed) / GetMaxSpeed(); }
        }

        public bool IsTrotle
        {
            get { return Mathf.Abs(V_input) > 0.01f; }
        }

        public bool HeroInCarIsVisible
        {
            get { return Singleton<GameSettings>.Instance.GlobalParams.heroInCarIsVisible; }
        }

        public void StartMotor()
        {
            StartCar();
        }

        public void StopMotor()
        {
            StopCar();
        }

        /// <summary>
        /// The car drives on its own tuning (maxSpeed, steering); speed and rotateSpeed are not used.
        /// Returns the aim angle to the cursor, +90 like the hero's, for the visible hero's sprite.
        /// </summary>
        public float RunMotor(float speed, float rotateSpeed)
        {
            Run();

            Vector3 direction = Input.mousePosition - Camera.main.WorldToScreenPoint(transform.position);
            return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + 90;
        }

        public void PlaySoundEngine()
        {
            // Pitch runs from 0.5 at rest to 1.5 at maxSpeed.
            float speedPitch = Mathf.Clamp01(Mathf.Abs(CurSpeed) / maxSpeed);
            if (IsTrotle)
            {
                SoundManager.instance.PlaySelfSound(engineSound_Id, 1f, speedPitch + 0.5f, gameObject, false);
            }
            else
            {
                SoundManager.instance.StopSound(engineSound_Id);
            }
        }

        #endregion
    }
}
