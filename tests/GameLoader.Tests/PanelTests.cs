/*
 * Tests UIChain, the static chain of shown panels: each test builds bare IPanel objects, registers
 * them with CreatePanelInfo and ShowPanel, then checks their order, depth planes, alpha and input,
 * back handling and forwarded clicks. SimplePanel's life cycle and EarthBehaviour's turning are
 * checked here too. The constructor resets the scene and runs UIChain.Init before every test, so
 * no panel carries over from one test to the next.
 */
using System.Collections.Generic;
using System.Linq;
using mygui2;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;

public class PanelTests
{
	// A panel as a caller of UIChain makes one.
	class Panel : IPanel
	{
		/// <summary>
		/// Records callbacks in the order they arrive, so tests can check which panels were told of
		/// a click or a back press.
		/// </summary>
		public readonly List<string> calls = new List<string>();
		public PanelInfo info { get; set; }
		public int depth { get; set; }
		/// <summary>
		/// Thickness 1 and both alphas at 1 by default, so a panel given no settings is a plain,
		/// fully shown one.
		/// </summary>
		public int thickness { get; set; } = 1;
		public bool ignore_hide_ui { get; set; }
		public bool mouseEnabled { get; set; } = true;
		public ShowMode showMode { get; set; }
		public HideFlag hideFlag { get; set; }
		public float hideAlpha { get; set; } = 1f;
		public float selfAlpha { get; set; } = 1f;
		/// <summary>
		/// The answer OnPressBack gives, whether this panel took the back press.
		/// </summary>
		public bool back;
		public void OnClickBelow(string btn_id) { calls.Add("below " + btn_id); }
		public bool OnPressBack() { calls.Add("back"); return back; }
	}

	public PanelTests()
	{
		TestScene.Reset();
		App.skin = new GUISkin();
		UIChain.Init();
	}

	static Panel Show(string name, int depth, int thickness = 1, HideFlag flag = HideFlag.None, ShowMode mode = ShowMode.Normal)
	{
		var p = new Panel { depth = depth, thickness = thickness, hideFlag = flag, showMode = mode };
		// The info is made and stored on the panel before ShowPanel, since the assertions read it
		// through p.info.
		p.info = UIChain.CreatePanelInfo(name, p);
		UIChain.ShowPanel(p.info);
		return p;
	}

	[Fact]
	public void ShowPanel_OrdersByDepthFromTheFront()
	{
		Panel low = Show("low", 10, 2), high = Show("high", 30), mid = Show("mid", 20, 3);
		// PanelList runs from back to front by depth, whatever order the panels were shown in.
		Assert.Equal(new IPanel[] { low, mid, high }, UIChain.PanelList.Select(v => v.panel));
		// plane distances grow from the front panel backwards by thickness * 100
		Assert.Equal(new[] { 600f, 400f, 100f }, UIChain.PanelList.Select(v => v.canvas.planeDistance));
		// Worked: the front panel, high, sits at 1 × 100 = 100; mid adds 3 × 100 to reach 400; low
		// adds 2 × 100 to reach 600, and its rect is pushed back to the same z.
		Assert.Equal(600f, low.info.rt.localPosition.z);
		// Ray priority counts down toward the front, and the canvases under PanelRoot follow the
		// same order as the list.
		Assert.Equal(new[] { 3, 2, 1 }, UIChain.PanelList.Select(v => v.ray.priority));
		Assert.Equal(new[] { "low canvas", "mid canvas", "high canvas" },
			Enumerable.Range(0, 3).Select(i => UIChain.PanelRoot.GetChild(i).name));
	}

	[Fact]
	public void ShowPanel_PutsALaterPanelOfEqualDepthInFront()
	{
		Panel a = Show("a", 10), b = Show("b", 10), c = Show("c", 5);
		// c goes to the back for its lower depth; of two equal depths the later shown, b, stands
		// in front.
		Assert.Equal(new IPanel[] { c, a, b }, UIChain.PanelList.Select(v => v.panel));
		// UpdateOrder places a again as if it had just been shown, so it moves in front of b.
		UIChain.UpdateOrder(a.info);
		Assert.Equal(new IPanel[] { b, a }, UIChain.PanelList.Skip(1).Select(v => v.panel));
	}

