/*
 * Holds one Task that is stepped every Update; StartTask gives it an enumerator, and disabling the
 * component stops it.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class SingleTaskBehaviour : UIBehaviour
    {
        private Task _task = new Task(false);

        public void StartTask(IEnumerator e)
        {
            _task.Start(e);
        }

        public void StopTask()
        {
            _task.Stop();
        }

        protected virtual void Update()
        {
            _task.Update();
        }

        protected override void OnDisable()
        {
            _task.Stop();

            base.OnDisable();
        }
    }
}
