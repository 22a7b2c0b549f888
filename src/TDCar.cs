/*
 * Drives a four-tire 2D car each physics step. Input becomes acceleration and brake amounts, and a
 * torque is derived from the current speed. The same resulting force is applied to all four tires
 * along their local up axis. Front tires are steered through angular velocity, snapped back to the
 * body's heading when there is no horizontal input, and clamped when they turn past maxWheelAngle.
 * Order inside Run matters: input conversion sets reversing, which the speed calculation then
 * reads.
 */
using UnityEngine;

public class TDCar : MonoBehaviour
{
	[Header("Wheels")]
	public TDTire fwdLTire;
	public TDTire fwdRTire;
	public TDTire LTire;
	public TDTire RTire;
	
	
	[Header("Params")]
    public float maxWheelAngle = 15f;

    public float turnSpeed = 5f;

    public float drift = 0.1f;

    public float maxSpeed = 60f;
    public float maxTorque = 35f;
    public float minTorque = 10f;
    public float brakePower = 40f;

    public bool all4x4 = true;
    
	
	[Header("Advanced")]
    public float accelChangeSmoothing = 2f;

    public float reversingSpeedFactor = 0.3f;
    private float targetAccelInput = 0f;

    private float smallSpeed;
    private bool reversing;
    private float maxReversingSpeed;
    public float CurrentSpeed{ get; private set; }
    public float AccelInput { get; private set; }
    public float BrakeInput { get; private set; }
    public float SpeedFactor { get; private set; }

    private float curvedSpeedFactor;
    float wheelsAngle = 0f;
    
    
    public bool showDebugInfo = false;
    public bool selfRun = false;

    // Use this for initialization
    void Awake()
    {
        // Both limits are fixed here from maxSpeed; with 60 they are 3 and 18, and later changes
        // to maxSpeed do not update them.
        smallSpeed = maxSpeed * 0.05f;
        maxReversingSpeed = maxSpeed * reversingSpeedFactor;
    }
	
    public void StartCar()
    {
		HingeJoint2D[] joints = GetComponentsInChildren<HingeJoint2D>();
		foreach (var joint in joints) {
		  Debug.Log("HingeJoint2D refresh");
		  joint.enabled = false;
		  joint.enabled = true;
		}
    }
    

    void Start()
    {
    }

    private void Update()
    {
    }

    private float CurveFactor(float factor)
    {
        // Ease-out curve: 0 gives 0, 0.5 gives 0.75, 1 gives 1.
        return 1f - (1f - factor) * (1f - factor);
    }

    void CalculateSpeedValues()
    {
		CurrentSpeed = transform.InverseTransformDirection(gameObject.GetComponent<Rigidbody2D>().velocity).y;
		
		// Fraction of the speed limit in use, clamped to 0..1, so 30 of 60 gives 0.5; reversing
		// uses maxReversingSpeed and no curve.
		SpeedFactor = Mathf.InverseLerp(0f, reversing ? maxReversingSpeed : maxSpeed, Mathf.Abs(CurrentSpeed));
		curvedSpeedFactor = reversing ? 0 : CurveFactor(SpeedFactor);
    }
    
    void ConvertInputToAccelerationAndBraking(float trottle)
    {
        reversing = false;
		
        if (trottle > 0f)
        {
            // CurrentSpeed here is still the value from the previous Run, because
            // CalculateSpeedValues runs after this method.
            if (CurrentSpeed > -smallSpeed)
            {
                targetAccelInput = trottle;
                BrakeInput = 0;
            }
            else
            {
                BrakeInput = trottle;
                targetAccelInput = 0f;
            }
        }
        else
        {
            if (CurrentSpeed > smallSpeed)
            {
                BrakeInput = -trottle;
                targetAccelInput = 0;
            }
            else
            {
                // A throttle of zero at low speed also lands here, setting reversing with a target
                // of zero.
                BrakeInput = 0;
                targetAccelInput = trottle;
                reversing = true;
            }
        }
        // AccelInput eases toward the target: with smoothing 2 and a 0.02 s step it moves 0.04 per
        // call, taking 0.5 s from 0 to 1.
        AccelInput = Mathf.MoveTowards(AccelInput, targetAccelInput, Time.deltaTime * accelChangeSmoothing);

    }
    
