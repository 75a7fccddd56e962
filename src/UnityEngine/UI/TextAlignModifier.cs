/*
 * Moves the character quads of a Text sideways after layout, changing only x. It registers with
 * the Text through SetModifier. The work is done in the UIVertex[] overload, which takes four
 * vertices per character, while the VertexBuff override is empty. The AvgSpace modes spread the
 * visible characters across a span with even gaps. SameTabSize splits each line at tab, '|' and
 * newline, lines up every column boundary with the furthest one across all rows, and then aligns
 * each column's text by its ColumnAlignMode. The character widths, the copied text and the
 * boundary table live in static arrays that every instance shares and each call overwrites.
 */
using System.Collections.Generic;

namespace UnityEngine.UI {
	/// <summary>
	/// 文字の位置を調整するクラス
	/// </summary>
	[RequireComponent( typeof( Text ) )]
	[AddComponentMenu( "UI/Layout/Text Align Modifier" )]
	public class TextAlignModifier : BaseVertexEffect {
		/// <summary>
		/// アラインモード
		/// </summary>
		public enum TextAlignMode {
			/// <summary>
			/// Visible characters fill the rect with equal gaps between them and no gap at the
			/// ends.
			/// </summary>
			AvgSpace,
			/// <summary>
			/// Like AvgSpace, but the same gap is also left before the first character and after
			/// the last.
			/// </summary>
			AvgSpaceEdge,
			/// <summary>
			/// Aligns columns separated by tab, '|' and newline across lines.
			/// </summary>
			SameTabSize,
		};

		/// <summary>
		/// 列のアラインモード
		/// </summary>
		public enum ColumnAlignMode {
			Left, 		//!< 左
			Center,		//!< 中央
			Right,		//!< 右
			AvgSpace,	//!< 左右いっぱい、両端なし
			AvgSpaceEdge,	//!< 左右いっぱい、両端あり
		};

		/// <summary>
		/// The text may have at most this many lines and MAX_COL separators per line, the bounds of
		/// s_tabPos.
		/// </summary>
		const int MAX_ROW = 256;
		const int MAX_COL = 32;

		[SerializeField]
		private TextAlignMode m_TextAlignMode = TextAlignMode.AvgSpace;
		/// <summary>
		/// Indexed by column number; when it is null, or for columns past its length, Left is used.
		/// </summary>
		[SerializeField]
		private ColumnAlignMode[] m_ColumnAlignModes;

		/// <summary>
		/// 揃える際のタブの間隔
		/// </summary>
		[SerializeField]
		private float m_TabSpace = 0.0f;

		/// <summary>
		/// Widths of the characters in the range that CalculateCharSize last measured. It is
		/// replaced by a larger array when a range is longer.
		/// </summary>
		static float[] s_charSizeArr = new float[MAX_ROW];

		static char[] s_charArr = new char[MAX_ROW];

		/// <summary>
		/// The x of each separator, by row and column. It is reset to float.MinValue before every
		/// SameTabSize pass.
		/// </summary>
		static float[,] s_tabPos = new float[MAX_ROW, MAX_COL];
		/// <summary>
		/// Number of positive-width characters from the last CalculateCharSize call, which
		/// AlignAvgSpace reads straight after it.
		/// </summary>
		static int s_num_visible_char = 0;

		/// <summary>
		/// テキストのアラインモード
		/// </summary>
		public TextAlignMode textAlignMode {
			get { return this.m_TextAlignMode; }
			set {
				// Only a real change marks the vertices dirty.
				if ( SetPropertyUtility.SetStruct( ref this.m_TextAlignMode, value ) ) {
					SetGraphicVerticesDirty();
				}
			}
		}

		public override int order {
			get { return -1; }
		}

		public override void ModifyVertices( VertexBuff verts ) {
		}
		protected override void OnEnable() {
			base.OnEnable();
			var txt = GetComponent<Text>();
			txt.SetModifier( this );	// Textに、modifierを登録させる
		}

