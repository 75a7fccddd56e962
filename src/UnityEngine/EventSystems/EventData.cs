/*
 * Event data passed to the handlers. BaseEventData belongs to an event system; a subclass's Reset
 * clears what it carries before the data is passed on again. PointerEventData is one pointer (a
 * mouse button or a touch): where it is, what it is over, and what it pressed. An input module
 * keeps one per pointer and fills it every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public class BaseEventData
	{
		protected readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem)
		{
			m_EventSystem = eventSystem;
		}

		public EventSystem eventSystem
		{
			get { return m_EventSystem; }
		}

		public virtual void Reset()
		{
		}
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2,
		}

		public PointerEventData(EventSystem eventSystem)
			: base(eventSystem)
		{
			hovered = new List<GameObject>();
			eligibleForClick = false;
			pointerId = -1;
		}

		/// <summary>
		/// The mouse button's id is -1 - its button number; a touch uses its finger id.
		/// </summary>
		public int pointerId { get; set; }
		public InputButton button { get; set; }

		/// <summary>
		/// Screen position, origin at the bottom left as Input.mousePosition.
		/// </summary>
		public Vector2 position { get; set; }
		public Vector2 pressPosition { get; set; }

		/// <summary>
		/// Set by a raycaster that hits something in the world (Physics2DRaycaster).
		/// </summary>
		public Vector3 worldPosition { get; set; }
		public Vector3 worldNormal { get; set; }

		/// <summary>
		/// The first hit this frame.
		/// </summary>
		public RaycastResult pointerCurrentRaycast { get; set; }

		/// <summary>
		/// The object under the pointer, and it with its parents that got an enter event.
		/// </summary>
		public GameObject pointerEnter { get; set; }
		public List<GameObject> hovered;

		/// <summary>
		/// While pressed: the object that took the down event (else the one that will take the
		/// click), the click handler and the repeat handler under the press.
		/// </summary>
		public GameObject pointerPress { get; set; }
		public GameObject pointerClick { get; set; }
		public GameObject pointerRepeat { get; set; }

		/// <summary>
		/// Unscaled time of the next repeat event while pressed.
		/// </summary>
		public float repeatTime { get; set; }

		/// <summary>
		/// A press turns into a drag once it moves farther than the event system's
		/// pixelDragThreshold; a drag is no longer eligible for the click or repeats.
		/// </summary>
		public bool eligibleForClick { get; set; }
		public bool dragging { get; set; }
	}
}
