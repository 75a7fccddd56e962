/*
 * RaycasterManager keeps the raycasters that are enabled, in the order they were enabled; an
 * input module asks each of them, by priority, what is under a pointer. PhysicsRaycaster is the
 * base of the raycasters that cast the ray of the camera on their GameObject into the world; the
 * cast itself is the subclass's (Physics2DRaycaster).
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.EventSystems
{
	public static class RaycasterManager
	{
		private static readonly List<BaseRaycaster> s_Raycasters = new List<BaseRaycaster>();

		public static void AddRaycaster(BaseRaycaster raycaster)
		{
			if (!s_Raycasters.Contains(raycaster))
				s_Raycasters.Add(raycaster);
		}

		public static void RemoveRaycasters(BaseRaycaster raycaster)
		{
			s_Raycasters.Remove(raycaster);
		}

		/// <summary>
		/// The live list: copy it before anything may enable or disable a raycaster.
		/// </summary>
		public static List<BaseRaycaster> GetRaycasters()
		{
			return s_Raycasters;
		}
	}

	[RequireComponent(typeof(Camera))]
	public abstract class PhysicsRaycaster : BaseRaycaster
	{
		private Camera m_EventCamera;

		protected PhysicsRaycaster()
		{
		}

		public override Camera eventCamera
		{
			get
			{
				if (m_EventCamera == null)
					m_EventCamera = GetComponent<Camera>();
				return m_EventCamera;
			}
		}

		/// <summary>
		/// Only what the camera draws can be hit.
		/// </summary>
		protected int finalEventMask
		{
			get { return eventCamera != null ? eventCamera.cullingMask : -1; }
		}
	}
}
