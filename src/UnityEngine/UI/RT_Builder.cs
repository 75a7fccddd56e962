/*
 * Turns a parse result and a Text's glyph vertices into extra geometry for emoticons and link
 * underlines. Build runs first: it hides placeholder and zero-width glyph quads in the passed
 * array, stores positions shifted by toLocal in _pos_list, reshapes each emoticon's quad and
 * builds underline quads. UpdateRender then joins emoticon sprite quads and the underlines into
 * one vertex list on a CanvasRenderer, and can be called again until the next Build. A tag's index
 * selects its glyph quad as vertices index*4 to index*4+3.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine.Sprites;

namespace UnityEngine.UI
{
	public class RT_Builder
	{
		private bool					_valid;
		
		private RT_Parser				_parser;
		private IRichTextManager		_mgr;
		
		private List<Vector3>			_pos_list;		// 表情或文字VBO中的顶点坐标集合
		private List<UIVertex>			_under_lines;	// 要绘制的那些下划线
		private List<UIVertex>			_render_vbo;	// 合并后的VBO数据, 用来渲染表情和下划线等

		public  bool					Valid { get { return _valid; } }
		public  List<Vector3>			PosList { get { return _pos_list; } }
		
		public RT_Builder()
		{
		}
		
		[Conditional("UNITY_EDITOR")]
		public void Dump(StringBuilder sb)
		{
			sb.AppendFormat("RT_Builder, _valid:{0}\n", _valid);
			
			if (_under_lines != null)
			{
				sb.AppendFormat("  _under_lines:{0}\n", _under_lines.Count);
			}
			
			if (_render_vbo != null)
			{
				sb.AppendFormat("  _render_vbo:{0}\n", _render_vbo.Count);
			}
		}

		public void Clear()
		{
			if (_pos_list != null) _pos_list.Clear();
			if (_under_lines != null) _under_lines.Clear();
			if (_render_vbo != null) _render_vbo.Clear();
		}

		// 构建
		public void Build(
			Text					text, 			// 用户自定义内容
			IRichTextManager		mgr, 	   		// 管理器
			Vector3					toLocal,		// vbo坐标转为本地坐标
			RT_Parser				parser, 		// 解析器
			UIVertex[]				vbo)			// vbo数据
		{
			// 验证合法
			List<RT_TagInfo>	tag_list = parser.TagList;
			int					vbo_len = vbo.Length;
			
			_valid = tag_list != null
				&& mgr != null && vbo_len > 0;
			// An empty vertex array or a missing manager leaves _valid false and keeps the
			// previous _parser, _mgr and lists unchanged.
			if (_valid == false)
				return;
			
			_parser = parser;
			_mgr = mgr;
			
			GenPosList(vbo, toLocal);
			GenUnderLine(vbo);
		}
		
		// 生成坐标列表(同时隐藏 vbo 中不显示的字符与表情占位符)
		// _pos_list 里的 xy 要加上 toLocal
		private void GenPosList(UIVertex[] vbo, Vector3 toLocal)
		{
			int len = vbo.Length;
			
			if (_pos_list == null)
			{
				_pos_list = new List<Vector3>(len);
			}
			else
			{
				_pos_list.Clear();
				if (_pos_list.Capacity < len)
					_pos_list.Capacity = len;
			}
			
			for (int i = 0; i < len; i += 4)
			{
				Vector3 p0 = vbo[i].position;
				Vector3 p1 = vbo[i+1].position;
				// A quad whose first two vertices share x has zero width. Only vertex 0's alpha is
				// zeroed, which is the mark VertexBuff.Add checks when it skips empty planes. All
				// four stored positions are vertex 0 plus toLocal.
				if (p0.x == p1.x)
				{
					vbo[i].color.a = 0;
					
					_pos_list.Add(p0 + toLocal);
					_pos_list.Add(p0 + toLocal);
					_pos_list.Add(p0 + toLocal);
					_pos_list.Add(p0 + toLocal);
				}
				else
				{
					_pos_list.Add(p0 + toLocal);
					_pos_list.Add(p1 + toLocal);
					_pos_list.Add(vbo[i+2].position + toLocal);
					_pos_list.Add(vbo[i+3].position + toLocal);
				}
			}
			
			// 调整表情位置
			var	tag_list = _parser.TagList;
			float	x_next = 0;
			
			for (int i = 0; i < tag_list.Count; i++)
			{
				RT_TagInfo	v = tag_list[i];
				if (v.type == RT_TagType.Face)
				{
					int i4 = v.index * 4;
					// Stops at the first emoticon whose quad lies past the vertex data, so later
					// tags keep their original positions.
					if (i4 >= vbo.Length)
						return;
					
					// _pos_list - 原始坐标, 注意不要少了 toLocal
					// vbo - UIVertex, position 与 _pos_list 一致, 但是没有 toLocal
					vbo[i4].color.a = 0;
					Vector3	p0 = _pos_list[i4];
					Vector3	p1 = _pos_list[i4+1];
					Vector3	p2 = _pos_list[i4+2];
					Vector3	p3 = _pos_list[i4+3];
					
					// 要调整 x 与 y
					if (v.face_sub_id > 0 && p0.x > x_next)
					{
						p0.x = p3.x = x_next;
					}
					
					// The quad becomes a w-by-w square lowered by w/8: with w 40 and a bottom of
					// -20, the bottom moves to -25 and the top to 15.
					float w = p1.x-p0.x;		// 计算新宽度, X 不变
					float drop = w * 0.125f/*40/320*/;
					p2.y = p3.y = p2.y-drop;	// 缩小高度
					p0.y = p1.y = p2.y+w;	// 调整 Y
					
					x_next = p1.x;
					_pos_list[i4] = p0;
					_pos_list[i4+1] = p1;
					_pos_list[i4+2] = p2;
					_pos_list[i4+3] = p3;
				}
			}
		}
		
		// 根据坐标自动生成下划线 UIVertex (可能将两句隔开为多行)
		private void GenUnderLine(UIVertex[] vbo)
		{
			if (_under_lines == null)
				_under_lines = new List<UIVertex>();
			else
				_under_lines.Clear();
			
			if (_parser.HasLink == false)
				return;
			
			// 下划线素材
			var	sprite_line = _mgr.GetUnderLineSprite(_parser.HasAnim);
			var	tag_list = _parser.TagList;
			
			_cur_uv = DataUtility.GetOuterUV(sprite_line);
			// 每个链接可能打断成多行
			for (int i = 0; i < tag_list.Count; i++)
			{
				RT_TagInfo tag = tag_list[i];
				if (tag.type == RT_TagType.Link)
				{
					int vi = tag.index * 4;
					// The underline takes the color of the link's first glyph.
					_cur_color = vbo[vi].color;
					AddUnderLine(_under_lines, tag);
				}
			}
		}
		
		/// <summary>
		/// These are shared by all builders; each is set just before the AddUnderLine or
		/// FillTagToVBO calls that read it.
		/// </summary>
		private static Color32	_cur_color;
		private static Vector4	_cur_uv;		// xy-左下 zw-右上
		
		// 可能有多行, 切割它
		private void AddUnderLine(List<UIVertex> vbo, RT_TagInfo tag)
		{
			int	i0 = tag.index;
			
			int	i1 = tag.index+tag.display_text.Length;
			// Splits the link's characters into per-line runs: a run grows until a glyph that
			// isn't zero-width starts at or left of the run's first glyph, which marks a wrap. For
			// example, glyphs at x 100, 110, 120, 0, 10 give runs 0–2 and 3–4.
			for (int i = i0; i < i1; )
			{
				float x0 = _pos_list[i*4].x;
				int j = i+1;
				for (; j < i1; j++)
				{
					float x1 = _pos_list[j*4].x;
					float x2 = _pos_list[j*4+1].x;
					if (x2 == x1)
						continue;
					
					if (x1 <= x0) break;
				}
				
				AddUnderLine(vbo, i, j-1);
				i = j;
			}
		}
		
		// 新增一个下划线
		private void AddUnderLine(List<UIVertex> vbo, int id1, int id2)
		{
			int	i0 = id1*4;
			int	i1 = id2*4;

			float	x0 = _pos_list[i0].x;		// 左
			float	x1 = _pos_list[i1+1].x;		// 右
			float	minY = float.MaxValue;
			// The line sits one unit below the lowest glyph bottom (vertex 3) and is one unit
			// thick; only quads whose bottom lies below their top are counted.
			for (int i = i0; i <= i1; i += 4)
			{
				float top = _pos_list[i].y;		// 上
				float bottom = _pos_list[i+3].y;	// 下
				if (bottom < top && bottom < minY)
					minY = bottom;
			}
			float	y0 = minY-1;
			float	y1 = y0-1;
			
			UIVertex	v = UIVertex.simpleVert;
			Vector4		uv = _cur_uv;

			v.color = _cur_color;

			// Vertices go bottom-left, top-left, top-right, bottom-right, with matching UV
			// corners.
			v.position = new Vector3(x0, y1, 0);
			v.uv0 = new Vector2(uv.x, uv.y);
			vbo.Add(v);
			
			v.position = new Vector3(x0, y0, 0);
			v.uv0 = new Vector2(uv.x, uv.w);
			vbo.Add(v);

			v.position = new Vector3(x1, y0, 0);
			v.uv0 = new Vector2(uv.z, uv.w);
			vbo.Add(v);

			v.position = new Vector3(x1, y1, 0);
			v.uv0 = new Vector2(uv.z, uv.y);
			vbo.Add(v);
		}
		
		public string DumpUpdateRender()
		{
			var sb = new StringBuilder();
			sb.AppendFormat("_parser:{0}", _parser);
			sb.AppendFormat("_mgr:{0}", _mgr);
			sb.AppendFormat("_under_lines:{0}", _under_lines);
			if (_parser != null)
			{
				var tag_list = _parser.TagList;
				sb.AppendFormat(", tag_list:{0}", tag_list);
			}
			
			return sb.ToString();
		}
		
		// 缓存渲染数据, 等下次更新前可以多次渲染
		public void UpdateRender(CanvasRenderer cr, Material mat)
		{
			Log.AddTempLog("1");
			if (_render_vbo == null)
				_render_vbo = new List<UIVertex>();
			else
				_render_vbo.Clear();
			
			Log.AddTempLog("2");
			var	tag_list = _parser.TagList;
			float	time_start = _parser.TimeStart;
			
			Sprite	first_sp = null;
			_cur_color = Color.white;
			
			Log.AddTempLog("3");
			// Emoticons for which the manager returns no sprite are skipped; the parse time is
			// passed to GetSprite with each face id.
			for (int i = 0; i < tag_list.Count; i++)
			{
				RT_TagInfo tag = tag_list[i];
				if (tag.type == RT_TagType.Face)
				{
					var sp = _mgr.GetSprite(tag.face_id, time_start);
					if (sp == null)
						continue;
					
					first_sp = sp;
					FillTagToVBO(_render_vbo, tag, sp);
				}
			}
			
			Log.AddTempLog("4");
			// 是否需要填充下划线, 合并
			if (_under_lines != null && _under_lines.Count > 0)
			{
				Log.AddTempLog("41");
				//! 必须保证顺序, 表情图片需要放到下划线前面
				_render_vbo.AddRange(_under_lines);
				
				// 要添加素材
				if (first_sp == null)
				{
					Log.AddTempLog("42");
					first_sp = _mgr.GetUnderLineSprite(_parser.HasAnim);
				}
			}
			
			Log.AddTempLog("5");
			// One texture is bound for all quads: that of the last emoticon sprite found, or the
			// underline sprite when there is none; with neither, the renderer is cleared.
			if (first_sp != null)
			{
				cr.SetMaterial(mat, first_sp.texture);
				cr.SetVertices(_render_vbo);
			}
			else
			{
				cr.Clear();
			}
		}
		
		// 填充一个表情到 VBO
		private void FillTagToVBO(List<UIVertex> vbo, RT_TagInfo tag, Sprite sprite)
		{
			UIVertex	v = UIVertex.simpleVert;
			Vector4		uv = DataUtility.GetOuterUV(sprite);
			
			// _pos_list.Count 表示 VBO 的长度, 每 4 个点为一组
			int len = _pos_list.Count;
			int tag_i4 = tag.index * 4;
			if (tag_i4 + 3 >= len)
				return;
			
			// 多字符表情需要被切割
			float	x0 = uv.x, y0 = uv.y;
			float	x1 = uv.z, y1 = uv.w;
			// Each character of a multi-character emoticon shows one slice of the sprite: with u
			// from 0 to 0.5 and two characters, sub id 1 uses 0.25 to 0.5.
			if (tag.face_char_num > 1)
			{
				float w = (x1-x0)/tag.face_char_num;
				x0 = x0 + tag.face_sub_id*w;
				x1 = x0+w;
			}

			v.color = _cur_color;

			// Vertices 3, 0, 1, 2 of the glyph quad are bottom-left, top-left, top-right and
			// bottom-right.
			v.position = _pos_list[tag_i4+3];
			v.uv0 = new Vector2(x0, y0);
			vbo.Add(v);

			v.position = _pos_list[tag_i4];
			v.uv0 = new Vector2(x0, y1);
			vbo.Add(v);

			v.position = _pos_list[tag_i4+1];
			v.uv0 = new Vector2(x1, y1);
			vbo.Add(v);

			v.position = _pos_list[tag_i4+2];
			v.uv0 = new Vector2(x1, y0);
			vbo.Add(v);
		}
		
		// 隐藏掉 VBO 里不该参与渲染的面
		public static void ClearHiddenChars(UIVertex[] vbo)
		{
			// Applies the same zero-width test as GenPosList, for vertex arrays that don't pass
			// through Build.
			for (int i = 0; i < vbo.Length; i += 4)
			{
				if (vbo[i].position.x == vbo[i+1].position.x)
				{
					vbo[i].color.a = 0;
				}
			}
		}
	}
}