	[Fact]
	public void UpdateAlpha_HideUIFadesThePanelsBelowButNotThoseThatIgnoreIt()
	{
		Panel bottom = Show("bottom", 1), ignore = Show("ignore", 2);
		ignore.ignore_hide_ui = true;
		Panel top = Show("top", 3, flag: HideFlag.HideUI);
		top.hideAlpha = 0.25f;
		top.selfAlpha = 0.5f;
		UIChain.UpdateAlpha();
		// Worked: the HideUI panel's hideAlpha 0.25 fades the panel below it to 1 − 0.25 = 0.75;
		// the panel marked ignore_hide_ui stays at 1, and top itself takes its selfAlpha 0.5.
		Assert.Equal(0.75f, bottom.info.group.alpha, 3);
		Assert.Equal(1f, ignore.info.group.alpha);
		Assert.Equal(0.5f, top.info.group.alpha);
		// half shown: takes rays but no input
		Assert.True(top.info.ray.enabled);
		Assert.False(top.info.ray.can_input);

		top.hideAlpha = 1f;
		top.selfAlpha = 1f;
		UIChain.UpdateAlpha();
		// At hideAlpha 1 the panel below is faded to 0 and its canvas is switched off, while the
		// ignoring panel keeps its canvas.
		Assert.Equal(0f, bottom.info.group.alpha);
		Assert.False(bottom.info.canvas.enabled);
		Assert.True(ignore.info.canvas.enabled);
		Assert.True(top.info.ray.can_input);
	}

	[Theory]
	[InlineData(HideFlag.HideScene, 1f, false, true)]
	[InlineData(HideFlag.HideScene, 0.5f, false, false)]
	[InlineData(HideFlag.HideScene, 1f, true, false)]
	[InlineData(HideFlag.HideScene | HideFlag.HideScene_IgnoreUpPanels, 1f, true, true)]
	public void UpdateAlpha_HidesTheSceneUnderAFullyShownPanel(HideFlag flag, float hide_alpha, bool covered, bool hidden)
	{
		// Rows: a fully shown HideScene panel hides the scene; a hideAlpha of 0.5 does not; a half
		// shown HideUI panel above it prevents it unless HideScene_IgnoreUpPanels is also set.
		Panel p = Show("scene", 1, flag: flag);
		p.hideAlpha = hide_alpha;
		p.selfAlpha = 0f;
		if (covered)
		{
			Panel top = Show("cover", 2, flag: HideFlag.HideUI);
			top.hideAlpha = 0.5f;
		}
		// Turning HideUI on and off before the handler is added means the counter below only sees
		// changes made by this UpdateAlpha.
		UIChain.HideUI = true;
		UIChain.HideUI = false;
		int changes = 0;
		System.Action count = () => changes++;
		UIChain.HideSceneChangeEvent += count;
		try
		{
			p.selfAlpha = 1f;
			UIChain.UpdateAlpha();
			Assert.Equal(hidden, UIChain.HideScene);
			// The event fires once when the scene becomes hidden and not at all when it stays
			// shown.
			Assert.Equal(hidden ? 1 : 0, changes);

			// While HideUI is on, HideScene reads false and the root camera is off, whatever the
			// panels say.
			UIChain.HideUI = true;
			Assert.False(UIChain.HideScene);
			Assert.False(UIChain.RootCamera.enabled);
			UIChain.HideUI = false;
		}
		finally
		{
			UIChain.HideSceneChangeEvent -= count;
		}
	}

	[Fact]
	public void OnPressBack_GoesToTheTopModalPanel()
	{
		// The effect panel lies above the modal one, yet the back press goes to the modal panel
		// and the effect panel hears nothing.
		Panel modal = Show("modal", 1, mode: ShowMode.Modal);
		Panel effect = Show("effect", 2, mode: ShowMode.Effect);
		modal.back = true;
		Assert.True(UIChain.OnPressBack());
		Assert.Equal(new[] { "back" }, modal.calls);
		Assert.Empty(effect.calls);
		// FindTopOnlyActive passes over the effect panel the same way.
		Assert.Same(modal, UIChain.FindTopOnlyActive());
	}

	[Fact]
	public void IsTopActive_TellsWhyAPanelIsNot()
	{
		Panel p = Show("p", 1), top = Show("top", 2);
		Assert.True(UIChain.IsTopActive(p));
		// IsTopActive_ret keeps a code for the last answer: 0 yes, 1 null, 2 a panel never shown,
		// 5 under a HideUI panel before UpdateAlpha, 4 after it, 3 a hidden panel.
		Assert.Equal(0, UIChain.IsTopActive_ret);

		var cases = new (IPanel panel, int ret)[] { (null, 1), (new Panel(), 2) };
		foreach (var c in cases)
		{
			Assert.False(UIChain.IsTopActive(c.panel));
			Assert.Equal(c.ret, UIChain.IsTopActive_ret);
		}

		top.hideFlag = HideFlag.HideUI;
		Assert.False(UIChain.IsTopActive(p));
		Assert.Equal(5, UIChain.IsTopActive_ret);

		UIChain.UpdateAlpha();
		Assert.False(UIChain.IsTopActive(p));
		Assert.Equal(4, UIChain.IsTopActive_ret);

		UIChain.HidePanel(top.info, true);
		Assert.False(UIChain.IsTopActive(top));
		Assert.Equal(3, UIChain.IsTopActive_ret);
	}

