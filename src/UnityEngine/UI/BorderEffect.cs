/*
 * Draws a textured frame of a set width around its RectTransform's rect, as four quads with one
 * quad per side, built in OnFillVBO. The frame straddles the rect's edge, half outside and half
 * inside. The texture's U coordinate runs on around the perimeter, so the texture wraps once
 * around the border. The resource methods swap the texture for a string id and back.
 */
namespace UnityEngine.UI {
	[AddComponentMenu( "UI/Extend/BorderEffect" )]
	public class BorderEffect : MaskableGraphic, IResourceOwner {

		[SerializeField] private Texture m_Texture;
		[SerializeField, HideInInspector] private string m_TextureId;
		[SerializeField] private float m_Width = 10.0f;


		protected override void OnFillVBO( VertexBuff vbo ) {
			var texture = m_Texture;
			if ( texture == null ) {
				return;
			}
			var rc = rectTransform.rect;
			var uv = new Rect( 0, 0, 1, 1 );
			var w = rc.width;
			var h = rc.height;
			// Half the border width, as a fraction of the rect. For example, width 10 on a 100 by
			// 50 rect gives 0.05 across and 0.1 up, which puts the outer corners 5 units outside
			// the rect and the inner corners 5 units inside.
			float sz_x = m_Width / w / 2.0f;
			float sz_y = m_Width / h / 2.0f;

			//	0 ---->  1
			//	| 4 -> 5 |
			//	^  ^ ^   v
			//	| 7 <- 6 | 
			//	3 <---- 2
			var clip_arr = new Vector2[] {
				new Vector2( 0-sz_x, 0-sz_y ),
				new Vector2( 0-sz_x, 1+sz_y ),
				new Vector2( 1+sz_x, 1+sz_y ),
				new Vector2( 1+sz_x, 0-sz_y ),
				new Vector2( 0+sz_x, 0+sz_y ),
				new Vector2( 0+sz_x, 1-sz_y ),
				new Vector2( 1-sz_x, 1-sz_y ),
				new Vector2( 1-sz_x, 0+sz_y ),
			};

			// U is shared out by perimeter length. For a 100 by 50 rect, all is 300, so each
			// 50-high side gets 1/6 of U and each 100-wide side gets 1/3, and the four quads add
			// up to 1.
			float all = (w + h) * 2.0f;

			float uv_rate_w = w / all;
			float uv_rate_h = h / all;
			float uv_w = 0.0f;

			// The uv_w += argument is evaluated after uv_w is passed as the start, so each call
			// gets its own start and end, and the next call starts where this one ended. The first
			// and third quads are the vertical sides, so they use the height share.
			AddRect( clip_arr, vbo, rc, uv, 0, 1, 5, 4, uv_w, uv_w += uv_rate_h );
			AddRect( clip_arr, vbo, rc, uv, 1, 2, 6, 5, uv_w, uv_w += uv_rate_w );
			AddRect( clip_arr, vbo, rc, uv, 2, 3, 7, 6, uv_w, uv_w += uv_rate_h );
			AddRect( clip_arr, vbo, rc, uv, 3, 0, 4, 7, uv_w, uv_w += uv_rate_w );
		}

		void AddRect( 
			Vector2[] clip_arr, 
			VertexBuff vbo, 
			Rect rc, 
			Rect uv, 
			int i0, 
			int i1, 
			int i2, 
			int i3,
			float uv_rate_0,
			float uv_rate_1
		) {
			var clip_pos0 = clip_arr[i0];
			var clip_pos1 = clip_arr[i1];
			var clip_pos2 = clip_arr[i2];
			var clip_pos3 = clip_arr[i3];

			var v = UIVertex.simpleVert;
			v.color = color;
			// The first two vertices are outer corners and get V = 1, while the inner ones get V =
			// 0, so the texture's vertical axis runs across the border's thickness.
			v.position = GetPos( rc, clip_pos0.x, clip_pos0.y );
			v.uv0 = GetPos( uv, uv_rate_0, 1 );
			vbo.Add( ref v );
			v.position = GetPos( rc, clip_pos1.x, clip_pos1.y );
			v.uv0 = GetPos( uv, uv_rate_1, 1 );
			vbo.Add( ref v );
			v.position = GetPos( rc, clip_pos2.x, clip_pos2.y );
			v.uv0 = GetPos( uv, uv_rate_1, 0 );
			vbo.Add( ref v );
			v.position = GetPos( rc, clip_pos3.x, clip_pos3.y );
			v.uv0 = GetPos( uv, uv_rate_0, 0 );
			vbo.Add( ref v );
		}
		/// <summary>
		/// Maps a normalized rate to a point in the rect; rates below 0 or above 1 land outside it.
		/// </summary>
		static Vector2 GetPos( Rect rc, float rate_x, float rate_y ) {
			float x = rc.xMin + rc.width * rate_x;
			float y = rc.yMin + rc.height * rate_y;
			return new Vector2( x, y );
		}

		public override Texture mainTexture {
			get {
				//	ビルド時に、SpriteImageが削除される可能性があるので、Spriteではなく、
				//	Graphicを１つ通した方が良い
				return m_Texture;
			}
		}

		public override Material defaultMaterial {
			get { return GraphicAssets.uvAnim; }
		}

		public override float GetBestSize(int axis)
		{
			// The axis argument is ignored, so both axes report the same size.
			return m_Width * 2;
		}

		#region Resource
		public void ClearResource(IResourceSaver saver) {
			// The id is stored whether or not the texture is then cleared, so LoadResource can
			// restore a texture that has been nulled.
			m_TextureId = saver.TextureToId( m_Texture , true);
			if ( saver.IsDoClear ) {
				m_Texture = null;
			}
		}
		public void LoadResource( IResourceLoader loader ) {
			m_Texture = loader.TextureFromId( this, m_TextureId );
		}
		#endregion Resource
	}
}
