// Stand-in for the Unity 4.6 engine: Object, the base of every engine object (name, lifetime, copies).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = string.Empty;
		internal bool m_Destroyed;
		internal bool m_DestroyPending;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_Name; }
		internal virtual void SetName(string value) { m_Name = value ?? string.Empty; }

		public HideFlags hideFlags { get; set; }

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}

		// The same object; equal to null once destroyed. (Two destroyed objects are not equal, so
		// lists still find the one asked for.)
		public override bool Equals(object other)
		{
			if (other == null) return !IsAlive(this);
			return ReferenceEquals(this, other);
		}

		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

		static bool IsAlive(Object o)
		{
			return (object)o != null && !o.m_Destroyed;
		}

		// A destroyed object compares equal to null, as in the engine.
		public static bool operator ==(Object x, Object y)
		{
			bool xa = IsAlive(x), ya = IsAlive(y);
			if (!xa || !ya) return !xa && !ya;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return IsAlive(exists); }

		// Destroyed at the end of the current frame (PlayerLoop.Step, after LateUpdate).
		public static void Destroy(Object obj)
		{
			if (!IsAlive(obj) || obj.m_DestroyPending) return;
			obj.m_DestroyPending = true;
			Scene.QueueDestroy(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!IsAlive(obj)) return;
			obj.DestroyNow();
		}

		// Subclasses tear down what they hold; the base only marks the object dead.
		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		// One scene is ever loaded here, so everything survives already.
		public static void DontDestroyOnLoad(Object target)
		{
		}

		public static Object Instantiate(Object original)
		{
			if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return original.CloneObject(null);
		}

		// A plain object (material, texture, ...) is copied field by field; GameObjects copy their tree.
		internal virtual Object CloneObject(Dictionary<Object, Object> map)
		{
			Object copy = (Object)RuntimeHelpers.GetUninitializedObject(GetType());
			CopyFields(this, copy, map ?? new Dictionary<Object, Object>());
			copy.m_Name = m_Name + "(Clone)";
			return copy;
		}

		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

		// The fields a copy takes: all those the engine's own types declare (they stand for native
		// state) but listeners of its events; of the project's types, those the engine serializes
		// (public or [SerializeField], not [NonSerialized], of a serializable type). The stand-in's
		// own bookkeeping in Object, Component, Behaviour, MonoBehaviour and Transform is not copied.
		static FieldInfo[] GetCopyFields(Type type)
		{
			FieldInfo[] arr;
			lock (s_Fields)
			{
				if (s_Fields.TryGetValue(type, out arr)) return arr;
			}
			var list = new List<FieldInfo>();
			bool native = typeof(Object).IsAssignableFrom(type);
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
				&& t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (t.Assembly == typeof(Object).Assembly ? native || !IsListener(f.FieldType) : IsSerialized(f)) list.Add(f);
				}
			}
			arr = list.ToArray();
			lock (s_Fields)
			{
				s_Fields[type] = arr;
			}
			return arr;
		}

		// Listeners added at run time are not part of a copy.
		static bool IsListener(Type t)
		{
			if (t.IsArray) t = t.GetElementType();
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) t = t.GetGenericArguments()[0];
			return typeof(Delegate).IsAssignableFrom(t);
		}

#pragma warning disable SYSLIB0050 // the engine's serialization rules read the [Serializable] and [NonSerialized] marks
		static bool IsSerialized(FieldInfo f)
		{
			if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsLiteral) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType);
		}

		static bool HasSerializable(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0;
		}
#pragma warning restore SYSLIB0050

		static bool IsSerializableType(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
			return t.Assembly == typeof(Object).Assembly && t.IsValueType || HasSerializable(t);
		}

		// Copies the fields; references to objects of the copied tree point to their copies, and
		// lists, arrays and serializable class values are copied, not shared.
		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo f in GetCopyFields(src.GetType()))
			{
				f.SetValue(dst, CopyValue(f.GetValue(src), map));
			}
			Object o = src as Object;
			if (o != null) ((Object)dst).hideFlags = o.hideFlags;
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			Object o = v as Object;
			if (o != null)
			{
				Object copy;
				return map.TryGetValue(o, out copy) ? copy : v;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string) return v;
			if (t.IsArray)
			{
				var arr = (Array)v;
				if (arr.Rank != 1) return v;
				var res = Array.CreateInstance(t.GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) res.SetValue(CopyValue(arr.GetValue(i), map), i);
				return res;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var res = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object e in (System.Collections.IList)v) res.Add(CopyValue(e, map));
				return res;
			}
			bool engine = t.Assembly == typeof(Object).Assembly;
			if (t.IsValueType ? !engine && HasSerializable(t) : (engine || HasSerializable(t)) && !(v is Delegate))
			{
				object res = v;
				if (!t.IsValueType)
				{
					res = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
						? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);
				}
				CopyFields(v, res, map);
				return res;
			}
			return v;
		}
	}
}