		/// <summary>
		/// Modifies the mesh.
		/// </summary>
		public void ModifyVertices( UIVertex[] verts )
		{
			int num_uivert = verts.Length;
			// One quad is left out of the character count; for example, 24 vertices give 5
			// characters.
			int num_char = num_uivert / 4 - 1;

			// A single quad, or none, leaves the vertices unchanged.
			if ( num_char <= 0 ) { return; }

			switch ( m_TextAlignMode ) {
			case TextAlignMode.AvgSpace:		AlignAvgSpace( verts, num_char, false );		break;
			case TextAlignMode.AvgSpaceEdge:	AlignAvgSpace( verts, num_char, true );			break;
			case TextAlignMode.SameTabSize:		AlignSameTabSize( verts, num_char );			break;
			}
		}

		private void AlignAvgSpace( UIVertex[] verts, int num_char, bool has_edge ) {

			// The whole-text modes use the full rect width as their span.
			var rc = state.rectTransform.rect;
			AlignAvgSpace( verts, has_edge, 0, num_char, rc.xMin, rc.xMax );
		}

		private void AlignAvgSpace( UIVertex[] verts, bool has_edge, int idx1, int idx2, float left, float right )
			// idx2は横線の分増えていることがあるので、文字カウント数とは違うので注意
		{
			//	UI的な実際の横幅が出るまで時間がかかるので、TextAlignModifier#Awake では使えない。
			float rect_width = right - left;

			//	文字サイズを調べて、足りない時は、空白を追加していく
			float total_sum = CalculateCharSize( verts, idx1, idx2  );	// 文字サイズの合計
			// The leftover width to share out. If the characters already fill or overflow the
			// span, nothing moves.
			float sa = rect_width - total_sum;

			//	buffが必要になった時だけ、CalculateCharSize で確保されるようにする

			if( sa <= 0 )	{ return; }
			int num_visible = s_num_visible_char; // 空白文字以外の数  横線対応のためにrv.ncで数えずに使用。
			if( num_visible <= 0 )	{ return; }
			// With one visible character there are no gaps between characters, so edge spacing is
			// forced. This centers the character and avoids dividing by a space count of zero.
			if( num_visible == 1 )	{ has_edge = true; }	// 両端優先。
			int space_count;
			float split_width;
			float cur_pos = left;
			// For example, a span of 100 with three widths of 10 gives sa 70. With edges the gap
			// is 70/4 = 17.5 and the first character starts 17.5 in; without edges the gap is 70/2
			// = 35 and it starts at left.
			if( has_edge )
			{
				// 両端
				space_count = num_visible + 1;
				split_width = sa / space_count;
				cur_pos += split_width;
			}else
			{
				// 空白文字で割った場合
				space_count = num_visible - 1;
				split_width = sa / space_count;
			}
			for( int t = idx1; t < idx2; ++t )
			{
				// Zero-width (blank) characters are not moved and add no gap.
				var a = s_charSizeArr[t - idx1];
				if( a > 0)	// 空白以外
				{
					//	文字の位置を決める
					SetCharPos( verts, t, cur_pos );
					//	次の位置へ進む
					cur_pos += a + split_width;
				}
			}
		}

