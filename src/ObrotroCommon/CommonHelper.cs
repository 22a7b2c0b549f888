/*
 * Averages frames over windows of at least half a second of unscaled time, so a zero timeScale
 * doesn't stop it; fpsString stays empty until the first window ends.
 */
using UnityEngine;

namespace ObrotroCommon
{
    /// <summary>Frame-rate counter shown by the debug panel, refreshed every half second.</summary>
    public class CommonHelper : Singleton<CommonHelper>
    {
        public static CommonHelper instance { get { return Instance; } }

        public string fpsString = string.Empty;
        private float _time;
        private int _frames;

        void Update()
        {
            _time += Time.unscaledDeltaTime;
            _frames++;
            if (_time >= 0.5f)
            {
                // 30 frames in 0.5 s give "60.0".
                fpsString = (_frames / _time).ToString("F1");
                _time = 0;
                _frames = 0;
            }
        }
    }
}
