/*
 * The input modules an EventSystem runs. PointerInputModule does the work common to the mouse and
 * to touches: it asks every enabled raycaster whose can_input is set what is under a pointer and
 * takes the first hit by priority (the top panel has the smallest), sends exit and enter as the
 * pointer moves from one object to another, and on a press sends select, down, then repeat while
 * held, and on the release up and, when the release is over what was pressed, click. A press that
 * moves farther than the event system's pixelDragThreshold is a drag: it no longer clicks or
 * repeats. StandaloneInputModule feeds it the mouse and sends submit to the selected object;
 * TouchInputModule feeds it the touches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.EventSystems
{
	[RequireComponent(typeof(EventSystem))]
	public abstract class BaseInputModule : MonoBehaviour
	{
		private EventSystem m_EventSystem;
		private BaseEventData m_BaseEventData;

		protected EventSystem eventSystem
		{
			get
			{
				if (m_EventSystem == null)
					m_EventSystem = GetComponent<EventSystem>();
				return m_EventSystem;
			}
		}

		/// <summary>
		/// Whether this module has input to handle this frame.
		/// </summary>
		public abstract bool ShouldActivateModule();

		public abstract void Process();

		/// <summary>
		/// One instance for every call.
		/// </summary>
		protected BaseEventData GetBaseEventData()
		{
			if (m_BaseEventData == null)
				m_BaseEventData = new BaseEventData(eventSystem);
			return m_BaseEventData;
		}
	}

	public abstract class PointerInputModule : BaseInputModule
	{
		/// <summary>
		/// Raised on every press with what was pressed (or the object under the pointer when
		/// nothing takes presses there), so the panel framework can tell the panels above it.
		/// </summary>
		public static event Action<GameObject> OnPointerDownEvent;

		// Unscaled seconds from a press to its first repeat, and between repeats.
		[SerializeField]
		private float m_RepeatDelay = 0.5f;
		[SerializeField]
		private float m_RepeatInterval = 0.1f;

		private readonly Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

		private static readonly List<RaycastResult> s_Results = new List<RaycastResult>();
		private static readonly List<GameObject> s_Chain = new List<GameObject>();

		protected PointerEventData GetPointerData(int id)
		{
			PointerEventData data;
			if (!m_PointerData.TryGetValue(id, out data))
			{
				data = new PointerEventData(eventSystem);
				data.pointerId = id;
				m_PointerData.Add(id, data);
			}
			return data;
		}

		protected void RemovePointerData(PointerEventData data)
		{
			m_PointerData.Remove(data.pointerId);
		}

		/// <summary>
		/// Sets data.pointerCurrentRaycast to the first hit at data.position: by the raycaster's
		/// priority, then nearest, then drawn last; an empty result when nothing is hit.
		/// </summary>
		protected void Raycast(PointerEventData data)
		{
			s_Results.Clear();
			// Raycast may enable or disable raycasters, so it runs over a copy.
			foreach (BaseRaycaster r in RaycasterManager.GetRaycasters().ToArray())
			{
				if (r == null || !r.IsActive() || !r.can_input)
					continue;
				r.Raycast(data, s_Results);
			}

			RaycastResult hit = new RaycastResult();
			if (s_Results.Count > 0)
			{
				hit = s_Results.OrderBy(x => x.module.priority).ThenBy(x => x.distance)
					.ThenByDescending(x => x.depth).ThenBy(x => x.index).First();
			}
			data.pointerCurrentRaycast = hit;
			s_Results.Clear();
		}

		/// <summary>
		/// The pointer is over target and its parents: those it has left get exit, then those it
		/// has come to get enter.
		/// </summary>
		protected void ProcessMove(PointerEventData data, GameObject target)
		{
			if (data.pointerEnter == target && target != null)
				return;

			s_Chain.Clear();
			for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
				s_Chain.Add(t.gameObject);

			List<GameObject> old = data.hovered;
			for (int i = 0; i < old.Count; i++)
			{
				if (!s_Chain.Contains(old[i]))
					ExecuteEvents.Execute(old[i], data, ExecuteEvents.pointerExitHandler);
			}
			for (int i = 0; i < s_Chain.Count; i++)
			{
				if (!old.Contains(s_Chain[i]))
					ExecuteEvents.Execute(s_Chain[i], data, ExecuteEvents.pointerEnterHandler);
			}

			old.Clear();
			old.AddRange(s_Chain);
			data.pointerEnter = target;
		}

		/// <summary>
		/// pressed and released are this frame's changes of the button, held its state now.
		/// </summary>
		protected void ProcessPress(PointerEventData data, bool pressed, bool released, bool held)
		{
			GameObject over = data.pointerCurrentRaycast.gameObject;
			if (pressed)
				OnPress(data, over);
			else if (held)
				OnHeld(data, over);
			if (released)
				OnRelease(data, over);
		}

		void OnPress(PointerEventData data, GameObject over)
		{
			data.eligibleForClick = true;
			data.dragging = false;
			data.pressPosition = data.position;

			// The left button moves the selection to what it presses; a press on nothing
			// deselects.
			if (data.button == PointerEventData.InputButton.Left)
				eventSystem.SetSelectedGameObject(ExecuteEvents.GetEventHandler<ISelectHandler>(over), data);

			GameObject down = ExecuteEvents.GetEventHandler<IPointerDownHandler>(over);
			ExecuteEvents.Execute(down, data, ExecuteEvents.pointerDownHandler);

			data.pointerClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
			data.pointerPress = down != null ? down : data.pointerClick;
			data.pointerRepeat = ExecuteEvents.GetEventHandler<IPointerRepeatHandler>(over);
			data.repeatTime = Time.unscaledTime + m_RepeatDelay;

			GameObject go = data.pointerPress != null ? data.pointerPress : over;
			if (go != null && OnPointerDownEvent != null)
				OnPointerDownEvent(go);
		}

		void OnHeld(PointerEventData data, GameObject over)
		{
			if (!data.dragging)
			{
				float threshold = eventSystem.pixelDragThreshold;
				if ((data.position - data.pressPosition).sqrMagnitude > threshold * threshold)
				{
					data.dragging = true;
					data.eligibleForClick = false;
				}
			}

			// One repeat a frame at most, and only while the pointer is still over the object.
			if (data.eligibleForClick && data.pointerRepeat != null && Time.unscaledTime >= data.repeatTime)
			{
				data.repeatTime = Time.unscaledTime + m_RepeatInterval;
				if (ExecuteEvents.GetEventHandler<IPointerRepeatHandler>(over) == data.pointerRepeat)
					ExecuteEvents.Execute(data.pointerRepeat, data, ExecuteEvents.pointerRepeatHandler);
			}
		}

		void OnRelease(PointerEventData data, GameObject over)
		{
			ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);

			if (data.eligibleForClick && data.pointerClick != null
				&& data.pointerClick == ExecuteEvents.GetEventHandler<IPointerClickHandler>(over))
			{
				ExecuteEvents.Execute(data.pointerClick, data, ExecuteEvents.pointerClickHandler);
			}

			data.pointerPress = null;
			data.pointerClick = null;
			data.pointerRepeat = null;
			data.eligibleForClick = false;
			data.dragging = false;
		}
	}

	[AddComponentMenu("Event/Standalone Input Module")]
	public class StandaloneInputModule : PointerInputModule
	{
		[SerializeField]
		private string m_SubmitButton = "Submit";

		protected StandaloneInputModule()
		{
		}

		/// <summary>
		/// The mouse, while no finger touches the screen.
		/// </summary>
		public override bool ShouldActivateModule()
		{
			return Input.touchCount == 0;
		}

		public override void Process()
		{
			SendSubmitEventToSelectedObject();
			ProcessMouseEvent();
		}

		void SendSubmitEventToSelectedObject()
		{
			GameObject selected = eventSystem.currentSelectedGameObject;
			if (selected != null && Input.GetButtonDown(m_SubmitButton))
				ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
		}

		/// <summary>
		/// One ray for the mouse; its three buttons (pointer ids -1, -2, -3) share it, and the
		/// pointer is over what the ray hits whatever the buttons do.
		/// </summary>
		void ProcessMouseEvent()
		{
			PointerEventData left = GetPointerData(-1);
			left.position = Input.mousePosition;
			Raycast(left);
			ProcessMove(left, left.pointerCurrentRaycast.gameObject);

			for (int i = 0; i < 3; i++)
			{
				PointerEventData data = GetPointerData(-1 - i);
				data.button = (PointerEventData.InputButton)i;
				data.position = left.position;
				data.pointerCurrentRaycast = left.pointerCurrentRaycast;
				ProcessPress(data, Input.GetMouseButtonDown(i), Input.GetMouseButtonUp(i), Input.GetMouseButton(i));
			}
		}
	}

	[AddComponentMenu("Event/Touch Input Module")]
	public class TouchInputModule : PointerInputModule
	{
		protected TouchInputModule()
		{
		}

		public override bool ShouldActivateModule()
		{
			return Input.touchCount > 0;
		}

		/// <summary>
		/// Each finger is a pointer of its own, over what it touches from the touch's start to
		/// its end.
		/// </summary>
		public override void Process()
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				PointerEventData data = GetPointerData(touch.fingerId);
				data.button = PointerEventData.InputButton.Left;
				data.position = touch.position;
				Raycast(data);

				bool released = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
				ProcessMove(data, data.pointerCurrentRaycast.gameObject);
				ProcessPress(data, touch.phase == TouchPhase.Began, released, !released);
				if (released)
				{
					ProcessMove(data, null);
					RemovePointerData(data);
				}
			}
		}
	}
}
