/*
 * Tests the UI rendering: each test builds a fresh canvas, adds graphics and mesh effects, runs
 * Frame to step the loop and rebuild the canvas, then reads the vertices, materials and textures
 * the CanvasRenderers received. Store and Faces implement the asset and emoticon interfaces the
 * components call, Set fills private serialized fields by reflection, and Verts and Lefts reduce a
 * mesh to positions. Later tests cover the rich text parser, VertexBuff, the hp bar's layers, art
 * numbers and text, swapping resources in and out, copying properties, and the order of layout and
 * graphic rebuilds.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class RenderTests
{
	// The game's asset store: ids out, assets back in.
	class Store : IResourceSaver, IResourceLoader
	{
		/// <summary>
		/// Keyed by object name, so the asset saved under an id comes back as the very same
		/// instance; two assets with one name would share an id.
		/// </summary>
		readonly Dictionary<string, Object> m_Map = new Dictionary<string, Object>();
		public bool IsDoClear { get { return true; } }
		/// <summary>
		/// A null asset gives a null id and comes back as null, so empty slots survive the round
		/// trip.
		/// </summary>
		string Keep(Object o) { if (o == null) return null; m_Map[o.name] = o; return o.name; }
		public string SpriteToId(Sprite sprite) { return Keep(sprite); }
		public string TextureToId(Texture texture, bool flag) { return Keep(texture); }
		/// <summary>
		/// Records which components asked for a sprite, so a test can tell whether a load reached
		/// the copy or the original.
		/// </summary>
		public readonly HashSet<Component> asked = new HashSet<Component>();
		public Sprite SpriteFromId(Component comp, string id) { asked.Add(comp); return id == null ? null : (Sprite)m_Map[id]; }
		public Texture TextureFromId(Component comp, string id) { return id == null ? null : (Texture)m_Map[id]; }
	}

	// Emoticon 1 takes two characters, 2 one, 5 is animated; the others are no emoticons.
	class Faces : IRichTextManager, IArtTextManager
	{
		public Sprite face, anim0, anim1, line;
		/// <summary>
		/// Worked: #001 takes 2 characters, #002 and #005 take 1, and any other id such as #099
		/// takes 0 and stays plain text.
		/// </summary>
		public int GetCharNum(int id) { return id == 1 ? 2 : id == 2 || id == 5 ? 1 : 0; }
		public bool HasAnim(int id) { return id == 5; }
		/// <summary>
		/// Id 5 returns anim0 for the first half second after time_start and anim1 afterwards;
		/// every other id returns face.
		/// </summary>
		public Sprite GetSprite(int id, float time_start) { return id != 5 ? face : Time.time - time_start < 0.5f ? anim0 : anim1; }
		public Sprite GetUnderLineSprite(bool has_anim) { return line; }
		/// <summary>
		/// One sprite per character of text: '1' gives face and any other character gives line.
		/// </summary>
		public List<Sprite> GetSpriteList(string fmt, string text) { return text.Select(c => c == '1' ? face : line).ToList(); }
	}

	static GameObject NewCanvas()
	{
		// Resets first, so every test starts from an empty scene and a fresh clock.
		PlayerLoop.Reset();
		var go = new GameObject("canvas", typeof(RectTransform));
		go.AddComponent<Canvas>();
		go.AddComponent<CanvasScaler>();
		return go;
	}

	static T Add<T>(GameObject parent, string name, float w, float h) where T : Component
	{
		// With the default anchors a w by h sizeDelta centres the rect on its parent, which is why
		// meshes below run from −w/2 to w/2.
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		return go.AddComponent<T>();
	}

	// As App.FireLateUpdate runs it after the frame's LateUpdate.
	static void Frame(float dt = 0.1f)
	{
		PlayerLoop.Step(dt);
		// The meshes are only read after PerformUpdate has run the layout and graphic rebuilds.
		CanvasUpdateRegistry.instance.PerformUpdate();
	}

	static List<UIVertex> Verts(Component c) { return c.GetComponent<CanvasRenderer>().GetVertices(); }

	/// <summary>
	/// Every fourth vertex starts a quad, so this gives the left x of each glyph in order.
	/// </summary>
	static float[] Lefts(Component c) { return Verts(c).Where((v, i) => i % 4 == 0).Select(v => v.position.x).ToArray(); }

	static Sprite Spr(Texture2D tex, string name, float x, float w, float h = 16)
	{
		// Centred pivot; the sprite covers w by h texels from x along the bottom of the texture.
		var s = Sprite.Create(tex, new Rect(x, 0, w, h), new Vector2(0.5f, 0.5f));
		s.name = name;
		return s;
	}

	static void Set(object o, string field, object value)
	{
		// Looks up public and private instance fields alike, so private serialized ones such as
		// m_Texture can be filled; an unknown name gives a null field and SetValue then throws.
		o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(o, value);
	}

	static Text NewText(GameObject canvas, string s, float w, float h)
	{
		Text.RegisterFont(new Font("f"));
		var t = Add<Text>(canvas, "text", w, h);
		t.fontSize = 20;
		t.text = s;
		return t;
	}

	[Fact]
	public void ImagesFillTheirRectWithPlainGrayOrStencilMaterials()
	{
		var canvas = NewCanvas();
		var tex = new Texture2D(64, 64);
		var img = Add<Image>(canvas, "img", 100, 50);
		img.sprite = Spr(tex, "s", 0, 32, 32);
		var raw = Add<RawImage>(canvas, "raw", 10, 10);
		raw.texture = tex;
		raw.uvRect = new Rect(0.25f, 0, 0.5f, 1);
		var empty = Add<EmptyImage>(canvas, "empty", 10, 10);
		var masked = Add<Image>(canvas, "mask", 40, 40).gameObject;
		var mask = masked.AddComponent<Mask>();
		var inner = Add<Image>(masked, "inner", 10, 10);
		var label = Add<Text>(masked, "label", 10, 10);
		var alpha = img.gameObject.AddComponent<CanvasRenderAlpha>();
		Frame();

		var v = Verts(img);
		Assert.Equal(4, v.Count);
		// Worked: the 100 by 50 image spans −50..50 and −25..25; the sprite covers 32 of 64
		// texels, so its far corner's uv is 0.5, 0.5.
		Assert.Equal(new Vector3(-50, -25, 0), v[0].position);
		Assert.Equal(new Vector3(50, 25, 0), v[2].position);
		Assert.Equal(new Vector2(0.5f, 0.5f), v[2].uv0);
		Assert.Same(tex, img.canvasRenderer.GetTexture());
		Assert.Same(GraphicAssets.defaultGraphicMaterial, img.canvasRenderer.GetMaterial());
		// A uvRect starting at 0.25 with width 0.5 ends at u 0.75.
		Assert.Equal(new Vector2(0.75f, 1), Verts(raw)[2].uv0);
		// EmptyImage takes part in the canvas but produces no vertices.
		Assert.Equal(0, empty.canvasRenderer.vertexCount);
		// Under an enabled Mask the child and the mask's own image get a stencil material built on
		// UI/Default in place of the shared default.
		Assert.Equal("UI/Default", inner.canvasRenderer.GetMaterial().shader.name);
		Assert.Equal("UI/Default", masked.GetComponent<Image>().canvasRenderer.GetMaterial().shader.name);

		// Gray swaps the image's shader for the gray one, while the text keeps its font shader.
		ugui_ext.SetGrayAll(masked, true, true, false);
		Frame();
		Assert.Equal("UI/Default-Gray", inner.canvasRenderer.GetMaterial().shader.name);
		Assert.Equal("UI/Default Font", label.canvasRenderer.GetMaterial().shader.name);

		ugui_ext.SetGrayAll(masked, false, true, false);
		mask.enabled = false;
		Frame();
		// With gray off and the mask disabled, the inner image goes back to the shared default
		// material.
		Assert.Same(GraphicAssets.defaultGraphicMaterial, inner.canvasRenderer.GetMaterial());

		// The animation system applies the alpha through this message.
		alpha.alpha = 0.25f;
		// The message is private, so it is invoked by reflection as the animation system would
		// send it.
		typeof(CanvasRenderAlpha).GetMethod("OnDidApplyAnimationProperties", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(alpha, null);
		Assert.Equal(0.25f, img.canvasRenderer.GetAlpha());
	}

	[Fact]
	public void EffectsRunByOrderNotByComponentOrder()
	{
		var canvas = NewCanvas();
		var img = Add<Image>(canvas, "img", 100, 20);
		var shadow = img.gameObject.AddComponent<Shadow>();
		img.gameObject.AddComponent<PositionAsUV1>();
		img.gameObject.AddComponent<ClipSlider>().SetValues(0.25f, 0.75f);
		var outline = Add<Image>(canvas, "outline", 10, 10).gameObject.AddComponent<Outline>();
		var tex = new Texture2D(8, 8);
		var border = Add<BorderEffect>(canvas, "border", 100, 50);
		Set(border, "m_Texture", tex);
		Frame();

		// Clip (0), then position as uv1 (1), then the shadow (2) copies both.
		var v = Verts(img);
		// Eight vertices: the shadow's copy of the quad first, then the quad itself.
		Assert.Equal(8, v.Count);
		// Worked: clipping 0.25..0.75 of x −50..50 leaves −25..25; the shadow copy moves 1 right
		// and 1 down to (−24, −11) but keeps uv1 (−25, −10), taken before the move.
		Assert.Equal(new Vector3(-24, -11, 0), v[0].position);
		Assert.Equal(new Vector2(-25, -10), v[0].uv1);
		Assert.Equal((Color32)shadow.effectColor, v[0].color);
		// Vertex 6 is the top right of the unmoved quad: white, with u clipped to 0.75.
		Assert.Equal(new Vector3(25, 10, 0), v[6].position);
		Assert.Equal(new Vector2(25, 10), v[6].uv1);
		Assert.Equal(new Vector2(0.75f, 1), v[6].uv0);
		Assert.Equal(new Color32(255, 255, 255, 255), v[6].color);

		var o = Verts(outline);
		Assert.Equal(20, o.Count);
		// Four shifted copies of the top right corner, then the quad itself.
		Assert.Equal(new[] { 6f, 6f, 4f, 4f, 5f }, o.Where((x, i) => i % 4 == 2).Select(x => x.position.x).ToArray());
		// Worked: the 10 by 10 quad's corner is at (5, 5); the four copies shift it by ±1 on each
		// axis, giving x 6, 6, 4, 4 and y 4, 6, 4, 6, then 5, 5 for the quad.
		Assert.Equal(new[] { 4f, 6f, 4f, 6f, 5f }, o.Where((x, i) => i % 4 == 2).Select(x => x.position.y).ToArray());

		// Four strips around the rect, half the width outside it.
		var b = Verts(border);
		Assert.Equal(16, b.Count);
		// Worked: the rect spans −50..50 by −25..25; the first strip starts 5 outside at (−55,
		// −30) and ends 5 inside at (−45, −20), so each strip is 10 wide.
		Assert.Equal(new Vector3(-55, -30, 0), b[0].position);
		Assert.Equal(new Vector3(-45, -20, 0), b[3].position);
		// The border draws with the shared uvAnim material and the texture set through m_Texture.
		Assert.Same(GraphicAssets.uvAnim, border.canvasRenderer.GetMaterial());
		Assert.Same(tex, border.canvasRenderer.GetTexture());

		// A quad wholly outside the span collapses.
		img.GetComponent<ClipSlider>().SetValues(2, 3);
		Frame();
		v = Verts(img);
		// Vertices 4 and 6 are opposite corners of the clipped quad, so equal positions mean it
		// has no size left.
		Assert.Equal(v[4].position, v[6].position);

		// The shadow takes on the graphic's alpha: half of half.
		img.color = new Color(1, 1, 1, 0.5f);
		Frame();
		// Worked: 255 × 0.5 × 0.5 = 63.75, stored as 64 in the byte colour of the shadow's first
		// vertex.
		Assert.Equal(64, Verts(img)[0].color.a);
	}

	[Theory]
	[InlineData(TextAlignModifier.TextAlignMode.AvgSpace, "abc", new float[] { -100, -5, 90 })]
	[InlineData(TextAlignModifier.TextAlignMode.AvgSpaceEdge, "abc", new float[] { -57.5f, -5, 47.5f })]
	[InlineData(TextAlignModifier.TextAlignMode.SameTabSize, "a\tbb\nccc\td", new float[] { -100, -70, -60, -100, -90, -80, -70 })]
	public void TextAlignModifierPlacesTheGlyphs(TextAlignModifier.TextAlignMode mode, string s, float[] lefts)
	{
		var text = NewText(NewCanvas(), s, 200, 40);
		Frame();
		// Only characters that are not white space produce quads, four vertices each.
		Assert.Equal(s.Count(c => !char.IsWhiteSpace(c)) * 4, text.canvasRenderer.vertexCount);
		text.gameObject.AddComponent<TextAlignModifier>().textAlignMode = mode;
		Frame();
		// Worked with 10-unit glyphs in the 200-wide rect: AvgSpace splits the free 170 into two
		// gaps of 85, giving −100, −5, 90; AvgSpaceEdge splits it into four gaps of 42.5, both
		// edges included, giving −57.5, −5, 47.5; SameTabSize starts the text after each tab at
		// the same x, −70, on both lines.
		Assert.Equal(lefts, Lefts(text));
	}

	[Fact]
	public void ArabicModifierMirrorsAlignmentAndReversesEachLine()
	{
		var text = NewText(NewCanvas(), "ab\ncde", 200, 40);
		text.gameObject.AddComponent<TextArabicModifier>();
		// Worked: in the 200-wide rect each line ends at 100, so "ab" puts a at 90 and b at 80,
		// and "cde" puts c at 90, d at 80 and e at 70.
		Frame();
		// Right aligned instead of left; in each line the first glyph goes rightmost.
		Assert.Equal(new float[] { 90, 80, 90, 80, 70 }, Lefts(text));
	}

	[Fact]
	public void RichTextDrawsEmoticonsInSizeGroupsAndLinkUnderlines()
	{
		var canvas = NewCanvas();
		var tex = new Texture2D(64, 64);
		var mgr = new Faces { face = Spr(tex, "face", 0, 32), line = Spr(tex, "line", 32, 32) };
		var text = NewText(canvas, "a#001#002#099<link id=7 text=Hi>", 400, 40);
		text.SetRichTextManager(mgr, 20, id => id == 1 ? 30 : 0);
		Frame();

		// #001 becomes two placeholder characters in a size 30 tag, #002 one in the base size 20,
		// #099 has no characters and stays text, and the link tag leaves only its text Hi.
		Assert.Equal("a<size=30>WW</size><size=20>W</size>#099Hi", text.DisplayText);
		// a # 0 9 9 H i: placeholders and tags are hidden.
		Assert.Equal(7 * 4, text.canvasRenderer.vertexCount);
		// Emoticons and underlines are drawn by a child CanvasRenderer, using the sprites'
		// texture.
		var rich = text.transform.GetChild(0).GetComponent<CanvasRenderer>();
		Assert.Same(tex, rich.GetTexture());
		var v = rich.GetVertices();
		// Three emoticon quads, then one underline quad.
		Assert.Equal(4 * 4, v.Count);
		// The two-character emoticon shows one half of its sprite in each, as squares.
		Assert.Equal(new Vector2(0, 0), v[0].uv0);
		// Worked: face covers u 0..0.5 of the texture; its first half runs to u 0.25 and, being
		// square, to v 0.25; the second half runs from 0.25 to 0.5.
		Assert.Equal(new Vector2(0.25f, 0.25f), v[2].uv0);
		Assert.Equal(new Vector2(0.5f, 0.25f), v[6].uv0);
		// Each half of the size 30 emoticon is 15 units square; the single-character size 20
		// emoticon is 10 wide.
		Assert.Equal(15, v[2].position.x - v[1].position.x);
		Assert.Equal(15, v[1].position.y - v[0].position.y);
		Assert.Equal(10, v[10].position.x - v[9].position.x);
		// The underline runs under "Hi", one unit below its glyphs, one unit thick.
		var glyphs = text.canvasRenderer.GetVertices();
		// Glyph 5 is H, and its vertex 3 is the bottom edge the underline offsets are measured
		// from.
		Assert.Equal(new[] { -110f, -110f, -90f, -90f }, v.Skip(12).Select(x => x.position.x).ToArray());
		Assert.Equal(glyphs[5 * 4 + 3].position.y - 2, v[12].position.y);
		Assert.Equal(glyphs[5 * 4 + 3].position.y - 1, v[13].position.y);

		text.text = "abc";
		Frame();
		// Text with no emoticons or links leaves the child's mesh empty.
		Assert.Equal(0, rich.vertexCount);
	}

	[Fact]
	public void AnimatedEmoticonChangesItsSpriteEachFrame()
	{
		var canvas = NewCanvas();
		var mgr = new Faces { anim0 = Spr(new Texture2D(8, 8), "a0", 0, 8), anim1 = Spr(new Texture2D(8, 8), "a1", 0, 8) };
		var text = NewText(canvas, "#005", 200, 40);
		text.SetRichTextManager(mgr, 0, null);
		Frame();
		var rich = text.transform.GetChild(0).GetComponent<CanvasRenderer>();
		Assert.Same(mgr.anim0.texture, rich.GetTexture());
		// 0.6 s passes the half second at which Faces switches sprites, so the child now draws
		// with anim1's texture.
		Frame(0.6f);
		Assert.Same(mgr.anim1.texture, rich.GetTexture());
	}

	[Fact]
	public void LinkWrappedOverTwoLinesGetsTwoUnderlines()
	{
		var text = NewText(NewCanvas(), "<link id=1 text=aa bbb>", 50, 40);
		text.SetRichTextManager(new Faces { line = Spr(new Texture2D(8, 8), "line", 0, 8) }, 0, null);
		Frame();
		Assert.Equal(5 * 4, text.canvasRenderer.vertexCount);
		var v = text.transform.GetChild(0).GetComponent<CanvasRenderer>().GetVertices();
		// Worked in the 50-wide rect: aa stays on the first line and bbb wraps; each line gets its
		// own underline, −25..−5 under the 20-wide aa and −25..5 under the 30-wide bbb.
		Assert.Equal(new[] { -25f, -25f, -5f, -5f, -25f, -25f, 5f, 5f }, v.Select(x => x.position.x).ToArray());
		// The second underline lies more than a 15-unit line lower than the first.
		Assert.True(v[4].position.y < v[0].position.y - 15);
	}

	[Theory]
	// Each tag as its type's first letter and its index, a link with its id.
	[InlineData("hi#002<link id=7 text=a b>!", "hiWa b!", "T0 F2 L3:7 T6", true)]
	[InlineData("#12x#999", "#12x#999", "T0 T4", true)]
	[InlineData("<color=red>a</color><link id=3>", "<color=red>a</color>", "T0 L20:3", true)]
	[InlineData("<link id=1 text=x", "<link id=1 text=x", "T0", true)]
	[InlineData("<b>#12</b>", "<b>#12</b>", "T0", false)]
	public void ParserSplitsTagsAndIndexesThem(string raw, string display, string tags, bool valid)
	{
		var p = new RT_Parser();
		p.Parse(new Faces(), raw, 0, null);
		Assert.Equal(display, p.DisplayText);
		// Worked from the first row: hi is text at 0, #002 becomes one W at 2, the link's text "a
		// b" starts at 3 and the trailing text at 6. A link with no text still gets a tag at the
		// display end, 20, and shows nothing; #12x#999 yields no emoticon tag.
		Assert.Equal(tags, string.Join(" ", p.TagList.Select(t => t.type.ToString()[0] + t.index.ToString() + (t.type == RT_TagType.Link ? ":" + t.link_id : ""))));
		Assert.Equal(valid, RT_Parser.HasValidTags(raw));
	}

	[Fact]
	public void VertexBuffSkipsQuadsWhoseFirstVertexIsClear()
	{
		var quad = UIVertex.simpleVert;
		var arr = new UIVertex[12];
		// Each vertex carries its index as x, so the kept ones can be read back.
		for (int i = 0; i < 12; i++) { arr[i] = quad; arr[i].position.x = i; }
		// Vertex 4 starts the second quad, so clearing its alpha drops vertices 4..7, and 8..11
		// close the gap.
		arr[4].color.a = 0;
		var buff = new VertexBuff(16);
		buff.Add(arr, true);
		Assert.Equal(new[] { 0f, 1, 2, 3, 8, 9, 10, 11 }, buff.Buff.Take(buff.Count).Select(v => v.position.x).ToArray());
		buff.ClearPlane(1);
		// ClearPlane(1) collapses quad 1 in place: all four vertices take its first vertex's
		// position, 8.
		Assert.Equal(new[] { 8f, 8, 8, 8 }, buff.Buff.Skip(4).Take(4).Select(v => v.position.x).ToArray());
	}

	static HpBarBehaviour NewBar(GameObject canvas, out Image[] images)
	{
		var bar = new GameObject("bar", typeof(RectTransform));
		bar.transform.SetParent(canvas.transform, false);
		// Four layers, each a 100 by 10 ClipSlider with an Image, in child order; Layers prints
		// them in that order.
		for (int i = 0; i < 4; i++)
			Add<ClipSlider>(bar, "layer" + i, 100, 10).gameObject.AddComponent<Image>();
		var hp = bar.AddComponent<HpBarBehaviour>();
		var tex = new Texture2D(8, 8);
		// Eight numbered sprites for the bar's units and one named a for the pending drop.
		Set(hp, "_bar_list", Enumerable.Range(0, 8).Select(i => Spr(tex, i.ToString(), 0, 8)).ToArray());
		Set(hp, "_bar_anim", Spr(tex, "a", 0, 8));
		images = bar.GetComponentsInChildren<Image>();
		return hp;
	}

	static string Layers(Image[] images)
	{
		return string.Join(" ", images.Select(img =>
		{
			var s = img.GetComponent<ClipSlider>();
			// An enabled layer prints as sprite name and clip span, such as 1:0-1; a disabled one
			// prints as -.
			return !img.enabled ? "-" : string.Format(CultureInfo.InvariantCulture, "{0}:{1:0.##}-{2:0.##}", img.sprite.name, s.left, s.right);
		}));
	}

	[Theory]
	[InlineData(3.6f, 2.3f, "1:0-1 2:0-0.3 a:0.3-1 a:0-0.6")]
	[InlineData(5.5f, 2.3f, "1:0-1 2:0-0.3 a:0-1 a:0-0.5")]
	[InlineData(3.0f, 2.5f, "1:0-1 2:0-0.5 a:0.5-1 -")]
	[InlineData(2f, 2f, "1:0-1 - - -")]
	[InlineData(0.5f, 0.5f, "- 0:0-0.5 - -")]
	[InlineData(1f, 3f, "2:0-1 - - -")]
	public void HpBarLayersWhileTheDropWaits(float from, float to, string layers)
	{
		Image[] images;
		var hp = NewBar(NewCanvas(), out images);
		// A long delay keeps the drop pending, so the layers are read while it still shows.
		hp.delay = 10;
		hp.SetValue(1, from);
		// Worked from the first row: 2.3 shows sprite 1 full underneath and sprite 2 clipped to
		// 0..0.3; the pending drop back from 3.6 shows as a from 0.3 to 1 on the third layer and 0
		// to 0.6 on the fourth. A whole value such as 2 leaves only the full unit, and a rise from
		// 1 to 3 shows no drop.
		hp.SetValue(1, to);
		Assert.Equal(layers, Layers(images));
	}

	[Fact]
	public void HpBarDropShrinksAfterTheDelay()
	{
		Image[] images;
		var hp = NewBar(NewCanvas(), out images);
		hp.SetValue(1, 2.5f);
		Frame();
		// The current unit is clipped to its half of the bar.
		Assert.Equal("1:0-1 2:0-0.5 - -", Layers(images));
		// Worked: clipping to 0..0.5 of a layer 100 wide leaves x −50..0.
		Assert.Equal(new[] { -50f, -50f, 0f, 0f }, Verts(images[1]).Select(v => v.position.x).ToArray());
		hp.SetValue(1, 1.5f);
		Frame(0.1f);
		// Right after the drop from 2.5 to 1.5, the whole drop still shows across the last two
		// layers.
		Assert.Equal("0:0-1 1:0-0.5 a:0.5-1 a:0-0.5", Layers(images));
		Frame(0.25f);
		// 0.35 s in, the drop has shrunk to 0.5..0.75 on the last layer and the third is off.
		Assert.Equal("0:0-1 1:0-0.5 - a:0.5-0.75", Layers(images));
		Frame(0.2f);
		// 0.55 s in, no drop remains.
		Assert.Equal("0:0-1 1:0-0.5 - -", Layers(images));
	}

	[Fact]
	public void ArtNumberArtTextAndAnimationsDrive()
	{
		var canvas = NewCanvas();
		var tex = new Texture2D(64, 64);
		var digits = Enumerable.Range(0, 10).Select(i => Spr(tex, "d" + i, i * 4, 4)).ToArray();
		var num = Add<ArtNumber>(canvas, "num", 10, 10);
		Set(num, "m_digit_list", digits);
		Set(num, "m_sprite_negative", Spr(tex, "minus", 60, 4));
		// −305 gives one child per character, named item_ plus the character, the sign drawn with
		// the negative sprite and each digit with its own sprite.
		num.Value = -305;
		Assert.Equal("item_- item_3 item_0 item_5", string.Join(" ", Enumerable.Range(0, 4).Select(i => num.transform.GetChild(i).name)));
		Assert.Same(digits[3], num.transform.GetChild(1).GetComponent<Image>().sprite);
		num.Value = 7;
		// A shorter value hides the extra children instead of removing them.
		Assert.Equal(new[] { true, false, false, false }, Enumerable.Range(0, 4).Select(i => num.transform.GetChild(i).gameObject.activeSelf).ToArray());

		// The manager is set on the type, so it stays in place for tests that run after this one.
		ArtText.manager = new Faces { face = Spr(tex, "one", 0, 10, 20), line = Spr(tex, "two", 10, 6, 8) };
		var art = Add<ArtText>(canvas, "art", 100, 40);
		art.text = "12";
		var raw = Add<RawImageUVAnim>(canvas, "uv", 30, 30);
		var value = NewText(canvas, "250", 100, 20);
		value.gameObject.AddComponent<TextValueUpAnim>();
		var fade = Add<Image>(canvas, "fade", 10, 10);
		fade.CrossFadeAlpha(0, 1, false);
		Frame(0.4f);
		// Side by side, centred on the rect.
		var v = Verts(art.GetComponent<SpriteList>());
		// Worked: sprite one is 10 by 20 and two is 6 by 8, 16 wide together, so centred they
		// start at −8 and 2, and each is centred vertically, starting at −10 and −4.
		Assert.Equal(new[] { -8f, 2f }, v.Where((x, i) => i % 4 == 0).Select(x => x.position.x).ToArray());
		Assert.Equal(new[] { -10f, -4f }, v.Where((x, i) => i % 4 == 0).Select(x => x.position.y).ToArray());
		// Frame 3 of a 3 by 3 sheet: first column of the middle row, rows counted from the top.
		Assert.Equal(new Vector2(0, 1f / 3), Verts(raw)[0].uv0);
		// 0.4 s in, the text shows 100 on the way to 250.
		Assert.Equal("100", value.text);
		// CrossFadeAlpha to 0 over 1 s has reached 0.6 after 0.4 s, and 0 after another 0.7 s.
		Assert.Equal(0.6f, fade.canvasRenderer.GetAlpha(), 3);
		Frame(0.7f);
		Assert.Equal("250", value.text);
		Assert.Equal(0f, fade.canvasRenderer.GetAlpha());
	}

	[Fact]
	public void ResourcesAndPropertiesRoundTrip()
	{
		var canvas = NewCanvas();
		var tex = new Texture2D(64, 64) { name = "tex" };
		Sprite a = Spr(tex, "p", 0, 8), b = Spr(tex, "q", 8, 8), c = Spr(tex, "r", 16, 8);
		var store = new Store();

		Image[] images;
		var hp = NewBar(canvas, out images);
		var num = Add<ArtNumber>(canvas, "num", 10, 10);
		Set(num, "m_digit_list", new[] { a, b, c });
		var border = Add<BorderEffect>(canvas, "border", 20, 20);
		Set(border, "m_Texture", tex);
		var button = Add<Button>(canvas, "button", 20, 20);
		button.spriteState = new SpriteState { pressedSprite = a, highlightedSprite = b, disabledSprite = c };
		// The game swaps the assets of a hidden panel, and loads them into a copy of it.
		canvas.SetActive(false);
		// The canvas is inactive here, so the true argument is needed to find the owners at all.
		var owners = canvas.GetComponentsInChildren<IResourceOwner>(true);
		// Of everything built, exactly the bar, the art number, the border and the button own
		// swappable resources.
		Assert.Equal(new HashSet<IResourceOwner> { hp, num, border, button }, owners.ToHashSet());
		foreach (IResourceOwner o in owners)
			o.ClearResource(store);
		// ClearResource hands each asset to the store as an id and empties the field.
		Assert.Null(border.mainTexture);
		Assert.Equal(new Sprite[3], new[] { button.spriteState.pressedSprite, button.spriteState.highlightedSprite, button.spriteState.disabledSprite });
		// The copy is made while the assets are cleared, so it holds ids only and must load its
		// assets from the store.
		var panel = (GameObject)Object.Instantiate(canvas);
		var copy = panel.GetComponentsInChildren<Button>(true)[0];
		foreach (IResourceOwner o in panel.GetComponentsInChildren<IResourceOwner>(true))
			o.LoadResource(store);
		Assert.Equal(new[] { a, b, c }, new[] { copy.spriteState.pressedSprite, copy.spriteState.highlightedSprite, copy.spriteState.disabledSprite });
		Assert.Contains(copy, store.asked);
		// So far only the copy has asked the store; the original loads its assets just below.
		Assert.DoesNotContain(button, store.asked);
		foreach (IResourceOwner o in owners)
			o.LoadResource(store);
		canvas.SetActive(true);
		// With the assets loaded back, the bar and the number draw again using the restored
		// sprites.
		hp.SetValue(1, 1.5f);
		num.Value = 21;
		Frame();
		Assert.Equal("0:0-1 1:0-0.5 - -", Layers(images));
		// 21 starts with the digit 2, which is the third sprite, c.
		Assert.Same(c, num.transform.GetChild(0).GetComponent<Image>().sprite);
		// The border's 16 vertices return along with its texture.
		Assert.Equal(16, border.canvasRenderer.vertexCount);

		// Each owner's settings go into a dictionary and come back on a fresh one.
		var art = Add<ArtText>(canvas, "art", 10, 10);
		art.text = "99";
		var move = Add<MoveAnim>(canvas, "move", 10, 10);
		move.offset = new Vector2(5, 6);
		var layout = Add<LayoutElement>(canvas, "layout", 10, 10);
		layout.preferredWidth = 33;
		num.state.ignoreLayout = true;
		var from = new IPropertiesOwner[] { num, art, move, layout, num.state };
		// num.state is paired with the UIState found on the new ArtNumber.
		var to = new IPropertiesOwner[] { Add<ArtNumber>(canvas, "n2", 10, 10), Add<ArtText>(canvas, "a2", 10, 10), Add<MoveAnim>(canvas, "m2", 10, 10), Add<LayoutElement>(canvas, "l2", 10, 10), null };
		to[4] = ((Component)to[0]).GetComponent<UIState>();
		// Only settings are copied, so the target needs the same digit sprites to show the value.
		Set(to[0], "m_digit_list", new[] { a, b, c });
		for (int i = 0; i < from.Length; i++)
		{
			var ht = new Dictionary<string, object>();
			from[i].SaveProperties(ht);
			to[i].LoadProperties(ht);
		}
		// The value 21 carried over and is drawn as item_2 item_1.
		Assert.Equal("item_2 item_1", string.Join(" ", Enumerable.Range(0, 2).Select(i => ((Component)to[0]).transform.GetChild(i).name)));
		Assert.Equal("99", ((ArtText)to[1]).text);
		Assert.Equal(new Vector2(5, 6), ((MoveAnim)to[2]).offset);
		Assert.Equal(33, ((LayoutElement)to[3]).preferredWidth);
		Assert.True(((UIState)to[4]).ignoreLayout);
	}

	[Fact]
	public void LayoutRunsBeforeGraphicsInOneUpdate()
	{
		var text = NewText(NewCanvas(), "abcd", 100, 40);
		// The text's width follows its minimum content width.
		text.state.useContentSize = UseContentSize.kMinWidth;
		CanvasUpdateRegistry.instance.PerformUpdate();
		// Worked: four 10-wide glyphs give a width of 40, so the first glyph starts at −20; one
		// PerformUpdate both laid out the rect and built the mesh, and no layout rebuild is left
		// open.
		Assert.Equal(40, text.rectTransform.rect.width);
		Assert.Equal(-20, Lefts(text)[0]);
		Assert.False(CanvasUpdateRegistry.IsRebuildingLayout());
	}
}
