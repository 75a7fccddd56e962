/*
 * Keeps per-node UI state beside a RectTransform. It caches the node's canvas, mask, layout group,
 * calculator, element and graphic as they are handed in through the Set methods. Values taken from
 * ancestors (parent state, first canvas, mask depth, layout root) are computed lazily, and Reset
 * clears them when the parent changes. Dirty nodes go into static layout and graphic rebuild
 * lists. Duplicates are kept out by comparing a per-node counter with a static generation counter,
 * which advances each time a list is taken. A layout root rebuilds each axis in two steps:
 * CalculateLayout fills best and flexible sizes bottom-up, then SetLayout applies them top-down
 * through the layout groups.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	[RequireComponent (typeof(RectTransform))]
	[DisallowMultipleComponent]
	[ExecuteInEditMode]
	public class UIState : MonoBehaviour, IPropertiesOwner
	{
		[NonSerialized]
		public object data;
		[NonSerialized]
		public object tips;
		[NonSerialized]
		public string creator;
		[NonSerialized]
		public string proto_id;
		public static int TraceCreate;
		[NonSerialized]
		public bool is_debug;
		[SerializeField]
		bool m_IgnoreLayout = false;
		[SerializeField]
		UseContentSize m_UseContentSize;
		[SerializeField]
		KeepSide
			m_KeepSide;
		[NonSerialized]
		bool _has_init;
		[NonSerialized]
		bool _enabled;
		[NonSerialized]
		Transform _transform;
		[NonSerialized]
		RectTransform _rect_transform;

		/// <summary>
		/// Behaviours registered through AddBehaviour, which receive the parent-change callbacks.
		/// The list is created in CheckInit, so it is null before then.
		/// </summary>
		[NonSerialized]
		List<UIBehaviour> _bhv_list;
		/// <summary>
		/// Starts true so the first read of parent performs the lookup.
		/// </summary>
		[NonSerialized]
		bool _parent_dirty = true;

		[NonSerialized]
		Canvas _canvas;
		[NonSerialized]
		Mask _mask;
		[NonSerialized]
		LayoutGroup _group;
		[NonSerialized]
		LayoutCalculate _calculate;
		[NonSerialized]
		LayoutElement _element;
		[NonSerialized]
		Graphic _graphic;

		[NonSerialized]
		UIState _parent;
		[NonSerialized]
		Canvas _first_canvas;
		/// <summary>
		/// -1 means not yet computed; a real depth is 0 or more.
		/// </summary>
		[NonSerialized]
		int _mask_depth_for_child = -1;
		[NonSerialized]
		UIState _layout_root;
		[NonSerialized]
		bool _is_layout_root;
		/// <summary>
		/// Equals s_layout_rebuild_count while this node counts as layout-dirty in the current
		/// generation.
		/// </summary>
		[NonSerialized]
		int _layout_rebuild_count; // 避免重新更新
		[NonSerialized]
		int _graphic_rebuild_count;
		[NonSerialized]
		List<UIState> _children_layout; // 当前节点的layout子节点列表
		[NonSerialized]
		int _children_layout_count; // layout树的版本号，机制以避免经常重新生成

		[NonSerialized]
		Vector2 _best_size;
		[NonSerialized]
		Vector2 _flexible_size;
		[NonSerialized]
		List<GameObject> _tmp_go_list;

		/// <summary>
		/// These are shared by every instance. The counters start at 1, so a new node's counter of
		/// 0 never matches and the node does not read as dirty.
		/// </summary>
		static List<UIState> s_layout_rebuild_list = new List<UIState>();
		static List<UIState> s_graphic_rebuild_list = new List<UIState>();
		/// <summary>
		/// Both Get methods swap this list with the pending one. The list returned by one call
		/// therefore becomes the pending list and is cleared by the next call to either method, so
		/// callers must finish with it first.
		/// </summary>
		static List<UIState> s_ret_list = new List<UIState>();
		static int s_layout_rebuild_count = 1;
		static int s_children_layout_count = 1;
		static int s_graphic_rebuild_count = 1;

		[Conditional("UNITY_EDITOR")]
		public void Trace(string fmt, params object[] args)
		{
			if (!is_debug)
			{
				return;
			}
			string msg = string.Format(fmt, args);
			Log.LogInfo("UIState, fc:{0}, name:{1}, msg:{2}, stack:{3}", Time.frameCount, name, msg, MyExpception.GetFramesDesc(1, 20));
		}

		public bool ignoreLayout
		{
			get
			{ return m_IgnoreLayout; }
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_IgnoreLayout, value) && _has_init)
				{
					// 布局根节点会变: 原来的根和新的根都要重新计算
					layoutRoot.SetLayoutDirtySelf();
					// Clearing the cached root makes layoutRoot recompute it under the new
					// setting, so the old root and the new root are both queued.
					_layout_root = null;
					layoutRoot.SetLayoutDirtySelf();
				}
			}
		}

		public UseContentSize useContentSize
		{
			get
			{ return m_UseContentSize; }
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_UseContentSize, value) && _has_init)
				{
					// Before init no mark is needed, because OnEnable marks the node after calling
					// CheckInit.
					SetLayoutDirty();
				}
			}
		}
		public KeepSide keepSide
		{
			get
			{ return m_KeepSide; }
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_KeepSide, value) && _has_init)
				{
					SetLayoutDirty();
				}
			}
		}

		void OnEnable()
		{
			_enabled = true;
			// CheckInit must come first: SetLayoutDirty reads layoutRoot, which walks parent
			// through the cached transform.
			CheckInit();
			SetLayoutDirty();
		}

		void OnDisable()
		{
			_enabled = false;
			SetLayoutDirty();
		}

		/// <summary>
		/// Runs only once. The flag is set before any component is called, so an InitState that
		/// calls back into this state does not re-enter. Each UIBehaviour on the same object
		/// receives InitState(this), and the pooled list is returned afterwards.
		/// </summary>
		public void CheckInit()
		{
			if (_has_init)
			{
				return;
			}
			_has_init = true;
			_transform = base.transform;
			_rect_transform = _transform as RectTransform;
			_bhv_list = new List<UIBehaviour>();

			List<Component> list = ComponentListPool.Get();
			GetComponents<Component>(list);
			for (int i = 0; i < list.Count; i++)
			{
				var o = list[i] as UIBehaviour;
				if (o != null)
				{
					o.InitState(this);
				}
			}
			ComponentListPool.Release(list);
		}

		public bool HasInit
		{ get { return _has_init; } }

		/// <summary>
		/// Shadows the inherited transform and returns the cached value, which is null until
		/// CheckInit runs.
		/// </summary>
		public Transform transform
		{
			get { return _transform; }
		}

		public RectTransform rectTransform
		{ get { return _rect_transform; } }

		public void AddBehaviour(UIBehaviour bhv)
		{
			_bhv_list.Add(bhv);
		}

		// 通过component调用初始化
		public void SetCanvas(Canvas c)
		{
			_canvas = c;
		}
		public void SetMask(Mask mask)
		{
			_mask = mask;
		}
		public Mask GetMask()
		{
			return _mask;
		}
		public void SetGroup(LayoutGroup group)
		{
			_group = group;
		}

		public LayoutGroup GetGroup()
		{
			return _group;
		}

		public void SetCalculate(LayoutCalculate calculate)
		{
			_calculate = calculate;
		}
		public void SetGraphic(Graphic graphic)
		{
			_graphic = graphic;
		}
		public Graphic GetGraphic()
		{
			return _graphic;
		}
		public void SetElement(LayoutElement ele)
		{
			_element = ele;
		}

		// 父节点变化
		void OnBeforeTransformParentChanged()
		{
			if (!_has_init)
			{
				return;
			}

			foreach (var b in _bhv_list)
			{
				b._OnBeforeTransformParentChanged();
			}
		}

		void OnTransformParentChanged()
		{
			if (!_has_init)
			{
				return;
			}
			// Reset runs before the behaviours are notified, so they see ancestor caches that have
			// already been cleared.
			Reset();

			foreach (var b in _bhv_list)
			{
				b._OnTransformParentChanged();
			}
		}

		/// <summary>
		/// Clears only this node's ancestor-derived caches, and its graphic's canvas, so each value
		/// is looked up again on its next read.
		/// </summary>
		public void Reset()
		{
			_parent_dirty = true;
			_first_canvas = null;
			_mask_depth_for_child = -1;
			_layout_root = null;

			if (_graphic != null)
			{
				_graphic.ClearCanvas();
			}
		}

		/// <summary>
		/// Resolved lazily. If the parent object has no UIState, one is added and initialised, so
		/// walking upward gives every ancestor a UIState. A root transform yields null.
		/// </summary>
		public UIState parent
		{
			get
			{
				if (_parent_dirty)
				{
					_parent_dirty = false;
					Transform vp = transform.parent;
					if (vp != null)
					{
						_parent = vp.GetComponent<UIState>();
						if (_parent == null)
						{
							_parent = vp.gameObject.AddComponent<UIState>();
						}
						_parent.CheckInit();
					}
					else
					{
						_parent = null;
					}
				}
				return _parent;
			}
		}
		/// <summary>
		/// Uses this node's own canvas if set, else the nearest ancestor's. A null result is not
		/// cached, so it is searched again on every read.
		/// </summary>
		public Canvas firstCanvas
		{
			get
			{
				if (_first_canvas == null)
				{
					_first_canvas = _canvas;
					if (_first_canvas == null && parent != null)
					{
						_first_canvas = parent.firstCanvas;
					}
				}
				return _first_canvas;
			}
		}

		/// <summary>
		/// Counts enabled masks on ancestors only, not this node's own mask; a node under two
		/// masked ancestors gets 2.
		/// </summary>
		public int maskDepth
		{
			get
			{
				return parent != null ? parent.maskDepthForChild : 0;
			}
		}

		/// <summary>
		/// Cached until Reset, so a mask toggled afterwards is not reflected until then.
		/// </summary>
		int maskDepthForChild
		{
			get
			{
				if (_mask_depth_for_child < 0)
				{
					_mask_depth_for_child = parent != null ? parent.maskDepthForChild : 0;
					if (_mask != null && _mask.MaskEnabled())
					{
						_mask_depth_for_child++;
					}
				}
				return _mask_depth_for_child;
			}
		}

		public List<UIState> GetLayoutTree()
		{
			return new List<UIState>();
		}

		// 布局根节点
		public UIState layoutRoot
		{
			get
			{
				if (_layout_root == null)
				{
					_layout_root = GetLayoutRoot();
					// _is_layout_root changes only when the root is recomputed, so IsLayoutRoot
					// means something only after layoutRoot has been read.
					_is_layout_root = _layout_root == this;
				}
				return _layout_root;
			}
		}

		/// <summary>
		/// A node defers to its parent's root only while that parent has an enabled LayoutGroup.
		/// For A(group) &gt; B(group) &gt; C, C's root is A, unless A's parent also has an enabled
		/// group. A node that ignores layout is always its own root.
		/// </summary>
		UIState GetLayoutRoot()
		{
			if (m_IgnoreLayout)
			{
				return this;
			}
			if (parent == null || !parent.hasLayoutControl)
			{
				return this;
			}
			return parent.layoutRoot;
		}

		public bool IsLayoutRoot
		{
			get { return _is_layout_root; }
		}

		bool hasLayoutControl
		{
			get
			{
				return _group != null && _group.enabled;
			}
		}

		/// <summary>
		/// Hands out the pending list in insertion order and starts a new generation. Bumping the
		/// counters makes every node clean again and forces cached layout-child lists to be
		/// rebuilt.
		/// </summary>
		public static List<UIState> GetSortedLayoutRebuildList()
		{
			Swap<List<UIState>>(ref s_ret_list, ref s_layout_rebuild_list);
			s_layout_rebuild_list.Clear();
			s_layout_rebuild_count++;
			s_children_layout_count++;
			return s_ret_list;
		}

		public static List<UIState> GetGraphicRebuildList()
		{
			Swap<List<UIState>>(ref s_ret_list, ref s_graphic_rebuild_list);
			s_graphic_rebuild_list.Clear();
			s_graphic_rebuild_count++;
			return s_ret_list;
		}

		static void Swap<T>(ref T a, ref T b)
		{
			T t = a;
			a = b;
			b = t;
		}

		// 	向上查找更新的根节点，设置dirty标记
		public void SetLayoutDirty()
		{
			// Queues the layout root, not this node. If child C of root A calls this, A is added.
			// A repeat call from C in the same generation is skipped by C's own counter, and a
			// call from sibling D finds A already queued.
			if (_layout_rebuild_count != s_layout_rebuild_count)
			{
				layoutRoot.SetLayoutDirtySelf();
				_layout_rebuild_count = s_layout_rebuild_count;
			}
		}

		// 加入到一个计算根节点，如果是LayoutRoot节点，则该节点下的子节点都没有计算
		void SetLayoutDirtySelf()
		{
			// Adds the node at most once per generation.
			if (_layout_rebuild_count != s_layout_rebuild_count)
			{
				_layout_rebuild_count = s_layout_rebuild_count;
				s_layout_rebuild_list.Add(this);
			}
		}

		public void SetGraphicDrity()
		{
			if (_graphic_rebuild_count != s_graphic_rebuild_count)
			{
				_graphic_rebuild_count = s_graphic_rebuild_count;
				s_graphic_rebuild_list.Add(this);
			}
		}

		/// <summary>
		/// Also true for a non-root that forwarded to its root, even though only the root is in the
		/// list.
		/// </summary>
		public bool IsLayoutDirty
		{ get { return _layout_rebuild_count == s_layout_rebuild_count; } }
		public bool IsGraphicDirty
		{ get { return _graphic_rebuild_count == s_graphic_rebuild_count; } }

		[Conditional("EDIT_MODE")]
		void AssertNotInLayoutRebuild()
		{
			if (CanvasUpdateRegistry.IsRebuildingLayout())
			{
				throw new Exception("ValidNotInLayoutRebuild");
			}
		}

		/// <summary>
		/// Axis 0 is x and 1 is y; the Vector2 indexer throws for any other value.
		/// </summary>
		public float GetBestSize(int axis)
		{
			return _best_size[axis];
		}

		public void SetBestSize(int axis, float value)
		{
			_best_size[axis] = value;
		}

		public Vector2 GetBestSize()
		{
			return _best_size;
		}

		public void SetBestSize(Vector2 size)
		{
			_best_size = size;
		}

		public float GetFlexibleSize(int axis)
		{
			return _flexible_size[axis];
		}

		/// <summary>
		/// Rebuilt at most once per generation of s_children_layout_count. It is null when there is
		/// no enabled layout group.
		/// </summary>
		public List<UIState> GetChildrenLayout()
		{
			if (_children_layout_count != s_children_layout_count)
			{
				_children_layout_count = s_children_layout_count;
				CacheChildrenLayout();
			}
			return _children_layout;
		}

		void CacheChildrenLayout()
		{
			if (_group == null || !_group.enabled)
			{
				_children_layout = null;
				return;
			}
			if (_children_layout == null)
			{
				_children_layout = new List<UIState>();
			}
			else
			{
				_children_layout.Clear();
			}
			Transform t = transform;
			for (int i = 0; i < t.childCount; i++)
			{
				UIState ui = t.GetChild(i).GetComponent<UIState>();
				// Children without a UIState, those ignoring layout, and inactive ones (by
				// activeSelf) are left out of the layout.
				if (ui != null && !ui.m_IgnoreLayout && ui.gameObject.activeSelf)
				{
					_children_layout.Add(ui);
				}
			}
		}

		// 实现LayoutController的计算
		public void Rebuild(CanvasUpdate executing)
		{
			if (!_has_init || !_enabled)
			{
				return;
			}

			switch (executing)
			{
			case CanvasUpdate.Layout:
				// Only roots run layout, and their passes reach the whole tree, so a queued
				// non-root does nothing here.
				if (!IsLayoutRoot)
				{
					break;
				}
				// Width is calculated and applied before height, so the vertical pass runs with
				// widths already set on the RectTransforms.
				CalculateLayout(0);
				SetLayout(0);
				CalculateLayout(1);
				SetLayout(1);
				break;
			case CanvasUpdate.PreRender:
				if (_graphic && _graphic.IsActive())
				{
					_graphic.Rebuild(executing);
				}
				break;
			}
		}

		// 先一直递归到子节点，然后计算每个节点的长度
		// 计算长度
		void CalculateLayout(int axis)
		{
			// Children are computed first, so the calculator and this node's group see their best
			// and flexible sizes.
			List<UIState> children = GetChildrenLayout();
			if (children != null)
			{
				for (int i = 0; i < children.Count; i++)
				{
					children[i].CalculateLayout(axis);
				}
				if (_calculate != null && _calculate.enabled)
				{
					_calculate.CalculateChildrenLayout(axis);
				}
			}
			CalculateSelfLayout(axis);
		}

		// 计算自己的长宽
		internal void CalculateSelfLayout(int axis)
		{
			// min_size stays -1 unless an enabled group reports one. With this axis's content flag
			// set, size comes from the parent's rect minus group padding (kParentPadding), else
			// the group minimum, else the graphic's best size, else 0. Without the flag, the
			// current rect size is kept. Example: parent width 300 with padding left 10 and right
			// 20 gives 270.
			float size;
			float flexible = 0;
			float min_size = -1;
			if (_group != null && _group.enabled)
			{
				_group.CalculateLayout(axis, out min_size, out flexible);
			}

			UseContentSize need = (axis == 0 ?
				UseContentSize.kMinWidth : UseContentSize.kMinHeight);
			if ((m_UseContentSize & need) != 0)
			{
				// 最小值跟随父节点的padding
				if ((m_UseContentSize & UseContentSize.kParentPadding) != 0)
				{
					UIState p = parent;
					if (p != null)
					{
						size = p.rectTransform.rect.size[axis];
						var g = p._group;
						if (g != null && g.enabled)
						{
							RectOffset pad = g.padding;
							if (axis == 0)
							{
								size -= (pad.left + pad.right);
							}
							else
							{
								size -= (pad.top + pad.bottom);
							}
						}
					}
					else
					{
						size = 0;
					}
				}
				else if (min_size >= 0)
				{
					size = min_size;
				}
				else if (_graphic != null && _graphic.enabled)
				{
					// 取大小当自己的长度
					size = _graphic.GetBestSize(axis);
				}
				else
				{
					size = 0;
				}
			}
			else
			{
				// 取当前控件的值不做修改
				size = _rect_transform.rect.size[axis];
			}

			// An enabled LayoutElement may override flexibility. A positive flexible value zeroes
			// size before it is passed as the fallback to GetBestWidth or GetBestHeight.
			if (_element != null && _element.enabled)
			{
				if (axis == 0)
				{
					flexible = _element.GetFlexibleWidth(flexible);
					if (flexible > 0)
					{
						// 如果能拉伸，则使用比例拉伸，而不是原始大小
						size = 0;
					}
					size = _element.GetBestWidth(size);
				}
				else
				{
					flexible = _element.GetFlexibleHeight(flexible);
					if (flexible > 0)
					{
						size = 0;
					}
					size = _element.GetBestHeight(size);
				}
			}

			// 记录下来，父节点再计算接节点时，需要判断子节点的情况
			_best_size[axis] = size;
			_flexible_size[axis] = flexible;
			// 子节点的大小总和计算出来之后
			if (_calculate != null && _calculate.enabled)
			{
				_calculate.CalculateSelfLayout(axis);
			}
		}

		// 根据计算出来的大小，设置到具体的控件上
		// 实现LayoutController的计算
		void SetLayout(int axis)
		{
			if (axis == 0)
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _best_size.x);
			}
			else
			{
				rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _best_size.y);
			}
			SetChildrenLayout(axis);
		}

		// 递归每个子节点
		void SetChildrenLayout(int axis)
		{
			// Recursion stops at nodes without an enabled group, since only those have layout
			// children.
			if (_group && _group.enabled)
			{
				_group.SetChildrenLayout(axis);
				List<UIState> children = GetChildrenLayout();
				if (children != null)
				{
					for (int i = 0; i < children.Count; i++)
					{
						children[i].SetChildrenLayout(axis);
					}
				}
			}
		}

		// 程序内部计算自己的布局，需要外部保证有机会手动调用该接口，才能在ui没有显示时，也计算出大小
		public void RebuildSelfLayout(bool force_rebuild)
		{
			// Lets code lay out a node on demand, for example while hidden. The root flag is
			// forced for the call and restored in finally, even if layout throws. Setting the
			// counter to 0 and removing the node from the pending list marks it clean for this
			// generation, and bumping the children counter refreshes cached child lists.
			if (!force_rebuild && !IsLayoutDirty)
			{
				return;
			}
			bool saved = _is_layout_root;
			try
			{
				_is_layout_root = true; // 强制当前节点为计算的节点

				_layout_rebuild_count = 0;
				s_layout_rebuild_list.Remove(this);
				s_children_layout_count++;
				// In Rebuild only the Layout phase does work for these calls; Prelayout and
				// PostLayout match no case.
				Rebuild(CanvasUpdate.Prelayout);
				Rebuild(CanvasUpdate.Layout);
				Rebuild(CanvasUpdate.PostLayout);
			}
			finally
			{
				_is_layout_root = saved;
			}
		}

		public void SaveProperties(Dictionary<string, object> ht)
		{
			ht.Add("m_IgnoreLayout", m_IgnoreLayout);
		}

		public void LoadProperties(Dictionary<string, object> ht)
		{
			m_IgnoreLayout = (bool)ht["m_IgnoreLayout"];
		}

		/// <summary>
		/// Hops from canvas to canvas: from the nearest canvas it continues at that canvas's parent
		/// UIState until a root canvas is found. It returns null when no canvas is found or an
		/// object in the chain has no UIState.
		/// </summary>
		public Canvas FindRootCanvas()
		{
			UIState ui = this;
			while (true)
			{
				Canvas c = ui.firstCanvas;
				if (c == null)
				{
					break;
				}
				if (c.isRootCanvas)
				{
					return c;
				}
				ui = c.transform.parent.GetComponent<UIState>();
				if (ui == null)
				{
					break;
				}
			}
			return null;
		}

		public void DumpLayout()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("DumpLayout, name:{0}, root:{1}\n", name, layoutRoot);
			DumpLayout(sb, string.Empty);
			Log.LogInfo(sb.ToString());
		}

		/// <summary>
		/// Writes one name per line, indented two more spaces per level of layout children.
		/// </summary>
		void DumpLayout(StringBuilder sb, string prefix)
		{
			sb.AppendFormat("{0}name:{1}\n", prefix, name);
			var children = GetChildrenLayout();
			if (children != null)
			{
				prefix = prefix + "  ";
				foreach (var c in GetChildrenLayout())
				{
					c.DumpLayout(sb, prefix);
				}
			}
		}

		public void AddTmpGo(GameObject go)
		{
			if (_tmp_go_list == null)
			{
				_tmp_go_list = new List<GameObject>();
			}
			_tmp_go_list.Add(go);
		}

		/// <summary>
		/// Also clears data and tips, destroys each registered object immediately (skipping ones
		/// already destroyed), then runs Reset.
		/// </summary>
		public void ClearTmpGo()
		{
			data = null;
			tips = null;
			if (_tmp_go_list != null)
			{
				for (int i = 0; i < _tmp_go_list.Count; i++)
				{
					var go = _tmp_go_list[i];
					if (go != null)
					{
						UnityEngine.Object.DestroyImmediate(go);
					}
				}
				_tmp_go_list.Clear();
			}
			Reset();
		}

		/// <summary>
		/// Scratch list reused by every call and cleared after each use. The search includes
		/// inactive objects and go itself.
		/// </summary>
		static List<UIState> s_state_list = new List<UIState>();
		public static void ClearTmpGo(GameObject go)
		{
			go.GetComponentsInChildren<UIState>(true, s_state_list);
			for (int i = 0; i < s_state_list.Count; i++)
			{
				s_state_list[i].ClearTmpGo();
			}
			s_state_list.Clear();
		}
	}
}
