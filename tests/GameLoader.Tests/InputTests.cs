/*
 * Drives widgets through simulated pointer input and checks clicks, broadcast events, colour,
 * sprite and scale transitions, toggle group rules, panel hooks and raycast order. Each test
 * builds a canvas with a GraphicRaycaster, places widgets by their top left corner with New or
 * Widget, then feeds presses through PlayerLoop and steps frames by hand. Events from
 * UIBehaviour.BordcastEvent are gathered only inside Broadcast, so the expected strings cover the
 * clicks and nothing from setup. The constructor resets the scene, the toggle selection history
 * and the event system before every test, since they live in static state.
 */
using System.Collections.Generic;
using System.Linq;
using mygui2;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Assert = Xunit.Assert;

public class InputTests
{
	// Broadcast events as "sender:type", from the static subscribers' side.
	readonly List<string> m_Events = new List<string>();
	/// <summary>
	/// The event system made for each test; one test reads its current selection, and another
	/// destroys it before building a panel.
	/// </summary>
	readonly EventSystem m_Es;

	public InputTests()
	{
		TestScene.Reset();
		// Saved toggle choices outlive their groups (see ToggleGroup_RestoresTheSavedChoice), so
		// they are cleared with the scene or a choice from an earlier test could come back.
		ToggleGroup.ClearSelectionHistory();
		// Pointer input reaches the widgets through this EventSystem and its
		// StandaloneInputModule.
		m_Es = new GameObject("events").AddComponent<EventSystem>();
		m_Es.gameObject.AddComponent<StandaloneInputModule>();
	}

	void Record(UIBehaviour sender, string type, UIEventData e)
	{
		// InitComp is dropped so the expected strings hold only what the input produces, not
		// widget setup.
		if (type != "InitComp")
			m_Events.Add(sender.name + ":" + type);
	}

	/// <summary>
	/// Returns the recorded events joined by commas and empties the list, so each call covers only
	/// what happened since the last one.
	/// </summary>
	string Events()
	{
		string s = string.Join(",", m_Events);
		m_Events.Clear();
		return s;
	}

