/*
 * Counts a number up on enable: it reads the integer shown by the sibling ITextOwner, then
 * rewrites the text from 0 up to that value over duration using format. StopAnim, called on
 * completion or on disable, writes the final value. The text must already hold the target when the
 * component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class TextValueUpAnim : UIBehaviour
    {
        public string format = "f0";
        public float duration = 1f;

        private bool _is_play;
        private ITextOwner _text;
        private int _value1;
        private float _time_start;

        protected override void OnEnable()
        {
            base.OnEnable();

            PlayAnim();
        }

        protected override void OnDisable()
        {
            StopAnim();

            base.OnDisable();
        }

        void Update()
        {
            if (!_is_play)
            {
                return;
            }

            float delta = Time.time - _time_start;
            float rate = Mathf.Clamp01(delta / duration);
            // Example: a target of 250 with duration 1 shows "100" at 0.4 s when format is "f0".
            float value = Mathf.Lerp(0, _value1, rate);
            _text.text = value.ToString(format);
            if (rate >= 1)
            {
                StopAnim();
            }
        }

        public void PlayAnim()
        {
            if (!_is_play)
            {
                _is_play = true;
                _text = GetComponent(typeof(ITextOwner)) as ITextOwner;
                // Text that is not a plain integer, such as "12.5", fails to parse, which leaves
                // the target 0 so the count shows 0 throughout.
                int.TryParse(_text.text, out _value1);
                _time_start = Time.time;
            }
        }

        public void StopAnim()
        {
            if (_is_play)
            {
                _is_play = false;
                // The final text uses plain ToString, not format.
                _text.text = _value1.ToString();
            }
        }
    }
}
