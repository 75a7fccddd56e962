/*
 * Abstract base for raycasters, which register with RaycasterManager while they are enabled and
 * implement Raycast against their own eventCamera.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class BaseRaycaster : UIBehaviour
	{
        [NonSerialized]
        public bool can_input = true;

		/// <summary>
		/// The default is int.MaxValue, and the setter discards any value it is given.
		/// </summary>
		public virtual int priority { get { return int.MaxValue; } set{} }
        
		public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

		public abstract Camera eventCamera { get; }

		protected BaseRaycaster()
		{
		}
        
        protected override void OnEnable()
        {
            // base.OnEnable runs first so the UIState is bound before registration. On disable the
            // raycaster is removed before the base call runs.
            base.OnEnable();
            RaycasterManager.AddRaycaster(this);
        }

        protected override void OnDisable()
        {
            RaycasterManager.RemoveRaycasters(this);
            base.OnDisable();
        }
	}
}
