/*
 * Runs the region-choice screen over a 3D globe. OnInit saves and disables the main camera, blacks
 * out ambient light and hides the panel, and OnTerm restores both and destroys the globe. PlayShow
 * moves the camera to View, reveals and fills the UI, then preselects the default area; PlayHide
 * hides it again and ends with the camera in Go. Toggling an area turns the globe to it, and
 * confirming in the dialog sets selected_area_id, which is the panel's result.
 */
using UnityEngine;
using mygui2;
using System.Collections;

class SelectAreaPanel : SimplePanel
{
	public string def_area_id;
	/// <summary>
	/// Stays null until the player accepts the confirmation dialog; cancelling leaves it unchanged.
	/// </summary>
	public string selected_area_id;
	
	private Camera _save_main_camera;
	private Color _save_ambient_color;
	private EarthBehaviour _earth;
	private UnityEngine.UI.ToggleGroup _tg;
	private Animation _anim;
	
	public SelectAreaPanel()
		: base("panels/select_area/select_area_panel")
	{
		
	}
	
	protected override void OnInit()
	{
		_save_main_camera = Camera.main;
		_save_ambient_color = RenderSettings.ambientLight;
		
		_earth = SimpleUtils.CreateFromResource<EarthBehaviour>("diqiu/earth", true);
		
		_tg = FindChild<UnityEngine.UI.ToggleGroup>("area_list");
		_anim = gameObject.animation;
		
		// The main camera stays off while the globe shows; OnTerm re-enables it and puts back the
		// saved ambient colour.
		_save_main_camera.enabled = false;
		RenderSettings.ambientLight = Color.black;
		_info.canvas.enabled = false;// 此面板特殊对待, 默认是隐藏的!!!
		// Input stays blocked until PlayShow finishes, so no area can be picked while the panel
		// animates in.
		_info.ray.enabled = false;
	}
	
	protected override void OnTerm()
	{
		if (_save_main_camera != null)
		{
			_save_main_camera.enabled = true;
			_save_main_camera = null;
		}
		RenderSettings.ambientLight = _save_ambient_color;
		
		if (_earth != null)
		{
			GameObject.Destroy(_earth.gameObject);
			_earth = null;
		}
		
		_tg = null;
		_anim = null;
	}
	
	/// <summary>
	/// Toggle names are area ids. Each toggle gets its title on both labels, shows the hot mark
	/// only for def_area_id, and is greyed and made non-interactive when the world config has no
	/// entry for it or forbids selecting it. Passing true clears every toggle so the default can be
	/// applied afresh.
	/// </summary>
	private void UpdateUI(bool set_toggle_off)
	{
		this.SetText("misc/title", LocalLang.GetLang("sa_title"));
		
		this.SetText("misc/warn_box/text", LocalLang.GetLang("sa_warn"));
		
		foreach (var t in _tg.GetAllToggles())
		{
			var area_id = t.name;
			
			var tran = t.transform;
			
			// Plain title for the list; the dialog asks for the bold form.
			var area_title = GetAreaTitle(area_id, false);
			var node = tran.FindChild("Text");
			node.GetComponent<UnityEngine.UI.Text>().text = area_title;
			node = tran.FindChild("sel_text");
			node.GetComponent<UnityEngine.UI.Text>().text = area_title;
			
			var hot = tran.FindChild("hot");
			hot.gameObject.SetActive(area_id == def_area_id);
			
			var info = WorldConfig.GetAreaInfo(area_id);
			if (info == null || !info.CanSelect)
			{
				t.interactable = false;
				UnityEngine.ugui_ext.SetGrayAll(tran.gameObject, true, true, false);
			}
			
			if (set_toggle_off)
				t.isOn = false;
		}
		
		this.SetText("btn_ok/Text", LocalLang.GetLang("btn_enter"));
	}
	
	protected override void OnChange(string id)
	{
		if (id == "area_list")
		{
			var area_id = (_cur_sender as UnityEngine.UI.ToggleGroup).GetSelectedItemId();
			MoveEarthToArea(area_id);
		}
	}
	
	protected override void OnClick(string id)
	{
		switch (id)
		{
			case "btn_ok":
				var area_id = _tg.GetSelectedItemId();
				var msg = LocalLang.GetLang("sa_confirm", GetAreaTitle(area_id, true));
				
				// The id is captured before the dialog opens, so the result is the area that was
				// selected when OK was pressed.
				game_loader.SimpleAlert0.ShowOkCancel(msg, () =>
				{
					selected_area_id = area_id;
				});
				break;
		}
	}
	
	private string GetAreaTitle(string area_id, bool append_fmt)
	{
		string title;
		
		// The key is built from the id, so area "cn" reads key sa_area_cn.
		title = LocalLang.GetLang("sa_area_" + area_id);
		
		if (append_fmt)
			title = "<b>" + title + "</b>";
		
		return title;
	}
	
	public IEnumerator PlayShow()
	{
		_earth.MoveCamera(EarthBehaviour.CameraState.View);
		
		yield return 800;
		
		_info.canvas.enabled = true;
		
		UpdateUI(true);
		yield return Task.Call(_anim.PlayAnim("show"));
		
		// 动画显示后再选中, 影响按钮框弹出动画!!!
		if (def_area_id != null)
		{
			yield return 200;
			
			// Skips the default if the player already picked an area during the wait.
			if (!_tg.HasSelection())
			{
				_tg.SelectItemById(def_area_id);
				MoveEarthToArea(def_area_id);
			}
		}
		
		_info.ray.enabled = true;
	}
	
	public IEnumerator PlayHide()
	{
		_info.ray.enabled = false;
		
		yield return Task.Call(_anim.PlayAnim("hide"));
		
		_earth.MoveCamera(EarthBehaviour.CameraState.Go);
		yield return 500f;
	}
	
	private void MoveEarthToArea(string area_id)
	{
		float x, y;
		GetAreaCoords(area_id, out x, out y);
		_earth.MoveEarth(x, y);
	}
	
	// 地球不同区域坐标, 由于美工直接搞的死值, 没做成节点, 只能这里硬编码了
	private static void GetAreaCoords(string area_id, out float x, out float y)
	{
		// Values are target local euler angles, x for rotate_x and y for rotate_y. Any id not
		// listed here throws, so every toggle name must have a case.
		switch (area_id)
		{
			case "cn":
				x = 340;
				y = 274;
				break;
			
			case "world-us":
				x = 332;
				y = 74;
				break;
			
			case "world-eu":
				x = 330;
				y = 188;
				break;
			
			case "world-sgp":
				x = 10;
				y = 282;
				break;
			
			case "world-br":
				x = 17;
				y = 112;
				break;
			
			case "world-jp":
				x = 332;
				y = 299;
				break;
			
			case "world-kr":
				x = 331;
				y = 292;
				break;
				
			default:
				throw new System.Exception();
		}
	}
}
