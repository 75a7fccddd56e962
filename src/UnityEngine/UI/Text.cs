/*
 * Draws a string with the glyph quads of the font's TextGenerator. The display text is the string
 * itself, or, once the game hands in an IRichTextManager and the string holds #ddd emoticons or
 * <link> tags, what RT_Parser makes of it. The glyphs then go through the TextAlignModifier and the
 * TextArabicModifier that registered themselves, RT_Builder hides the placeholder and blank quads,
 * and the emoticons and link underlines go to a renderer on a child object of their own.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public enum RT_TagType
	{
		Text,
		Face,	// 表情
		Link,	// 链接
	}

	// 表情的显示尺寸, 0 表示不设
	public delegate int GetFaceSizeHandler(int face_id);

	// 表情与链接所用的资源, 由游戏提供
	public interface IRichTextManager
	{
		// 表情占几个字符, 0 表示没有这个表情
		int GetCharNum(int face_id);
		bool HasAnim(int face_id);
		// time_start 为解析的时间, 动态表情按它取当前帧
		Sprite GetSprite(int face_id, float time_start);
		Sprite GetUnderLineSprite(bool has_anim);
	}

	public interface ITextOwner
	{
		string text { get; set; }
	}

	[AddComponentMenu("UI/Text", 10)]
	public class Text : MaskableGraphic, ITextOwner
	{
		/// <summary>
		/// Shared by every Text and set through RegisterFont. The font getter returns it only when
		/// this instance has no font of its own.
		/// </summary>
		static Font s_DefaultFont;

		[SerializeField]
		private Font m_Font;
		[SerializeField]
		private int m_FontSize = 14;
		[SerializeField]
		private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField]
		private string m_Text = string.Empty;

		[NonSerialized]
		private TextGenerator m_TextCache;
		/// <summary>
		/// Starts true, so the first read of DisplayText parses. The text setter and
		/// SetRichTextManager set it again.
		/// </summary>
		[NonSerialized]
		private bool m_DisplayDirty = true;
		[NonSerialized]
		private string m_DisplayText = string.Empty;
		[NonSerialized]
		private TextAlignModifier m_AlignModifier;
		[NonSerialized]
		private TextArabicModifier m_ArabicModifier;

		// 富文本
		[NonSerialized]
		private IRichTextManager m_RichManager;
		[NonSerialized]
		private int m_FaceSize;
		[NonSerialized]
		private GetFaceSizeHandler m_FaceSizeHandler;
		/// <summary>
		/// Set only by UpdateDisplayText, so it is current only after DisplayText has been read.
		/// OnFillVBO and LateUpdate trust it.
		/// </summary>
		[NonSerialized]
		private bool m_IsRich;
		[NonSerialized]
		private RT_Parser m_Parser;
		[NonSerialized]
		private RT_Builder m_Builder;
		/// <summary>
		/// Created on first use by GetRichRenderer and cleared, not destroyed, whenever the text
		/// draws no rich content.
		/// </summary>
		[NonSerialized]
		private CanvasRenderer m_RichRenderer;

		protected Text()
		{
		}

		// 没有指定字体的 Text 都用这个字体
		public static void RegisterFont(Font font)
		{
			s_DefaultFont = font;
		}

		public Font font
		{
			get { return m_Font != null ? m_Font : s_DefaultFont; }
			set
			{
				if (m_Font == value)
				{
					return;
				}
				m_Font = value;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		public int fontSize
		{
			get { return m_FontSize; }
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_FontSize, value))
				{
					SetVerticesDirty();
					SetLayoutDirty();
				}
			}
		}

		public string text
		{
			get { return m_Text; }
			set
			{
				// Null becomes empty, so the getter never returns null and clearing an already
				// empty text is a no-op.
				if (value == null)
				{
					value = string.Empty;
				}
				if (m_Text == value)
				{
					return;
				}
				m_Text = value;
				// Parsing is deferred. Only the flag is set here, and the work happens on the next
				// read of DisplayText in OnFillVBO or GetBestSize.
				m_DisplayDirty = true;
				SetVerticesDirty();
				SetLayoutDirty();
			}
		}

		// 交给 TextGenerator 的文本, 富文本时为解析后的文本
		public string DisplayText
		{
			get
			{
				if (m_DisplayDirty)
				{
					// The flag is cleared before parsing.
					m_DisplayDirty = false;
					UpdateDisplayText();
				}
				return m_DisplayText;
			}
		}

		// 游戏交给这个 Text 表情与链接的管理器, null 则不再解析
		public void SetRichTextManager(IRichTextManager mgr, int face_size, GetFaceSizeHandler gfs_handler)
		{
			m_RichManager = mgr;
			m_FaceSize = face_size;
			m_FaceSizeHandler = gfs_handler;
			// Whether the text counts as rich depends on the manager, so the display text must be
			// worked out again.
			m_DisplayDirty = true;
			SetVerticesDirty();
			SetLayoutDirty();
		}

		public void SetModifier(TextAlignModifier modifier)
		{
			m_AlignModifier = modifier;
			SetVerticesDirty();
		}

		public void SetArabicModifier(TextArabicModifier modifier)
		{
			m_ArabicModifier = modifier;
			SetVerticesDirty();
		}

		public TextGenerator cachedTextGenerator
		{
			get
			{
				if (m_TextCache == null)
				{
					m_TextCache = new TextGenerator();
				}
				return m_TextCache;
			}
		}

		public override Material defaultMaterial
		{
			get { return GraphicAssets.defaultTextMaterial; }
		}

		public override Texture mainTexture
		{
			get
			{
				Font f = font;
				if (f != null && f.material != null && f.material.mainTexture != null)
				{
					return f.material.mainTexture;
				}
				return GraphicAssets.whiteTexture;
			}
		}

		void UpdateDisplayText()
		{
			// Both a manager and valid tags are needed. Otherwise the raw string is shown as it
			// stands.
			m_IsRich = m_RichManager != null && RT_Parser.HasValidTags(m_Text);
			if (!m_IsRich)
			{
				m_DisplayText = m_Text;
				return;
			}
			if (m_Parser == null)
			{
				m_Parser = new RT_Parser();
			}
			m_Parser.Parse(m_RichManager, m_Text, m_FaceSize, m_FaceSizeHandler);
			m_DisplayText = m_Parser.DisplayText;
		}

		bool IsRTL
		{
			get { return m_ArabicModifier != null && m_ArabicModifier.IsActive() && m_ArabicModifier.IsRTL; }
		}

		TextGenerationSettings GetGenerationSettings(Vector2 extents)
		{
			var settings = new TextGenerationSettings();
			settings.font = font;
			settings.color = color;
			settings.fontSize = m_FontSize;
			settings.lineSpacing = 1;
			settings.richText = true;
			settings.textAnchor = m_Alignment;
			// 从右向左的文字, 对齐也左右对调
			if (m_ArabicModifier != null && m_ArabicModifier.IsActive() && m_ArabicModifier.AutoChangeAlignment)
			{
				int anchor = (int)m_Alignment;
				// anchor % 3 is the column. UpperLeft (0) becomes UpperRight (2), MiddleRight (5)
				// becomes MiddleLeft (3), and a centre anchor such as MiddleCenter (4) stays the
				// same.
				settings.textAnchor = (TextAnchor)(anchor - anchor % 3 + 2 - anchor % 3);
			}
			settings.horizontalOverflow = HorizontalWrapMode.Wrap;
			settings.verticalOverflow = VerticalWrapMode.Overflow;
			settings.generationExtents = extents;
			settings.pivot = rectTransform.pivot;
			return settings;
		}

		protected override void OnFillVBO(VertexBuff vbo)
		{
			string display = DisplayText;
			if (font == null)
			{
				// With no font the mesh stays empty, and any earlier emoticons are cleared with
				// it.
				ClearRich();
				return;
			}
			TextGenerator gen = cachedTextGenerator;
			gen.Populate(display, GetGenerationSettings(rectTransform.rect.size));
			// ReverseLines treats this array as four vertices per character and uses gen.lines to
			// find where each line starts.
			UIVertex[] verts = gen.GetVerticesArray();

			// 先按列对齐, 再把每行左右倒过来
			if (m_AlignModifier != null && m_AlignModifier.IsActive())
			{
				m_AlignModifier.ModifyVertices(verts);
			}
			if (IsRTL)
			{
				ReverseLines(verts, gen.lines);
			}

			if (m_IsRich)
			{
				if (m_Builder == null)
				{
					m_Builder = new RT_Builder();
				}
				// The builder runs after alignment and reversal, so emoticons and underlines
				// follow the glyphs' final positions.
				m_Builder.Build(this, m_RichManager, Vector3.zero, m_Parser, verts);
				if (m_Builder.Valid)
				{
					// Emoticons use the default graphic material, run through the same mask check
					// as the text itself.
					m_Builder.UpdateRender(GetRichRenderer(), GetMaskMaterial(GraphicAssets.defaultGraphicMaterial));
				}
			}
			else
			{
				RT_Builder.ClearHiddenChars(verts);
				// Clears emoticons left over from a previous rich text on the same object.
				ClearRich();
			}
			vbo.Add(verts, true);
		}

		// 每行的字按从右向左排: 字形不变, 在本行所占的范围内左右对调位置
		static void ReverseLines(UIVertex[] verts, IList<UILineInfo> lines)
		{
			int num_char = verts.Length / 4;
			for (int l = 0; l < lines.Count; l++)
			{
				int c0 = lines[l].startCharIdx;
				// The last line runs to the end of the array.
				int c1 = l + 1 < lines.Count ? lines[l + 1].startCharIdx : num_char;
				// A line with no characters leaves these at their extremes, but none of the loops
				// below run for it, so nothing moves.
				float left = float.MaxValue, right = float.MinValue;
				for (int i = c0 * 4; i < c1 * 4; i++)
				{
					left = Mathf.Min(left, verts[i].position.x);
					right = Mathf.Max(right, verts[i].position.x);
				}
				for (int c = c0; c < c1; c++)
				{
					int i4 = c * 4;
					// 字的新左边 = left + right - 原右边
					float dx = left + right - verts[i4].position.x - verts[i4 + 1].position.x;
					for (int i = i4; i < i4 + 4; i++)
					{
						verts[i].position.x += dx;
					}
				}
			}
		}

		// 表情与下划线画在子节点上, 它是临时节点, 不随界面保存
		CanvasRenderer GetRichRenderer()
		{
			if (m_RichRenderer == null)
			{
				var go = new GameObject("rich_text", typeof(RectTransform), typeof(CanvasRenderer));
				// DontSave keeps the child out of saved scenes and assets. It gets the same layer
				// so the same cameras draw it.
				go.hideFlags = HideFlags.DontSave;
				go.layer = gameObject.layer;
				// Passing false keeps its local placement, so the child sits at the Text's origin.
				go.transform.SetParent(transform, false);
				state.AddTmpGo(go);
				m_RichRenderer = go.GetComponent<CanvasRenderer>();
			}
			return m_RichRenderer;
		}

		void ClearRich()
		{
			if (m_RichRenderer != null)
			{
				m_RichRenderer.Clear();
			}
		}

		// 动态表情每帧换图
		void LateUpdate()
		{
			if (m_IsRich && m_Parser.HasAnim && m_Builder != null && m_Builder.Valid && m_RichRenderer != null)
			{
				// Only the emoticon renderer is refreshed each frame. The text's own mesh is not
				// rebuilt.
				m_Builder.UpdateRender(m_RichRenderer, GetMaskMaterial(GraphicAssets.defaultGraphicMaterial));
			}
		}

		protected override void OnDisable()
		{
			// The rich renderer is a separate CanvasRenderer, so base.OnDisable clearing the
			// text's own renderer does not clear it.
			ClearRich();
			base.OnDisable();
		}

		// 宽为不换行时最宽的一行, 高为按当前宽度换行后的总高
		public override float GetBestSize(int axis)
		{
			if (font == null)
			{
				return 0;
			}
			TextGenerator gen = cachedTextGenerator;
			if (axis == 0)
			{
				// Zero extents give the widest line without wrapping. The height below wraps at
				// the current rect width.
				return gen.GetPreferredWidth(DisplayText, GetGenerationSettings(Vector2.zero));
			}
			return gen.GetPreferredHeight(DisplayText, GetGenerationSettings(new Vector2(rectTransform.rect.width, 0)));
		}
	}
}
