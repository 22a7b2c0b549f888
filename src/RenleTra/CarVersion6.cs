/*
 * Physics-driven car built on BasePhysCar2D. In its default ADD_RELATIVE_FORCE mode it pushes the
 * body with forces read from speed curves and turns it by setting angular velocity. StartCar
 * rebuilds the force, brake and idle curves from maxSpeed and the inertia settings, so they are
 * ready before Run uses them. Each Run, after the base step, steers by the chosen TurnType.
 * CalcVelocity then turns throttle and CurSpeed into a number, a force in the force modes and a
 * speed in APPLY_VELOCITY, and the MoveType switch applies it.
 */
using UnityEngine;

namespace RenleTra
{
    public class CarVersion6 : BasePhysCar2D
    {
        public enum MoveType
        {
            ADD_RELATIVE_FORCE,
            ADD_FORCE,
            APPLY_VELOCITY,
        }
        /// <summary>
        /// Curves map a speed to a force; in ADD_RELATIVE_FORCE mode CalcVelocity evaluates them in
        /// place of the raw speed.
        /// </summary>
        public AnimationCurve forceFromSpeed;
        public AnimationCurve idleFromSpeed;
        public AnimationCurve brakeFromSpeed;
        private MoveType moveType = MoveType.ADD_RELATIVE_FORCE;

        /// <summary>
        /// Force per unit of speed on the linear force curve, e.g. maxSpeed 6 and 100 make the
        /// curve reach 600 at top speed.
        /// </summary>
        [Header("Advanced")]
        public float forceAcceleration = 100; // on 1 speedForceCurve

        /// <summary>
        /// Slopes of the idle and brake curves, built the same way; a value of 0 or less keeps the
        /// curve as set in the inspector.
        /// </summary>
        public float idleInertion = 10; // on 1 speedForceCurve
        public float brakeInertion = 1; // on 1 speedForceCurve

        public enum TurnType
        {
            ADD_TORGUE,
            APPLY_ANGULAR_VELOCITY,
            TRANSFORM_LOCAL_ANGLES,
        }
        private TurnType turnType = TurnType.APPLY_ANGULAR_VELOCITY;

        private bool _braking;
        private bool _reverse;
        private bool _idleMoving;

        private float debug_h;
        private float debug_v;
        private float debug_rot;
        private Vector3 debug_localEulerAngles;

        void MakeForceCurve()
        {
            // Straight line from (0,0) to (maxSpeed, forceAcceleration*maxSpeed), so the force
            // grows with speed, e.g. maxSpeed 6, forceAcceleration 100: speed 3 gives 300.
            forceFromSpeed = AnimationCurve.Linear(0, 0, maxSpeed, forceAcceleration * maxSpeed);
        }

        void MakeBrakeCurve()
        {
            brakeFromSpeed = AnimationCurve.Linear(0, 0, maxSpeed, brakeInertion * maxSpeed);
        }

        void MakeIdleCurve()
        {
            // Eases from 0 at speed 1 up to idleInertion*maxSpeed at maxSpeed, flat at both ends.
            idleFromSpeed = AnimationCurve.EaseInOut(1, 0, maxSpeed, idleInertion * maxSpeed);
        }

        public override void StartCar()
        {
            base.StartCar();

            // Curves are rebuilt only for positive settings; otherwise the inspector curves are
            // left in place.
            if (forceAcceleration > 0)
            {
                MakeForceCurve();
            }
            if (brakeInertion > 0)
            {
                MakeBrakeCurve();
            }
            if (idleInertion > 0)
            {
                MakeIdleCurve();
            }
        }

        /// <summary>
        /// Limits the drive value. In APPLY_VELOCITY mode a value above |max| becomes max. In any
        /// mode, once CurSpeed's magnitude exceeds |max| the result is 0 and drive is cut, e.g. max
        /// 6 and CurSpeed 6.2 return 0 until speed drops.
        /// </summary>
        float CheckMaxSpeed(float velocity, float max)
        {
            if (moveType == MoveType.APPLY_VELOCITY)
            {
                if (velocity > Mathf.Abs(max))
                {
                    return max;
                }
            }
            if (Mathf.Abs(CurSpeed) > Mathf.Abs(max))
            {
                return 0;
            }

            return velocity;
        }

