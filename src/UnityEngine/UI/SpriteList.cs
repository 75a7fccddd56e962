/*
 * Draws a row of sprites (ArtText's characters) side by side, centred in the rect, with the
 * texture of the first one, so they must come from one atlas. Its best size is the row's width and
 * the tallest sprite's height.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Sprites;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Extend/SpriteList")]
	public class SpriteList : MaskableGraphic
	{
		[NonSerialized]
		private List<Sprite> m_SpriteList = new List<Sprite>();

		protected SpriteList()
		{
		}

		public void SetSpriteList(List<Sprite> list)
		{
			m_SpriteList.Clear();
			if (list != null)
			{
				// 空的精灵 (没有这个字) 不画
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] != null)
					{
						m_SpriteList.Add(list[i]);
					}
				}
			}
			SetVerticesDirty();
			SetLayoutDirty();
		}

		public override Texture mainTexture
		{
			get { return m_SpriteList.Count > 0 ? m_SpriteList[0].texture : GraphicAssets.whiteTexture; }
		}

		protected override void OnFillVBO(VertexBuff vbo)
		{
			Rect rc = rectTransform.rect;
			float x = rc.center.x - GetBestSize(0) / 2;
			for (int i = 0; i < m_SpriteList.Count; i++)
			{
				Sprite sp = m_SpriteList[i];
				Vector2 size = sp.rect.size;
				Rect rc_sp = new Rect(x, rc.center.y - size.y / 2, size.x, size.y);
				AddQuad(vbo, rc_sp, DataUtility.GetOuterUV(sp));
				x += size.x;
			}
		}

		public override float GetBestSize(int axis)
		{
			float size = 0;
			for (int i = 0; i < m_SpriteList.Count; i++)
			{
				float v = m_SpriteList[i].rect.size[axis];
				size = axis == 0 ? size + v : Mathf.Max(size, v);
			}
			return size;
		}
	}
}
