/*
 * Finds the graphics of its canvas under a pointer. A graphic takes the ray when it is active and
 * the pointer is inside its rect, or anywhere on the screen when its raycastType is Always (the
 * blocker of a modal panel). A graphic drawn later lies on top, and its result gets the greater
 * depth.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[AddComponentMenu("Event/Graphic Raycaster")]
	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		[SerializeField]
		private int m_Priority = int.MaxValue;

		private Canvas m_Canvas;

		private static readonly List<Graphic> s_Graphics = new List<Graphic>();

		protected GraphicRaycaster()
		{
		}

		/// <summary>
		/// Set by the panel framework: the top panel gets the smallest and is asked first.
		/// </summary>
		public override int priority
		{
			get { return m_Priority; }
			set { m_Priority = value; }
		}

		private Canvas canvas
		{
			get
			{
				if (m_Canvas == null)
					m_Canvas = GetComponent<Canvas>();
				return m_Canvas;
			}
		}

		public override Camera eventCamera
		{
			get
			{
				if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
					return null;
				return canvas.worldCamera;
			}
		}

		/// <summary>
		/// A canvas that is switched off is not drawn and takes no ray.
		/// </summary>
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			if (!canvas.enabled)
				return;

			Camera cam = eventCamera;
			canvas.GetComponentsInChildren<Graphic>(s_Graphics);
			for (int i = 0; i < s_Graphics.Count; i++)
			{
				Graphic g = s_Graphics[i];
				if (!g.IsActive())
					continue;
				if (g.raycastType != RaycastType.Always
					&& !RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam))
					continue;
				resultAppendList.Add(new RaycastResult
				{
					gameObject = g.gameObject,
					module = this,
					distance = 0,
					index = resultAppendList.Count,
					depth = i,
				});
			}
			s_Graphics.Clear();
		}
	}
}
