/*
 * Time-based linear interpolation of lerpValue: StartLerping records the start time and endpoints,
 * and each UpdateForceLerp call sets lerpValue from the elapsed time over timeToMax until it
 * finishes.
 */
using UnityEngine;

namespace RenleTra
{
    [System.Serializable]
    public class LerpValue
    {
        public float maxLerpValue = 1;
        public float timeToMax = 1;
        public float lerpValue;

        public float startLerpValue = 0;

        private bool _isLerping;
        private float _timeStartedLerping;
        private float _start;
        private float _end;

        public void StartLerping(bool reverse)
        {
            _isLerping = true;
            _timeStartedLerping = Time.time;
            _start = startLerpValue;
            _end = maxLerpValue;
            // Reverse fades from wherever lerpValue is now down to 0, e.g. 0.6 over timeToMax 1
            // reaches 0.3 after half a second.
            if (reverse)
            {
                _start = lerpValue;
                _end = 0;
            }
        }

        public void UpdateForceLerp()
        {
            if (_isLerping)
            {
                float timeSinceStarted = Time.time - _timeStartedLerping;
                // Mathf.Lerp clamps t to [0,1], so the last update lands exactly on _end before
                // lerping stops.
                float percentageComplete = timeSinceStarted / timeToMax;

                lerpValue = Mathf.Lerp(_start, _end, percentageComplete);

                if (percentageComplete >= 1.0f)
                {
                    _isLerping = false;
                }
            }
        }
    }
}
