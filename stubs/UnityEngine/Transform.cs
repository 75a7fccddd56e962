// Stand-in for the Unity 4.6 engine: Transform (hierarchy and placement) and RectTransform (rects from anchors).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		internal Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalScale = Vector3.one;
		// The angles last set, returned as they were given (as the engine keeps them).
		Vector3 m_EulerHint;
		bool m_HasEulerHint;

		internal Transform() { }

		//---------------- hierarchy

		public Transform parent
		{
			get { return m_Parent; }
			// Unity logs a warning when a RectTransform's parent is set through this property,
			// suggesting SetParent with worldPositionStays false. This stub sets the parent
			// without that warning.
			set { SetParent(value, true); }
		}

		public int childCount { get { return m_Children.Count; } }

		public Transform GetChild(int index)
		{
			if (index < 0 || index >= m_Children.Count) throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
			return m_Children[index];
		}

		// A name, or a path of names separated by '/', below this transform.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform found = null;
				foreach (Transform c in t.m_Children)
				{
					if (c.name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null) return null;
				t = found;
			}
			return t;
		}

		public Transform FindChild(string name)
		{
			return Find(name);
		}

		public bool IsChildOf(Transform parent)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				if (t == parent) return true;
			}
			return false;
		}

		public int GetSiblingIndex()
		{
			return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this);
		}

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null) return;
			List<Transform> list = m_Parent.m_Children;
			list.Remove(this);
			list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
		}

		public IEnumerator GetEnumerator()
		{
			// Walks a copy of the child list, so children added, removed or reordered during the
			// loop don't change what it visits. Unity's enumerator reads the live children through
			// GetChild by index at each step.
			return m_Children.ToArray().GetEnumerator();
		}

		// Messages before and after to the moved tree, activation as the new parent gives it, and
		// the rect of every RectTransform moved checked.
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent) return;
			if (parent != null && parent.IsChildOf(this))
			{
				Debug.LogError("SetParent: " + name + " can't become a child of itself or of its own child");
				return;
			}
			GameObject go = m_GameObject;
			bool wasActive = go.activeInHierarchy;
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			SendToTree(this, "OnBeforeTransformParentChanged");
			Detach();
			if (parent != null)
			{
				m_Parent = parent;
				parent.m_Children.Add(this);
			}
			if (worldPositionStays)
			{
				rotation = wr;
				Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
				position = wp;
			}
			SendToTree(this, "OnTransformParentChanged");
			bool nowActive = go.activeInHierarchy;
			if (wasActive != nowActive)
			{
				if (nowActive) go.BecameActive();
				else go.BecameInactive();
			}
			RectTransform.CheckDimensions(this);
		}

		static float Div(float a, float b) { return b == 0 ? a : a / b; }

		static void SendToTree(Transform t, string message)
		{
			foreach (Component c in t.m_GameObject.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && !b.m_Destroyed) b.SendMessageTo(message);
			}
			foreach (Transform child in t.m_Children.ToArray()) SendToTree(child, message);
		}

		internal void Detach()
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			m_Parent = null;
		}

		internal override void DestroyNow()
		{
			Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
		}

		// The values of another transform (a copy's, or the Transform a RectTransform replaces).
		internal virtual void CopyPlacement(Transform src)
		{
			m_LocalPosition = src.m_LocalPosition;
			m_LocalRotation = src.m_LocalRotation;
			m_LocalScale = src.m_LocalScale;
			m_EulerHint = src.m_EulerHint;
			m_HasEulerHint = src.m_HasEulerHint;
		}

		//---------------- placement

		// A screen-space root canvas is placed by the engine: its rect is the screen (divided by the
		// canvas's scaleFactor), and world units are screen pixels.
		internal virtual bool IsScreenCanvas { get { return false; } }

		internal float CanvasScale
		{
			get
			{
				Canvas c = m_GameObject.GetComponent<Canvas>();
				return c == null || c.scaleFactor <= 0f ? 1f : c.scaleFactor;
			}
		}

		internal virtual Vector3 GetLocalPosition() { return m_LocalPosition; }
		internal virtual void SetLocalPosition(Vector3 value) { m_LocalPosition = value; }

		public Vector3 localPosition
		{
			get { return GetLocalPosition(); }
			set { SetLocalPosition(value); }
		}

		public Vector3 position
		{
			get { return TransformPoint(Vector3.zero); }
			set
			{
				if (IsScreenCanvas) return;
				SetLocalPosition(m_Parent == null ? value : m_Parent.InverseTransformPoint(value));
			}
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set
			{
				m_LocalRotation = value;
				m_HasEulerHint = false;
			}
		}

		public Quaternion rotation
		{
			get
			{
				Quaternion q = Quaternion.identity;
				for (Transform t = this; t != null && !t.IsScreenCanvas; t = t.m_Parent) q = t.m_LocalRotation * q;
				return q;
			}
			set
			{
				if (IsScreenCanvas) return;
				localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
			}
		}

		public Vector3 localEulerAngles
		{
			get { return m_HasEulerHint ? m_EulerHint : m_LocalRotation.eulerAngles; }
			set
			{
				m_LocalRotation = Quaternion.Euler(value);
				// read back in 0..360, as the engine gives it
				m_EulerHint = new Vector3(Mathf.Repeat(value.x, 360f), Mathf.Repeat(value.y, 360f), Mathf.Repeat(value.z, 360f));
				m_HasEulerHint = true;
			}
		}

		public Vector3 localScale
		{
			get { return IsScreenCanvas ? Vector3.one * CanvasScale : m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Vector3 lossyScale
		{
			get
			{
				Vector3 s = Vector3.one;
				for (Transform t = this; t != null; t = t.m_Parent)
				{
					if (t.IsScreenCanvas) return s * t.CanvasScale;
					s = Vector3.Scale(s, t.m_LocalScale);
				}
				return s;
			}
		}

		public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
		{
			Quaternion q = Quaternion.AngleAxis(angle, axis);
			if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
			else rotation = q * rotation;
		}

		// Local point of this transform to world: up the parents (a screen canvas maps 1:1).
		public Vector3 TransformPoint(Vector3 p)
		{
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				if (t.IsScreenCanvas) return p * t.CanvasScale + t.GetLocalPosition();
				p = t.m_LocalRotation * Vector3.Scale(t.m_LocalScale, p) + t.GetLocalPosition();
			}
			return p;
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var chain = new List<Transform>();
			for (Transform t = this; t != null; t = t.m_Parent)
			{
				chain.Add(t);
				if (t.IsScreenCanvas) break;
			}
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				Transform t = chain[i];
				p -= t.GetLocalPosition();
				if (t.IsScreenCanvas)
				{
					p /= t.CanvasScale;
					continue;
				}
				p = Quaternion.Inverse(t.m_LocalRotation) * p;
				p = new Vector3(Div(p.x, t.m_LocalScale.x), Div(p.y, t.m_LocalScale.y), Div(p.z, t.m_LocalScale.z));
			}
			return p;
		}
	}

	public sealed class RectTransform : Transform
	{
		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }
		public enum Axis { Horizontal = 0, Vertical = 1 }

		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_AnchoredPosition;
		Rect m_LastRect;
		bool m_HasLastRect;

		internal RectTransform() { }

		internal override void CopyPlacement(Transform src)
		{
			base.CopyPlacement(src);
			RectTransform rt = src as RectTransform;
			if (rt == null) return;
			m_AnchorMin = rt.m_AnchorMin;
			m_AnchorMax = rt.m_AnchorMax;
			m_Pivot = rt.m_Pivot;
			m_SizeDelta = rt.m_SizeDelta;
			m_AnchoredPosition = rt.m_AnchoredPosition;
		}

		// In the place of the Transform of the same object: same parent, place among siblings,
		// children and placement.
		internal void TakeOver(Transform old)
		{
			m_Parent = old.m_Parent;
			if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
			m_Children.AddRange(old.m_Children);
			foreach (Transform c in m_Children) c.m_Parent = this;
			old.m_Children.Clear();
			old.m_Parent = null;
			base.CopyPlacement(old);
			SetLocalPosition(old.m_LocalPosition);
		}

		internal override bool IsScreenCanvas
		{
			get
			{
				Canvas c = m_GameObject == null ? null : m_GameObject.GetComponent<Canvas>();
				// Every root canvas not in world space counts as a screen canvas here,
				// ScreenSpaceCamera included. In Unity, a camera canvas with a camera set is
				// placed in front of that camera rather than on the screen's pixels.
				if (c == null || c.renderMode == RenderMode.WorldSpace) return false;
				for (Transform t = m_Parent; t != null; t = t.m_Parent)
				{
					if (t.m_GameObject.GetComponent<Canvas>() != null) return false;
				}
				return true;
			}
		}

		static Vector2 ScreenSize { get { return new Vector2(Screen.width, Screen.height); } }

		// The rect this one is placed in: the parent's rect, else one the size of the screen
		// around the parent's origin; a screen canvas is driven from the screen's corner.
		Rect ParentRect
		{
			get
			{
				if (IsScreenCanvas) return new Rect(0, 0, 0, 0);
				RectTransform p = m_Parent as RectTransform;
				if (p != null) return p.rect;
				return new Rect(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width, Screen.height);
			}
		}

		public Vector2 anchorMin
		{
			get { return IsScreenCanvas ? Vector2.zero : m_AnchorMin; }
			set { m_AnchorMin = value; Changed(); }
		}

		public Vector2 anchorMax
		{
			get { return IsScreenCanvas ? Vector2.zero : m_AnchorMax; }
			set { m_AnchorMax = value; Changed(); }
		}

		public Vector2 pivot
		{
			get { return m_Pivot; }
			set { m_Pivot = value; Changed(); }
		}

		public Vector2 sizeDelta
		{
			get { return IsScreenCanvas ? ScreenSize / CanvasScale : m_SizeDelta; }
			set { m_SizeDelta = value; Changed(); }
		}

		public Vector2 anchoredPosition
		{
			get { return IsScreenCanvas ? Vector2.Scale(m_Pivot, ScreenSize) : m_AnchoredPosition; }
			set { m_AnchoredPosition = value; }
		}

		// Size: the anchors' share of the parent's rect plus sizeDelta; the pivot at the origin.
		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 amin = anchorMin, amax = anchorMax, sd = sizeDelta;
				float w = pr.width * (amax.x - amin.x) + sd.x;
				float h = pr.height * (amax.y - amin.y) + sd.y;
				return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
			}
		}

		// The pivot's place in the parent: the anchors' point at the pivot's fraction, plus anchoredPosition.
		internal override Vector3 GetLocalPosition()
		{
			Rect pr = ParentRect;
			Vector2 amin = anchorMin, amax = anchorMax, ap = anchoredPosition;
			float x = pr.x + pr.width * (amin.x + (amax.x - amin.x) * m_Pivot.x) + ap.x;
			float y = pr.y + pr.height * (amin.y + (amax.y - amin.y) * m_Pivot.y) + ap.y;
			return new Vector3(x, y, m_LocalPosition.z);
		}

		internal override void SetLocalPosition(Vector3 value)
		{
			m_LocalPosition.z = value.z;
			if (IsScreenCanvas) return;
			Vector3 cur = GetLocalPosition();
			m_AnchoredPosition += new Vector2(value.x - cur.x, value.y - cur.y);
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Rect pr = ParentRect;
			if (axis == Axis.Horizontal) m_SizeDelta.x = size - pr.width * (m_AnchorMax.x - m_AnchorMin.x);
			else m_SizeDelta.y = size - pr.height * (m_AnchorMax.y - m_AnchorMin.y);
			Changed();
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			bool end = edge == Edge.Top || edge == Edge.Right;
			float a = end ? 1f : 0f;
			if (edge == Edge.Top || edge == Edge.Bottom)
			{
				m_AnchorMin.y = m_AnchorMax.y = a;
				m_SizeDelta.y = size;
				m_AnchoredPosition.y = end ? -inset - size * (1f - m_Pivot.y) : inset + size * m_Pivot.y;
			}
			else
			{
				m_AnchorMin.x = m_AnchorMax.x = a;
				m_SizeDelta.x = size;
				m_AnchoredPosition.x = end ? -inset - size * (1f - m_Pivot.x) : inset + size * m_Pivot.x;
			}
			Changed();
		}

		void Changed()
		{
			CheckDimensions(this);
		}

		// The rect as it is now is the one later changes are told against.
		internal void Remember()
		{
			m_LastRect = rect;
			m_HasLastRect = true;
		}

		// OnRectTransformDimensionsChange to the behaviours of every RectTransform under t whose rect
		// is not the one it had when last looked at.
		internal static void CheckDimensions(Transform t)
		{
			RectTransform rt = t as RectTransform;
			if (rt != null)
			{
				Rect r = rt.rect;
				bool changed = rt.m_HasLastRect && (r.x != rt.m_LastRect.x || r.y != rt.m_LastRect.y
					|| r.width != rt.m_LastRect.width || r.height != rt.m_LastRect.height);
				rt.m_LastRect = r;
				rt.m_HasLastRect = true;
				if (changed)
				{
					foreach (Component c in rt.m_GameObject.m_Components.ToArray())
					{
						MonoBehaviour b = c as MonoBehaviour;
						if (b != null && b.m_Awoken && !b.m_Destroyed) b.SendMessageTo("OnRectTransformDimensionsChange");
					}
				}
			}
			foreach (Transform child in t.m_Children.ToArray()) CheckDimensions(child);
		}
	}

	public static class RectTransformUtility
	{
		// Screen points are world points under a screen canvas, so the camera is not needed.
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			// The cam argument is ignored in this stub. Unity, when given a camera, casts a ray
			// from it through the screen point.
			Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
			return rect.rect.Contains(new Vector2(p.x, p.y));
		}
	}
}
