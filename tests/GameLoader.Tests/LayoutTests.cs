/*
 * Checks layout groups, layout elements, content sizing and timed animations by building
 * RectTransform trees under a canvas and reading their rects back. Each test starts from
 * PlayerLoop.Reset in NewCanvas, sizes nodes through sizeDelta, then calls Frame, which steps the
 * loop and then performs the canvas update that rebuilds the layouts. Place turns each rect into x
 * and y from the parent's top left plus width and height, so the expected arrays can be traced
 * with plain arithmetic.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LayoutTests
{
	// A row: the fork stacks a group horizontally when IsHorz says so.
	class Row : HorizontalOrVerticalLayoutGroup
	{
		public override bool IsHorz { get { return true; } }
	}

	static GameObject NewCanvas()
	{
		PlayerLoop.Reset();
		var go = new GameObject("canvas", typeof(RectTransform));
		go.AddComponent<Canvas>();
		return go;
	}

	static GameObject Node(GameObject parent, string name, float w, float h)
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
		return go;
	}

	static T Add<T>(GameObject parent, string name, float w, float h) where T : Component
	{
		return Node(parent, name, w, h).AddComponent<T>();
	}

	/// <summary>
	/// Children are UIState nodes so keepSide and useContentSize can be set on them.
	/// </summary>
	static UIState Child(Component parent, float w, float h)
	{
		return Add<UIState>(parent.gameObject, "c", w, h);
	}

	// As App.FireLateUpdate runs it after the frame's LateUpdate.
	static void Frame(float dt = 0.05f)
	{
		PlayerLoop.Step(dt);
		CanvasUpdateRegistry.instance.PerformUpdate();
	}

	// x from the parent's left edge, y from its top edge, width, height.
	static float[] Place(Component c)
	{
		var rt = (RectTransform)c.transform;
		var p = (RectTransform)rt.parent;
		Rect r = rt.rect;
		Vector3 lp = rt.localPosition;
		// x is the child's left edge minus the parent's; y is the parent's top minus the child's,
		// as local y grows upward. E.g. a child 20 wide with a centred pivot at local x -140 in a
		// centred parent 300 wide: -140 - 10 + 150 = 0.
		return new[] { lp.x + r.xMin - p.rect.xMin, p.rect.yMax - (lp.y + r.yMax), r.width, r.height };
	}

	static void Near(float expected, float actual)
	{
		// Two decimal places, enough to take the thirds in the Native case.
		Assert.Equal(expected, actual, 2);
	}

	// Group 300 wide, no padding, spacing 5, children 20, 40, 60 wide (sum 120); the numbers of the
	// AvgCenter and AvgSpace examples in HorizontalOrVerticalLayoutGroup.
	[Theory]
	[InlineData(ChildExpandMode.Fill, 0f, 25f, 70f, 60f)]
	[InlineData(ChildExpandMode.Native, 0f, 81.667f, 183.333f, 116.667f)]
	[InlineData(ChildExpandMode.AvgCenter, -10f, 130f, 270f, 60f)]
	[InlineData(ChildExpandMode.AvgCenterEdge, 65f, 130f, 195f, 60f)]
	[InlineData(ChildExpandMode.AvgSpace, 0f, 110f, 240f, 60f)]
	[InlineData(ChildExpandMode.AvgSpaceEdge, 45f, 110f, 195f, 60f)]
	public void RowSpreadsChildrenByExpandMode(ChildExpandMode mode, float x0, float x1, float x2, float w2)
	{
		// The row holds 120 of children and two gaps of 5, leaving 170 spare; Fill leaves the
		// sizes as they are here, so the children start at 0, 25 and 70.
		var canvas = NewCanvas();
		var g = Add<Row>(canvas, "row", 300, 100);
		g.spacing = 5;
		g.childExpandMode = mode;
		var a = Child(g, 20, 30);
		var b = Child(g, 40, 30);
		var c = Child(g, 60, 30);
		Frame();
		// AvgCenter puts the centres at 0, 150 and 300, so a starts at -10; AvgCenterEdge at 75,
		// 150 and 225. AvgSpace splits 180 into two inner gaps of 90; AvgSpaceEdge into four of
		// 45, the outer ones included.
		Near(x0, Place(a)[0]);
		// Native shares the 170 evenly, 56.667 each: a is 76.667 wide, b starts at 81.667 and is
		// 96.667, c starts at 183.333 and is 116.667, ending at 300.
		Near(x1, Place(b)[0]);
		Near(x2, Place(c)[0]);
		Near(w2, Place(c)[2]);
		// Every mode is expected to leave c against the row's top edge.
		Near(0, Place(c)[1]);
	}

	[Fact]
	public void RowCentresALoneChild()
	{
		var g = Add<Row>(NewCanvas(), "row", 300, 100);
		g.childExpandMode = ChildExpandMode.AvgCenter;
		var a = Child(g, 60, 30);
		Frame();
		// (300 - 60) / 2 = 120.
		Near(120, Place(a)[0]);
	}

	[Fact]
	public void ColumnKeepsSidesAndAlignsByPadding()
	{
		var canvas = NewCanvas();
		var g = Add<VerticalLayoutGroup>(canvas, "col", 200, 300);
		g.padding.left = g.padding.right = g.padding.top = g.padding.bottom = 10;
		g.childAlignment = TextAnchor.LowerCenter;
		var full = Child(g, 50, 20);
		full.keepSide = KeepSide.FullSize;
		var mid = Child(g, 60, 20);
		var free = Child(g, 60, 20);
		free.keepSide = KeepSide.FreePos;
		((RectTransform)free.transform).anchoredPosition = new Vector2(33, 0);
		Frame();

		// Padding 10 leaves an inner 180 by 280. LowerCenter stacks the three 20 high children
		// against the bottom padding at y 230, 250 and 270; FullSize takes the inner width 180
		// from x 10, mid is centred at (200 - 60) / 2 = 70, and FreePos adds its anchoredPosition
		// x of 33 to that centred place.
		Assert.Equal(new[] { 10f, 230f, 180f, 20f }, Place(full));
		Assert.Equal(new[] { 70f, 250f, 60f, 20f }, Place(mid));
		Near(33 + 70, Place(free)[0]);
		Near(270, Place(free)[1]);

		// A side set before the object was ever enabled holds once it is.
		var late = new GameObject("late", typeof(RectTransform));
		late.SetActive(false);
		// keepSide is set while the object is inactive and has no parent; the width 180 after
		// enabling shows the side held.
		late.AddComponent<UIState>().keepSide = KeepSide.FullSize;
		late.transform.SetParent(g.transform, false);
		late.SetActive(true);
		Frame();
		Assert.Equal(180f, Place(late.transform)[2]);
	}

	// The example in CalcAlongAxis and SetChildrenAlongAxis: padding 10, spacing 5, best sizes 30
	// and 40 give 85; at 200 wide each flexible unit gets 57.5.
	[Fact]
	public void FillSharesSpareRoomByFlexible()
	{
		var canvas = NewCanvas();
		var g = Add<Row>(canvas, "row", 200, 50);
		g.padding.left = g.padding.right = 5;
		g.spacing = 5;
		var a = Add<LayoutElement>(g.gameObject, "a", 10, 10);
		a.minWidth = 30;
		a.flexibleWidth = 1;
		var b = Add<LayoutElement>(g.gameObject, "b", 10, 10);
		b.minWidth = 40;
		b.flexibleWidth = 1;
		Frame();

		Near(5, Place(a)[0]);
		// a is 30 + 57.5 = 87.5 wide from x 5; b starts at 5 + 87.5 + 5 = 97.5 and is 40 + 57.5 =
		// 97.5 wide, ending at 195 before the right padding of 5.
		Near(87.5f, Place(a)[2]);
		Near(97.5f, Place(b)[0]);
		Near(97.5f, Place(b)[2]);
	}

	// LayoutElement's example: 50 with min 80 gives 80, a preferred 100 wins over min and max.
	[Theory]
	[InlineData(80f, -1f, -1f, 80f)]
	[InlineData(80f, 60f, 100f, 100f)]
	[InlineData(-1f, 40f, -1f, 40f)]
	[InlineData(-1f, 60f, -1f, 50f)]
	public void ElementLimitsChildSize(float min, float max, float preferred, float expected)
	{
		var canvas = NewCanvas();
		var g = Add<Row>(canvas, "row", 300, 50);
		var e = Add<LayoutElement>(g.gameObject, "e", 50, 20);
		// A value of -1 leaves that limit unset: with a max alone, 40 cuts the 50 down to 40,
		// while 60 leaves the 50 as it is.
		e.minWidth = min;
		e.maxWidth = max;
		e.preferredWidth = preferred;
		Frame();
		Near(expected, Place(e)[2]);
	}

	[Fact]
	public void ContentSizeFromGroupParentAndChild()
	{
		var canvas = NewCanvas();
		var g = Add<VerticalLayoutGroup>(canvas, "col", 200, 10);
		g.padding.left = g.padding.right = g.padding.top = g.padding.bottom = 10;
		g.spacing = 2;
		g.state.useContentSize = UseContentSize.kMinHeight;
		var a = Child(g, 40, 10);
		var b = Child(g, 50, 20);
		b.useContentSize = UseContentSize.kMinWidth | UseContentSize.kParentPadding;
		var u = Add<UseChildSize>(g.gameObject, "u", 5, 5);
		u.state.useContentSize = UseContentSize.kMinWidth | UseContentSize.kMinHeight;
		var inner = Add<LayoutElement>(u.gameObject, "inner", 10, 10);
		inner.preferredWidth = 30;
		inner.preferredHeight = 40;
		// kMinHeight makes the column take its content height, 10 + 10 + 2 + 20 + 2 + 40 + 10 =
		// 94, while its width stays 200; kMinWidth with kParentPadding gives b the inner width 200
		// - 20 = 180, and u takes the preferred 30 by 40 of its LayoutElement child.
		Frame();

		Near(200, Place(g)[2]);
		Near(10 + 10 + 2 + 20 + 2 + 40 + 10, Place(g)[3]);
		Assert.Equal(new[] { 10f, 10f, 40f, 10f }, Place(a));
		Assert.Equal(new[] { 10f, 22f, 180f, 20f }, Place(b));
		Assert.Equal(new[] { 30f, 40f }, new[] { Place(u)[2], Place(u)[3] });
		Assert.Equal(new[] { 30f, 40f }, new[] { Place(inner)[2], Place(inner)[3] });
	}

	[Fact]
	public void TableGivesColumnsTheWidestCell()
	{
		var canvas = NewCanvas();
		var t = Add<VerticalLayoutGroup>(canvas, "table", 300, 100);
		// TableLayoutGroup on the column lines up the cells of its rows into shared columns.
		t.gameObject.AddComponent<TableLayoutGroup>();
		var cells = new UIState[2, 2];
		float[,] widths = { { 30, 50 }, { 40, 20 } };
		for (int y = 0; y < 2; y++)
		{
			var row = Add<Row>(t.gameObject, "row", 10, 20);
			// kMinWidth lets each row take the width of its cells, 40 + 50 = 90 once the columns
			// are set.
			row.state.useContentSize = UseContentSize.kMinWidth;
			for (int x = 0; x < 2; x++)
			{
				cells[y, x] = Child(row, widths[y, x], 20);
			}
		}
		Frame();

		for (int y = 0; y < 2; y++)
		{
			// Each column is as wide as its widest cell, max(30, 40) = 40 and max(50, 20) = 50, so
			// the second cell starts at 40 in both rows.
			Assert.Equal(new[] { 0f, 40f }, new[] { Place(cells[y, 0])[0], Place(cells[y, 0])[2] });
			Assert.Equal(new[] { 40f, 50f }, new[] { Place(cells[y, 1])[0], Place(cells[y, 1])[2] });
			Near(90, Place(cells[y, 0].transform.parent)[2]);
		}

		// Past 32 rows and 32 cells a row.
		var big = Add<VerticalLayoutGroup>(canvas, "big", 300, 100);
		big.gameObject.AddComponent<TableLayoutGroup>();
		UIState first = null, last = null;
		for (int y = 0; y < 33; y++)
		{
			var row = Add<Row>(big.gameObject, "row", 10, 20);
			for (int x = 0; x < (y == 32 ? 33 : 1); x++)
				last = Child(row, 10 + y, 20);
			first = first ?? last;
		}
		Frame();
		// Row 32's 42 is the widest first cell, so the first row's cell widens to 42, and the last
		// row's 33rd cell starts after 32 columns of 42.
		Near(42, Place(first)[2]);
		Near(32 * 42, Place(last)[0]);
	}

	[Fact]
	public void ListLinesFlyInAndOutThenDestroy()
	{
		var canvas = NewCanvas();
		var anim = Add<ListSlideAnim>(canvas, "list", 200, 100);
		// The left padding of 7 is where each line comes to rest.
		anim.GetComponent<List>().GetRawPadding().left = 7;
		Child(anim, 200, 10);
		var l1 = Child(anim, 100, 20);
		var l2 = Child(anim, 100, 20);
		Frame();

		anim.StartFlyIn(0);
		// Right after StartFlyIn(0) the first line sits 20 right of its rest and the second is
		// fully transparent.
		Near(7 + 20, Place(l1)[0]);
		Assert.Equal(0f, l2.GetComponent<CanvasGroup>().alpha);
		// 0.1 s of 0.06 + 0.1: the first line has arrived, the second is 0.6 of its way out.
		Frame(0.1f);
		Near(7, Place(l1)[0]);
		Near(7 + 12, Place(l2)[0]);
		// A further 0.1 s brings the second line to rest and to full alpha.
		Frame(0.1f);
		Near(7, Place(l2)[0]);
		Near(1, l2.GetComponent<CanvasGroup>().alpha);

		var go = anim.gameObject;
		anim.StartFlyOut(true);
		Frame(0.2f);
		// UnityEngine.Object's equality reports a destroyed object as null, so this checks that
		// StartFlyOut(true) destroyed the list within 0.2 s.
		Assert.True(go == null);
	}

	[Fact]
	public void MoveAnimStaggersChildren()
	{
		var canvas = NewCanvas();
		var p = Node(canvas, "p", 100, 100);
		// p stays inactive until the MoveAnim and both children exist; the animation is measured
		// from activation.
		p.SetActive(false);
		var m = p.AddComponent<MoveAnim>();
		m.child_anim = true;
		m.child_wait = 0.1f;
		m.offset = new Vector2(100, 0);
		var a = Add<CanvasGroup>(p, "a", 10, 10);
		var b = Add<CanvasGroup>(p, "b", 10, 10);
		p.SetActive(true);
		Frame(0.1f);

		// After 0.1 s a is halfway from offset 100 to 0 and half faded in, while b, held back by
		// child_wait, has not moved; 0.2 s later b is in place and opaque.
		Near(50, ((RectTransform)a.transform).anchoredPosition.x);
		Near(0.5f, a.alpha);
		Near(100, ((RectTransform)b.transform).anchoredPosition.x);
		Near(0, b.alpha);
		Frame(0.2f);
		Near(0, ((RectTransform)b.transform).anchoredPosition.x);
		Near(1, b.alpha);
	}

	[Fact]
	public void TimedAnimsFollowTheClock()
	{
		var canvas = NewCanvas();
		var v = new ValueAnim();
		// 0 to 100 over 2 s gives 25 after 0.5 s.
		v.Start(0, 100, 2, false);
		var pulse = Add<CanvasGroup>(canvas, "pulse", 10, 10);
		// With a 2 s half circle, 0.5 s is 45 degrees of the sine, about 0.707 alpha.
		pulse.gameObject.AddComponent<AlphaChangeAnim>().HalfCircleSec = 2;
		var spin = Add<RotateAnim>(canvas, "spin", 10, 10);
		var fade = Add<CanvasGroupAlpha>(canvas, "fade", 10, 10);
		fade.PlayEffect(false, true, 4);
		Frame(0.5f);

		Near(25, v.Update());
		Assert.True(v.IsPlaying);
		Near(Mathf.Sin(45 * Mathf.Deg2Rad), pulse.alpha);
		// 315 is -45 degrees, as localEulerAngles reports angles from 0 to 360.
		Near(315, spin.transform.localEulerAngles.z);
		// The fade is at alpha 0 after 0.5 s yet the object stays active until the 2 s mark.
		Near(0, fade.GetComponent<CanvasGroup>().alpha);
		Assert.True(fade.gameObject.activeSelf);
		Frame(1.5f);
		Near(100, v.Update());
		Assert.False(v.IsPlaying);
		Assert.False(fade.gameObject.activeSelf);
		// PlayEffect(true, false) shows it at once, active and at alpha 1.
		fade.PlayEffect(true, false);
		Assert.True(fade.gameObject.activeSelf);
		Near(1, fade.GetComponent<CanvasGroup>().alpha);
	}

	// A resize from outside marks the root again; the sizes a rebuild sets itself do not.
	[Fact]
	public void DirtyOnlyOutsideRebuild()
	{
		var canvas = NewCanvas();
		var g = Add<Row>(canvas, "row", 10, 30);
		g.state.useContentSize = UseContentSize.kMinWidth;
		Child(g, 40, 10);
		Frame();
		// The row is 10 wide but kMinWidth sizes it to its 40 wide child, and that resize by the
		// rebuild leaves IsLayoutDirty false.
		Near(40, Place(g)[2]);
		Assert.False(g.state.IsLayoutDirty);

		((RectTransform)g.transform).sizeDelta = new Vector2(99, 30);
		Assert.True(g.state.IsLayoutDirty);
		// The outside width of 99 marked it dirty; PerformUpdate alone, with no frame, brings it
		// back to 40.
		CanvasUpdateRegistry.instance.PerformUpdate();
		Near(40, Place(g)[2]);
	}

	// Ignored at run time: the row closes ranks, the child keeps its rect and lays out its own.
	[Fact]
	public void IgnoredChildBecomesItsOwnRoot()
	{
		var canvas = NewCanvas();
		var g = Add<Row>(canvas, "row", 300, 50);
		Child(g, 20, 10);
		var skip = Add<Row>(g.gameObject, "skip", 80, 40);
		var inner = Child(skip, 10, 10);
		var b = Child(g, 30, 10);
		Frame();
		// Children 20, 80 and 30 wide with no spacing put b at 100.
		Near(100, Place(b)[0]);

		skip.state.ignoreLayout = true;
		skip.childAlignment = TextAnchor.UpperRight;
		Frame();
		// Ignored, skip leaves the flow: b moves to 20, skip keeps its rect at x 20, and its own
		// UpperRight alignment puts inner at 80 - 10 = 70.
		Near(20, Place(b)[0]);
		Near(20, Place(skip)[0]);
		Near(70, Place(inner)[0]);
		Assert.Same(skip.state, skip.state.layoutRoot);
	}

	// RebuildSelfLayout lays out a panel whose canvas is off, without waiting for a frame.
	[Fact]
	public void RebuildSelfLayoutWithoutFrame()
	{
		var canvas = NewCanvas();
		canvas.GetComponent<Canvas>().enabled = false;
		var g = Add<VerticalLayoutGroup>(canvas, "col", 100, 100);
		g.padding.top = 6;
		var a = Child(g, 20, 10);
		var b = Child(g, 20, 10);
		// The canvas is disabled so no frame would lay it out; the call does it at once: top
		// padding 6 puts a at 6 and b below a's 10 height at 16.
		g.RebuildSelfLayout(false);
		Near(6, Place(a)[1]);
		Near(16, Place(b)[1]);
	}
}