        /// <summary>
        /// Same branch layout as the kinematic car, but in ADD_RELATIVE_FORCE mode each branch
        /// swaps the computed speed for a curve force. Forward drive reads forceFromSpeed, braking
        /// and coasting use negated brake and idle forces, and reverse uses a negated forward
        /// force. E.g. CurSpeed 2, throttle 1, acceleration 0.3, forceAcceleration 100: 2.3 maps to
        /// 230, which CheckMaxSpeed passes below maxSpeed 6.
        /// </summary>
        protected override float CalcVelocity(float trottle)
        {
            float velocity = CurSpeed;
            _reverse = false;
            _idleMoving = false;

            if (trottle > 0)
            {
                if (CurSpeed > -SmallSpeed)
                {
                    velocity += trottle * acceleration;
                    if (moveType == MoveType.ADD_RELATIVE_FORCE)
                    {
                        velocity = forceFromSpeed.Evaluate(velocity);
                    }
                    velocity = CheckMaxSpeed(velocity, maxSpeed);
                }
                else
                {
                    velocity += trottle * braking;
                    if (moveType == MoveType.ADD_RELATIVE_FORCE)
                    {
                        // Braking out of reverse: the brake force is read from the magnitude and
                        // kept positive, so it pushes forward against the backward motion.
                        velocity = brakeFromSpeed.Evaluate(Mathf.Abs(velocity));
                    }
                    if (!_braking)
                    {
                        Debug.Log("StartBraking01");
                        StartBraking();
                    }
                    _braking = true;
                    return velocity;
                }

            }
            else if (CurSpeed > SmallSpeed)
            {
                if (trottle == 0)
                {
                    _idleMoving = true;
                    // Unlike the older cars, coasting adds idleResist whatever the throttle; with
                    // forces, the idle curve's force pushes against the motion.
                    velocity += idleResist;
                    if (moveType == MoveType.ADD_RELATIVE_FORCE)
                    {
                        velocity = -idleFromSpeed.Evaluate(velocity);
                    }
                }
                else
                {
                    velocity += trottle * braking;
                    if (moveType == MoveType.ADD_RELATIVE_FORCE)
                    {
                        // Negated so the force points backward against forward motion.
                        velocity = -brakeFromSpeed.Evaluate(velocity);
                    }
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
                if (trottle == 0)
                {
                    // Near standstill or reversing with no throttle: the idle force is read from
                    // the speed magnitude and stays positive.
                    velocity += idleResist;
                    if (moveType == MoveType.ADD_RELATIVE_FORCE)
                    {
                        velocity = idleFromSpeed.Evaluate(Mathf.Abs(velocity));
                    }
                    velocity = CheckMaxSpeed(velocity, maxSpeed);
                }
                else
                {
                    _reverse = true;
                    velocity += trottle * reverseAcceleration;
                    if (moveType == MoveType.ADD_RELATIVE_FORCE)
                    {
                        // Reverse drive is the forward curve's force negated; CheckMaxSpeed with
                        // -maxReverseSpeed cuts it once |CurSpeed| passes maxReverseSpeed.
                        velocity = -forceFromSpeed.Evaluate(Mathf.Abs(velocity));
                    }
                    velocity = CheckMaxSpeed(velocity, -maxReverseSpeed);
                }

            }

            // Reached only outside braking, so a braking spell ends here once.
            if (_braking)
            {
                EndBraking();
            }

            _braking = false;

            return velocity;
        }

        /// <summary>
        /// Sets spin directly: positive H_input turns clockwise when moving forward, and backing up
        /// flips the sign. Spin is zeroed when raw throttle is 0, but the speed check after it sets
        /// spin again whenever the car is faster than SmallSpeed. E.g. H_input 1, steering 4,
        /// forward: angular velocity -4.
        /// </summary>
        void ApplyAngularVelocity()
        {
            float steerSign = -1;
            if (CurSpeed < 0)
            {
                steerSign = 1;
            }

            if (V_rawinput == 0)
            {
                GetComponent<Rigidbody2D>().angularVelocity = 0;
            }
            if (Mathf.Abs(CurSpeed) > SmallSpeed)
            {
                GetComponent<Rigidbody2D>().angularVelocity = H_input * steerSign * steering;
            }
        }

        public override void Run()
        {          
            base.Run();

            float steerSign = 1;
            if (CurSpeed < 0)
            {
                steerSign = -1;
            }

            // angle
            switch (turnType)
            {
                case TurnType.ADD_TORGUE:
                        // Torque accumulates on the body, so the turn rate depends on its inertia
                        // and angular drag.
                        GetComponent<Rigidbody2D>().AddTorque(-H_input*steering);
                break;
                case TurnType.APPLY_ANGULAR_VELOCITY:
                    ApplyAngularVelocity();
                break;
                case TurnType.TRANSFORM_LOCAL_ANGLES:
                    float newAngle = transform.localEulerAngles.z - H_input * steering * steerSign;
                    // Transform turning happens only above SmallSpeed.
                    if (GetComponent<Rigidbody2D>().velocity.magnitude > SmallSpeed)
                    {
                        transform.localEulerAngles = new Vector3(0, 0, newAngle);
                    }
                    break;
            }

            // velocity
            float velocity = CalcVelocity(V_input);
            switch (moveType)
            {
                // World-space push along global up, whatever the car's facing; the relative case
                // below pushes along the car's own up axis.
                case MoveType.ADD_FORCE:
                    GetComponent<Rigidbody2D>().AddForce(Vector2.up * velocity);
                    break;
                case MoveType.ADD_RELATIVE_FORCE:
                    if (velocity != 0)
                    {
                        GetComponent<Rigidbody2D>().AddRelativeForce(Vector2.up * velocity);
                    }
                    break;
                case MoveType.APPLY_VELOCITY:
                    GetComponent<Rigidbody2D>().velocity = transform.up * velocity;
                    break;
            }
            
            // Only the transform-angle mode clears spin, since the other two turn modes work
            // through it.
            if (turnType == TurnType.TRANSFORM_LOCAL_ANGLES)
            {
                GetComponent<Rigidbody2D>().angularVelocity = 0;
            }
        }

        public override void ShowGUI()
        {
            base.ShowGUI();
            GUI.color = new Color(0, 0, 0);
            GUILayout.Label("CurrentSpeed \t" + CurSpeed.ToString("F2"));
            // Speed as a fraction of GetMaxSpeed, e.g. 3 of 6 shows 0.50.
            float spFactor = Mathf.Abs(CurSpeed) / GetMaxSpeed();
            GUILayout.Label("SpeedFactor \t" + spFactor.ToString("F2"));


            GUILayout.Label("Velocity \t" + GetComponent<Rigidbody2D>().velocity.ToString());
            GUILayout.Label("Braking \t" + _braking.ToString());
            GUILayout.Label("Reverse \t" + _reverse.ToString());
            GUILayout.Label("IdleMoving \t" + _idleMoving.ToString());
            GUILayout.Label("Trottle \t" + V_input.ToString("F2"));
            GUILayout.Label("H Input \t" + H_input.ToString("F2"));
            GUILayout.Label("Angle \t" + transform.localEulerAngles.z.ToString("F2"));
        }


    }
}
