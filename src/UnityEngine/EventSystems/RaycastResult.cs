/*
 * Holds one raycast hit: the object that was hit, the raycaster that found it, and its distance,
 * index and depth for ordering.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
	public struct RaycastResult
	{
		private GameObject m_GameObject;

		public BaseRaycaster module;
		public float distance;
		public float index;
		public int depth;

		public GameObject gameObject
		{
			get
			{
				return this.m_GameObject;
			}
			set
			{
				this.m_GameObject = value;
			}
		}
        
		/// <summary>
		/// A result counts as valid only when both the raycaster and the hit object are set, so
		/// Clear always makes it invalid.
		/// </summary>
		public bool isValid
		{
			get
			{
				return this.module != null && gameObject != null;
			}
		}

		public void Clear()
		{
            this.gameObject = null;
			this.module = null;
			this.distance = 0.0f;
			this.index = 0f;
			this.depth = 0;
		}
	}


}