	[Fact]
	public void PointerDown_OnALowerPanelReachesThePanelsAbove()
	{
		Panel low = Show("low", 1), mid = Show("mid", 2), high = Show("high", 3);
		var btn = new GameObject("btn_go", typeof(RectTransform));
		var rt = (RectTransform)btn.transform;
		rt.SetParent(low.info.rt, false);
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
		btn.AddComponent<Image>();
		btn.AddComponent<Button>();

		// The click lands on the button in the lowest panel; two frames later each panel above it
		// has been told the button object's name through OnClickBelow, and the panel that owns it
		// has not.
		PlayerLoop.Click(100, 100);
		PlayerLoop.Step(0.02f);
		PlayerLoop.Step(0.02f);
		Assert.Empty(low.calls);
		Assert.Equal(new[] { "below btn_go" }, mid.calls);
		Assert.Equal(new[] { "below btn_go" }, high.calls);
	}

	[Fact]
	public void InitMouseEnabled_ModalPanelsTakeRaysEverywhere()
	{
		var modal = new GameObject("modal", typeof(RectTransform));
		// ModalEffect gives the object a Graphic that takes rays everywhere and a Button without
		// transition; Normal then puts the raycast type back to Default.
		UIChain.InitMouseEnabled(modal, ShowMode.ModalEffect);
		Assert.Equal(RaycastType.Always, modal.GetComponent<Graphic>().raycastType);
		Assert.Equal(Selectable.Transition.None, modal.GetComponent<Button>().transition);

		UIChain.InitMouseEnabled(modal, ShowMode.Normal);
		Assert.Equal(RaycastType.Default, modal.GetComponent<Graphic>().raycastType);
	}

	class Simple : SimplePanel
	{
		public readonly List<string> calls = new List<string>();
		/// <summary>
		/// Built from the prefab at panels/simple and placed at depth 50.
		/// </summary>
		public Simple() : base("panels/simple") { _depth = 50; }
		protected override void OnInit() { calls.Add("init " + gameObject.name); }
		protected override void OnShow() { calls.Add("show"); }
		protected override void OnHide() { calls.Add("hide"); }
		protected override void OnTerm() { calls.Add("term"); }
	}

	[Fact]
	public void SimplePanel_ShowsItsPrefabInTheChainAndHideEndsIt()
	{
		// Serves the prefab under the path Simple passes to its base.
		Resources.Serve("panels/simple", new GameObject("simple", typeof(RectTransform)));
		var p = new Simple();
		p.Show();
		PlayerLoop.Step(0.02f);
		// One frame after Show, OnInit has run on an instance named ui_ plus the prefab's name,
		// then OnShow, and the panel is the only one in the chain.
		Assert.Equal(new[] { "init ui_simple", "show" }, p.calls);
		Assert.Same(p, UIChain.PanelList.Single().panel);
		Assert.Equal("ui_simple", UIChain.PanelList[0].rt.GetChild(0).name);

		p.Hide();
		PlayerLoop.Step(0.02f);
		// Hide ends the panel within one frame: OnHide then OnTerm, and the chain is empty.
		Assert.Equal(new[] { "init ui_simple", "show", "hide", "term" }, p.calls);
		Assert.Empty(UIChain.PanelList);
		Assert.False(p.IsShow);
	}

	[Fact]
	public void EarthBehaviour_TurnsToMoveEarthsAnglesAndMovesTheCamera()
	{
		var go = new GameObject("earth");
		var earth = go.AddComponent<EarthBehaviour>();
		earth.rotate_x = new GameObject("x").transform;
		earth.rotate_y = new GameObject("y").transform;
		// Starting y at 350 makes the turn to 20 wrap past 0.
		earth.rotate_y.localEulerAngles = new Vector3(0, 350, 0);
		earth.camera = go.AddComponent<Animator>();
		// One step before MoveEarth so the behaviour has run once before it gets its targets.
		PlayerLoop.Step(0.02f);
		earth.MoveEarth(30, 20);
		earth.MoveCamera(EarthBehaviour.CameraState.Go);
		for (int i = 0; i < 5; i++)
		{
			PlayerLoop.Step(0.02f);
		}
		float y = earth.rotate_y.localEulerAngles.y;
		// from 350 to 20 the short way, across 0
		Assert.True(y > 350f || y < 20f, "y " + y);
		for (int i = 0; i < 200; i++)
		{
			PlayerLoop.Step(0.02f);
		}
		Assert.Equal(30f, earth.rotate_x.localEulerAngles.x, 1);
		Assert.Equal(20f, earth.rotate_y.localEulerAngles.y, 1);
		// After the Go move the camera animator's state integer is 2.
		Assert.Equal(2, earth.camera.GetInteger("state"));
	}
}
