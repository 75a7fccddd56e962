// Stand-in for the Unity 4.6 engine: rendering state (Camera, Canvas, CanvasGroup, CanvasRenderer,
// Material, Shader, Texture, Texture2D, Sprite, Font, TextGenerator, RenderSettings). Nothing is
// drawn: each keeps what it is given so the program and tests can read it back.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	// The components of a type on the live objects of the scene, in the order the objects were made.
	internal static class SceneComponents
	{
		internal static List<T> All<T>() where T : Component
		{
			var list = new List<T>();
			foreach (GameObject go in Scene.s_Objects)
			{
				foreach (Component c in go.m_Components)
				{
					T t = c as T;
					if (t != null && !t.m_Destroyed)
						list.Add(t);
				}
			}
			return list;
		}
	}

	public sealed class Camera : Behaviour
	{
		float m_Depth;
		CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;
		float m_NearClipPlane = 0.3f;
		float m_FarClipPlane = 1000f;
		bool m_Orthographic;
		float m_OrthographicSize = 5f;
		float m_FieldOfView = 60f;
		int m_CullingMask = -1;
		Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public float nearClipPlane { get { return m_NearClipPlane; } set { m_NearClipPlane = value; } }
		public float farClipPlane { get { return m_FarClipPlane; } set { m_FarClipPlane = value; } }
		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); }
		}

		public float aspect { get { Rect r = pixelRect; return r.height > 0f ? r.width / r.height : 1f; } }

		/// <summary>
		/// The first enabled camera on an active object, one tagged "MainCamera" before any other.
		/// </summary>
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in SceneComponents.All<Camera>())
				{
					if (!c.isActiveAndEnabled)
						continue;
					if (c.CompareTag("MainCamera"))
						return c;
					if (first == null)
						first = c;
				}
				return first;
			}
		}

		// Half the view's width and height at distance 1 (perspective) or at any distance (orthographic).
		Vector2 HalfExtents()
		{
			float h = m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector2(h * aspect, h);
		}

		// -1 to 1 across the camera's pixel rect.
		Vector2 ScreenToNormalized(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector2((position.x - r.x) / r.width * 2f - 1f, (position.y - r.y) / r.height * 2f - 1f);
		}

		/// <summary>
		/// The ray from the near plane through a screen point: along the camera's forward when
		/// orthographic, from the eye through the point otherwise.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			Quaternion rot = t.rotation;
			Vector2 n = ScreenToNormalized(position);
			Vector2 half = HalfExtents();
			if (m_Orthographic)
			{
				Vector3 local = new Vector3(n.x * half.x, n.y * half.y, m_NearClipPlane);
				return new Ray(t.position + rot * local, rot * Vector3.forward);
			}
			Vector3 dir = new Vector3(n.x * half.x, n.y * half.y, 1f);
			return new Ray(t.position + rot * (dir * m_NearClipPlane), rot * dir);
		}
	}

	public sealed class Canvas : Behaviour
	{
		public delegate void WillRenderCanvases();

		/// <summary>
		/// Raised once a frame before the canvases draw; the player loop raises it after LateUpdate.
		/// </summary>
		public static event WillRenderCanvases willRenderCanvases;

		internal static void SendWillRenderCanvases()
		{
			WillRenderCanvases handler = willRenderCanvases;
			if (handler != null)
				handler();
		}

		RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		Camera m_WorldCamera;
		float m_PlaneDistance = 100f;
		bool m_PixelPerfect;
		float m_ScaleFactor = 1f;

		public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
		public Camera worldCamera { get { return m_WorldCamera; } set { m_WorldCamera = value; } }
		public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
		public bool pixelPerfect { get { return m_PixelPerfect; } set { m_PixelPerfect = value; } }
		public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value; } }

		/// <summary>
		/// True when no object above this one has a Canvas.
		/// </summary>
		public bool isRootCanvas { get { return ParentCanvas() == null; } }

		Canvas ParentCanvas()
		{
			Transform t = transform;
			for (Transform p = t == null ? null : t.parent; p != null; p = p.parent)
			{
				Canvas c = p.GetComponent<Canvas>();
				if (c != null)
					return c;
			}
			return null;
		}
	}

	public sealed class CanvasGroup : Component
	{
		float m_Alpha = 1f;
		bool m_Interactable = true;

		public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
	}

	/// <summary>
	/// Holds the geometry, material, texture and tint a UI element hands it. GetVertices and
	/// vertexCount read the geometry back.
	/// </summary>
	public sealed class CanvasRenderer : Component
	{
		List<UIVertex> m_Vertices = new List<UIVertex>();
		Material m_Material;
		Texture m_Texture;
		Color m_Color = Color.white;

		public void SetVertices(List<UIVertex> vertices)
		{
			m_Vertices.Clear();
			m_Vertices.AddRange(vertices);
		}

		/// <summary>
		/// Keeps the first size vertices, four to a quad.
		/// </summary>
		public void SetVertices(UIVertex[] vertices, int size)
		{
			m_Vertices.Clear();
			for (int i = 0; i < size; i++)
				m_Vertices.Add(vertices[i]);
		}

		public List<UIVertex> GetVertices()
		{
			return new List<UIVertex>(m_Vertices);
		}

		public int vertexCount { get { return m_Vertices.Count; } }

		public void SetMaterial(Material material, Texture texture)
		{
			m_Material = material;
			m_Texture = texture;
		}

		public Material GetMaterial()
		{
			return m_Material;
		}

		public Texture GetTexture()
		{
			return m_Texture;
		}

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public Color GetColor()
		{
			return m_Color;
		}

		public void SetAlpha(float alpha)
		{
			m_Color.a = alpha;
		}

		public float GetAlpha()
		{
			return m_Color.a;
		}

		/// <summary>
		/// Drops the geometry; the material, texture and tint stay.
		/// </summary>
		public void Clear()
		{
			m_Vertices.Clear();
		}
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, float> s_Globals = new Dictionary<string, float>();

		Shader()
		{
		}

		/// <summary>
		/// The shader of that name; one object per name.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}

		public static void SetGlobalFloat(string propertyName, float value) { s_Globals[propertyName] = value; }
	}

	public class Material : Object
	{
		Shader m_Shader;
		readonly Dictionary<string, object> m_Properties = new Dictionary<string, object>();

		public Material(Shader shader)
		{
			m_Shader = shader;
		}

		/// <summary>
		/// A copy of the source's shader, name and properties.
		/// </summary>
		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			foreach (KeyValuePair<string, object> p in source.m_Properties)
				m_Properties[p.Key] = p.Value;
			name = source.name;
			hideFlags = source.hideFlags;
		}

		internal override Object CloneObject(Dictionary<Object, Object> map)
		{
			var copy = new Material(this);
			copy.name = name + "(Clone)";
			return copy;
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string propertyName, T defaultValue)
		{
			object v;
			if (m_Properties.TryGetValue(propertyName, out v) && v is T)
				return (T)v;
			return defaultValue;
		}

		public void SetTexture(string propertyName, Texture texture) { m_Properties[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return Get<Texture>(propertyName, null); }
	}

	public class Texture : Object
	{
		internal int m_Width;
		internal int m_Height;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		static Texture2D s_WhiteTexture;

		TextureFormat m_Format;

		public Texture2D(int width, int height)
			: this(width, height, TextureFormat.RGBA32, true)
		{
		}

		// One level is kept: nothing here reads mipmaps.
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width;
			m_Height = height;
			m_Format = format;
		}

		public TextureFormat format { get { return m_Format; } }

		/// <summary>
		/// A shared 4x4 texture of one colour.
		/// </summary>
		public static Texture2D whiteTexture
		{
			get
			{
				if (s_WhiteTexture == null)
				{
					var tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
					tex.name = "UnityWhite";
					tex.hideFlags = HideFlags.HideAndDontSave;
					s_WhiteTexture = tex;
				}
				return s_WhiteTexture;
			}
		}

		// Nothing here reads pixels back, so they are not kept, and there is no GPU copy to update.
		public void SetPixel(int x, int y, Color color)
		{
		}

		public void Apply()
		{
		}
	}

	public enum SpriteMeshType
	{
		FullRect,
		Tight,
	}

	public sealed class Sprite : Object
	{
		Texture2D m_Texture;
		Rect m_Rect;

		Sprite()
		{
		}

		/// <summary>
		/// A sprite over rect of the texture (pixels from the bottom left). Its pivot, scale and
		/// border are not kept: nothing here reads them.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight, Vector4 border = default(Vector4))
		{
			var s = new Sprite();
			s.m_Texture = texture;
			s.m_Rect = rect;
			return s;
		}

		public Texture2D texture { get { return m_Texture; } }
		public Rect rect { get { return m_Rect; } }

		/// <summary>
		/// Where the sprite's pixels sit in its texture; the whole rect, as sprites here are not packed.
		/// </summary>
		public Rect textureRect { get { return m_Rect; } }
	}

	public sealed class Font : Object
	{
		int m_FontSize = 16;
		Material m_Material;

		public Font(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The size text takes when it asks for size 0.
		/// </summary>
		public int fontSize { get { return m_FontSize; } }

		/// <summary>
		/// The font's own material, its glyph texture as main texture.
		/// </summary>
		public Material material
		{
			get
			{
				if (m_Material == null)
				{
					var tex = new Texture2D(256, 256, TextureFormat.Alpha8, false);
					tex.name = "Font Texture";
					m_Material = new Material(Shader.Find("GUI/Text Shader"));
					m_Material.name = "Font Material";
					m_Material.mainTexture = tex;
				}
				return m_Material;
			}
			set { m_Material = value; }
		}
	}

	public struct TextGenerationSettings
	{
		public Font font;
		public Color color;
		public int fontSize;
		public float lineSpacing;
		public bool richText;
		public TextAnchor textAnchor;
		public VerticalWrapMode verticalOverflow;
		public HorizontalWrapMode horizontalOverflow;
		public Vector2 generationExtents;
		public Vector2 pivot;
	}

	public struct UILineInfo
	{
		public int startCharIdx;
	}

	/// <summary>
	/// Lays text out as quads: one per character of the string, in its order, then one empty quad
	/// where the next character would go. Each quad runs top left, top right, bottom right, bottom
	/// left. A character advances half the font size (a full one from U+2E80 on, the wide scripts);
	/// white space, line breaks and rich text tags get quads of no width. Lines wrap at spaces when
	/// the settings wrap and lie in the extents' box placed by the pivot, aligned by the anchor;
	/// lines below the box are kept (the text overflows).
	/// </summary>
	public sealed class TextGenerator
	{
		readonly List<UIVertex> m_Verts;
		readonly List<UILineInfo> m_Lines = new List<UILineInfo>();

		public TextGenerator()
			: this(50)
		{
		}

		public TextGenerator(int initialCapacity)
		{
			m_Verts = new List<UIVertex>((initialCapacity + 1) * 4);
		}

		public IList<UILineInfo> lines { get { return m_Lines; } }

		public UIVertex[] GetVerticesArray() { return m_Verts.ToArray(); }

		public void Invalidate()
		{
			m_Verts.Clear();
			m_Lines.Clear();
		}

		public bool Populate(string str, TextGenerationSettings settings)
		{
			Invalidate();
			if (settings.font == null)
			{
				Debug.LogError("TextGenerationSettings.font is null");
				return false;
			}
			new Layout(str ?? string.Empty, settings).Emit(settings, m_Verts, m_Lines);
			return true;
		}

		/// <summary>
		/// The width of the widest line.
		/// </summary>
		public float GetPreferredWidth(string str, TextGenerationSettings settings)
		{
			if (settings.font == null)
				return 0f;
			return new Layout(str ?? string.Empty, settings).MaxWidth();
		}

		/// <summary>
		/// The height of all lines, wrapped at the extents' width when the settings wrap.
		/// </summary>
		public float GetPreferredHeight(string str, TextGenerationSettings settings)
		{
			if (settings.font == null)
				return 0f;
			return new Layout(str ?? string.Empty, settings).TotalHeight();
		}

		// One character placed: pen x before it, its line, quad width and glyph height, colour.
		struct Glyph
		{
			public float x;
			public float width;
			public float advance;
			public float size;
			public int line;
			public Color32 color;
		}

		sealed class Layout
		{
			readonly string m_Text;
			readonly Glyph[] m_Glyphs;
			readonly List<float> m_LineWidths = new List<float>();
			readonly List<float> m_LineHeights = new List<float>();
			readonly List<int> m_LineStarts = new List<int>();
			readonly float m_LineSpacing;
			float m_EndX;

			public Layout(string text, TextGenerationSettings settings)
			{
				int size = settings.fontSize > 0 ? settings.fontSize : settings.font.fontSize;
				m_Text = text;
				m_LineSpacing = settings.lineSpacing > 0f ? settings.lineSpacing : 1f;
				m_Glyphs = new Glyph[text.Length];

				bool wrap = settings.horizontalOverflow == HorizontalWrapMode.Wrap && settings.generationExtents.x > 0f;
				float maxWidth = settings.generationExtents.x;
				var colors = new List<Color32> { settings.color };
				var sizes = new List<float> { size };

				float x = 0f;
				int line = 0;
				int lineStart = 0;
				int lastSpace = -1;
				m_LineStarts.Add(0);
				for (int i = 0; i < text.Length; i++)
				{
					char ch = text[i];
					int tagEnd = settings.richText ? TagEnd(text, i, colors, sizes) : -1;
					float cur = sizes[sizes.Count - 1];
					if (tagEnd > i)
					{
						for (int j = i; j < tagEnd; j++)
							m_Glyphs[j] = new Glyph { x = x, size = cur, line = line, color = colors[colors.Count - 1] };
						i = tagEnd - 1;
						continue;
					}
					var g = new Glyph { x = x, size = cur, line = line, color = colors[colors.Count - 1] };
					if (ch == '\n')
					{
						m_Glyphs[i] = g;
						x = 0f;
						line++;
						lineStart = i + 1;
						lastSpace = -1;
						m_LineStarts.Add(lineStart);
						continue;
					}
					g.advance = ch >= '\u2E80' ? cur : cur * 0.5f;
					if (char.IsWhiteSpace(ch))
					{
						lastSpace = i;
					}
					else
					{
						g.width = g.advance;
						if (wrap && x + g.advance > maxWidth && i > lineStart)
						{
							// Move the word after the last space (or this character) to a new line.
							int from = lastSpace >= lineStart ? lastSpace + 1 : i;
							float shift = from < i ? m_Glyphs[from].x : x;
							line++;
							for (int j = from; j < i; j++)
							{
								m_Glyphs[j].x -= shift;
								m_Glyphs[j].line = line;
							}
							x -= shift;
							lineStart = from;
							lastSpace = -1;
							m_LineStarts.Add(lineStart);
							g.x = x;
							g.line = line;
						}
					}
					m_Glyphs[i] = g;
					x += g.advance;
				}
				m_EndX = x;

				// A line is as wide as its glyphs reach (spaces at its end do not count) and as
				// high as its largest glyph.
				for (int l = 0; l <= line; l++)
				{
					m_LineWidths.Add(0f);
					m_LineHeights.Add(size * m_LineSpacing);
				}
				foreach (Glyph g in m_Glyphs)
				{
					if (g.width <= 0f)
						continue;
					m_LineWidths[g.line] = Math.Max(m_LineWidths[g.line], g.x + g.width);
					m_LineHeights[g.line] = Math.Max(m_LineHeights[g.line], g.size * m_LineSpacing);
				}
			}

			// The end of a rich text tag starting at i (b, i, color, size, material, quad), its
			// effect on the colour and size stacks applied; -1 when no tag starts there.
			static int TagEnd(string text, int i, List<Color32> colors, List<float> sizes)
			{
				if (text[i] != '<')
					return -1;
				int close = text.IndexOf('>', i + 1);
				if (close < 0)
					return -1;
				string tag = text.Substring(i + 1, close - i - 1);
				bool end = tag.StartsWith("/", StringComparison.Ordinal);
				string body = end ? tag.Substring(1) : tag;
				int eq = body.IndexOf('=');
				string key = eq >= 0 ? body.Substring(0, eq) : body;
				string value = eq >= 0 ? body.Substring(eq + 1).Trim('"', '\'') : null;
				switch (key)
				{
					case "b":
					case "i":
						if (value != null)
							return -1;
						break;
					case "color":
						if (end)
						{
							if (colors.Count > 1)
								colors.RemoveAt(colors.Count - 1);
						}
						else
						{
							Color c;
							if (!ParseColor(value, out c))
								return -1;
							colors.Add(c);
						}
						break;
					case "size":
						if (end)
						{
							if (sizes.Count > 1)
								sizes.RemoveAt(sizes.Count - 1);
						}
						else
						{
							int s;
							if (!int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out s))
								return -1;
							sizes.Add(s);
						}
						break;
					case "material":
					case "quad":
						break;
					default:
						return -1;
				}
				return close + 1;
			}

			static bool ParseColor(string value, out Color color)
			{
				color = Color.white;
				if (string.IsNullOrEmpty(value))
					return false;
				if (value[0] == '#')
				{
					string hex = value.Substring(1);
					uint v;
					if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
						return false;
					if (hex.Length == 6)
						v = (v << 8) | 0xFF;
					color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
					return true;
				}
				switch (value)
				{
					case "red": color = Color.red; return true;
					case "green": color = Color.green; return true;
					case "blue": color = Color.blue; return true;
					case "white": color = Color.white; return true;
					case "black": color = Color.black; return true;
					case "yellow": color = Color.yellow; return true;
					case "cyan": color = Color.cyan; return true;
					case "magenta": color = Color.magenta; return true;
					case "grey":
					case "gray": color = Color.gray; return true;
				}
				return false;
			}

			public float MaxWidth()
			{
				float w = 0f;
				foreach (float v in m_LineWidths)
					w = Math.Max(w, v);
				return w;
			}

			public float TotalHeight()
			{
				float h = 0f;
				foreach (float v in m_LineHeights)
					h += v;
				return h;
			}

			public void Emit(TextGenerationSettings settings, List<UIVertex> verts, List<UILineInfo> lines)
			{
				Vector2 ext = settings.generationExtents;
				float boxLeft = -settings.pivot.x * ext.x;
				float boxTop = (1f - settings.pivot.y) * ext.y;
				int anchor = (int)settings.textAnchor;
				float hAlign = (anchor % 3) * 0.5f;
				float vAlign = (anchor / 3) * 0.5f;

				int count = m_LineWidths.Count;
				var lineX = new float[count];
				var lineTop = new float[count];
				float top = boxTop - (ext.y - TotalHeight()) * vAlign;
				for (int l = 0; l < count; l++)
				{
					lineX[l] = boxLeft + (ext.x - m_LineWidths[l]) * hAlign;
					lineTop[l] = top;
					top -= m_LineHeights[l];
					lines.Add(new UILineInfo { startCharIdx = m_LineStarts[l] });
				}

				for (int i = 0; i <= m_Text.Length; i++)
				{
					Glyph g = i < m_Text.Length ? m_Glyphs[i] : new Glyph { x = m_EndX, line = count - 1, color = settings.color };
					float x0 = lineX[g.line] + g.x;
					float lt = lineTop[g.line];
					float bottom = lt - m_LineHeights[g.line];
					float gh = g.width > 0f ? g.size : 0f;
					float w = g.width;
					float y1 = bottom;
					float y0 = bottom + gh;
					if (i == m_Text.Length)
						y0 = y1 = lt;

					UIVertex v = UIVertex.simpleVert;
					v.color = g.color;
					v.position = new Vector3(x0, y0, 0f);
					v.uv0 = new Vector2(0f, 1f);
					verts.Add(v);
					v.position = new Vector3(x0 + w, y0, 0f);
					v.uv0 = new Vector2(1f, 1f);
					verts.Add(v);
					v.position = new Vector3(x0 + w, y1, 0f);
					v.uv0 = new Vector2(1f, 0f);
					verts.Add(v);
					v.position = new Vector3(x0, y1, 0f);
					v.uv0 = new Vector2(0f, 0f);
					verts.Add(v);
				}
			}
		}
	}

	public static class RenderSettings
	{
		static Color s_AmbientLight = new Color(0.2f, 0.2f, 0.2f, 1f);

		public static Color ambientLight { get { return s_AmbientLight; } set { s_AmbientLight = value; } }
	}
}

namespace UnityEngine.Sprites
{
	/// <summary>
	/// Texture coordinates of a sprite, from its rect in its texture.
	/// </summary>
	public static class DataUtility
	{
		/// <summary>
		/// Left, bottom, right and top of the sprite in its texture, 0 to 1.
		/// </summary>
		public static Vector4 GetOuterUV(Sprite sprite)
		{
			Texture2D tex = sprite == null ? null : sprite.texture;
			if (tex == null || tex.width == 0 || tex.height == 0)
				return Vector4.zero;
			Rect r = sprite.textureRect;
			float w = tex.width, h = tex.height;
			return new Vector4(r.xMin / w, r.yMin / h, r.xMax / w, r.yMax / h);
		}
	}
}
