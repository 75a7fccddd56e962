/*
 * Keeps released objects for reuse, so a caller that asks often for a scratch object (a list of
 * components, say) does not make a new one each time. Get hands out a kept object, or a new one
 * when none is left, and Release takes it back; the optional actions run on each.
 */
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class ObjectPool<T> where T : new()
	{
		private readonly Stack<T> m_Stack = new Stack<T>();
		private readonly UnityAction<T> m_ActionOnGet;
		private readonly UnityAction<T> m_ActionOnRelease;

		public ObjectPool(UnityAction<T> actionOnGet, UnityAction<T> actionOnRelease)
		{
			m_ActionOnGet = actionOnGet;
			m_ActionOnRelease = actionOnRelease;
		}

		public T Get()
		{
			T element = m_Stack.Count > 0 ? m_Stack.Pop() : new T();
			if (m_ActionOnGet != null)
				m_ActionOnGet(element);
			return element;
		}

		/// <summary>
		/// The object must not be used by the caller afterwards: the next Get may hand it out.
		/// </summary>
		public void Release(T element)
		{
			if (m_ActionOnRelease != null)
				m_ActionOnRelease(element);
			m_Stack.Push(element);
		}
	}
}
