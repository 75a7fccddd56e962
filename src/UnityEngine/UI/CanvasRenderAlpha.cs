/*
 * Pushes the animatable alpha field to the CanvasRenderer whenever animated properties are
 * applied, looking up the renderer once and caching it.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent (typeof(CanvasRenderer))]
	public class CanvasRenderAlpha : UIBehaviour
	{
		CanvasRenderer _render;
		[Range(0, 1)]
		public float alpha = 1;
		public CanvasRenderAlpha()
		{
		}

		protected override void OnDidApplyAnimationProperties()
		{
			UpdateAlpha();
		}

		void UpdateAlpha()
		{
			if (_render == null)
			{
				_render = GetComponent<CanvasRenderer>();
			}
			_render.SetAlpha(alpha);
		}
	}
}
