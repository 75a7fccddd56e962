/*
 * Draws a sprite over the whole rect, or a plain colored quad without one; its best size is the
 * sprite's size.
 */
using UnityEngine.Sprites;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Image", 11)]
	public class Image : MaskableGraphic
	{
		[SerializeField]
		private Sprite m_Sprite;
		[SerializeField, HideInInspector]
		private bool m_IsSpriteOverride;

		protected Image()
		{
		}

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value)
				{
					return;
				}
				m_Sprite = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		// 精灵由代码按实例设置 (如 ArtNumber), 不是界面资源自带的
		public bool IsSpriteOverride
		{
			get { return m_IsSpriteOverride; }
			set { m_IsSpriteOverride = value; }
		}

		public override Texture mainTexture
		{
			get { return m_Sprite != null ? m_Sprite.texture : GraphicAssets.whiteTexture; }
		}

		protected override void OnFillVBO(VertexBuff vbo)
		{
			Vector4 uv = m_Sprite != null ? DataUtility.GetOuterUV(m_Sprite) : new Vector4(0, 0, 1, 1);
			AddQuad(vbo, rectTransform.rect, uv);
		}

		public override float GetBestSize(int axis)
		{
			return m_Sprite != null ? m_Sprite.rect.size[axis] : 0;
		}
	}
}
