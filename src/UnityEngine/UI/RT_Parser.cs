/*
 * Splits a chat string into text, emoticon and link tags and builds the string the Text actually
 * shows. Parse resets its state, then runs three steps in order. ParseTagList scans for #ddd codes
 * and <link ...> tags. AddFaceSize wraps runs of equally sized emoticons in <size=N>…</size> text
 * tags. CalculateDisplayText joins every tag's display text and records each tag's start offset as
 * its index. Each emoticon character becomes one "W" placeholder, whose glyph quad RT_Builder
 * later hides and covers. The static s_char_arr buffer is shared by all parsers and by
 * HasValidTags.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace UnityEngine.UI
{
	public class RT_Parser
	{
		private const string	FACE_CHAR	= "W";	// 占位字符
	
		private IRichTextManager	_mgr;
		private float			_time_start;
		
		private string			_raw_text;			// 待解析文本
		private bool			_has_link;			// 是否具有 link
		private bool			_has_anim;			// 带有动态图
		private List<RT_TagInfo> _tag_list;			// 每个连续文本/表情/链接等都是一个 tag, 如当前4个: "hi,#002,你好,<link=001,text=单挑王>"
		private string			_display_text;		// 最终转义后的文本

		public float			TimeStart { get { return _time_start; } }
		public string			RawText { get { return _raw_text; } }
		public bool				HasLink { get { return _has_link; } }
		public bool				HasAnim { get { return _has_anim; } }
		public List<RT_TagInfo> TagList { get { return _tag_list; } }		// 由 Parse 创建
		public string			DisplayText { get { return _display_text; } }
		
		public RT_Parser()
		{
		}
		
		[Conditional("UNITY_EDITOR")]
		public void Dump(StringBuilder sb)
		{
			sb.AppendFormat("RT_Parser\n");
			sb.AppendFormat("  raw_text:{0}\n", Encode(_raw_text));
			sb.AppendFormat("  display_text:{0}\n", Encode(_display_text));
			sb.AppendFormat("  tags:\n");
			
			const string fmt = "    type:{0}, text:{1}, disp:{2}, face_id:{3},{4}/{5}, link_id:{6}, index:{7}\n";
			foreach (RT_TagInfo tag in _tag_list)
			{
				sb.AppendFormat(fmt, tag.type, Encode(tag.text), Encode(tag.display_text),
					tag.face_id, tag.face_sub_id, tag.face_char_num, tag.link_id, tag.index);
			}
		}
		
		/// <summary>
		/// Escapes newlines, returns and tabs so each dumped value stays on one line.
		/// </summary>
		private static string Encode(string str)
		{
			return str.Replace("\n", "\\n").Replace("\r", "\\r").Replace("\t", "\\t");
		}
		
		public void Clear()
		{
			if (_tag_list != null)
			{
				_tag_list.Clear();
			}
		}
		
		public void Parse(IRichTextManager mgr, string text, int face_size, GetFaceSizeHandler gfs_handler)
		{
			_mgr = mgr;
			// Kept as TimeStart and handed to the manager when emoticon sprites are fetched.
			_time_start = Time.time;
			_raw_text = text;
			_has_link = false;
			_has_anim = false;
			
			if (_tag_list == null)
				_tag_list = new List<RT_TagInfo>();
			else
				_tag_list.Clear();
			
			ParseTagList(text);
			if (face_size > 0 || gfs_handler != null)
			{
				AddFaceSize(face_size, gfs_handler);
			}
			
			// Runs after AddFaceSize so that the indices count the characters of the inserted size
			// tags.
			CalculateDisplayText();
		}
		
		// 按分组大小设置表情尺寸
		private void AddFaceSize(int face_size, GetFaceSizeHandler gfs_handler)
		{
			// 先得到每个表情全局尺寸
			for (int i = 0; i < _tag_list.Count; i++)
			{
				var tag = _tag_list[i];
				if (tag.type == RT_TagType.Face)
				{
					tag.face_size = GetFaceSize(tag, face_size, gfs_handler);
				}
			}
			
			int last_size = 0;
			string start_tag = null;
			const string end_tag = "</size>";
			for (int i = 0; i < _tag_list.Count; i++)
			{
				var tag = _tag_list[i];
				if (tag.type == RT_TagType.Face)
				{
					// 检查是否要新开一个分组
					if (tag.face_size == 0)
						continue;		// 跳过
					
					// Example: the tags Text, Face(32), Face(32), Text become Text, <size=32>,
					// Face, Face, </size>, Text. The start tag is inserted before the first face,
					// and the end tag after the last face of the same size.
					if (tag.face_size != last_size)
					{
						last_size = tag.face_size;
						start_tag = "<size=" + last_size + ">";
					}
					
					// 插入到当前位置
					InsertTextTag(i, start_tag);
					
					// 跳过
					i++;
					i++;
					for (; i < _tag_list.Count; i++)
					{
						var tag1 = _tag_list[i];
						if (tag1.type != RT_TagType.Face || tag1.face_size != last_size)
							break;
					}
					
					// 收尾标记
					InsertTextTag(i, end_tag);
				}
			}
		}
		
		private static int GetFaceSize(RT_TagInfo tag, int face_size, GetFaceSizeHandler gfs_handler)
		{
			// A positive result from the handler wins, then a positive face_size; a result of 0
			// leaves the emoticon out of any size group.
			if (gfs_handler != null)
			{
				int v = gfs_handler(tag.face_id);
				if (v > 0)
					return v;
			}
			
			if (face_size > 0)
			{
				return face_size;
			}
			
			return 0;
		}
		
		private void InsertTextTag(int index, string display_text)
		{
			var tag = new RT_TagInfo();
			_tag_list.Insert(index, tag);
			
			tag.type = RT_TagType.Text;
			tag.text = string.Empty;
			tag.display_text = display_text;
		}
		
		// 解析标记: #001 和 <link id="..." text="...">
		// 0..9a..zA..Z{}_-|
		private static char[] s_char_arr = new char[1024];
		private void ParseTagList(string text)
		{
			int len = text.Length;
			StringUtils.CopyToBuff(text, ref s_char_arr, true);
			
			int i0 = -1;
			int i = 0;
			while (i < len)
			{
				char c = s_char_arr[i];
				// #ddd becomes a face tag holding the three digits; any pending plain text up to
				// the '#' is closed first.
				if (c == '#'
					&& char.IsDigit(s_char_arr[i+1])
					&& char.IsDigit(s_char_arr[i+2])
					&& char.IsDigit(s_char_arr[i+3]))
				{
					if (i0 >= 0)
					{
						AddTag(RT_TagType.Text, i0, i);
						i0 = -1;
					}
					
					AddTag(RT_TagType.Face, i+1, i+4);
					i += 4;
				}
				else if (c == '<')	// 下面是 link, 要分割, 可以采用 <, > 分割法
				{
					if (s_char_arr[i+1]  == 'l'
						&& s_char_arr[i+2]  == 'i'
						&& s_char_arr[i+3]  == 'n'
						&& s_char_arr[i+4]  == 'k')
					{
						int j = i+5;
						for (; j < len; j++)
						{
							if (s_char_arr[j] == '>')
								break;
						}
						
						if (j < len)
						{
							if (i0 >= 0)
							{
								AddTag(RT_TagType.Text, i0, i);
								i0 = -1;
							}
							
							// The tag text is everything between "<link" and '>', for example "
							// id=7 text=Hi" for <link id=7 text=Hi>.
							AddTag(RT_TagType.Link, i+5, j);
							i = j+1;
							continue;
						}
					}
					
					// Any other <...>, or a <link without a closing '>', is kept as plain text
					// through its '>', so markup such as <color> reaches the Text unchanged.
					if (i0 < 0) i0 = i;	// 这种格式不予理睬
					
					// 直达 >
					for (; i < len; i++)
					{
						if (s_char_arr[i] == '>')
							break;
					}
					
					i++;
				}
				else
				{
					if (i0 < 0) i0 = i;
					
					i++;
				}
			}
			
			// A '<' without a '>' leaves i one past the end, so the text runs to len.
			if (i0 >= 0)
			{
				AddTag(RT_TagType.Text, i0, len);
			}
		}
		
		// tail: 下个标签的起启位置
		private void AddTag(RT_TagType type, int start, int tail)
		{
			var tag = new RT_TagInfo();
			_tag_list.Add(tag);
			tag.type = type;
			tag.text = new string(s_char_arr, start, tail-start);
			
			switch (type)
			{
			case RT_TagType.Text:
				tag.display_text = tag.text;
				break;
			case RT_TagType.Face:
				// A count of 0 from GetCharNum means the code isn't an emoticon, so the tag
				// reverts to text with its '#' restored.
				int id = int.Parse(tag.text);
				int	char_num = _mgr.GetCharNum(id);
				if (char_num > 0)
				{
					tag.face_id = id;
					tag.face_sub_id = 0;
					tag.face_char_num = (byte)char_num;
					tag.display_text = FACE_CHAR;
					
					// 检查是否带有动态图
					if (_has_anim == false)
					{						
						_has_anim = _mgr.HasAnim(tag.face_id);
					}
					
					// 创建后续表情, 多字符表情需要创建多个
					AddSubFace(tag);
				}
				else	// 转文本
				{
					tag.type = RT_TagType.Text;
					tag.display_text = "#" + tag.text;
				}
				break;
			case RT_TagType.Link:
				tag.link_id = GetAttrib(start, tail, "id=", false);
				tag.display_text = GetAttrib(start, tail, "text=", true);
				if (tag.display_text == null)
					tag.display_text = string.Empty;
				
				_has_link = true;
				break;
			}
		}
		
		// 创建该表情的其它部分, 多字符表情分为多块, 分别创建
		private void AddSubFace(RT_TagInfo tag)
		{
			for (int i = 1; i < tag.face_char_num; i++)
			{
				var o = new RT_TagInfo();
				_tag_list.Add(o);
				o.type = RT_TagType.Face;
				o.text = string.Empty;
				o.face_id = tag.face_id;
				o.face_sub_id = (byte)i;
				o.face_char_num = tag.face_char_num;
				o.display_text = FACE_CHAR;
			}
		}
		
		// 格式: link id=... text=...
		private string GetAttrib(int start, int tail, string key, bool has_space)
		{
			// 此刻 s_char_arr 已经被修改了, 只能用原始文本
			int	t = _raw_text.IndexOf(key, start);
			// The key is searched in the raw text from start; a key found at or after tail belongs
			// to later text, so the result is null.
			if (t < 0 || t >= tail)
				return null;
			
			t += key.Length;
			int j = t;
			for (; j < tail; j++)	// <
			{
				char c = s_char_arr[j];
				// With has_space false the value ends at a space or '>', so "id=7 text=Hi" gives
				// "7"; with has_space true only '>' ends it, so text values may hold spaces.
				if (has_space == false && c == ' ' || c == '>')
					break;
			}

			return new string(s_char_arr, t, j-t);
		}
		
		public static bool HasValidTags(string text)
		{
			// Returns true as soon as a #ddd code or "<link" appears; other <...> spans are
			// skipped up to their '>'.
			if (string.IsNullOrEmpty(text))
				return false;
			
			int len = text.Length;
			StringUtils.CopyToBuff(text, ref s_char_arr, true);
			for (int i = 0; i < len; i++)
			{
				char c = s_char_arr[i];
				
				// 判断是否具有 #219
				if (c == '#'
					&& char.IsDigit(s_char_arr[i+1])
					&& char.IsDigit(s_char_arr[i+2])
					&& char.IsDigit(s_char_arr[i+3]))
				{
					return true;
				}
				
				if (c == '<')	// 下面是 link, 要分割, 可以采用 <, > 分割法
				{
					if (s_char_arr[i+1]  == 'l'
						&& s_char_arr[i+2]  == 'i'
						&& s_char_arr[i+3]  == 'n'
						&& s_char_arr[i+4]  == 'k')
					{
						return true;
					}
					
					// 直达 >
					for (; i < len; i++)
					{
						if (s_char_arr[i] == '>')
							break;
					}
				}
			}
			
			return false;
		}
		
		private void CalculateDisplayText()
		{
			// 计算字串长度
			int charNum = 0;
			
			for (int i = 0; i < _tag_list.Count; i++)
			{
				var tag = _tag_list[i];
				// RT_Builder multiplies index by 4 to find the tag's first glyph quad.
				tag.index = charNum;
				int len = tag.display_text.Length;
				tag.display_text.CopyTo(0, s_char_arr, charNum, len);
				charNum += len;
			}
			
			_display_text = new string(s_char_arr, 0, charNum);
		}
	}
}
