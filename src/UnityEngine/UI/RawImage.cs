/*
 * Draws a texture over the whole rect through uvRect, the part of the texture shown.
 */
namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Raw Image", 12)]
	public class RawImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_Texture;
		[SerializeField]
		private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		protected RawImage()
		{
		}

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value)
				{
					return;
				}
				m_Texture = value;
				SetVerticesDirty();
				// Layout is marked dirty too, because GetBestSize is computed from the texture's
				// size.
				SetLayoutDirty();
			}
		}

		public Rect uvRect
		{
			get { return m_UVRect; }
			set
			{
				if (m_UVRect == value)
				{
					return;
				}
				m_UVRect = value;
				SetVerticesDirty();
			}
		}

		public override Texture mainTexture
		{
			get { return m_Texture != null ? m_Texture : GraphicAssets.whiteTexture; }
		}

		protected override void OnFillVBO(VertexBuff vbo)
		{
			Rect uv = m_UVRect;
			// The UV rectangle becomes min and max corners. A uvRect of (0.5, 0, 0.5, 1) becomes
			// (0.5, 0, 1, 1) and shows the right half of the texture.
			AddQuad(vbo, rectTransform.rect, new Vector4(uv.xMin, uv.yMin, uv.xMax, uv.yMax));
		}

		// 显示部分的像素大小
		public override float GetBestSize(int axis)
		{
			if (m_Texture == null)
			{
				return 0;
			}
			// A texture 256 pixels wide with uvRect width 0.5 gives a best width of 128. With no
			// texture the result is 0 on both axes.
			return axis == 0 ? m_Texture.width * m_UVRect.width : m_Texture.height * m_UVRect.height;
		}
	}
}
