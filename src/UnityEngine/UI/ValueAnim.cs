/*
 * A polled tween from value0 to value1 over duration: the caller calls Update each frame and uses
 * the returned value. IsPlaying turns false on the call that reaches the end. use_real_time
 * switches to realtimeSinceStartup, which is not affected by timeScale.
 */
using UnityEngine;

namespace UnityEngine.UI
{
    public class ValueAnim
    {
        private bool _is_playing, _use_real_time;
        float _time_start;
        float _value0, _value1;
        float _duration;

        public void Start(float value0, float value1, float duration, bool use_real_time)
        {
            _is_playing = true;
            _use_real_time = use_real_time;
            _time_start = GetTimeNow();
            _value0 = value0;
            _value1 = value1;
            _duration = duration;
        }

        /// <summary>
        /// Only clears the flag; Update still returns interpolated values if it is called
        /// afterwards.
        /// </summary>
        public void Stop()
        {
            _is_playing = false;
        }

        public bool IsPlaying
        {
            get
            {
                return _is_playing;
            }
        }

        public float Update()
        {
            float now = GetTimeNow();
            float delta = now - _time_start;
            // Example: from 0 to 100 over 2 s, 0.5 s in gives a rate of 0.25 and a value of 25;
            // past 2 s it holds at 100.
            float rate = Mathf.Clamp01(delta / _duration);
            float value = Mathf.Lerp(_value0, _value1, rate);
            if (rate >= 1)
            {
                _is_playing = false;
            }
            return value;
        }

        float GetTimeNow()
        {
            return _use_real_time ? Time.realtimeSinceStartup : Time.time;
        }
    }
}
