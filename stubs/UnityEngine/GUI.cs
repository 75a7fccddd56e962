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
			color = Color.white;
		}

		internal static List<string> EndFrame()
		{
			return s_Items;
		}

		internal static void Reset()
		{
			s_Skin = null;
			s_DefaultSkin = null;
			BeginFrame();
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
			return Input.GetMouseButtonUp(0) && r.Contains(Input.guiMousePosition);
		}

		public static void Label(Rect position, string text) { Label(position, text, skin.label); }

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Add("label", position, Quote(text));
		}

		public static bool Button(Rect position, string text) { return Button(position, text, skin.button); }

		public static bool Button(Rect position, string text, GUIStyle style)
		{
			Add("button", position, Quote(text));
			return Hit(position);
		}

		public static bool Toggle(Rect position, bool value, string text)
		{
			if (Hit(position)) value = !value;
			Add("toggle", position, (value ? "on " : "off ") + Quote(text));
			return value;
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			if (image == null) return;
			Add("texture", position, image.name);
		}
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
	}

	public class GUIContent
	{
		public string text = string.Empty;

		public GUIContent(string text) { this.text = text ?? string.Empty; }
	}

	public class GUIStyle
	{
		// The size a style draws with when its fontSize is 0.
		const int DefaultFontSize = 13;

		public string name = string.Empty;
		public int fontSize;
		public TextAnchor alignment;
		public bool wordWrap;
		public Vector2 contentOffset;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			name = other.name;
			fontSize = other.fontSize;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			contentOffset = other.contentOffset;
			normal = new GUIStyleState { textColor = other.normal.textColor };
		}

		// Half the font size for a narrow character, the whole size for a wide one (CJK and the
		// like); a line height of 1.25 font sizes for each line.
		public Vector2 CalcSize(GUIContent content)
		{
			int size = fontSize > 0 ? fontSize : DefaultFontSize;
			float widest = 0f, w = 0f;
			int lines = 1;
			foreach (char c in content.text)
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
			return new Vector2(Mathf.Ceil(widest), lines * Mathf.Ceil(size * 1.25f));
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

		// The custom style of that name, else a plain one (with the engine's warning).
		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle s in customStyles)
			{
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			}
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin '" + name + "'");
			return new GUIStyle();
		}
	}
}
