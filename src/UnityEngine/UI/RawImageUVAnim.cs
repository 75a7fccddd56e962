/*
 * Plays a sprite sheet on a RawImage by moving its uvRect over a grid of horz_count by vert_count
 * cells. frame_count frames run over play_time, then a zero-size rect is used for hide_time, and
 * the cycle repeats on Time.time. Settings are read once in CheckInit, so SetDirty is needed after
 * changing them.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RawImage))]
    [ExecuteInEditMode]
    public class RawImageUVAnim : UIBehaviour
    {
        public int horz_count = 3;
        public int vert_count = 3;

        public int frame_count = 9;
        public float play_time = 1;
        public float hide_time = 0;

        bool _has_init;
        RawImage _img;
        float _uv_width;
        float _uv_height;
        float _cycle_time;
        int _last_frame_id;

        public void SetDirty()
        {
            _has_init = false;
        }

        void CheckInit()
        {
            if (_has_init)
            {
                return;
            }
            _has_init = true;

            // These clamps keep the UV cell sizes finite and the play_time divisor nonzero.
            if (horz_count < 1)
            {
                horz_count = 1;
            }
            if (vert_count < 1)
            {
                vert_count = 1;
            }
            if (play_time < 0.1f)
            {
                play_time = 0.1f;
            }

            _img = GetComponent<RawImage>();
            _uv_width = 1f / horz_count;
            _uv_height = 1f / vert_count;
            _cycle_time = play_time + hide_time;
            // -2 can never equal a frame id (those are -1 or higher), so the first LateUpdate
            // always writes uvRect.
            _last_frame_id = -2;
        }

        int CalculateFrameId()
        {
            int frame_id = -1;
            // Example: play_time 1, hide_time 0.5 and frame_count 9 give a 1.5 s cycle. At t 3.7
            // the rate is 0.7 and the frame is 6; at t 4.2 the rate is 1.2, which gives -1
            // (hidden).
            float time_play = Time.time % _cycle_time;
            float rate = time_play / play_time;
            if (rate < 1f)
            {
                frame_id = (int)(rate * frame_count);
            }
            return frame_id;
        }

        void LateUpdate()
        {
            CheckInit();

            int frame_id = CalculateFrameId();
            if (frame_id == _last_frame_id)
            {
                return;
            }
            _last_frame_id = frame_id;

            Rect rc;
            if (frame_id >= 0)
            {
                int horz_id = frame_id % horz_count;
                int vert_id = frame_id / horz_count;
                // Frames count from the top row, while UV y starts at the bottom, so the row is
                // flipped. In a 3 by 3 grid, frame 5 is column 2 of top-row 1, which is UV rect x
                // 0.667, y 0.333.
                vert_id = vert_count - vert_id - 1;
                float x = _uv_width * horz_id;
                float y = _uv_height * vert_id;
                rc = new Rect(x, y, _uv_width, _uv_height);
            }
            else
            {
                rc = new Rect(0, 0, 0, 0);
            }
            _img.uvRect = rc;
        }
    }
}
