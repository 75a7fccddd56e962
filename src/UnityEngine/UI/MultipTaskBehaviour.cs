/*
 * Runs named enumerators in a TaskGroup, stepping them once per Update, and stops every one of
 * them when the component is disabled.
 */
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent]
    public class MultipTaskBehaviour : UIBehaviour
    {
        private TaskGroup _group = new TaskGroup();

        public void AddTask(string name, IEnumerator e)
        {
            _group.AddTask(name, e);
        }

        public void StopTask(string name)
        {
            _group.Stop(name);
        }

        protected virtual void Update()
        {
            _group.Update();
        }

        protected override void OnDisable()
        {
            _group.Stop();

            base.OnDisable();
        }
    }
}
