/*
 * Slides and fades the rows of a List one after another, driven by one progress value _fly_rate: 0
 * means every row is in place and opaque, and 1 means every row is shifted by distance_rate of its
 * size and transparent. Each row owns a window of width _line_rate inside that range, with starts
 * spread evenly so rows follow each other about line_wait seconds apart. StartFlyIn and
 * StartFlyOut set the direction and read the layout padding, then LateUpdate moves the rate and
 * repositions rows until it reaches the end, destroying the object if asked. The first child is
 * never moved or counted as a row.
 */
using System;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(List))]
    public class ListSlideAnim : UnityEngine.EventSystems.UIBehaviour
    {
        public float line_duration = 0.10f;
        public float line_wait = 0.06f;
        public float distance_rate = 0.2f;

        /// <summary>
        /// Direction of travel: 0 is idle, 1 raises the rate (fly out) and -1 lowers it (fly in).
        /// </summary>
        int _fly_dir;
        float _fly_rate;
        float _wait_time;
        bool _auto_destroy;
        int _move_axis;
        RectOffset _off;
        float _duration;
        float _line_rate;

        void LateUpdate()
        {
            UpdateFly();
        }

        public float duration
        {
            get
            {
                return _duration;
            }
        }

        public void StartFlyOut(bool auto_destroy)
        {
            // Fly out continues from the current rate, so it can reverse a fly-in that is still
            // running without a jump.
            StartFly(1, _fly_rate, 0f, auto_destroy);
        }

        public void StartFlyIn(float wait_time)
        {
            // Fly in always starts from fully out and holds there for wait_time seconds.
            StartFly(-1, 1f, wait_time, false);
        }

        void StartFly(int dir, float rate, float wait_time, bool auto_destroy)
        {
            _fly_dir = dir;
            _fly_rate = rate;
            _wait_time = wait_time;
            _auto_destroy = auto_destroy;

            _move_axis = 0;

            _off = null;
            {
                HorizontalOrVerticalLayoutGroup a = GetComponent<HorizontalOrVerticalLayoutGroup>();
                if (a != null)
                {
                    _off = a.padding;
                    // In a horizontal layout, rows move on the y axis from the Top edge; otherwise
                    // they move on x from the Left edge. A List's own padding replaces the layout
                    // group's.
                    _move_axis = a.IsHorz ? 1 : 0;
                }
            }
            {
                List a = GetComponent<List>();
                if (a != null)
                {
                    _off = a.GetRawPadding();
                }
            }
            if (_off != null)
            {
                _off = _off.Clone();
            }

            UpdateTimes();
            SetFlyRate();
        }

        void UpdateTimes()
        {
            // Example: 6 children means 5 rows; with line_wait 0.06 and line_duration 0.1, the
            // duration is 4 × 0.06 + 0.1 = 0.34 s and _line_rate is 0.1 / 0.34 ≈ 0.294. A single
            // row gives a _line_rate of 1.
            int n = transform.childCount - 1;
            if (n > 0)
            {
                _duration = (n - 1) * line_wait + line_duration;
                _line_rate = line_duration / _duration;
            }
            else
            {
                _duration = 0;
                _line_rate = 0;
            }
        }

        void UpdateFly()
        {
            if (_fly_dir == 0)
            {
                return;
            }
            float delta = Time.deltaTime;
            if (delta <= 0)
            {
                return;
            }

            // Recomputed every frame, so rows added or removed mid-animation change the timing.
            UpdateTimes();

            if (_wait_time > 0)
            {
                _wait_time -= delta;
            }
            else
            {
                float delta_rate = delta / _duration * _fly_dir;
                _fly_rate = Mathf.Clamp01(_fly_rate + delta_rate);
            }

            SetFlyRate();

            // The idle state is only reached at the exact clamped end, which Clamp01 supplies.
            if (_fly_dir < 0 && _fly_rate == 0 || _fly_dir > 0 && _fly_rate == 1)
            {
                _fly_dir = 0;
                if (_auto_destroy)
                {
                    Destroy(gameObject);
                }
            }
        }

        /// <summary>
        /// Logs and disables the component, which stops later LateUpdate calls, but the current
        /// call carries on.
        /// </summary>
        void AssertObj(UnityEngine.Object obj, string msg)
        {
            if (obj == null)
            {
                Log.LogError("AssertObj failed, msg:{0}", msg);
                enabled = false;
            }
        }

        void SetFlyRate()
        {
            float rate = _fly_rate;
            int dir = _fly_dir;
            float rate_start_end = 1f - _line_rate;

            RectTransform rt = transform as RectTransform;
            AssertObj(rt, "no rt");
            int n = rt.childCount;
            // m is the last row's zero-based index; with one row it is 0 and the row starts at 0.
            float m = n - 2;

            RectTransform.Edge side = _move_axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top;
            for (int i = 1; i < n; i++)
            {
                Transform t2 = rt.GetChild(i);
                AssertObj(t2, "no t2");

                UnityEngine.EventSystems.UIState sp2 = t2.GetComponent<UnityEngine.EventSystems.UIState>();
                AssertObj(sp2, "no state2");
                sp2.keepSide = KeepSide.FreePos;

                float min_rate = m <= 0 ? 0 : (i - 1) / m;
                if (dir < 0)
                {
                    // Reversing the order makes the first row lead in both directions: it leaves
                    // first on fly out and arrives first on fly in.
                    min_rate = 1 - min_rate;
                }

                float rate_start = Mathf.Lerp(0, rate_start_end, min_rate);
                // Example with 5 rows (m 4, _line_rate 0.294): row 3 starts at 0.5 × 0.706 =
                // 0.353, so at rate 0.5 it is (0.5 - 0.353) / 0.294 = 0.5 of the way, half shifted
                // and at alpha 0.5.
                float rate_pos = Mathf.Clamp01((rate - rate_start) / _line_rate);

                RectTransform rt2 = t2.GetComponent<RectTransform>();
                AssertObj(rt2, "no rt2");
                float w = rt2.rect.size[_move_axis];
                // For example, a row 400 wide with distance_rate 0.2 moves at most 80 units.
                float x = Mathf.Lerp(0, w * distance_rate, rate_pos);
                if (float.IsNaN(x))
                {
                    x = 0;
                    Log.LogError("size2:{0}, distance_rate:{1}, rate_pos:{2}, rate:{3}, rate_start:{4}, line_rate:{5}",
                        w, distance_rate, rate_pos, rate, rate_start, _line_rate);
                }
                float offx = 0f;
                if (_off != null)
                {
                    offx = _move_axis == 0 ? _off.left : _off.top;
                }
                rt2.SetInsetAndSizeFromParentEdge(side, x + offx, w);
                CanvasGroup cg = t2.gameObject.GetOrCreateComponent<CanvasGroup>();
                AssertObj(cg, "no cg2");
                cg.alpha = Mathf.Lerp(1, 0, rate_pos);
            }
        }
    }
}
