// Stand-in for the Unity 4.6 engine: immediate-mode GUI (GUI, GUIStyle, GUIStyleState, GUIContent, GUISkin), drawn as text.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// One repaint pass a frame: what is drawn is collected as lines for the player's screen printout,
	// and a button or toggle is hit in the frame the mouse is released over it after being pressed there.
	public class GUI
	{
		static GUISkin s_Skin;
		static GUISkin s_DefaultSkin;
		static List<string> s_Items = new List<string>();

		public static Color color = Color.white;
		public static Color backgroundColor = Color.white;
		public static Color contentColor = Color.white;
		public static bool enabled = true;
		public static bool changed;
		public static int depth;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					if (s_DefaultSkin == null) s_DefaultSkin = new GUISkin();
					return s_DefaultSkin;
				}
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		internal static void BeginFrame()
		{
			s_Items = new List<string>();
			color = backgroundColor = contentColor = Color.white;
			enabled = true;
			changed = false;
		}

		internal static List<string> EndFrame()
		{
			return s_Items;
		}

		internal static void Reset()
		{
			s_Skin = null;
			s_DefaultSkin = null;
			s_Items = new List<string>();
			BeginFrame();
			depth = 0;
		}

		static string Num(float v)
		{
			return v.ToString("0.##", CultureInfo.InvariantCulture);
		}

		static void Add(string kind, Rect r, string rest)
		{
			if (color.a <= 0f) return;
			s_Items.Add(kind + " [" + Num(r.x) + "," + Num(r.y) + "," + Num(r.width) + "," + Num(r.height) + "] " + rest);
		}

		static string Quote(string text)
		{
			return "\"" + (text ?? string.Empty).Replace("\n", "\\n") + "\"";
		}

		// Released this frame where it was pressed, inside r.
		static bool Hit(Rect r)
		{
			return enabled && Input.GetMouseButtonUp(0) && r.Contains(Input.guiMousePosition);
		}

		public static void Label(Rect position, string text) { Label(position, new GUIContent(text), skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Label(position, new GUIContent(text), style); }
		public static void Label(Rect position, GUIContent content) { Label(position, content, skin.label); }

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Add("label", position, Quote(content.text));
		}

		public static void Box(Rect position, string text) { Box(position, new GUIContent(text), skin.box); }
		public static void Box(Rect position, string text, GUIStyle style) { Box(position, new GUIContent(text), style); }

		public static void Box(Rect position, GUIContent content, GUIStyle style)
		{
			Add("box", position, Quote(content.text));
		}

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content) { return Button(position, content, skin.button); }

		public static bool Button(Rect position, GUIContent content, GUIStyle style)
		{
			Add("button", position, Quote(content.text));
			bool hit = Hit(position);
			if (hit) changed = true;
			return hit;
		}

		public static bool Toggle(Rect position, bool value, string text) { return Toggle(position, value, new GUIContent(text), skin.toggle); }
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggle(position, value, new GUIContent(text), style); }
		public static bool Toggle(Rect position, bool value, GUIContent content) { return Toggle(position, value, content, skin.toggle); }

		public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
		{
			if (Hit(position))
			{
				value = !value;
				changed = true;
			}
			Add("toggle", position, (value ? "on " : "off ") + Quote(content.text));
			return value;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			if (image == null) return;
			Add("texture", position, image.name);
		}

		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend = true, float imageAspect = 0f)
		{
			DrawTexture(position, image);
		}
	}

	public enum ScaleMode
	{
		StretchToFill,
		ScaleAndCrop,
		ScaleToFit,
	}

	public enum TextClipping
	{
		Overflow,
		Clip,
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;

		internal GUIStyleState Clone()
		{
			return new GUIStyleState { textColor = textColor, background = background };
		}
	}

	public class GUIContent
	{
		public string text = string.Empty;
		public Texture image;
		public string tooltip = string.Empty;

		public static GUIContent none { get { return new GUIContent(string.Empty); } }

		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? string.Empty; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) : this(text) { this.image = image; }
		public GUIContent(string text, string tooltip) : this(text) { this.tooltip = tooltip ?? string.Empty; }
		public GUIContent(GUIContent src) : this(src.text, src.image) { tooltip = src.tooltip; }
	}

	public class GUIStyle
	{
		// The size a style draws with when its fontSize and its font's are 0.
		const int DefaultFontSize = 13;

		public string name = string.Empty;
		public Font font;
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap;
		public bool richText = true;
		public TextClipping clipping;
		public Vector2 contentOffset;
		public float fixedWidth;
		public float fixedHeight;
		public bool stretchWidth = true;
		public bool stretchHeight;
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();
		public RectOffset border = new RectOffset();
		public RectOffset overflow = new RectOffset();
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();
		public GUIStyleState focused = new GUIStyleState();
		public GUIStyleState onNormal = new GUIStyleState();
		public GUIStyleState onHover = new GUIStyleState();
		public GUIStyleState onActive = new GUIStyleState();
		public GUIStyleState onFocused = new GUIStyleState();

		public static GUIStyle none { get { return new GUIStyle(); } }

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			font = other.font;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			richText = other.richText;
			clipping = other.clipping;
			contentOffset = other.contentOffset;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
			padding = Copy(other.padding);
			margin = Copy(other.margin);
			border = Copy(other.border);
			overflow = Copy(other.overflow);
			normal = other.normal.Clone();
			hover = other.hover.Clone();
			active = other.active.Clone();
			focused = other.focused.Clone();
			onNormal = other.onNormal.Clone();
			onHover = other.onHover.Clone();
			onActive = other.onActive.Clone();
			onFocused = other.onFocused.Clone();
		}

		static RectOffset Copy(RectOffset o)
		{
			return new RectOffset(o.left, o.right, o.top, o.bottom);
		}

		// A named style of the current skin.
		public static implicit operator GUIStyle(string str)
		{
			return GUI.skin.GetStyle(str);
		}

		int DrawFontSize
		{
			get
			{
				if (fontSize > 0) return fontSize;
				if (font != null && font.fontSize > 0) return font.fontSize;
				return DefaultFontSize;
			}
		}

		public float lineHeight { get { return Mathf.Ceil(DrawFontSize * 1.25f); } }

		// Half the font size for a narrow character, the whole size for a wide one (CJK and the
		// like); one line height for each line; plus the padding. Fixed sizes win.
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content == null ? string.Empty : content.text ?? string.Empty;
			int size = DrawFontSize;
			float widest = 0f, w = 0f;
			int lines = 1;
			foreach (char c in text)
			{
				if (c == '\n')
				{
					lines++;
					w = 0f;
					continue;
				}
				w += c >= 0x2E80 ? size : size * 0.5f;
				if (w > widest) widest = w;
			}
			float width = fixedWidth > 0 ? fixedWidth : Mathf.Ceil(widest) + padding.horizontal;
			float height = fixedHeight > 0 ? fixedHeight : lines * lineHeight + padding.vertical;
			return new Vector2(width, height);
		}

		public float CalcHeight(GUIContent content, float width)
		{
			return CalcSize(content).y;
		}
	}

	public class GUISkin : Object
	{
		public Font font;
		public GUIStyle box = new GUIStyle { name = "box" };
		public GUIStyle label = new GUIStyle { name = "label", wordWrap = true };
		public GUIStyle textField = new GUIStyle { name = "textfield" };
		public GUIStyle textArea = new GUIStyle { name = "textarea" };
		public GUIStyle button = new GUIStyle { name = "button", alignment = TextAnchor.MiddleCenter };
		public GUIStyle toggle = new GUIStyle { name = "toggle" };
		public GUIStyle window = new GUIStyle { name = "window" };
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUISkin()
		{
			name = "GUISkin";
		}

		// A style of the skin by name; null when it has none.
		public GUIStyle FindStyle(string styleName)
		{
			foreach (GUIStyle s in new[] { box, label, textField, textArea, button, toggle, window })
			{
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			}
			if (customStyles != null)
			{
				foreach (GUIStyle s in customStyles)
				{
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
				}
			}
			return null;
		}

		// The named style, else a plain one (with a warning, as the engine gives).
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s != null) return s;
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}
}
