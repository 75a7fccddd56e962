// Stand-in for the Unity 4.6 engine: Component, Behaviour, MonoBehaviour (messages, lifecycle, coroutines).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }

		public Transform transform { get { return m_GameObject == null ? null : m_GameObject.m_Transform; } }

		internal override string GetName() { return m_GameObject == null ? base.GetName() : m_GameObject.name; }
		internal override void SetName(string value)
		{
			if (m_GameObject == null) base.SetName(value);
			else m_GameObject.name = value;
		}

		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }

		internal override void DestroyNow()
		{
			if (m_Destroyed) return;
			MonoBehaviour b = this as MonoBehaviour;
			if (b != null) b.Destroyed();
			if (m_GameObject != null) m_GameObject.RemoveComponent(this);
			m_Destroyed = true;
		}

		// A component is copied with its whole GameObject; the copy of this component is returned.
		internal override Object CloneObject(Dictionary<Object, Object> map)
		{
			map = map ?? new Dictionary<Object, Object>();
			m_GameObject.CloneObject(map);
			return map[this];
		}
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				EnabledChanged();
			}
		}

		internal virtual void EnabledChanged() { }

		public bool isActiveAndEnabled
		{
			get { return m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Started;
		bool m_OnEnableCalled;

		public bool useGUILayout { get; set; }

		public MonoBehaviour()
		{
			useGUILayout = true;
		}

		//---------------- lifecycle, driven by GameObject and PlayerLoop

		// Awake once, then OnEnable when enabled and active.
		internal void Activate()
		{
			if (!m_Awoken)
			{
				m_Awoken = true;
				SendMessageTo("Awake");
			}
			if (m_Enabled && !m_OnEnableCalled && !m_Destroyed && m_GameObject.activeInHierarchy)
			{
				m_OnEnableCalled = true;
				SendMessageTo("OnEnable");
			}
		}

		// OnDisable when OnEnable ran; a deactivated object's coroutines stop as well.
		internal void Deactivate(bool stopCoroutines)
		{
			if (m_OnEnableCalled)
			{
				m_OnEnableCalled = false;
				SendMessageTo("OnDisable");
			}
			if (stopCoroutines) StopAllCoroutines();
		}

		internal void Destroyed()
		{
			Deactivate(true);
			if (m_Awoken)
			{
				m_Awoken = false;
				SendMessageTo("OnDestroy");
			}
		}

		internal override void EnabledChanged()
		{
			if (!m_Awoken || m_Destroyed || !m_GameObject.activeInHierarchy) return;
			if (m_Enabled) Activate();
			else Deactivate(false);
		}

		internal void CallStart()
		{
			m_Started = true;
			IEnumerator e = SendMessageTo("Start") as IEnumerator;
			if (e != null) StartCoroutine(e);
		}

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Messages = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The message method of the behaviour's class, private or inherited, looked up once per class.
		internal static MethodInfo FindMessage(Type type, string name)
		{
			Dictionary<string, MethodInfo> byName;
			if (!s_Messages.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				s_Messages[type] = byName;
			}
			MethodInfo m;
			if (byName.TryGetValue(name, out m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && !mi.IsGenericMethodDefinition && mi.GetParameters().Length <= 1)
					{
						m = mi;
						break;
					}
				}
			}
			byName[name] = m;
			return m;
		}

		// Calls the message if the class has it; an exception is logged, as the engine does.
		internal object SendMessageTo(string name, object arg = null)
		{
			MethodInfo m = FindMessage(GetType(), name);
			if (m == null) return null;
			try
			{
				return m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		//---------------- coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (m_Destroyed || !m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var co = new Coroutine(this, routine);
			Coroutine.s_Running.Add(co);
			co.Advance();
			return co;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine co in Coroutine.s_Running.ToArray())
			{
				if (co.m_Owner == this) co.Stop();
			}
		}
	}

	// A running coroutine: resumed once a frame after Update when what it yielded is ready (a
	// Coroutine or IEnumerator: when that one ends; anything else: the next frame).
	public sealed class Coroutine
	{
		internal static readonly List<Coroutine> s_Running = new List<Coroutine>();

		internal readonly MonoBehaviour m_Owner;
		readonly IEnumerator m_Routine;
		object m_Wait;
		int m_LastFrame = -1;
		internal bool m_Done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_Owner = owner;
			m_Routine = routine;
		}

		internal void Advance()
		{
			if (m_Done) return;
			m_LastFrame = Time.frameCount;
			bool more;
			try
			{
				more = m_Routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (m_Done) return;
			if (!more)
			{
				Finish();
				return;
			}
			m_Wait = m_Routine.Current;
			IEnumerator nested = m_Wait as IEnumerator;
			if (nested != null) m_Wait = m_Owner.StartCoroutine(nested);
		}

		bool Ready()
		{
			Coroutine c = m_Wait as Coroutine;
			return c == null || c.m_Done;
		}

		internal void Stop()
		{
			m_Done = true;
			s_Running.Remove(this);
		}

		// The coroutines waiting for this one go on at once.
		void Finish()
		{
			Stop();
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (co.m_Wait == this && !co.m_Done) co.Advance();
			}
		}

		// One pass of the frame: each coroutine not already run this frame and whose wait is over.
		internal static void ResumeAll()
		{
			foreach (Coroutine co in s_Running.ToArray())
			{
				if (!co.m_Done && co.m_LastFrame != Time.frameCount && co.Ready()) co.Advance();
			}
		}

		internal static void Clear()
		{
			s_Running.Clear();
		}
	}
}