		private void AlignSameTabSize( UIVertex[] verts, int num_char ) {
			//	TextAlignMode.SameTabSize の際の処理

			var txt = graphic as Text;

			// The displayed string must match the quad count one to one; otherwise an error is
			// logged and nothing moves.
			var text = txt.DisplayText;
			if( num_char != text.Length ) {	// 改行はUIVertex作られないので＋が必要。
				Log.LogError( "num char != text_len , num_char:" + num_char + ", str_len:" + text.Length + ", str:" + text + ", path:" + ugui_ext.GetPath( gameObject ) );
				return;
			}

			//	アライメントを同じにする対象の文字の位置を調べる。
			//	ソートなども行うべきだけど、いっそ、テーブルを使ったほうが良い感じがする。
			//	num_charの＋１で末尾に\nを挿入し、include対策も行う。

			num_char++;	// \nのための文字を入れるので。
			// Grows the shared buffer when the text plus the appended newline is longer than the
			// buffer.
			if( num_char > s_charArr.Length ) {	// 基本手には入らないと思う
				s_charArr = new char[num_char];
			}
			// The appended newline closes the last line, so its final boundary is recorded, and
			// its x is read from the extra quad past the last character.
			text.CopyTo( 0, s_charArr, 0, num_char - 1 );
			s_charArr[num_char - 1] = '\n'; // これで#includeは制限される。

			// Unused cells stay at float.MinValue, so they never become a column's maximum.
			for( int r = 0; r < MAX_ROW; ++r ) {
				for( int c = 0; c < MAX_COL; ++c ) {
					s_tabPos[r, c] = float.MinValue;
				}
			}

			int max_c = 0;
			int max_r = 0;
			int char_id = 0;
			int col_id = 0;
			int row_id = 0;
			// After this loop, max_c is the largest number of separators on any row and max_r is
			// the number of rows.
			for( ; char_id < num_char; ++char_id ) {
				var ch = s_charArr[char_id];
				if( ch == '\t' || ch == '|' || ch == '\n' ) {
					// A separator's left x marks the right end of the column before it.
					s_tabPos[row_id, col_id] = verts[char_id * 4].position.x;
					++col_id;
					if( col_id > max_c ) {
						max_c = col_id;
					}

					if( ch == '\n' ) {
						col_id = 0;
						++row_id;
						if( row_id > max_r ) {
							max_r = row_id;
						}
					}
				}
			}

			//	位置を揃える
			//	おそらく、文字数は少ないので、ソートした方が速くなることはない。

			for( int c = 0; c < max_c; ++c ) {
				// Finds the furthest-right position of this boundary over all rows. In each row
				// that lags, this boundary and every later one are then shifted by the difference,
				// so the later columns keep their widths. For example, a boundary at 40 in one row
				// and 55 in another moves the first row's boundaries by 15.
				float max_pos = float.MinValue;
				for( int r = 0; r < max_r; ++r ) {
					float bx = s_tabPos[r, c];
					if( bx > max_pos ) {
						max_pos = bx;
					}
				}
				for( int r = 0; r < max_r; ++r ) {
					float dlt = max_pos - s_tabPos[r, c];	// 位置合わせの
					if( dlt != 0) {
						for( int tmp_c = c; tmp_c < max_c; ++tmp_c ) {
							s_tabPos[r, tmp_c] += dlt; // 残りの場所を全部変える（無駄ではあるが・・）
						}
					}
				}
			}

			//	列ごとにカラム調整

			Rect rc = state.rectTransform.rect;
			// The second pass walks the text again and aligns each segment between separators into
			// the slot that runs from the previous boundary to this one.
			int pos_begin = 0;	// 文字のUIVertexでの場所
			float pos_left = rc.xMin;	// 置くべき、左の場所
			char_id = 0;
			col_id = 0;
			row_id = 0;
			for( ; char_id < num_char; ++char_id ) {
				var ch = s_charArr[char_id];
				if( ch == '\t' || ch == '|' || ch == '\n' ) {
					float pos = s_tabPos[row_id, col_id];

					//	調整
					AlignColumn( verts, row_id, col_id, pos_begin, char_id, pos_left, pos );

					//	次の調整の開始位置を計算
					pos_begin = char_id + 1; // 次の文字から
					// The next column's slot starts at this boundary; a newline resets it to the
					// rect's left edge.
					pos_left = pos;
					++col_id;

					if( ch == '\n' ) {
						col_id = 0;
						pos_left = rc.xMin;
						++row_id;
					} else if( ch == '|' ) { // 点を線にする
						// Copies the first vertex of the '|' quad over the other three, so that
						// quad has no area.
						int beginPos = char_id * 4;
						UIVertex uivertexDuplicate = verts[beginPos];
						for( int moji_id = 1; moji_id < 4; ++moji_id ) {
							verts[beginPos + moji_id] = uivertexDuplicate;
						}
					}
				}
			}
		}

