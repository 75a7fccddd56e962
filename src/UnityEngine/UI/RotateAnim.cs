/*
 * Spins the object about axis in its local space at speed degrees per second, using unscaled delta
 * time so it keeps turning while Time.timeScale is zero.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RotateAnim : UIBehaviour
    {
        private Transform _t;
        public Vector3 axis = Vector3.forward;
        public float speed = -90f;

        void LateUpdate()
        {
            if (_t == null)
            {
                _t = transform;
            }

            _t.Rotate(axis, speed * Time.unscaledDeltaTime, Space.Self);
        }
    }
}
