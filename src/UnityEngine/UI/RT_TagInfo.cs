/*
 * Describes one parsed segment (text, emoticon piece or link); index is where its display text
 * starts in the final string.
 */
namespace UnityEngine.UI
{
	public class RT_TagInfo
	{
		public RT_TagType 		type;				// 标签类型
		public string			text;				// 原始文本: 表情/链接不带左右<>的那部分，如 #010; 文本则含 <>
		public int				face_id;
		public byte				face_sub_id;		// 表情子ID
		public byte				face_char_num;		// 几个连续相同的表情
		public string			link_id;
		public string			display_text;		// [表情] 表情为: " " 1个空格, 文本为: text, link为text=所指定的内容
		
		public int				face_size;			// 表情大小
		
		public int				index;				// 显示文字全局下标
	}
}
