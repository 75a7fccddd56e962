/*
 * Keeps the scale factor of the root Canvas on its object (constant pixel size, 1 unless set) and
 * hands the Canvas to the object's UIState, so the nodes below find it as their firstCanvas.
 */
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(Canvas))]
	[ExecuteInEditMode]
	[AddComponentMenu("Layout/Canvas Scaler", 101)]
	public class CanvasScaler : UIBehaviour
	{
		[SerializeField]
		private float m_ScaleFactor = 1;

		[NonSerialized]
		private Canvas m_Canvas;

		protected CanvasScaler()
		{
		}

		protected override void OnInitState()
		{
			m_Canvas = GetComponent<Canvas>();
			state.SetCanvas(m_Canvas);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			Handle();
		}

		protected override void OnDisable()
		{
			m_Canvas.scaleFactor = 1;
			base.OnDisable();
		}

		void Update()
		{
			Handle();
		}

		void Handle()
		{
			// 只有根 Canvas 的缩放起作用
			if (m_Canvas.isRootCanvas && m_Canvas.scaleFactor != m_ScaleFactor)
			{
				m_Canvas.scaleFactor = m_ScaleFactor;
			}
		}
	}
}
