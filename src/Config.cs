/*
 * Config is the component beside Main on the scene object: the log switches and picture quality
 * (saved in the prefs as "config.<field>" on quit), the device settings used when there is no
 * SDK, and the current platform's res_url with the addresses under it. LocalConfig is the
 * optional local_config.ini in the persistent path that points the loader at another res_url.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class Config : MonoBehaviour
{
	public bool trace_game_state = true;
	public bool trace_net = false;
	public bool trace_ui = false;
	public bool trace_www = true;
	// 画质, 0为自动
	public int tex_quality = 0;

	// 以_开头的不存档
	// 没有SDK时的设备所在地和语言
	public string _device_location_id = "SG";
	public string _device_lang_id = "en";
	// 使用上次选择的区和语言
	public bool _use_last_loc_lang = true;
	// editor下使用本地的GameBase.dll
	public bool _use_local_dll_base = false;

	// 当前平台的资源地址, 以/结尾
	public static string res_url;

	public static string ServerVersionConfigUrl { get { return res_url + "server_version_config.txt"; } }
	public static string ShareAssetbundlesUrl { get { return res_url; } }
	public static string ShareAssetPath { get { return ShareAssetbundlesUrl + "share_data/"; } }

	public void Init()
	{
		LocalConfig.Load();
	}

	public void SaveConfig()
	{
		MyPlayerPrefs.SaveObject("config", this);
	}
}

public static class LocalConfig
{
	// 不为null时代替平台的res_url
	public static string res_url;
	// 不用平台信息中的config_str, 从res_url下载
	public static bool use_local_res_url;

	public static void Load()
	{
		string pathname = Path.Combine(App.GetPersistentPath(), "local_config.ini");
		Dictionary<string, string> dict = new Dictionary<string, string>();
		if (File.Exists(pathname))
		{
			dict = TextParser.ParseIni(File.ReadAllText(pathname), null);
			Log.LogInfo("load local_config:{0}", pathname);
		}
		res_url = StringDictUtils.GetString(dict, "res_url", null);
		use_local_res_url = StringDictUtils.GetInt(dict, "use_local_res_url", 0) != 0;
	}
}