		// アラインモードごとに列の調整を行う
		private void AlignColumn( UIVertex[] verts, int line_id, int tab_idx, int idx1, int idx2, float left, float right ) {
			// Empty segments, such as two separators in a row, are skipped.
			if ( idx1 >= idx2 )	{
				return;
			}
			var mode = ColumnAlignMode.Left;
			if ( m_ColumnAlignModes != null && tab_idx < m_ColumnAlignModes.Length ) {
				mode = m_ColumnAlignModes[tab_idx];
			}

			//	揃えるタブのオフセット
			float ofst = m_TabSpace * tab_idx;
			// Shifts both edges of the slot right by m_TabSpace for each column index; for
			// example, a tab space of 8 moves column 2's slot by 16.
			left += ofst;
			right += ofst;


			switch ( mode ) {
			case ColumnAlignMode.Left:		AlignColumn( verts, idx1, idx2, left, right, 0.0f );			break;
			case ColumnAlignMode.Center:	AlignColumn( verts, idx1, idx2, left, right, 0.5f );			break;
			case ColumnAlignMode.Right:		AlignColumn( verts, idx1, idx2, left, right, 1.0f );			break;

			case ColumnAlignMode.AvgSpace: AlignAvgSpace( verts, false, idx1, idx2, left, right);			break;
			case ColumnAlignMode.AvgSpaceEdge: AlignAvgSpace( verts, true, idx1, idx2, left, right);		break;
			}
		}

		/// <summary>
		/// skip_rate places the segment in its slot: 0 is left, 0.5 is centered and 1 is right. For
		/// example, a slot from 40 to 100 holding a segment 20 wide leaves 40 free, so centering
		/// moves the first character's left edge to 60.
		/// </summary>
		private void AlignColumn( UIVertex[] verts, int idx1, int idx2, float left, float right, float skip_rate ) {
			float rcWidth = right - left;

			//	文字サイズを調べて、足りない時は、空白を追加していく
			float borderSize = CalculateBorderSize( verts, idx1, idx2  );	// 文字列の両端の大きさ
			float diff = rcWidth - borderSize;	// 空白の大きさ
			if( diff < 0 ) { diff = 0; }	// 補うだけで縮めはしない
			float ofst = diff * skip_rate;
			float moveto = left + ofst; // 移動先
			float curr = verts[idx1 * 4].position.x;
			float dlt = moveto - curr;

			int pos_begin = idx1 * 4;
			int pos_end = idx2 * 4;
			for( int id = pos_begin; id < pos_end; ++id ) {
				verts[id].position.x += dlt;
			}
		}


		// 文字列の両端の大きさを調べる
		private static float CalculateBorderSize( UIVertex[] verts, int idx1, int idx2 ) {
			var left = verts[idx1 * 4].position.x;	// 文字の左端
			// The span runs from the first character's left x to the x of the second vertex of the
			// quad at idx2, the separator that ends the segment.
			var right = verts[idx2 * 4 + 1].position.x;	// 文字の右端
			return right - left;
		}

		// 文字のサイズを求める。
		// idx2は横線の分増えていることがあるので、文字カウント数とは違うので注意
		private static float CalculateCharSize( UIVertex[] verts, int idx1, int idx2 ) {
			int num = idx2 - idx1;
			if( num > s_charSizeArr.Length ) {	// 通常はおそらく起こらない
				s_charSizeArr = new float[num];
			}

			// Reset here and read by AlignAvgSpace as soon as this returns.
			s_num_visible_char = 0;

			float total_width = 0;
			for( int t = idx1; t < idx2; ++t ) {
				int id = t * 4;
				var left = verts[id].position.x;
				var right = verts[id + 1].position.x;
				var w = right - left;
				s_charSizeArr[t - idx1] = w;

				total_width += w;

				// A width of zero or less counts as blank.
				if( w > 0 ) {	// 空白かどうか
					s_num_visible_char++;
				}
			}

			return total_width;
		}

		/// <summary>
		/// 文字を指定の位置に動かす
		/// </summary>
		static void SetCharPos( UIVertex[] verts, int idx, float pos ) {
			int begin = idx * 4;
			int end = begin + 4;
			float dlt_x = pos - verts[begin].position.x;	// 4点の一番小さい数を入れる。回転時に-先頭の点.xするのはアサインの後なので問題無い
			for( int i = begin; i < end; ++i ) {
				// All four vertices move by the same amount, so the glyph keeps its shape.
				verts[i].position.x += dlt_x;
			}
		}
	}
}
