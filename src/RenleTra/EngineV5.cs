/*
 * Engine part that pushes the car's Rigidbody2D with a ramped force. A small state machine tracks
 * the throttle. Pressing it starts a ramp from 0 toward force.maxValue, releasing it ramps the
 * current force down to 0, and pressing again restarts the ramp from 0. UpdateForce runs each
 * physics step: it advances the SpeedValue ramp, applies state changes from raw input, then pushes
 * forward or backward.
 */
using System;
using UnityEngine;

namespace RenleTra
{
    [Serializable]
    public class EngineV5 : CarPart
    {
        public SpeedValue force;
        public float maxForceAtIdle = 100;

        public float maxSpeed;
        public float maxReverseSpeed;
        enum EngineStates
        {
            NONE,
            START_TROTTLE,
            STOP_TROTTLE,

            PROCESS_FORCE_DOWN,
            PROCESS_FORCE_UP,
        }
        /// <summary>
        /// START_TROTTLE and STOP_TROTTLE last only within one call, because StartTrottle and
        /// StopTrottle move straight on to the process states.
        /// </summary>
        private EngineStates _curState = EngineStates.NONE;
        private float _curTrottle;

        public override void Init()
        {
            force.StartSpeed();
        }

        public override void StartWork()
        {
            force.StartSpeed();
        }

        public override void StopWork()
        {

        }

        /// <summary>
        /// Pushes along the car's facing with the ramp's current value, signed for direction.
        /// </summary>
        void Moving(float sign, CarWorkParams parameters)
        {
            if (_curState == EngineStates.PROCESS_FORCE_UP)
            {
                // Above the speed limit the force stops growing and holds at its current value
                // instead of dropping to zero. The reverse limit counts only backward travel, so
                // back throttle from forward speed brakes with the full ramp.
                if (sign > 0 && Mathf.Abs(parameters.curSpeed) > maxSpeed)
                {
                    Debug.Log("StopEnd01");
                    force.StopEnd();
                }
                if (sign < 0 && -parameters.curSpeed > maxReverseSpeed)
                {
                    Debug.Log("StopEnd02");
                    force.StopEnd();
                }               
            }
            parameters.body.AddRelativeForce(Vector2.up * force.CurValue * sign);
        }

        /// <summary>
        /// Throttle released: a rising ramp turns into a falling one from the current force; idle
        /// or already falling states stay as they are.
        /// </summary>
        void RawNull()
        {
            switch (_curState)
            {
                case EngineStates.NONE:
                    break;
                case EngineStates.START_TROTTLE:
                    _curState = EngineStates.STOP_TROTTLE;
                    StopTrottle();
                    break;
                case EngineStates.STOP_TROTTLE:
                    break;
                case EngineStates.PROCESS_FORCE_UP:
                    _curState = EngineStates.STOP_TROTTLE;
                    StopTrottle();
                    break;
                case EngineStates.PROCESS_FORCE_DOWN:
                    break;
            }
        }

        /// <summary>
        /// Throttle pressed from idle or while falling restarts the rise from zero; a rise in
        /// progress continues.
        /// </summary>
        void RawNotNull()
        {
            switch (_curState)
            {
                case EngineStates.NONE:
                    _curState = EngineStates.START_TROTTLE;
                    StartTrottle();
                    break;
                case EngineStates.START_TROTTLE:
                    break;
                case EngineStates.STOP_TROTTLE:
                    _curState = EngineStates.START_TROTTLE;
                    StartTrottle();
                    break;
                case EngineStates.PROCESS_FORCE_UP:
                    break;
                case EngineStates.PROCESS_FORCE_DOWN:
                    _curState = EngineStates.START_TROTTLE;
                    StartTrottle();
                    break;
            }
        }

        void StartTrottle()
        {
            Debug.Log("StartTrottle");
            force.StartSpeed();
            _curState = EngineStates.PROCESS_FORCE_UP;
        }

        void StopTrottle()
        {
            Debug.Log("StopTrottle");
            _curState = EngineStates.PROCESS_FORCE_DOWN;
            // reverse makes SpeedValue start from its current value and head to 0 at speedDown.
            force.StartSpeed(true);
        }

        public override void UpdateForce(CarWorkParams parameters)
        {
            _curTrottle = parameters.input;
            float sign = 1;

            // The ramp steps before the state change, so on the step the throttle is pressed
            // StartSpeed has just reset it to 0. The force applied then is 0 and grows from the
            // next call.
            if (_curState != EngineStates.NONE)
            {
                force.UpdateValue();
            }

            if (parameters.raw_input == 0)
            {                
                RawNull();
                if (_curState == EngineStates.PROCESS_FORCE_DOWN)
                {
                    // While coasting, the falling force pushes in the direction of travel,
                    // backward if moving in reverse.
                    if (parameters.curSpeed < 0)
                    {
                        sign = -1;
                    }
                    Moving(sign, parameters);
                }
            }
            else
            {
                RawNotNull();
                if (_curState == EngineStates.PROCESS_FORCE_UP)
                {
                    // Direction follows the raw throttle sign, so back throttle while moving
                    // forward pushes backward.
                    if (parameters.raw_input < 0)
                    {
                        sign = -1;
                    }
                    Moving(sign, parameters);
                }        
            }        
        }

        public override void OnGUI()
        {
            GUI.color = new Color(0, 0, 0);

            GUILayout.Label("Force \t" + force.CurValue.ToString("F2"));
            GUILayout.Label("CurTrottle \t" + _curTrottle.ToString("F2"));
            GUILayout.Label("CurState \t" + _curState.ToString());
        }
    }
}
