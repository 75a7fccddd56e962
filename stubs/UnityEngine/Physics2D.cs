// Stand-in for the Unity 4.6 engine: 2D colliders and the ray test against them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		Vector2 m_Offset;

		/// <summary>
		/// The shape's centre in the object's own space.
		/// </summary>
		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

		// Whether a point of the object's own space (x and y) is inside the shape.
		internal virtual bool ContainsLocal(Vector2 local)
		{
			return false;
		}

		public bool OverlapPoint(Vector2 point)
		{
			Transform t = transform;
			Vector3 local = t.InverseTransformPoint(new Vector3(point.x, point.y, t.position.z));
			return ContainsLocal(new Vector2(local.x, local.y));
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		Vector2 m_Size = Vector2.one;

		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool ContainsLocal(Vector2 local)
		{
			Vector2 d = local - offset;
			return Math.Abs(d.x) <= m_Size.x * 0.5f && Math.Abs(d.y) <= m_Size.y * 0.5f;
		}
	}

	public struct RaycastHit2D
	{
		Vector2 m_Point;
		Vector2 m_Normal;
		float m_Distance;
		Collider2D m_Collider;

		internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance)
		{
			m_Collider = collider;
			m_Point = point;
			m_Normal = normal;
			m_Distance = distance;
		}

		public Vector2 point { get { return m_Point; } }

		/// <summary>
		/// Facing back along the ray in the x-y plane (zero for a ray straight along z).
		/// </summary>
		public Vector2 normal { get { return m_Normal; } }

		/// <summary>
		/// Along the ray from its origin.
		/// </summary>
		public float distance { get { return m_Distance; } }
		public Collider2D collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }

		public static implicit operator bool(RaycastHit2D hit) { return hit.m_Collider != null; }
	}

	public static class Physics2D
	{
		/// <summary>
		/// The enabled colliders on active objects in layerMask that the ray meets within distance,
		/// nearest first. A 2D collider lies in the plane of constant z through its object.
		/// </summary>
		public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance, int layerMask)
		{
			var hits = new List<RaycastHit2D>();
			Vector3 o = ray.origin, dir = ray.direction;
			if (dir.z == 0f)
				return hits.ToArray();
			foreach (Collider2D c in SceneComponents.All<Collider2D>())
			{
				if (!c.isActiveAndEnabled || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				float t = (c.transform.position.z - o.z) / dir.z;
				if (t < 0f || t > distance)
					continue;
				Vector3 p = ray.GetPoint(t);
				if (!c.OverlapPoint(p))
					continue;
				hits.Add(new RaycastHit2D(c, p, new Vector2(-dir.x, -dir.y).normalized, t));
			}
			// Stable, so equally distant colliders keep the scene's order.
			var sorted = new List<RaycastHit2D>(hits.Count);
			foreach (RaycastHit2D h in hits)
			{
				int i = sorted.Count;
				while (i > 0 && sorted[i - 1].distance > h.distance)
					i--;
				sorted.Insert(i, h);
			}
			return sorted.ToArray();
		}
	}
}
