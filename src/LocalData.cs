/*
 * Data the loader reads from the build's Resources: the world config (areas and languages) and
 * the texts of the chosen language (Resources/lang/<lang_id>.txt, ini).
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class LocalDataLoader
{
	/// <summary>
	/// The same path names the Resources asset and, with ".json" added, the updated file under the
	/// persistent path.
	/// </summary>
	const string WORLD_CONFIG = "config/world_config";

	// use_extern: 先用持久目录下更新的文件
	public static string Load_WorldConfig(bool use_extern)
	{
		if (use_extern)
		{
			string pathname = Path.Combine(App.GetPersistentPath(), WORLD_CONFIG + ".json");
			if (File.Exists(pathname))
			{
				return File.ReadAllText(pathname);
			}
		}

		// Reached when use_extern is false or no updated file exists; gives null when the asset is
		// missing too.
		TextAsset ta = Resources.Load(WORLD_CONFIG, typeof(TextAsset)) as TextAsset;
		return ta != null ? ta.text : null;
	}
}

public static class LocalLang
{
	const string DEFAULT_LANG_ID = "en";

	/// <summary>
	/// Starts empty, so GetLang before Load gives back each key unchanged.
	/// </summary>
	static Dictionary<string, string> _texts = new Dictionary<string, string>();

	// 按BuilderConfig.lang_id加载, 没有该语言用英语
	public static void Load()
	{
		string lang_id = BuilderConfig.lang_id;
		TextAsset ta = Resources.Load("lang/" + lang_id, typeof(TextAsset)) as TextAsset;
		if (ta == null)
		{
			Log.LogError("cant load lang:{0}", lang_id);
			ta = Resources.Load("lang/" + DEFAULT_LANG_ID, typeof(TextAsset)) as TextAsset;
		}
		_texts = TextParser.ParseIni(ta.text, null);
		// Logs the requested lang_id even when the English texts were loaded instead.
		Log.LogInfo("LocalLang.Load, lang_id:{0}, count:{1}", lang_id, _texts.Count);
	}

	// 没有的key返回key本身; 有args时按string.Format格式化
	public static string GetLang(string key, params object[] args)
	{
		string text;
		if (!_texts.TryGetValue(key, out text))
		{
			return key;
		}
		// Without args the text is not formatted, so braces in it stay as written.
		if (args.Length > 0)
		{
			text = string.Format(text, args);
		}
		return text;
	}
}
