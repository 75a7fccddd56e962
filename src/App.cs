/*
 * Static hub that the scene's main MonoBehaviour sets up once and then drives every frame.
 * InitEngine stores the behaviour, skin and Config, adds the SDK component, reports launch stages
 * and applies global engine settings. The Fire* methods then relay Unity's update, GUI and
 * lifecycle callbacks to public events, sending any exception to MyExpception.HandleException and
 * rethrowing only when it returns false. GUI drawing is layered: OnGUIEvent subscribers first,
 * then the loading screen and version label, then OnGUIEvent2 on top. Settings go through
 * MyPlayerPrefs, and channel checks compare BuilderConfig.ly_name against fixed lists.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.IO;
using mygame;
using Test;

//与App封装相关的功能
public static class App
{
	//绑定主App用的GameObject
	public static MonoBehaviour main;
	//强制统一使用的GUISkin
	public static GUISkin skin;
	//全局配置
	public static Config config;
	//全局SDK
	public static ISdk sdk;

	/// <summary>
	/// Incremented in FireUpdate before any handler runs, so handlers see a count that already
	/// includes the current frame.
	/// </summary>
	public static int UpdateCount;
	/// <summary>
	/// Incremented in FireFixedUpdate before FixedUpdateEvent handlers run.
	/// </summary>
	public static int FixedUpdateCount;
    //是否测试16:9还是16:10
    public static bool is_test_169 = false;

	/// <summary>
	/// Set to true in InitEngine, then holds the last value passed to FireOnApplicationFocus;
	/// focus_time records Time.time at each change.
	/// </summary>
	public static bool is_focus = true;
	public static float focus_time;
    /// <summary>
    /// When true, DrawBigLoading still draws the background but skips BigLoadingMessage.
    /// </summary>
    public static bool _hide_error;
    public static bool is_shenhe = false;


	//主要是为了强制更新
	public static event Action PrepUpdateEvent;
	/// <summary>
	/// InitEventHandlers subscribes OnUpdate here, so the clock, tasks and log switches refresh
	/// through this event each frame.
	/// </summary>
	public static event Action UpdateEvent;
	public static event Action LateUpdateEvent;
	public static event Action FixedUpdateEvent;
	public static event Action OnGUIEvent;
	//在SystemUI最上面绘制的OnGUI，比如DrawVersion
	public static event Action OnGUIEvent2;

	public static event Action<bool> OnApplicationFocusEvent;
	//是否退出到桌面
	public static event Action<bool> OnApplicationPauseEvent;
	public static event Action OnApplicationQuitEvent;

    

	//设置App绑定的GameObject，启动后会调用这个函数将Main绑定在引擎控制下
	//如果有部分功能需要在整个App生命周期内运行的，就绑定在main
	internal static void InitEngine(MonoBehaviour main, GUISkin skin)
	{ 
		Log.LogInfo("InitEngine");

		App.main = main;
		// Reporting is initialised before the first ReportPhase call, and the phases bracket
		// sdk.Init so its start and end are reported separately.
		LianYunReport.Init();
		LianYunReport.ReportPhase(Test.LianYunPhase.Start_App);

		App.skin = skin;
		// Config must be a component on main's GameObject: OnUpdate reads its trace flags every
		// frame and OnAppQuit saves it.
		config = main.GetComponent<Config>();
		// The SDK is always a DefaultSdk added at runtime to main's GameObject, so it shares that
		// object's lifetime.
		sdk = main.gameObject.AddComponent<DefaultSdk>();

		LianYunReport.ReportPhase(Test.LianYunPhase.Begin_Sdk_Init);
        sdk.Init();
		LianYunReport.ReportPhase(Test.LianYunPhase.End_Sdk_Init);

		is_focus = true;
		focus_time = Time.time;

		// Every OnGUIEvent handler runs inside this behaviour's OnGUI, so with layout disabled
		// those handlers must draw with explicit Rects rather than GUILayout.
		main.useGUILayout = false;
		// Keeps main, and with it the SDK component and every relay, alive across scene loads.
		GameObject.DontDestroyOnLoad(main.gameObject);
		// OnUpdate passes this same value to FrameTime.StartFrame each frame.
		Application.targetFrameRate = 30;

		// Logged errors and Task exceptions go to the same handler that the Fire methods use.
		Application.RegisterLogCallback(MyExpception.OnLogCallback);
		Task.ExceptionHandler = MyExpception.HandleException;

		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		// Scale is computed from the current screen before InitSkin runs and before any drawing
		// calls GUIScale.Scale.
		GUIScale.UpdateScale(Screen.width, Screen.height);
		AppTime.Update();

        mygui2.UIChain.Init();
		
		InitSkin();
		// Canvas rebuilds no longer run on their own; FireLateUpdate performs them after
		// LateUpdateEvent handlers, so UI changes made there show in the same frame.
		UnityEngine.UI.CanvasUpdateRegistry.instance.DisableAutoUpdate();

        NetworkUtils0.IsSupport_ipv6_only = BuilderConfig.is_app_store || Application.isEditor;
        // Handlers are attached last, so the first OnUpdate finds config and sdk already set.
        InitEventHandlers();
	}

	internal static void FireUpdate()
	{
		// PrepUpdateEvent always runs before UpdateEvent; if a PrepUpdate handler throws,
		// UpdateEvent is skipped for that frame.
		try
		{
			++UpdateCount;
			if (PrepUpdateEvent != null) PrepUpdateEvent();
			if (UpdateEvent != null) UpdateEvent();
		}
		catch(Exception e)
		{
			if (!MyExpception.HandleException(e))
			{
				// A bare throw keeps the original stack trace when the handler declines the
				// exception.
				throw;
			}
		}
	}

	internal static void FireLateUpdate()
	{
		try
		{
			if (LateUpdateEvent != null) LateUpdateEvent();
			// If a LateUpdate handler throws, the canvas update is skipped for this frame.
			UnityEngine.UI.CanvasUpdateRegistry.instance.PerformUpdate();
        }
		catch(Exception e)
		{
			if (!MyExpception.HandleException(e))
			{
				throw;
			}
		}
	}

	internal static void FireFixedUpdate()
	{
		try
		{
			++FixedUpdateCount;
			if (FixedUpdateEvent != null) FixedUpdateEvent();
		}
		catch(Exception e)
		{
			if (!MyExpception.HandleException(e))
			{
				throw;
			}
		}
	}

	internal static void FireOnGUI()
	{
		try
		{
			// The shared skin is reassigned on every pass so all subscribers draw with it.
			// OnGUIEvent2 runs after DrawSystemUI and so draws over the loading screen, which
			// keeps AppLoader's retry prompt visible.
			GUI.skin = skin;
			if (OnGUIEvent != null) OnGUIEvent();
			DrawSystemUI();
			if (OnGUIEvent2 != null) OnGUIEvent2();
		}
		catch(Exception e)
		{
			if (!MyExpception.HandleException(e))
			{
				throw;
			}
		}
	}

	internal static void FireOnApplicationFocus(bool flag)
	{
		try
		{
			// State is updated before handlers run, so a handler reading is_focus or focus_time
			// sees the new values.
			is_focus = flag;
			focus_time = Time.time;
			if (OnApplicationFocusEvent != null) OnApplicationFocusEvent(flag);
		}
		catch(Exception e)
		{
			if (!MyExpception.HandleException(e))
			{
				throw;
			}
		}
	}

	internal static void FireOnApplicationPause(bool flag)
	{
		try
		{
			if (OnApplicationPauseEvent != null) OnApplicationPauseEvent(flag);
		}
		catch(Exception e)
		{
			if (!MyExpception.HandleException(e))
			{
				throw;
			}
		}
	}

	internal static void FireOnApplicationQuit()
	{
		try
		{
			if (OnApplicationQuitEvent != null) OnApplicationQuitEvent();
		}
		catch(Exception e)
		{
			if (!MyExpception.HandleException(e))
			{
				throw;
			}
		}
	}

	static void InitEventHandlers()
	{
		UpdateEvent += OnUpdate;
		OnApplicationQuitEvent += OnAppQuit;
	}

	static void OnUpdate()
	{
		FrameTime.StartFrame(Application.targetFrameRate);
		AppTime.Update();
		// Seconds become whole milliseconds, truncated: a Time.time of 12.3456 s passes 12345.
		Task.UpdateAll((int)(Time.time * 1000));
		// Log switches follow Config every frame, so a trace flag changed in Config takes effect
		// on the next update.
		UpdateConfig();
	}

	static void OnAppQuit()
	{
		// Runs as a quit handler: Config is saved first, then MyPlayerPrefs is flushed.
		config.SaveConfig();
        MyPlayerPrefs.Save();
    }

	static void UpdateConfig()
	{
		Log.EnableGameState = config.trace_game_state;
		Log.EnableNetLog = config.trace_net;
		Log.EnableUI = config.trace_ui;
		WWWLoader.EnableInfo = config.trace_www;
	}

	public static string LoadAreaConfig(string area_id = null)
	{
		// Reads the same "area_id" key that SaveAreaConfig writes, passing the argument as the
		// second value to GetString.
		return MyPlayerPrefs.GetString("area_id", area_id);
	}

	public static void SaveAreaConfig(string area_id)
	{
		MyPlayerPrefs.SetString("area_id", area_id);
    }

	public static string LoadLangConfig(string lang_id = null)
	{
		return MyPlayerPrefs.GetString("lang_id", lang_id);
	}

	public static void SaveLangCofnig(string lang_id)
	{
		MyPlayerPrefs.SetString("lang_id", lang_id);
	}

    public static void SaveTexQualityConfig(int tex_quality)
    {
        MyPlayerPrefs.SetInt("config.tex_quality", tex_quality);
    }

	/// <summary>
	/// With a supported SDK the value comes from the SDK, otherwise from Config. Location ids are
	/// upper-cased and language ids lower-cased, so comparisons against them must use those cases.
	/// </summary>
	public static string GetDeviceLocationId()
	{
		if (sdk.IsSupported)
		{
			return sdk.CallSDKFuncString("getsystemLocation").ToUpper();
		}
		return config._device_location_id.ToUpper();
	}

	public static string GetDeviceLangId()
	{
		if (sdk.IsSupported)
		{
			return sdk.CallSDKFuncString("getsystemLang").ToLower();
		}
		return config._device_lang_id.ToLower();
	}

	public static void SetSdkLocation(string sdk_location_id)
	{
		// Does nothing when the SDK is not supported.
		if (sdk.IsSupported)
		{
			sdk.CallSDKFunc("setkunlunLocation", sdk_location_id);
		}
	}

    public static void SetSdkLangId(string sdk_lang_id)
    {
        if (sdk.IsSupported)
        {
            sdk.CallSDKFunc("setLang", sdk_lang_id);
        }
    }

    public static string GetPersistentPath()
	{
		return Application.persistentDataPath;
	}

	/// <summary>
	/// A null or empty sub_dir returns persistentDataPath unchanged and creates nothing; otherwise
	/// the subfolder is created on first request.
	/// </summary>
	public static string GetLocalSavePath(string sub_dir = null)
	{
		string path = Application.persistentDataPath;
		if (!string.IsNullOrEmpty(sub_dir))
		{
			path = Path.Combine(path, sub_dir);
			if (!Directory.Exists(path))
			{
				Directory.CreateDirectory(path);
			}
		}
		return path;
    }

    static string _asset_path = null;
	public static string GetAssetPath()
	{
		// Cached after the first call, so the folder is created and logged only once; combining
		// with "assets/" gives a path that ends in a separator.
		if (_asset_path == null)
		{
            string sub_dir = "assets/";
            _asset_path = GetLocalSavePath(sub_dir);
			Log.LogGameState("GetAssetPath, init:{0}", _asset_path);
        }
		return _asset_path;
    }

    /// <summary>
    /// Each channel check is an exact, case-sensitive comparison of BuilderConfig.ly_name,
    /// evaluated on every access.
    /// </summary>
    public static bool IsLyTw
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "tw_kl" || ly_name == "tw_kimi" || ly_name == "tw2_kl" || ly_name == "tw2_kimi";
        }
    }

    public static bool IsLyTwgg
    {
        get
        {
            // On ios builds this is false even for names that IsLyTw accepts.
            if (BuilderConfig.os_name == "ios")
                return false;

            string ly_name = BuilderConfig.ly_name;
            return ly_name == "tw_kl" || ly_name == "tw2_kl";
    
        }
    }

    public static bool IsLyTw3th
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "tw_kimi" || ly_name == "tw2_kimi";
        }
    }

    public static bool IsEurope
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "world" || ly_name == "na"  || ly_name == "world2" || ly_name == "ar2" || ly_name == "ru2" || ly_name == "sgp" || ly_name == "ru" || ly_name == "ar_ios" || ly_name == "ar" ||
                ly_name == "eu_gg" || ly_name == "na_ios" || ly_name == "sgp_ios" || ly_name == "sgp" || ly_name == "ru_ios" || ly_name == "br_gg" || ly_name == "br_huawei" || ly_name == "br2" || ly_name == "br_ios" || ly_name == "eu_ios" || ly_name == "amazon" || ly_name == "world_huawei" || ly_name=="world_uc";
        }
    }

    public static bool isEurope2
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            // Every name here is also in the IsEurope list, so isEurope2 being true implies
            // IsEurope is true.
            return ly_name == "br2" || ly_name == "world2" || ly_name == "ru2" || ly_name == "ar2";
        }
    }

    public static bool IsKorea
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            // kr_os and kr_gg, tested alone by IsKoreaOneStore and IsKoreaGoogle, are both in this
            // set.
            return ly_name == "kr_gg" || ly_name == "kr_os" || ly_name == "kr";
        }
    }

    public static bool IsKoreaOneStore
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "kr_os";
        }
    }
    public static bool IsKoreaGoogle
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "kr_gg";
        }
    }
    public static bool Isth
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "th_gg" || ly_name == "th";
        }
    }
    public static bool isvn
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "vn_gg" || ly_name == "vn";
        }
    }
    public static bool istvcn
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "tvcn_gg" || ly_name == "tvcn_ios";
        }
    }
    public static bool IsJP
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "jp" || ly_name == "jp_ios";
        }
    }

    public static bool isyinhu
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "yinghu_ios" || ly_name == "tqz_ios" || ly_name == "tyzj_ios" || ly_name == "yinghu" || ly_name == "syz_ios";
        }
    }

    public static bool isqtld
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "qtld_aycs_ios" || ly_name == "yijie_qtld" || ly_name == "qtld_ahlq_ios" || ly_name == "qtld_byh_ios" || ly_name == "qtld_lmjx_ios" ||
                ly_name == "qtld_lqzg_ios" || ly_name == "qtld_mfdl_ios" || ly_name == "qtld";
        }
    }

    public static bool isyushi
    {
        get
        {
            string ly_name = BuilderConfig.ly_name;
            return ly_name == "sywj_ios" || ly_name == "ys" || ly_name == "ys_zsjl" || ly_name == "ys_syjh" || ly_name == "zsjl_ios" || ly_name == "syjh_ios" || ly_name == "yxm" || ly_name == "yxm_syjh" || ly_name == "yxm_ios";
        }
    }

    static void InitSkin()
    {
        // Skin scaling is skipped in the editor; the skin's font is registered for UnityEngine.UI
        // Text in every case.
        if (!Application.isEditor) 
		    GUIUtils.ScaleSkin(skin);
        UnityEngine.UI.Text.RegisterFont(skin.font);
	}
	
	static void DrawSystemUI()
	{
		// The background is drawn with GUI.color alpha set to DrawBigLoadingAlpha, and the
		// previous colour is restored so later drawing in the same pass is not faded.
		if (DrawBigLoadingEnabled)
		{
			Color c = GUI.color;
			GUI.color = new Color(1, 1, 1, DrawBigLoadingAlpha);
			DrawBigLoading();
			GUI.color = c;
		}
		if (DrawHealthTipsEnabled) DrawHealthTips();
		if (DrawVersionEnabled) DrawVersion();
	}



	public static bool DrawBigLoadingEnabled = true;
	/// <summary>
	/// Opacity for the loading background and message; ChangeBigLoadingAlpha animates it.
	/// </summary>
	public static float DrawBigLoadingAlpha = 1;
	static ShadowStyle _loading_style;
	static Texture2D _loading_tex;
	static Texture2D _logo_tex;
	
	/// <summary>
	/// Text shown at the bottom of the loading screen; null or empty draws nothing.
	/// </summary>
	public static string BigLoadingMessage;

	static void DrawBigLoading()
	{
		// Loaded on the first draw and then cached.
		if (_loading_tex == null)		
		{
			_loading_tex = Resources.Load("images/loading/bg_loading", typeof(Texture2D)) as Texture2D;
		}
        //图片裁剪
        int height = Screen.height;
        // Fixed 2.165:1 image scaled to full screen height and centred: on a 1920x1080 screen it
        // is 2338.2 wide and x is -209.1, so both sides are cropped; on wider screens x is
        // positive and the sides are left uncovered.
        float width = height * 2.165f;
        float x = (Screen.width - width) / 2;
        Rect rect = new Rect(x, 0, width, height);
		GUI.DrawTexture(rect, _loading_tex);

        string msg = BigLoadingMessage;
        if (!_hide_error && string.IsNullOrEmpty(msg) == false)
        {
            const int h = 20;
            if (_loading_style == null)
            {
                // Built once with a font size scaled from 18; it is not rebuilt if GUIScale
                // changes later.
                _loading_style = new ShadowStyle(Color.white, TextAnchor.LowerCenter, GUIScale.Scale(18), true, Color.black, new Vector2(1, 1));
            }
            // The rect stops a scaled 20 px above the bottom, and the LowerCenter anchor places
            // the text just above that margin.
            Rect r = new Rect(0, 0, Screen.width, Screen.height - GUIScale.Scale(h));
            _loading_style.Draw(r, msg);
        }
	}

    /// <summary>
    /// Must be run as a coroutine, e.g. started on App.main. Each frame sets the alpha from elapsed
    /// time: from 1 to 0 over 0.5 s gives 0.5 after 0.25 s. It ends on the frame the rate reaches
    /// 1, so the final value is exactly to.
    /// </summary>
    public static IEnumerator ChangeBigLoadingAlpha(float from, float to, float duration)
    {
        float time_start = Time.time;
        while (true)
        {
            float time_pass = Time.time - time_start;
            float rate = Mathf.Clamp01(time_pass / duration);
            DrawBigLoadingAlpha = Mathf.Lerp(from, to, rate);
            if (rate >= 1)
            {
                break;
            }
            yield return null;
        }
    }

    public static bool DrawHealthTipsEnabled = true;
	static ShadowStyle _health_style;

	static void DrawHealthTips()
	{
    }


    public static bool DrawVersionEnabled = true;

    static int _ver_fsize = -1;
    static Rect _ver_rc;
	static void DrawVersion()
	{
        string ver_txt = BuilderConfig.GetVersionAndLianYun();
        var style = skin.label;
        // The bottom-left rect is measured only when skin.label's font size differs from the last
        // one measured; _ver_fsize starts at -1 so the first call always measures.
        if (_ver_fsize != style.fontSize)
        {
            Vector2 sz = style.CalcSize(new GUIContent(ver_txt));
            _ver_fsize = style.fontSize;
            _ver_rc = new Rect(0, Screen.height - sz.y, sz.x, sz.y);
        }
        GUI.Label(_ver_rc, ver_txt);
    }

	public static string GetHealthGameTip()
	{
        return "抵制不良游戏，拒绝盗版游戏。注意自我保护，谨防受骗上当。适度游戏益脑，沉迷游戏伤身。合理安排时间，享受健康生活。";
    }
}
