// Stand-in for the Unity 4.6 engine: UnityEngine.Events, callbacks added at run time and invoked in turn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Keeps the listeners in the order they were added; one added twice is called twice.
	/// Invoke calls those present when it starts, so a listener may add or remove others.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		readonly List<Delegate> m_Calls = new List<Delegate>();

		protected void AddCall(Delegate call)
		{
			if (call != null)
				m_Calls.Add(call);
		}

		protected Delegate[] GetCalls()
		{
			return m_Calls.ToArray();
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { AddCall(call); }

		public void Invoke()
		{
			foreach (Delegate d in GetCalls())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in GetCalls())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
