/*
 * Manages a stack of UI panels, each on its own camera-space canvas under a shared root, kept in a
 * list sorted by depth. UIChain.Init must run first: it creates the UI camera, the root, the event
 * system and a template canvas cloned for later panels. SimplePanel.Show registers a canvas
 * through UIChain.ShowPanel, instantiates a prefab into it and routes click and change events to
 * virtual handlers. UIChain derives plane distance, sibling order and raycast priority from list
 * position, and folds each panel's alpha and hide flags from top to bottom to set visibility,
 * input and the scene-hiding state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace mygui2
{
	/// <summary>
	/// Panel with zero, inert settings, used to build the template canvas in UIChain.Init.
	/// </summary>
	class EmptyPanel : IPanel
	{
		public PanelInfo info { get { return null; } }
		public int depth { get { return 0; } }
		public int thickness { get { return 0; } }
		public bool ignore_hide_ui { get { return false; } }
		public bool mouseEnabled { get { return false; } }
		public ShowMode showMode { get { return ShowMode.Effect; } }
		public HideFlag hideFlag { get { return HideFlag.None; } }
		public float hideAlpha { get { return 0f; } }
		public float selfAlpha { get { return 0f; } }

		public void OnClickBelow(string btn_id)
		{

		}

		public bool OnPressBack()
		{
			return false;
		}
	}

	//------------------------------------
	[DisallowMultipleComponent]
	public class PanelInfoBehaviour : MonoBehaviour
	{
		/// <summary>
		/// Lets FindInfoByGo walk up from any pressed object to the panel that owns it.
		/// </summary>
		public PanelInfo info;
	}

	//------------------------------------
	public class SimplePanel : UIEventHandler, IPanel
	{
		protected string _res_id;
		protected PanelInfo _info;

		protected int _depth;
		protected int _tickness;
		protected bool _ignore_hide_ui;
		protected bool _mouse_enabled;
		protected ShowMode _show_mode;
		protected HideFlag _hide_flag;
		protected float _hide_alpha;
		protected float _self_alpha;

		// 回调用的参数
		protected UIBehaviour _cur_sender = null;
		/// <summary>
		/// These hold the event being dispatched so handler overrides can read it, and keep the
		/// last event after dispatch.
		/// </summary>
		protected UIEventData _cur_event_data = null;

		/// <summary>
		/// Defaults are depth 3000, thickness 1, mouse input on, Normal show mode, no hide flags
		/// and full alpha; the protected fields can be changed before Show reads them.
		/// </summary>
		protected SimplePanel(string res_id)
		{
			_res_id = res_id;

			_depth = 3000;
			_tickness = 1;
			_ignore_hide_ui = false;
			_mouse_enabled = true;
			_show_mode = ShowMode.Normal;
			_hide_flag = HideFlag.None;
			_hide_alpha = 1f;
			_self_alpha = 1f;
		}

		//-------------------------------------------------------
		public PanelInfo info
		{
			get { return _info; }
		}

		public int depth
		{
			get { return _depth; }
		}

		public int thickness
		{
			get { return _tickness; }
		}

		public bool ignore_hide_ui
		{
			get { return _ignore_hide_ui; }
		}

		public bool mouseEnabled
		{
			get { return _mouse_enabled; }
		}

		public ShowMode showMode
		{
			get { return _show_mode; }
		}

		public HideFlag hideFlag
		{
			get { return _hide_flag; }
		}

		public float hideAlpha
		{
			get { return _hide_alpha; }
		}

		public float selfAlpha
		{
			get { return _self_alpha; }
		}

		//-------------------------------------------------------
		bool _is_show;
		public void Show()
		{
			// Showing an already shown panel hides it first, destroying the old canvas, so each
			// Show builds a fresh canvas and prefab instance.
			if (_is_show) { Hide(); }

			_is_show = true;

			string name = this.GetType().Name;
			// The canvas is created and placed in the chain before the prefab is loaded, because
			// its rt is the prefab's parent.
			_info = UIChain.CreatePanelInfo(name, this);

			UIChain.ShowPanel(info);

			//--
			GameObject res = Resources.Load(_res_id) as GameObject;
			Assert.AssertObj(res, "prefab is null");

			// 必须先Deactive再添加到Root才不会Active
			res.SetActive(false);
			_go = UnityEngine.Object.Instantiate(res) as GameObject;
			// Named ui_ plus the resource file name, so panels/Shop becomes ui_Shop.
			_go.name = "ui_" + Path.GetFileNameWithoutExtension(_res_id);
			_t = _go.transform;

			// false keeps the prefab's local layout relative to the canvas.
			_t.SetParent(_info.rt, false);
			UIChain.SetFonts(_go, App.skin.font);

			_go.SetActive(true);

			// Only with mouse input on does the root get a Button and, in modal modes, a raycast
			// graphic.
			if (_mouse_enabled)
			{
				UIChain.InitMouseEnabled(_go, _show_mode);
			}

			// 监听
			UIEventListener ui_ev_lis = _go.AddComponent<UIEventListener>();
			// The listener forwards UI events to OnHandleEvent.
			ui_ev_lis.SetHandler(this);
		}

		// ！！ 此方法不要传任何对象引用出去
		public void Hide()
		{
			// Returns early when not shown, so a second call does nothing.
			if (!_is_show) { return; }
			_is_show = false;

			if (_info != null)
			{
				// Destroying the canvas also destroys the prefab instance parented under it, and
				// UpdateAlpha reruns for the remaining panels.
				UIChain.HidePanel(_info, true);
				_info = null;
			}

			_go = null;
			_t = null;

			Resources.UnloadUnusedAssets();
		}


		//-------------------------------------------------------
		protected virtual void OnClick(string id)
		{

		}

		protected virtual void OnChange(string id)
		{

		}

		public virtual void OnClickBelow(string btn_id)
		{

		}

		public virtual bool OnPressBack()
		{
			return false;
		}

		protected override void OnHandleEvent(UIBehaviour sender, string type, UIEventData eventData)
		{
			//------
			_cur_sender = sender;
			_cur_event_data = eventData;
			//------

			string id = sender == null ? null : sender.name;
			switch (type)
			{
				case "Click":
					if (Visible) { OnClick(id); }
					break;

				case "Change":
					if (Visible) { OnChange(id); }
					break;
			}
		}


		//-------------------------------------------------------
		public bool IsShow { get { return _is_show; } }
		GameObject _go;
		Transform _t;

		protected GameObject gameObject { get { return _go; } }
		/// <summary>
		/// Paths are relative to the prefab root, so these helpers must be called while the panel
		/// is shown; a missing path throws in FindChild&lt;T&gt;.
		/// </summary>
		protected Transform FindChild(string path) { return _t.FindChild(path); }

		protected T FindChild<T>(string path)
			where T : Component
		{
			return _t.FindChild(path).GetComponent<T>();
		}

		/// <summary>
		/// With change_active, empty or null text leaves the label untouched and hides the object
		/// parent_level steps above it, while other text is written and shows that object;
		/// parent_level 1 toggles the label's parent. Without change_active the text is always
		/// written.
		/// </summary>
		protected void SetText(string path, string text, bool change_active = false, int parent_level = 0)
		{
			Transform t = FindChild(path);

			bool active = !string.IsNullOrEmpty(text);
			if (active || !change_active)
			{
				t.GetComponent<Text>().text = text;
			}

			if (change_active)
			{
				while (parent_level-- > 0) { t = t.parent; }
				t.gameObject.SetActive(active);
			}
		}
	}

	//------------------------------------
	public static class UIChain
	{
		static int _layer;
		static Vector3 _root_pos;
		/// <summary>
		/// Equals RootPos moved 1000 units along negative Z, that is (0, -5000, -1000).
		/// </summary>
		static Vector3 _hide_pos;
		static bool _hide_scene;
		static bool _hide_ui;

		static List<PanelInfo> _list;
		static Camera _camera;
		static RectTransform _panel_root;
		static EventSystem _esys;

		public static int Layer { get { return _layer; } }
		public static Vector3 RootPos { get { return _root_pos; } }
		public static Vector3 HidePos { get { return _hide_pos; } }
		public static bool HideScene { get { return _hide_scene; } }
		public static List<PanelInfo> PanelList { get { return _list; } }
		public static Camera RootCamera { get { return _camera; } }
		public static RectTransform PanelRoot { get { return _panel_root; } }
		public static EventSystem EventSystem { get { return _esys; } }

		//-----------------------
		public static event Action HideSceneChangeEvent;

		//-----------------------
		public static void Init()
		{
			_layer = LayerMask.NameToLayer("UI");
			_root_pos = new Vector3(0, -5000, 0);
			_hide_pos = _root_pos + Vector3.back * 1000f;

			_list = new List<PanelInfo>();
			CreateCamera();
			CreatePanelRoot();
			CreateEventSystem();

			// Built while _panel_info_seed is still null, so this one is made from scratch; every
			// later CreatePanelInfo clones it. It is never added to the list.
			_panel_info_seed = CreatePanelInfo("EmptyPanel", new EmptyPanel());

			PointerInputModule.OnPointerDownEvent += OnPointerDown;
		}

		/// <summary>
		/// 创建UI摄像机
		/// </summary>
		static void CreateCamera()
		{
			GameObject go = new GameObject("UI Camera");
			go.transform.position = _root_pos;
			_camera = go.AddComponent<Camera>();

			// Renders every layer and clears only depth; near 10 and far 3000 bound the plane
			// distances UpdateOrders assigns.
			_camera.cullingMask = ~0;
			_camera.clearFlags = CameraClearFlags.Depth;
			_camera.depth = 100;//比游戏摄像机深度大
			_camera.nearClipPlane = 10;
			_camera.farClipPlane = 3000;
			_camera.orthographic = true;
			_camera.orthographicSize = 1f;
		}

		static void CreatePanelRoot()
		{
			GameObject go = new GameObject("UI Root", typeof(RectTransform));
			go.layer = _layer;
			_panel_root = go.transform as RectTransform;
		}

		static void CreateEventSystem()
		{
			GameObject go = new GameObject("UI EventSystem");
			_esys = go.AddComponent<EventSystem>();
			// Drag threshold is 5 scaled through GUIScale.
			_esys.pixelDragThreshold = GUIScale.Scale(5);
			go.AddComponent<StandaloneInputModule>();
			go.AddComponent<TouchInputModule>();
		}


		public static PanelInfo CreatePanelInfo(string name, IPanel panel)
		{
			GameObject go;
			Canvas canvas;
			string s = name + " canvas";

			// Cloning the seed reuses its Canvas settings; the branch below sets them up only for
			// the seed itself.
			if (_panel_info_seed != null)
			{
				go = UnityEngine.Object.Instantiate(_panel_info_seed.go) as GameObject;
				go.name = s;
				canvas = go.GetComponent<Canvas>();
			}
			else
			{
				go = new GameObject(s, typeof(RectTransform));
				go.layer = _layer;

				canvas = go.AddComponent<Canvas>();
				canvas.renderMode = RenderMode.ScreenSpaceCamera;
				canvas.worldCamera = _camera;
				canvas.planeDistance = 10;
				canvas.pixelPerfect = false;
			}

			RectTransform rt = go.transform as RectTransform;

			// These are created on the seed, so clones already carry them and GetOrCreateComponent
			// returns the copies.
			CanvasScaler scaler = go.GetOrCreateComponent<CanvasScaler>();

			CanvasGroup group = go.GetOrCreateComponent<CanvasGroup>();

			GraphicRaycaster ray = go.GetOrCreateComponent<GraphicRaycaster>();
			// Raycasting follows mouseEnabled at creation; UpdateAlpha later resets it from alpha
			// as well.
			ray.enabled = panel.mouseEnabled;

			PanelInfo info = new PanelInfo()
			{
				go = go,
				rt = rt,
				canvas = canvas,
				group = group,
				scaler = scaler,
				ray = ray,
				panel = panel,
			};

			// Clones copy the seed's PanelInfoBehaviour, so info is overwritten here to point at
			// the new PanelInfo.
			PanelInfoBehaviour p = go.GetOrCreateComponent<PanelInfoBehaviour>();
			p.info = info;
			return info;
		}

		static PanelInfo FindInfoByGo(GameObject go)
		{
			if (go == null) { return null; }
			PanelInfoBehaviour p = go.GetComponentInParentEx<PanelInfoBehaviour>();
			if (p == null) { return null; }
			return p.info;
		}

		//-----------------------
		public static bool HideUI
		{
			get { return _hide_ui; }
			set
			{
				// Toggling disables the UI camera and reruns UpdateAlpha, which keeps the
				// scene-hiding state off while UI is hidden.
				if (_hide_ui != value)
				{
					_hide_ui = value;
					_camera.enabled = !_hide_ui;
					UpdateAlpha();
				}
			}
		}

		public static void UpdateOrders()
		{
			// Walks from the last entry down, adding thickness times 100 to a running plane
			// distance, so later entries sit nearer the camera: three panels of thickness 1 get
			// 100 for the top, then 200 and 300. Sibling index follows list position and raycast
			// priority is n - i, so the top gets 1 and the bottom n.
			float pd = 0;//由后向前累加
			int n = _list.Count;
			for (int i = n - 1; i >= 0; i--)
			{
				PanelInfo info = _list[i];
				IPanel p = info.panel;
				Canvas canvas = info.canvas;
				RectTransform rt = info.rt;

				float tick = p.thickness * 100f;
				pd += tick;

				canvas.planeDistance = pd;

				Vector3 lp = rt.localPosition;
				lp.z = pd;
				rt.localPosition = lp;

				rt.SetSiblingIndexIfNeed(i);
				info.ray.priority = n - i;
			}
		}

		//更新某一个界面的orders
		public static void UpdateOrder(PanelInfo info)
		{
			//界面交换
			if (_list.Remove(info))
			{
				// Reinsertion re-sorts by the panel's current depth; panels not in the list are
				// left alone.
				AddToList(info);
				UpdateOrders();
			}
		}

		public static void UpdateAlpha()
		{
			// Goes top-down carrying pa, the opacity left for lower panels. Each panel's alpha is
			// pa times its clamped selfAlpha, or selfAlpha alone when ignore_hide_ui; values above
			// 0.999 snap to 1 and zero disables the canvas. A HideUI panel with hideAlpha ha
			// removes that fraction of what remains: pa 1 and ha 0.5 leave 0.5 for panels below,
			// ha 1 leaves 0.
			float pa = 1f;
			bool hs = false;

			for (int i = _list.Count - 1; i >= 0; i--)
			{
				PanelInfo info = _list[i];
				IPanel p = info.panel;

				float s = Mathf.Clamp01(p.selfAlpha);
				float a = pa * s;

				if (p.ignore_hide_ui)
				{
					a = s;
				}

				if (a > 0.999f) { a = 1f; }

				info.group.alpha = a;
				info.canvas.enabled = a > 0;

				// Raycasts stay on while any of the panel's own alpha remains, but input is
				// accepted only at full selfAlpha; the inherited pa affects neither.
				bool ray_enabled = p.mouseEnabled && (s > 0);
				bool ray_can_input = p.mouseEnabled && (s >= 1f);

				// 管理鼠标事件
				info.ray.enabled = ray_enabled;
				info.ray.can_input = ray_can_input;

				// 管理HideFlag
				HideFlag flag = p.hideFlag;
				if (flag != HideFlag.None)
				{
					float ha = Mathf.Clamp01(p.hideAlpha);
					if (ha > 0)
					{
						if ((flag & HideFlag.HideUI) != 0)
						{
							// 当前层级的：不透明度
							float x = pa * ha;
							pa -= x;
							if (pa < 0.001f) { pa = 0f; }
						}

						// The scene is hidden by a HideScene panel with hideAlpha exactly 1 that
						// is fully opaque, or, with HideScene_IgnoreUpPanels, fully opaque on its
						// own even when panels above dim it.
						if ((flag & HideFlag.HideScene) != 0 && ha == 1f)
						{
							if (a == 1f)
							{
								hs = true;
							}
							else if (s == 1f && (flag & HideFlag.HideScene_IgnoreUpPanels) != 0)
							{
								// 本身完全打开，并且 IgnoreUpPanels
								hs = true;
							}
						}
					}
				}
			}

			// While the whole UI is hidden the scene is never reported hidden.
			if (_hide_ui)
			{
				hs = false;
			}

			// The event fires only when the state changes.
			if (hs != _hide_scene)
			{
				_hide_scene = hs;
				if (HideSceneChangeEvent != null)
				{
					HideSceneChangeEvent();
				}
			}
		}

		public static void UpdateAlpha(PanelInfo info)
		{
			// Panels outside the chain cause no recomputation.
			if (!_list.Contains(info)) { return; }
			UpdateAlpha();
		}

		public static void HidePanel(PanelInfo info, bool destroy)
		{
			// Does nothing for a panel not in the list. With destroy false the canvas object stays
			// alive, disabled and detached to the scene root, which lets ShowPanel reinsert an
			// existing canvas.
			if (_list.Remove(info))
			{
				GameObject go = info.go;

				//防止客户端逻辑提前销毁了go
				if (go != null)
				{
					if (destroy)
					{
						UnityEngine.Object.Destroy(go);
					}
					else
					{
						info.canvas.enabled = false;
						go.transform.SetParent(null, true);
					}
				}

				UpdateAlpha();
			}
		}

		public static void ShowPanel(PanelInfo info)
		{
			// Removing first keeps a panel from appearing twice and lets a re-shown panel be
			// placed by its current depth.
			HidePanel(info, false);
			AddToList(info);

			// true keeps the canvas's world position when it is reparented.
			info.rt.SetParent(_panel_root, true);
			UpdateOrders();
			UpdateAlpha();
		}

		// 有序插入列表
		static void AddToList(PanelInfo info)
		{
			// Scans from the end for the last entry with depth not greater, inserting after it, so
			// equal depths keep insertion order with the newest on top: depths 1,3,3,5 plus a 3
			// inserts at index 3. An empty list inserts at 0.
			int depth = info.panel.depth;

			int i;
			for (i = _list.Count - 1; i >= 0; i--)
			{
				int d = _list[i].panel.depth;
				if (depth >= d) { break; }
			}
			i += 1;
			_list.Insert(i, info);
		}

		public static IPanel FindTopOnlyActive()
		{
			// Returns the highest panel with an enabled canvas that is modal or has HideUI, or
			// null when none is.
			int n = _list.Count;
			for (int i = n - 1; i >= 0; i--)
			{
				PanelInfo info = _list[i];
				if (IsTopOnlyActiveSelf(info))
				{
					return info.panel;
				}
			}

			return null;
		}

		static bool IsTopOnlyActiveSelf(PanelInfo info)
		{
			if (!info.canvas.enabled) { return false; }
			IPanel p = info.panel;

			ShowMode sm = p.showMode;
			// Only ShowMode.Modal counts here, not ModalEffect.
			if (sm == ShowMode.Modal) { return true; }

			HideFlag hf = p.hideFlag;
			if ((hf & HideFlag.HideUI) != 0) { return true; }
			return false;
		}

		// 是否为顶层活动的界面（可点）
		public static bool IsTopActive(IPanel p)
		{
			// IsTopActive_ret records the reason: 1 null panel, 2 no info, 3 not in the list, 4
			// canvas disabled, 5 covered by a later modal or HideUI panel, 0 top active.
			if (p == null) { IsTopActive_ret = 1; return false; }

			PanelInfo info = p.info;
			if (info == null) { IsTopActive_ret = 2; return false; }

			int idx = _list.IndexOf(info);

			if (idx < 0) { IsTopActive_ret = 3; return false; }
			if (!info.canvas.enabled) { IsTopActive_ret = 4; return false; }

			idx += 1;
			for (; idx < _list.Count; idx++)
			{
				PanelInfo top_info = _list[idx];
				if (IsTopOnlyActiveSelf(top_info))
				{
					IsTopActive_ret = 5;
					return false;
				}
			}

			IsTopActive_ret = 0;
			return true;
		}

		public static int IsTopActive_ret
		{
			get;
			private set;
		}

		//---------------------------------
		static void OnPointerDown(GameObject go)
		{
			// Every panel above the one under the pointer gets OnClickBelow with the pressed
			// object's name; the list is copied first so handlers may change the chain while it is
			// walked.
			PanelInfo info = FindInfoByGo(go);
			if (info == null) { return; }

			int idx = _list.IndexOf(info);
			if (idx >= 0)
			{
				string id = go.name;
				PanelInfo[] arr = _list.Skip(idx + 1).ToArray();
				foreach (PanelInfo v in arr)
				{
					v.panel.OnClickBelow(id);
				}
			}
		}

		public static bool OnPressBack()
		{
			// Back is offered only to the topmost modal or HideUI panel, and counts as handled
			// only if that panel returns true.
			IPanel p = FindTopOnlyActive();
			if (p != null)
			{
				if (p.OnPressBack())
				{
					Log.LogInfo("UIChain.OnPressBack, panel:{0}", p);
					return true;
				}
			}

			return false;
		}

		public static void InitMouseEnabled(GameObject go, ShowMode show_mode)
		{
			// Every mouse-enabled panel root gets a Button with no transition.
			Button btn = go.GetOrCreateComponent<Button>();
			btn.transition = Selectable.Transition.None;

			// Modal and ModalEffect roots get a Graphic set to RaycastType.Always, adding an
			// EmptyImage when none exists; Normal roots using Always are logged and reset to
			// Default, and other modes are left as they are.
			if (show_mode == ShowMode.Modal || show_mode == ShowMode.ModalEffect)
			{
				Graphic ga = go.GetComponent<Graphic>();
				if (ga == null)
				{
					ga = go.AddComponent<EmptyImage>();
				}
				ga.raycastType = RaycastType.Always;
			}
			else if (show_mode == ShowMode.Normal)
			{
				Graphic ga = go.GetComponent<Graphic>();
				if (ga && ga.raycastType == RaycastType.Always)
				{
					Log.LogError("非模态界面不能使用 RaycastType.Always, 请把 _show_mode 改为 Model 或 ModelEffect. go:{0}", go.name);
					ga.raycastType = RaycastType.Default;
				}
			}
		}

		/// <summary>
		/// Shared buffer reused across calls and cleared after each; passing true includes inactive
		/// children.
		/// </summary>
		static List<Text> s_text_list = new List<Text>();
		public static void SetFonts(GameObject go, Font font)
		{
			go.GetComponentsInChildren(true, s_text_list);
			foreach (Text v in s_text_list)
			{
				v.font = font;
			}
			s_text_list.Clear();
		}

		static PanelInfo _panel_info_seed = null;
	}

	/// <summary>
	/// Bundles the canvas object and the components CreatePanelInfo builds for one panel.
	/// </summary>
	public class PanelInfo
	{
		public GameObject go;
		public RectTransform rt;
		public Canvas canvas;
		public CanvasGroup group;
		public CanvasScaler scaler;
		public GraphicRaycaster ray;
		public IPanel panel;
	}
}