    public void Run()
    {
		//update tire friction
        fwdLTire.UpdateFriction(drift);
        fwdRTire.UpdateFriction(drift);
        LTire.UpdateFriction(drift);
        RTire.UpdateFriction(drift);
		
		
        //get inputs
        float v = Input.GetAxis("Vertical");
		
        ConvertInputToAccelerationAndBraking(v);
		
        //update engine power
        CalculateSpeedValues();
		
        // Torque falls from maxTorque toward minTorque as speed rises: at curved factor 0.75 it is
        // 35 + (10 - 35) * 0.75 = 16.25. At full speed the target becomes 0, so no drive force is
        // added.
        float targetTorque = Mathf.Lerp(maxTorque, SpeedFactor < 1f ? minTorque : 0f, reversing ? SpeedFactor : curvedSpeedFactor);

        //acceleration and braking
        float acceleration = AccelInput * targetTorque;
        float brakes = BrakeInput * brakePower;
        // BrakeInput is never negative, so this sign flip makes braking oppose the current
        // direction of travel.
        if (CurrentSpeed >= 0)
        {
            brakes *= -1;
        }
		
        //set throttle for tires
        fwdLTire.UpdateDrive2(acceleration + brakes);
        fwdRTire.UpdateDrive2(acceleration + brakes);

        LTire.UpdateDrive2(acceleration + brakes);
        RTire.UpdateDrive2(acceleration + brakes);
		
        //set direction for front tires
        float h = Input.GetAxis("Horizontal");
		
        // With no steering input the front tires stop turning and take the body's heading,
        // centering them.
        if(h == 0)
        {
			fwdLTire.GetComponent<Rigidbody2D>().angularVelocity = 0;
			fwdRTire.GetComponent<Rigidbody2D>().angularVelocity = 0;

			fwdLTire.GetComponent<Rigidbody2D>().rotation = this.GetComponent<Rigidbody2D>().rotation;
			fwdRTire.GetComponent<Rigidbody2D>().rotation = this.GetComponent<Rigidbody2D>().rotation;
        }
		
		wheelsAngle = this.GetComponent<Rigidbody2D>().rotation - fwdLTire.GetComponent<Rigidbody2D>().rotation;
		
		float min = -maxWheelAngle;
		float max = maxWheelAngle;

		// The 2 degree margin lets the angle overshoot before clamping: with maxWheelAngle 15, an
		// angle of 18 is set back to 15 while 16 is left alone. Clamping returns early, so no
		// steering is applied that frame.
		if(wheelsAngle < min - 2 || wheelsAngle > max + 2)
		{
			fwdLTire.GetComponent<Rigidbody2D>().angularVelocity = 0;
			fwdRTire.GetComponent<Rigidbody2D>().angularVelocity = 0;
			
			
			if(wheelsAngle < min)
			{
				fwdLTire.GetComponent<Rigidbody2D>().rotation = this.GetComponent<Rigidbody2D>().rotation - min;
				fwdRTire.GetComponent<Rigidbody2D>().rotation = this.GetComponent<Rigidbody2D>().rotation - min;
			}
			
			if(wheelsAngle > max)
			{
				fwdLTire.GetComponent<Rigidbody2D>().rotation = this.GetComponent<Rigidbody2D>().rotation - max;
				fwdRTire.GetComponent<Rigidbody2D>().rotation = this.GetComponent<Rigidbody2D>().rotation - max;
			}
			
			return;
		}
		
		fwdLTire.UpdateTurn(h * turnSpeed);
        fwdRTire.UpdateTurn(h * turnSpeed);
    }
	
	
	
    void FixedUpdate()
    {
		// Without selfRun, Run happens only when another component calls it.
		if(selfRun)
		{
			this.Run();
		}
		
    }
	
    private void OnGUI()
    {
        if (showDebugInfo == false) return;

        GUILayout.Label("CurrentSpeed \t" + CurrentSpeed.ToString("F2"));
        GUILayout.Label("SpeedFactor \t" + SpeedFactor.ToString("F2"));
        GUILayout.Label("AccelInput \t" + AccelInput.ToString("F2"));
        GUILayout.Label("BrakeInput \t" + BrakeInput.ToString("F2"));
		GUILayout.Label("WheelsAngle \t" + wheelsAngle.ToString("F2"));
		GUILayout.Label("Rig Rotation \t" + this.GetComponent<Rigidbody2D>().rotation.ToString("F2"));
    }
}
