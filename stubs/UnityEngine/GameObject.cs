// Stand-in for the Unity 4.6 engine: GameObject (components, active state, copies) and the scene that holds them.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		bool m_ActiveSelf = true;
		bool m_Destroying;

		/// <summary>
		/// Any int is stored as the layer here, unlike Unity, which logs an error for a layer
		/// outside 0 to 31 and does not set it.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as the tag here, unlike Unity, which throws when the tag is not
		/// defined in the project's tag settings.
		/// </summary>
		public string tag { get; set; }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, true) { }

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type t in components) AddComponent(t);
		}

		GameObject(string name, bool withTransform)
		{
			this.name = name;
			tag = "Untagged";
			if (withTransform)
			{
				m_Transform = new Transform();
				Attach(m_Transform);
			}
			Scene.s_Objects.Add(this);
		}

		public Transform transform { get { return m_Transform; } }

		public Animation animation { get { return GetComponent<Animation>(); } }

		public bool activeSelf { get { return m_ActiveSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf) return false;
				}
				return !m_Destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
			{
				if (now) BecameActive();
				else BecameInactive();
			}
		}

		/// <summary>
		/// A tag that is not defined just gives false here, unlike Unity, which logs an error that
		/// the tag is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return this.tag == tag; }

		// Awake (once) and OnEnable for the behaviours of this object and the active ones under it.
		internal void BecameActive()
		{
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.m_Destroyed && activeInHierarchy) b.Activate();
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				GameObject go = child.m_GameObject;
				if (go.m_ActiveSelf && go.activeInHierarchy) go.BecameActive();
			}
		}

		internal void BecameInactive()
		{
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) b.Deactivate(true);
			}
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				if (child.m_GameObject.m_ActiveSelf) child.m_GameObject.BecameInactive();
			}
		}

		//---------------- components

		internal void Attach(Component c)
		{
			c.m_GameObject = this;
			m_Components.Add(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null) Scene.s_Behaviours.Add(b);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Unity 4's form: the class is found by its name in every loaded assembly.
		public Component AddComponent(string className)
		{
			Type t = Scene.FindComponentType(className);
			if (t == null)
			{
				Debug.LogError("AddComponent: no component class named '" + className + "'");
				return null;
			}
			return AddComponent(t);
		}

		public Component AddComponent(Type componentType)
		{
			if (m_Destroyed || componentType == null) return null;
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract || componentType.IsInterface)
			{
				Debug.LogError("AddComponent: " + componentType + " is not a component class that can be added");
				return null;
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				if (componentType == typeof(RectTransform) && !(m_Transform is RectTransform)) ReplaceTransform();
				else if (!componentType.IsInstanceOfType(m_Transform)) return null;
				return m_Transform;
			}
			Type single = DisallowedType(componentType);
			if (single != null && GetComponent(single) != null)
			{
				Debug.LogWarning("Can't add component '" + componentType.Name + "' to " + name + " because it disallows multiple components of the same type");
				return null;
			}
			AddRequired(componentType);
			var c = (Component)Activator.CreateInstance(componentType, true);
			Attach(c);
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null && activeInHierarchy) b.Activate();
			return c;
		}

		static readonly Dictionary<Type, Type[]> s_Required = new Dictionary<Type, Type[]>();

		void AddRequired(Type componentType)
		{
			Type[] req;
			if (!s_Required.TryGetValue(componentType, out req))
			{
				var list = new List<Type>();
				foreach (RequireComponent a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				{
					if (a.m_Type0 != null && !list.Contains(a.m_Type0)) list.Add(a.m_Type0);
				}
				req = list.ToArray();
				s_Required[componentType] = req;
			}
			foreach (Type t in req)
			{
				if (GetComponent(t) == null) AddComponent(t);
			}
		}

		static Type DisallowedType(Type t)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				if (t.IsDefined(typeof(DisallowMultipleComponent), false)) return t;
			}
			return null;
		}

		// A RectTransform takes the place of the Transform, keeping its place, values and children.
		void ReplaceTransform()
		{
			Transform old = m_Transform;
			var rt = new RectTransform();
			rt.m_GameObject = this;
			rt.TakeOver(old);
			m_Components[m_Components.IndexOf(old)] = rt;
			m_Transform = rt;
			old.m_Destroyed = true;
			rt.Remember();
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (Component c in m_Components)
			{
				if (c is T) results.Add((T)(object)c);
			}
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			GetComponentsInChildren(includeInactive, list);
			return list.ToArray();
		}

		public void GetComponentsInChildren<T>(List<T> results)
		{
			GetComponentsInChildren(false, results);
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			var list = new List<Component>();
			CollectInChildren(typeof(T), includeInactive, list);
			foreach (Component c in list) results.Add((T)(object)c);
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> list)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c)) list.Add(c);
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				child.m_GameObject.CollectInChildren(type, includeInactive, list);
			}
		}

		//---------------- lifetime

		internal override void DestroyNow()
		{
			if (m_Destroying || m_Destroyed) return;
			m_Destroying = true;
			if (activeInHierarchy) BecameInactive();
			foreach (Transform child in m_Transform.m_Children.ToArray())
			{
				child.m_GameObject.DestroyNow();
			}
			foreach (Component c in m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null) b.Destroyed();
			}
			m_Transform.Detach();
			foreach (Component c in m_Components)
			{
				c.m_Destroyed = true;
			}
			m_Components.Clear();
			Scene.s_Objects.Remove(this);
			m_Destroyed = true;
		}

		internal void RemoveComponent(Component c)
		{
			m_Components.Remove(c);
		}

		// The copy of a tree: objects and components first, then their fields with references into
		// the tree pointing at the copies; the copy's root has no parent and wakes if it is active.
		internal override Object CloneObject(Dictionary<Object, Object> map)
		{
			map = map ?? new Dictionary<Object, Object>();
			var pairs = new List<KeyValuePair<Component, Component>>();
			GameObject copy = CloneTree(map, pairs);
			foreach (var p in pairs)
			{
				CopyFields(p.Key, p.Value, map);
				Behaviour sb = p.Key as Behaviour;
				if (sb != null) ((Behaviour)p.Value).m_Enabled = sb.m_Enabled;
			}
			copy.name = name + "(Clone)";
			if (!(m_Transform is RectTransform) && m_Transform.m_Parent != null)
			{
				copy.m_Transform.position = m_Transform.position;
				copy.m_Transform.rotation = m_Transform.rotation;
			}
			RectTransform.CheckDimensions(copy.m_Transform);
			if (copy.activeInHierarchy) copy.BecameActive();
			return copy;
		}

		GameObject CloneTree(Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
		{
			var copy = new GameObject(name, false);
			map[this] = copy;
			copy.m_ActiveSelf = m_ActiveSelf;
			copy.layer = layer;
			copy.tag = tag;
			copy.hideFlags = hideFlags;
			foreach (Component c in m_Components)
			{
				Component cc;
				if (c is Transform)
				{
					cc = c is RectTransform ? new RectTransform() : new Transform();
					copy.m_Transform = (Transform)cc;
					copy.Attach(cc);
					((Transform)cc).CopyPlacement((Transform)c);
				}
				else
				{
					cc = (Component)(c is MonoBehaviour ? Activator.CreateInstance(c.GetType(), true) : RuntimeHelpers.GetUninitializedObject(c.GetType()));
					copy.Attach(cc);
					pairs.Add(new KeyValuePair<Component, Component>(c, cc));
				}
				map[c] = cc;
			}
			foreach (Transform child in m_Transform.m_Children)
			{
				GameObject cc = child.m_GameObject.CloneTree(map, pairs);
				cc.m_Transform.m_Parent = copy.m_Transform;
				copy.m_Transform.m_Children.Add(cc.m_Transform);
			}
			return copy;
		}
	}

	// The one scene: every live GameObject, the behaviours in the order they were added, and the
	// objects waiting to be destroyed.
	internal static class Scene
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly Dictionary<string, Type> s_TypesByName = new Dictionary<string, Type>();

		internal static void QueueDestroy(Object obj)
		{
			s_DestroyQueue.Add(obj);
		}

		internal static void FlushDestroyed()
		{
			Object[] due = s_DestroyQueue.ToArray();
			s_DestroyQueue.Clear();
			foreach (Object o in due)
			{
				if (!o.m_Destroyed) o.DestroyNow();
			}
		}

		// The live behaviours, the destroyed ones dropped.
		internal static MonoBehaviour[] Behaviours()
		{
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			return s_Behaviours.ToArray();
		}

		internal static Type FindComponentType(string className)
		{
			Type found;
			if (s_TypesByName.TryGetValue(className, out found)) return found;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t != null && (t.Name == className || t.FullName == className) && typeof(Component).IsAssignableFrom(t))
					{
						s_TypesByName[className] = t;
						return t;
					}
				}
			}
			return null;
		}

		// Everything goes, with no callbacks.
		internal static void Clear()
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Behaviours.Clear();
			s_DestroyQueue.Clear();
		}
	}
}
