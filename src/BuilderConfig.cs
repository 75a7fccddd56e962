/*
 * The build's settings, read once from Resources/config/builder_config.txt (ini): the channel
 * (ly_name, ly_id), the os, the app's version, the default area and language, and the build kind
 * (world build, review build, app store). The loader writes area_id and lang_id back once it has
 * chosen them.
 */
using System.Collections.Generic;
using UnityEngine;

public static class BuilderConfig
{
	public static string ly_name;
	public static string ly_id;
	public static string os_name;
	public static string local_version;
	public static string area_id;
	public static string lang_id;
	// 审核版
	public static int is_shenhe;
	// 全球版, 由玩家所在地选区
	public static int is_world;
	public static bool is_app_store;
	public static string app_id_prefix;

	static BuilderConfig()
	{
		TextAsset ta = Resources.Load("config/builder_config", typeof(TextAsset)) as TextAsset;
		mygui2.Assert.AssertObj(ta, "cant load builder_config");
		Dictionary<string, string> dict = TextParser.ParseIni(ta.text, null);

		ly_name = StringDictUtils.GetString(dict, "ly_name", null);
		ly_id = StringDictUtils.GetString(dict, "ly_id", null);
		os_name = StringDictUtils.GetString(dict, "os_name", null);
		local_version = StringDictUtils.GetString(dict, "local_version", null);
		area_id = StringDictUtils.GetString(dict, "area_id", null);
		lang_id = StringDictUtils.GetString(dict, "lang_id", null);
		is_shenhe = StringDictUtils.GetInt(dict, "is_shenhe", 0);
		is_world = StringDictUtils.GetInt(dict, "is_world", 0);
		is_app_store = StringDictUtils.GetInt(dict, "is_app_store", 0) != 0;
		app_id_prefix = StringDictUtils.GetString(dict, "app_id_prefix", null);
	}

	public static bool is_ios { get { return os_name == "ios"; } }

	public static bool IsWorld { get { return is_world != 0; } }

	public static string ly_name_id { get { return ly_name + "_" + ly_id; } }

	public static string GetAppId()
	{
		return app_id_prefix + "." + ly_name;
	}

	// 显示在左下角
	public static string GetVersionAndLianYun()
	{
		return local_version + "-" + ly_name;
	}

	// 安装包的文件名
	public static string GetAppBinName(string ver)
	{
		return ly_name + "_" + ver + (is_ios ? ".ipa" : ".apk");
	}
}