	static GameObject NewCanvas(string name = "canvas")
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.AddComponent<Canvas>();
		// The GraphicRaycaster is what lets clicks hit this canvas's graphics;
		// Raycast_TakesTheFirstHitByPriority sets its priority and can_input.
		go.AddComponent<GraphicRaycaster>();
		return go;
	}

	// Placed by its top left corner in GUI coordinates, as `click X Y` takes them.
	static GameObject New(GameObject parent, string name, float x = 100, float y = 100, float w = 100, float h = 40)
	{
		var go = new GameObject(name, typeof(RectTransform));
		var rt = (RectTransform)go.transform;
		rt.SetParent(parent.transform, false);
		// With the defaults the rect spans x 100 to 200 and y 100 to 140 from the parent's top
		// left, so the default click at (150, 120) lands inside and (400, 400) lands on nothing.
		rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, x, w);
		rt.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, y, h);
		return go;
	}

	static T Widget<T>(GameObject parent, string name, float x = 100, float y = 100) where T : Component
	{
		var go = New(parent, name, x, y);
		// The Image gives the raycaster a graphic to hit on this object.
		go.AddComponent<Image>();
		return go.AddComponent<T>();
	}

	static void Click(float x = 150, float y = 120)
	{
		// One press and release at (x, y), then two 0.02 s frames; every test reads the outcome
		// only after these frames.
		PlayerLoop.Click(x, y);
		PlayerLoop.Step(0.02f);
		PlayerLoop.Step(0.02f);
	}

	void Broadcast(System.Action action)
	{
		// Removed in finally so a failing action leaves no subscriber on the static event for the
		// next test.
		UIBehaviour.BordcastEvent += Record;
		try { action(); }
		finally { UIBehaviour.BordcastEvent -= Record; }
	}

	[Theory]
	[InlineData(true, 1, "btn:Up,btn:Click")]
	[InlineData(false, 0, "btn:Up")]
	public void Click_OnButton_ClicksOnlyWhenInteractable(bool interactable, int clicks, string events)
	{
		var btn = Widget<Button>(NewCanvas(), "btn");
		btn.interactable = interactable;
		int n = 0;
		btn.onClick.AddListener(() => n++);
		// The second click at (400, 400) misses, so the string also shows that a miss adds
		// nothing; a button that is not interactable still reports Up but gets no Click.
		Broadcast(() => { Click(); Click(400, 400); });
		Assert.Equal(clicks, n);
		Assert.Equal(events, Events());
	}

	// The label over a button is what the ray hits; the press and the click go up to the button.
	[Fact]
	public void PressOnAChildGraphic_GoesToTheWidgetAboveIt()
	{
		var btn = Widget<Button>(NewCanvas(), "btn");
		// The label fills the button's whole rect at (0, 0) in the button's space, so every press
		// on the button lands on the label first.
		New(btn.gameObject, "label", 0, 0, 100, 40).AddComponent<Image>();
		int n = 0;
		btn.onClick.AddListener(() => n++);
		var pressed = new List<string>();
		System.Action<GameObject> h = go => pressed.Add(go.name);
		// The handler records the object that took each press; the miss at (400, 400) is expected
		// to add no name.
		PointerInputModule.OnPointerDownEvent += h;
		try { Click(); Click(400, 400); }
		finally { PointerInputModule.OnPointerDownEvent -= h; }
		Assert.Equal(1, n);
		Assert.Equal(new[] { "btn" }, pressed);
	}

	static string Tint(Component c)
	{
		// Only red and alpha of the renderer's tint are compared, to two decimals, e.g. 0.80/0.50
		// for the disabled state.
		Color x = c.GetComponent<CanvasRenderer>().GetColor();
		return string.Format("{0:F2}/{1:F2}", x.r, x.a);
	}

	// Pressed while down, highlighted while hovered or selected, normal once left and deselected,
	// disabled when not interactable; each fades over colors.fadeDuration.
	[Fact]
	public void ColorTint_FollowsThePointerAndInteractable()
	{
		var btn = Widget<Button>(NewCanvas(), "btn");
		var seen = new List<string>();
		PlayerLoop.MouseDown(150, 120);
		// Each change gets a 0.02 s frame to register and a 0.2 s frame that the expected values
		// treat as long enough for the fade to end.
		PlayerLoop.Step(0.02f);
		PlayerLoop.Step(0.2f);
		seen.Add(Tint(btn));
		PlayerLoop.MouseUp();
		PlayerLoop.Step(0.02f);
		PlayerLoop.Step(0.2f);
		seen.Add(Tint(btn));
		// Clicking elsewhere deselects the button, which takes it from highlighted to normal.
		Click(400, 400);
		PlayerLoop.Step(0.2f);
		seen.Add(Tint(btn));
		btn.interactable = false;
		PlayerLoop.Step(0.2f);
		seen.Add(Tint(btn));
		Assert.Equal(new[] { "0.80/1.00", "0.95/1.00", "1.00/1.00", "0.80/0.50" }, seen);
	}

	[Fact]
	public void ButtonScale_ShrinksWhilePressedAndDelaysTheClick()
	{
		var btn = Widget<Button>(NewCanvas(), "btn");
		btn.gameObject.AddComponent<ButtonScale>();
		int n = 0;
		btn.onClick.AddListener(() => n++);
		PlayerLoop.MouseDown(150, 120);
		PlayerLoop.Step(0.02f);
		PlayerLoop.Step(0.2f);
		// small1, the default style
		Assert.Equal(0.8f, btn.transform.localScale.x, 3);
		// The click waits on the scale: nothing counted after 0.02 s, then one click and full
		// scale after a further 0.2 s.
		PlayerLoop.MouseUp();
		PlayerLoop.Step(0.02f);
		Assert.Equal(0, n);
		PlayerLoop.Step(0.2f);
		Assert.Equal(1, n);
		Assert.Equal(1f, btn.transform.localScale.x, 3);
	}

	[Fact]
	public void HeldButton_RepeatsAfterTheDelayThenEveryInterval()
	{
		var btn = Widget<Button>(NewCanvas(), "btn");
		int n = 0;
		btn.onRepeat.AddListener(() => n++);
		// Held, never released. After the 0.02 s frame the steps bring the time to 0.42, 0.57,
		// 0.62 and 0.72 s: no repeat by 0.42 s, the first by 0.57 s, no more by 0.62 s and the
		// second by 0.72 s.
		PlayerLoop.MouseDown(150, 120);
		PlayerLoop.Step(0.02f);
		var counts = new List<int>();
		foreach (float dt in new[] { 0.4f, 0.15f, 0.05f, 0.1f })
		{
			PlayerLoop.Step(dt);
			counts.Add(n);
		}
		Assert.Equal(new[] { 0, 1, 1, 2 }, counts);
	}

	[Fact]
	public void Submit_ToTheClickedButton_ClicksItAgain()
	{
		var btn = Widget<Button>(NewCanvas(), "btn");
		int n = 0;
		btn.onClick.AddListener(() => n++);
		Click();
		// The click leaves the button selected, so a submit sent to the current selection reaches
		// the same button and counts a second click.
		Assert.Same(btn.gameObject, m_Es.currentSelectedGameObject);
		ExecuteEvents.Execute(m_Es.currentSelectedGameObject, new BaseEventData(m_Es), ExecuteEvents.submitHandler);
		Assert.Equal(2, n);
	}

	[Fact]
	public void SpriteState_SwapsWhilePressedAndTravelsThroughProperties()
	{
		var tex = new Texture2D(4, 4);
		Sprite own = Sprite.Create(tex, new Rect(0, 0, 4, 4), Vector2.zero), down = Sprite.Create(tex, new Rect(0, 0, 2, 2), Vector2.zero);
		var btn = Widget<Button>(NewCanvas(), "btn");
		var img = btn.GetComponent<Image>();
		img.sprite = own;
		// SpriteSwap shows spriteState.pressedSprite on the Image while pressed and gives the
		// Image its own sprite back on release.
		btn.transition = Selectable.Transition.SpriteSwap;
		var ss = btn.spriteState;
		ss.pressedSprite = down;
		btn.spriteState = ss;

		PlayerLoop.MouseDown(150, 120);
		PlayerLoop.Step(0.02f);
		Assert.Same(down, img.sprite);
		PlayerLoop.MouseUp();
		PlayerLoop.Step(0.02f);
		Assert.Same(own, img.sprite);

		var ht = new Dictionary<string, object>();
		// Nothing is saved while the Image does not override its sprite; once IsSpriteOverride is
		// set, the table carries the sprite state over to another button through LoadProperties.
		btn.SaveProperties(ht);
		Assert.Empty(ht);
		img.IsSpriteOverride = true;
		btn.SaveProperties(ht);
		var other = Widget<Button>(NewCanvas(), "other");
		other.LoadProperties(ht);
		Assert.Same(down, other.spriteState.pressedSprite);
	}

	ToggleGroup Group(GameObject parent, params string[] names)
	{
		// The group spans 1280 by 720 and toggle i sits at x 100 + 150 i, so a covers 100 to 200
		// and b 250 to 350; clicks at (300, 120) hit b.
		var g = New(parent, "group", 0, 0, 1280, 720).AddComponent<ToggleGroup>();
		for (int i = 0; i < names.Length; i++)
			Widget<Toggle>(g.gameObject, names[i], 100 + 150 * i, 100).group = g;
		return g;
	}

	static string On(ToggleGroup g)
	{
		// Names of the toggles that are on, in the group's order; empty when none is on.
		return string.Join(",", g.GetSelectedItemList().Select(t => t.name));
	}

	// The last toggle on stays on unless the group allows none; the click goes out either way.
	[Theory]
	[InlineData(false, false, "b", "b:Up,b:Click")]
	[InlineData(true, false, "", "b:Up,group:PreChange,group:Change,b:Click")]
	[InlineData(false, true, "a", "b:Up,group:PreChange,group:Change,b:Click")]
	public void ClickOnOnToggle_FollowsTheGroupRule(bool allowSwitchOff, bool multi, string on, string events)
	{
		var g = Group(NewCanvas(), "a", "b");
		g.allowSwitchOff = allowSwitchOff;
		g.allowMultiSelect = multi;
		g.GetAllToggles()[0].isOn = true;
		// a starts on; this click turns b on, which with multi-select leaves a on too. The
		// recorded click after it is the one under test: with neither switch-off nor multi-select
		// b stays on and the group sends no PreChange or Change.
		Click(300, 120);
		Assert.Equal(multi ? "a,b" : "b", On(g));
		Broadcast(() => Click(300, 120));
		Assert.Equal(on, On(g));
		Assert.Equal(events, Events());
	}

	[Theory]
	[InlineData(true, false)]
	[InlineData(false, true)]
	public void ToggleChange_StopsWhenPreChangeIsCanceledOrTheGroupIsLocked(bool cancel, bool locked)
	{
		var g = Group(NewCanvas(), "a", "b");
		g.canChange = !locked;
		// The handler sets the canceled flag of the PreChange data; the click at (150, 120)
		// targets a, and with a canceled PreChange or a locked group nothing turns on and
		// ChangeCount stays 0.
		BroadcastEventHandler h = (s, type, e) => { if (type == "PreChange") e.canceled = cancel; };
		UIBehaviour.BordcastEvent += h;
		Click();
		UIBehaviour.BordcastEvent -= h;
		Assert.Equal("", On(g));
		Assert.Equal(0, g.ChangeCount);
	}

	// A group made again at the same path gets its last choice back, by place or by name.
	[Theory]
	[InlineData(SelectionSaveMode.ByIndex, "c")]
	[InlineData(SelectionSaveMode.ByName, "b")]
	public void ToggleGroup_RestoresTheSavedChoice(SelectionSaveMode mode, string restored)
	{
		var canvas = NewCanvas();
		var g = Group(canvas, "a", "b", "c");
		g.saveMode = mode;
		// This click picks b, at index 1. The group is rebuilt in the same place as a, c, b:
		// ByIndex brings back index 1, now c, while ByName brings back b.
		Click(300, 120);
		Object.DestroyImmediate(g.gameObject);

		g = Group(canvas, "a", "c", "b");
		g.saveMode = mode;
		// Disabling and enabling again runs the rebuilt group through enable with its saveMode
		// already set.
		g.enabled = false;
		g.enabled = true;
		Assert.Equal(restored, On(g));
	}

	[Fact]
	public void ToggleSlider_SlidesToTheNewStateOverTheFade()
	{
		var t = Widget<Toggle>(NewCanvas(), "t");
		var slider = t.gameObject.AddComponent<ToggleSlider>();
		slider.size_bar = (RectTransform)New(t.gameObject, "bar").transform;
		// One frame with the toggle off leaves the bar at scale 0; after the click it is part way
		// after 0.02 s and at 1 after another 0.2 s.
		PlayerLoop.Step(0.02f);
		Assert.Equal(0f, slider.size_bar.localScale.x);
		Click();
		PlayerLoop.Step(0.02f);
		Assert.InRange(slider.size_bar.localScale.x, 0.1f, 0.9f);
		PlayerLoop.Step(0.2f);
		Assert.Equal(1f, slider.size_bar.localScale.x);
	}

	class Hooks : UIEventHandler
	{
		public readonly List<string> calls = new List<string>();
		protected override void OnHandleEvent(UIBehaviour sender, string type, UIEventData e) { }
		protected override void OnInit() { calls.Add("init"); }
		protected override void OnShow() { calls.Add("show"); }
		protected override void OnHide() { calls.Add("hide"); }
		protected override void OnTerm() { calls.Add("term"); }
		protected override void PostShow() { calls.Add("post_show"); }
	}

	[Fact]
	public void UIEventListener_RunsInitShowHideTermInOrder()
	{
		var go = New(NewCanvas(), "panel");
		var h = new Hooks();
		go.AddComponent<UIEventListener>().SetHandler(h);
		go.SetActive(false);
		go.SetActive(true);
		Object.DestroyImmediate(go);
		// Adding the listener to an active object gives init, show, post_show; hiding gives hide,
		// showing again show and post_show, and destroying gives hide then term.
		Assert.Equal("init,show,post_show,hide,show,post_show,hide,term", string.Join(",", h.calls));
	}

	class Panel : SimplePanel
	{
		public readonly List<string> got = new List<string>();
		public Panel() : base("panels/test") { }
		protected override void OnClick(string id) { got.Add("click " + id); }
		protected override void OnChange(string id) { got.Add("change " + id); }
	}

	[Fact]
	public void SimplePanel_GetsClickAndChangeFromItsWidgets()
	{
		Object.DestroyImmediate(m_Es.gameObject);
		App.skin = new GUISkin();
		UIChain.Init();
		var prefab = new GameObject("test", typeof(RectTransform));
		var rt = (RectTransform)prefab.transform;
		// Anchors 0 to 1 with zero sizeDelta stretch the prefab over its parent, so the widget
		// offsets below line up with the click coordinates.
		rt.anchorMin = Vector2.zero;
		rt.anchorMax = Vector2.one;
		rt.sizeDelta = Vector2.zero;
		Widget<Button>(prefab, "btn_ok", 100, 300);
		Group(prefab, "a", "b").name = "area_list";
		// Resources.Serve hands this prefab out for the path the Panel constructor passes.
		Resources.Serve("panels/test", prefab);

		var p = new Panel();
		p.Show();
		// (150, 320) hits btn_ok placed at (100, 300); (300, 120) hits toggle b in area_list,
		// which reports the group change before b's own click.
		Click(150, 320);
		Click(300, 120);
		Assert.Equal(new[] { "click btn_ok", "change area_list", "click b" }, p.got);
	}

	class Target : MonoBehaviour, IPointerClickHandler
	{
		/// <summary>
		/// Starts at one so a click that writes the origin can be told from no click at all.
		/// </summary>
		public Vector3 at = Vector3.one;
		public void OnPointerClick(PointerEventData e) { at = e.worldPosition; }
	}

	[Fact]
	public void Physics2DRaycaster_ClicksTheColliderUnderThePointer()
	{
		var cam = new GameObject("cam").AddComponent<Camera>();
		cam.transform.position = new Vector3(0, 0, -10);
		cam.orthographic = true;
		cam.orthographicSize = 5;
		cam.gameObject.AddComponent<Physics2DRaycaster>();
		var box = new GameObject("box");
		box.AddComponent<BoxCollider2D>();
		var target = box.AddComponent<Target>();
		// An orthographic camera 10 back from the origin faces a box collider at the origin; the
		// test expects the screen point (640, 360) to map to the world origin, so the click
		// records Vector3.zero.
		Click(640, 360);
		Assert.Equal(Vector3.zero, target.at);
	}

	// The top panel's raycaster is asked first unless it takes no input; a graphic that takes
	// rays Always covers the whole screen.
	[Fact]
	public void Raycast_TakesTheFirstHitByPriority()
	{
		GameObject top = NewCanvas("top"), below = NewCanvas("below");
		var ray = top.GetComponent<GraphicRaycaster>();
		ray.priority = 1;
		below.GetComponent<GraphicRaycaster>().priority = 2;
		Widget<Button>(below, "b");
		Widget<Button>(top, "a");
		// Both buttons use the default rect, one per canvas, top at priority 1 and below at 2; the
		// modal blocker is a 10 by 10 EmptyImage at (600, 600), away from every click.
		var blocker = New(top, "modal", 600, 600, 10, 10);
		blocker.AddComponent<EmptyImage>();
		blocker.AddComponent<Button>();

		Broadcast(() =>
		{
			// The first click goes to a; with can_input off on top it goes to b; (400, 400) hits
			// nothing; with the blocker set to Always, modal takes the click at (150, 120)
			// although its rect is elsewhere.
			Click();
			ray.can_input = false;
			Click();
			Click(400, 400);
			ray.can_input = true;
			blocker.GetComponent<EmptyImage>().raycastType = RaycastType.Always;
			Click();
		});
		Assert.Equal("a:Up,a:Click,b:Up,b:Click,modal:Up,modal:Click", Events());
	}
}
