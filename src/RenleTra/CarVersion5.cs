/*
 * Kinematic car built on BasePhysCar2D that sets the body's velocity and rotation directly, using
 * the same speed rules as CarMovement. Run lets the base class take its step first. It then turns
 * the body from H_input and sets velocity from CalcVelocity(V_input). Braking flags persist
 * between calls, so StartBraking and EndBraking fire once per braking spell.
 */
using UnityEngine;

namespace RenleTra
{
    public class CarVersion5 : BasePhysCar2D
    {
        private bool _braking;
        private bool _reverse;
        private bool _idleMoving;

        private float debug_h;
        private float debug_v;

        /// <summary>
        /// Returns the next forward speed. Throttle against the current motion brakes by braking
        /// per step and returns early with _braking held. The other paths accelerate toward
        /// maxSpeed, coast down by idleResist, or reverse toward -maxReverseSpeed, and each ends
        /// any braking spell. E.g. CurSpeed -2, throttle 1, braking 0.3 gives -1.7.
        /// </summary>
        protected override float CalcVelocity(float trottle)
        {
            float velocity = CurSpeed;
            _reverse = false;
            _idleMoving = false;

            if (trottle > 0)
            {
                // SmallSpeed is the dead zone: forward throttle accelerates unless the car is
                // reversing faster than it.
                if (CurSpeed > -SmallSpeed)
                {
                    velocity += trottle * acceleration;
                    if (velocity > maxSpeed)
                    {
                        velocity = maxSpeed;
                    }
                }
                else
                {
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
            else if (CurSpeed > SmallSpeed)
            {
                if (trottle == 0)
                {
                    _idleMoving = true;
                    // Coasting loses idleResist each step.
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
                    // The reverse cap checks magnitude, e.g. -3.9 - 0.3 = -4.2 is set to -4 with
                    // maxReverseSpeed 4.
                    if (Mathf.Abs(velocity) > maxReverseSpeed)
                    {
                        velocity = -maxReverseSpeed;
                    }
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

        public override void Run()
        {
            base.Run();

            float steerSign = 1;
            // Backing up flips the steering direction.
            if (CurSpeed < 0)
            {
                steerSign = -1;
            }

            float newAngle = transform.localEulerAngles.z - H_input * steering * steerSign;
            // No turning below speed 0.2, so the car doesn't spin in place.
            if (GetComponent<Rigidbody2D>().velocity.magnitude > 0.2f)
            {
                transform.localEulerAngles = new Vector3(0, 0, newAngle);
            }

            float velocity = CalcVelocity(V_input);

            // Velocity is set along the facing and spin is cleared, so only the transform edit
            // above rotates the car.
            GetComponent<Rigidbody2D>().velocity = transform.up * velocity;
            GetComponent<Rigidbody2D>().angularVelocity = 0;
        }

        public override void ShowGUI()
        {
            base.ShowGUI();

            GUI.color = new Color(0, 0, 0);
            GUILayout.Label("CurrentSpeed \t" + CurSpeed.ToString("F2"));


            GUILayout.Label("VelocityY \t" + GetComponent<Rigidbody2D>().velocity.ToString());
            GUILayout.Label("Braking \t" + _braking.ToString());
            GUILayout.Label("Reverse \t" + _reverse.ToString());
            GUILayout.Label("IdleMoving \t" + _idleMoving.ToString());
            GUILayout.Label("Trottle \t" + V_input.ToString("F2"));
            GUILayout.Label("Angle \t" + transform.localEulerAngles.z.ToString("F2"));
        }


    }
}
