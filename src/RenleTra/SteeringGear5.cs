/*
 * Steering part that turns the car by setting its Rigidbody2D angular velocity and tilts the front
 * wheel sprites to match. Each UpdateForce rotates the wheels, then sets spin from input and
 * speed, and keeps the passed parameters for OnGUI.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    [Serializable]
    public class SteeringGear5 : CarPart
    {
        public GameObject l_fwdWheel;
        public GameObject r_fwdWheel;

        public SpeedValue turn;

        public float maxAngularSpeed = 100;

        public float minTurn;
        public float maxTurn;

        private float _angularVelocity;

        private CarWorkParams _curPars;

        void RotateWheels(float input, float raw_input)
        {
            Vector3 lWheelAngles = l_fwdWheel.transform.localEulerAngles;
            lWheelAngles.z -= input;
            // Clamps to ±turn.maxValue degrees; z comes back in 0–360, so 100 splits left from
            // right, e.g. maxValue 30: 40 becomes 30 and 300 becomes 330.
            if (lWheelAngles.z < 100 && lWheelAngles.z > turn.maxValue)
            {
                lWheelAngles.z = turn.maxValue;
            }
            if (lWheelAngles.z > 100 && lWheelAngles.z < 360 - turn.maxValue)
            {
                lWheelAngles.z = 360 - turn.maxValue;
            }
            if (Mathf.Abs(raw_input) <= 0.0001f)
            {
                lWheelAngles.z = 0;
            }
            l_fwdWheel.transform.localEulerAngles = lWheelAngles;
            r_fwdWheel.transform.localEulerAngles = lWheelAngles;
        }

        public override void Init()
        {
            
        }

        public override void StartWork()
        {
            
        }

        public override void StopWork()
        {

        }

        public override void UpdateForce(CarWorkParams parameters)
        {
            _curPars = parameters;

            RotateWheels(parameters.input, parameters.raw_input);

            if (parameters.input == 0)
            {
                parameters.body.angularVelocity = 0;
            }
            float absSpeed = Mathf.Abs(parameters.curSpeed);
            // Turning is cut below smallSpeed so the car doesn't spin on the spot.
            if (absSpeed < parameters.smallSpeed)
            {
                parameters.body.angularVelocity = 0;
                return;
            }

            float angularVelocity = parameters.input * turn.speed;
            // Below speed 1 the turn rate scales with speed, e.g. input 1, turn.speed 90, speed
            // 0.5 gives 45, applied as -45 so positive input turns clockwise.
            if (absSpeed < 1)
            {
                angularVelocity *= absSpeed;
            }
            parameters.body.angularVelocity = angularVelocity * -1;
        }

        /// <summary>
        /// Turn limit by speed: maxTurn at standstill, falling linearly to minTurn at half of
        /// maxSpeed and above. E.g. min 10, max 40 and speed 1.5 of 6 give factor 0.5 and result
        /// 25.
        /// </summary>
        float EvaluateSpeedToTurn(float speed, float maxSpeed)
        {
            if (speed > maxSpeed / 2)
            {
                return minTurn;
            }

            var speedFactor = 1 - (speed / (maxSpeed / 2));
            return minTurn + speedFactor * (maxTurn - minTurn);
        }

        public override void OnGUI()
        {
            GUILayout.Label("AngularVelocity \t" + _curPars.body.angularVelocity.ToString("F2"));
        }
    }
}
