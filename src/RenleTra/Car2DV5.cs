/*
 * Drives a 2D car by handing player input to two pluggable parts, an engine and a steering gear,
 * through one shared CarPart.CarWorkParams object. Awake fills in the body and speed limits from
 * the engine. When selfRun is set, Start calls engine.Init and each FixedUpdate calls Run. Run
 * measures forward speed and writes the vertical axis into the parameters for the engine. It then
 * overwrites the same input fields with the horizontal axis for the steering gear, so the order of
 * the two part calls matters.
 */
using UnityEngine;

namespace RenleTra
{
    public class Car2DV5 : MonoBehaviour
    {
        public EngineV5 engine;
        public SteeringGear5 steeringGear;

        public bool selfRun;
        public bool showInfo;
        public bool useFastInput;

        [HideInInspector]
        public float trottle;
        [HideInInspector]
        public float raw_trottle;
        private float turn;
        private float raw_turn;

        private CarPart.CarWorkParams parameters;

        void Awake()
        {
            parameters = new CarPart.CarWorkParams();
            parameters.body = GetComponent<Rigidbody2D>();
            // smallSpeed is 5% of the engine's top speed, e.g. maxSpeed 10 gives 0.5; the steering
            // gear cuts turning below it.
            parameters.smallSpeed = engine.maxSpeed * 0.05f;
            parameters.maxSpeed = engine.maxSpeed;
        }

        private void StartRunning()
        {
            engine.Init();
        }

        private void EndRunning()
        {

        }

        void Start ()
        {
            if (selfRun)
            {
                StartRunning();
            }
        }
	
        void Update ()
        {
		
        }

        public void Run()
        {
            // get current speed
            parameters.curSpeed = transform.InverseTransformDirection(GetComponent<Rigidbody2D>().velocity).y;

            // trottle
            trottle = Input.GetAxis("Vertical");
            raw_trottle = Input.GetAxisRaw("Vertical");
            parameters.input = trottle;
            // useFastInput hands the parts the unsmoothed axis instead of Unity's smoothed one;
            // raw_input carries the unsmoothed value either way.
            if (useFastInput)
            {
                parameters.input = raw_trottle;
            }
            parameters.raw_input = raw_trottle;
            // update engine
            engine.UpdateForce(parameters);

            // angle
            turn = Input.GetAxis("Horizontal");
            raw_turn = Input.GetAxisRaw("Horizontal");
            // The same params object is reused, so from here input and raw_input hold steering
            // values; the engine has already consumed the throttle values above.
            parameters.input = turn;
            if (useFastInput)
            {
                parameters.input = raw_turn;
            }
            parameters.raw_input = raw_turn;
            // update steering
            steeringGear.UpdateForce(parameters);
        }

        void FixedUpdate()
        {
            if (selfRun)
            {
                Run();
            }
        }

        private void OnGUI()
        {
            if (!showInfo)
            {
                return;
            }
            engine.OnGUI();
            steeringGear.OnGUI();
            GUI.color = new Color(0, 0, 0);
            GUILayout.Label("CurrentSpeed \t" + parameters.curSpeed.ToString("F2"));
        }
    }

}
