/*
 * Plays an entrance on enable: the object starts at its anchored position plus offset and glides
 * back after wait, over duration, fading in an existing CanvasGroup when change_alpha is set. With
 * child_anim, it instead puts a MoveAnim on each direct child with staggered waits and restarts
 * them, leaving itself still. Disabling snaps the object to the end state. Only offset goes
 * through SaveProperties and LoadProperties.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class MoveAnim : UIBehaviour, IPropertiesOwner
    {
        public float duration = 0.2f;
        public Vector2 offset = new Vector2(100, 100);
        public float wait = 0f;
        public bool change_alpha = true;
        public bool child_anim = false;
        public float child_wait = 0f;

        bool _is_play;
        RectTransform _rt;
        Vector2 _pos0;
        Vector2 _pos1;
        float _time_start;
        CanvasGroup _cg;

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

            // In child mode this object has nothing of its own to move, so the first Update only
            // clears the playing flag.
            if (child_anim)
            {
                StopAnim();
                return;
            }

            // Before wait has passed, delta is negative and the rate clamps to 0, holding the
            // object at the offset start with alpha 0.
            float delta = Time.time - _time_start - wait;
            float rate = Mathf.Clamp01(delta / duration);
            _rt.anchoredPosition = Vector2.Lerp(_pos0, _pos1, rate);
            if (_cg != null)
            {
                _cg.alpha = rate;
            }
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

                if (child_anim)
                {
                    Transform t = transform;
                    for (int i = 0; i < t.childCount; i++)
                    {
                        Transform t2 = t.GetChild(i);
                        var cc = t2.gameObject.GetOrCreateComponent<MoveAnim>();
                        // For example, wait 0.1 and child_wait 0.05 give the third child (i 2) a
                        // 0.2 s wait.
                        cc.wait = wait + child_wait * i;
                        cc.duration = duration;
                        cc.offset = offset;
                        cc.change_alpha = change_alpha;
                        cc.child_anim = false;
                        // Stopping first snaps a child that is already playing back to its resting
                        // spot, so the restart reads the true rest position rather than a
                        // mid-flight one.
                        cc.StopAnim();
                        cc.PlayAnim();
                    }
                }
                else
                {
                    _rt = transform as RectTransform;
                    // The current position is taken as the destination, so this must run while the
                    // object is at rest; the _is_play guard stops a second call from reading a
                    // mid-flight position.
                    _pos1 = _rt.anchoredPosition;
                    _pos0 = _pos1 + offset;
                    _time_start = Time.time;
                    if (change_alpha)
                    {
                        // Only an existing CanvasGroup is used; without one there is no fade.
                        _cg = GetComponent<CanvasGroup>();
                    }
                }
            }
        }

        public void StopAnim()
        {
            if (_is_play)
            {
                _is_play = false;

                if (!child_anim)
                {
                    _rt.anchoredPosition = _pos1;
                    if (_cg != null)
                    {
                        _cg.alpha = 1;
                    }
                }
            }
        }

        public void SaveProperties(Dictionary<string, object> ht)
        {
            ht["offset"] = offset;
        }

        public void LoadProperties(Dictionary<string, object> ht)
        {
            // The Dictionary indexer throws KeyNotFoundException when "offset" is missing.
            offset = (Vector2)ht["offset"];
        }
    }
}
