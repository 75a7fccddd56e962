/*
 * The input events and how they are sent. Execute calls the handler on every enabled component of
 * the target that implements the event's interface; GetEventHandler finds the first object, from
 * the given one up through its parents, that has such a component, which is the object an input
 * module sends the event to. A handler that throws is reported, and the others still run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public enum MoveDirection
	{
		Left,
		Up,
		Right,
		Down,
		None,
	}

	public interface IEventSystemHandler
	{
	}

	public interface IPointerEnterHandler : IEventSystemHandler
	{
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler
	{
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerDownHandler : IEventSystemHandler
	{
		void OnPointerDown(PointerEventData eventData);
	}

	public interface IPointerUpHandler : IEventSystemHandler
	{
		void OnPointerUp(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	/// <summary>
	/// Sent again and again while a press is held on the object, see PointerInputModule.
	/// </summary>
	public interface IPointerRepeatHandler : IEventSystemHandler
	{
		void OnPointerRepeat(PointerEventData eventData);
	}

	public interface ISelectHandler : IEventSystemHandler
	{
		void OnSelect(BaseEventData eventData);
	}

	public interface IDeselectHandler : IEventSystemHandler
	{
		void OnDeselect(BaseEventData eventData);
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static readonly EventFunction<IPointerEnterHandler> pointerEnterHandler = (h, e) => h.OnPointerEnter((PointerEventData)e);
		public static readonly EventFunction<IPointerExitHandler> pointerExitHandler = (h, e) => h.OnPointerExit((PointerEventData)e);
		public static readonly EventFunction<IPointerDownHandler> pointerDownHandler = (h, e) => h.OnPointerDown((PointerEventData)e);
		public static readonly EventFunction<IPointerUpHandler> pointerUpHandler = (h, e) => h.OnPointerUp((PointerEventData)e);
		public static readonly EventFunction<IPointerClickHandler> pointerClickHandler = (h, e) => h.OnPointerClick((PointerEventData)e);
		public static readonly EventFunction<IPointerRepeatHandler> pointerRepeatHandler = (h, e) => h.OnPointerRepeat((PointerEventData)e);
		public static readonly EventFunction<ISelectHandler> selectHandler = (h, e) => h.OnSelect(e);
		public static readonly EventFunction<IDeselectHandler> deselectHandler = (h, e) => h.OnDeselect(e);
		public static readonly EventFunction<ISubmitHandler> submitHandler = (h, e) => h.OnSubmit(e);

		/// <summary>
		/// Returns whether the target had a handler. A null target has none.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor)
			where T : IEventSystemHandler
		{
			if (target == null)
				return false;

			List<Component> list = ComponentListPool.Get();
			GetHandlers<T>(target, list);
			for (int i = 0; i < list.Count; i++)
			{
				// A handler may disable a later one; that one then misses the event, as it would
				// have had it come a moment later.
				var bhv = list[i] as Behaviour;
				if (bhv != null && !bhv.isActiveAndEnabled)
					continue;
				try
				{
					functor((T)(object)list[i], eventData);
				}
				catch (Exception e)
				{
					MyExpception.HandleException(e);
				}
			}
			bool handled = list.Count > 0;
			ComponentListPool.Release(list);
			return handled;
		}

		public static GameObject GetEventHandler<T>(GameObject root)
			where T : IEventSystemHandler
		{
			if (root == null)
				return null;

			List<Component> list = ComponentListPool.Get();
			Transform t = root.transform;
			while (t != null)
			{
				GetHandlers<T>(t.gameObject, list);
				if (list.Count > 0)
					break;
				t = t.parent;
			}
			ComponentListPool.Release(list);
			return t != null ? t.gameObject : null;
		}

		/// <summary>
		/// Leaves in list the components of go that implement T and are enabled and active.
		/// </summary>
		static void GetHandlers<T>(GameObject go, List<Component> list)
			where T : IEventSystemHandler
		{
			go.GetComponents<Component>(list);
			list.RemoveAll(c => !(c is T) || (c is Behaviour && !((Behaviour)c).isActiveAndEnabled));
		}
	}
}
