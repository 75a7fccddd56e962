/*
 * Keeps only the horizontal span from left to right (fractions of the rect width) of its
 * Graphic's quads: a quad crossing an edge is cut there with its u moved to match, and a quad
 * wholly outside collapses. HpBarBehaviour sets the span of each bar layer through SetValues.
 */
using System;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Extend/ClipSlider")]
	public class ClipSlider : BaseVertexEffect
	{
		[SerializeField, Range(0, 1)]
		private float m_Left = 0;
		[SerializeField, Range(0, 1)]
		private float m_Right = 1;

		protected ClipSlider()
		{
		}

		public float left { get { return m_Left; } }
		public float right { get { return m_Right; } }

		public void SetValues(float left, float right)
		{
			if (m_Left == left && m_Right == right)
			{
				return;
			}
			m_Left = left;
			m_Right = right;
			SetGraphicVerticesDirty();
		}

		// 在其它效果之前裁剪, 阴影等跟随裁剪后的形状
		public override int order
		{
			get { return 0; }
		}

		public override void ModifyVertices(VertexBuff verts)
		{
			if (!IsActive())
				return;

			Rect rc = state.rectTransform.rect;
			float x0 = rc.xMin + rc.width * m_Left;
			float x1 = rc.xMin + rc.width * m_Right;
			UIVertex[] buff = verts.Buff;
			for (int i = 0; i + 3 < verts.Count; i += 4)
			{
				if (!ClipQuad(buff, i, x0, x1))
				{
					verts.ClearPlane(i / 4);
				}
			}
		}

		// 返回 false 表示整个面都在范围外
		static bool ClipQuad(UIVertex[] buff, int i, float x0, float x1)
		{
			// 面的左右边与对应的 u
			float qx0 = float.MaxValue, qx1 = float.MinValue;
			float u0 = 0, u1 = 0;
			for (int k = i; k < i + 4; k++)
			{
				float x = buff[k].position.x;
				if (x < qx0)
				{
					qx0 = x;
					u0 = buff[k].uv0.x;
				}
				if (x > qx1)
				{
					qx1 = x;
					u1 = buff[k].uv0.x;
				}
			}
			if (qx1 <= x0 || qx0 >= x1)
			{
				return false;
			}
			for (int k = i; k < i + 4; k++)
			{
				float x = Mathf.Clamp(buff[k].position.x, x0, x1);
				if (x != buff[k].position.x)
				{
					buff[k].position.x = x;
					buff[k].uv0.x = Mathf.Lerp(u0, u1, (x - qx0) / (qx1 - qx0));
				}
			}
			return true;
		}
	}
}
