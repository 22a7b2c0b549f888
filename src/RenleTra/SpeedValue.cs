/*
 * Value that moves toward a target at a fixed rate per second. StartSpeed sets the start, target
 * and rate, and UpdateValue steps the value once per call by Time.deltaTime times that rate.
 * StopEnd can retarget it to the current value.
 */
using UnityEngine;

namespace RenleTra
{
    [System.Serializable]
    public class SpeedValue
    {
        public float CurValue
        {
            get { return _curValue; }
            set { _curValue = value; }
        }

        /// <summary>
        /// Target of a rise; speed and speedDown are units per second for the rise and the fall.
        /// </summary>
        public float maxValue;

        public float speed;
        public float speedDown;

        private float _curValue;

        private float _start;
        private float _end;
        private float _speed;
        private float _endValue;

        public void StopEnd()
        {
            // The first call freezes the current value as the new target; a later call reuses that
            // frozen value until StartSpeed resets it.
            if (_endValue == 0)
            {
                _endValue = _curValue;
            }
            _end = _endValue;
        }

        public void StartSpeed(bool reverse = false)
        {
            Debug.Log("StartSpeed");

            _start = 0;
            _end = maxValue;
            // Rise from 0 to maxValue, e.g. maxValue 100 and speed 50 reach 25 after 0.5 s of
            // updates.
            _speed = speed;
            _endValue = 0;
            if (reverse)
            {
                _start = _curValue;
                _end = 0;
                _speed = speedDown;
            }
            _curValue = _start;
        }

        public void UpdateValue()
        {
            // MoveTowards doesn't overshoot _end, so the value settles on the target.
            _curValue = Mathf.MoveTowards(_curValue, _end, Time.deltaTime * _speed);
        }
    }   
}
