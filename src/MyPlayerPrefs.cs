/*
 * Keeps string settings in memory, filled by Load from a file parsed with TextParser.ParseIni and
 * written back by Save only after a setter or Remove has marked them changed. Typed getters and
 * setters convert values to and from strings, with booleans stored as 1 or 0. LoadObject and
 * SaveObject use reflection to map an object's public int and bool fields to keys of the form
 * name.field. Load must run before any other call, since the dictionary is created there.
 */
using System.Collections.Generic;
using System.IO;

public static class MyPlayerPrefs
{
	static string _pathname = null;
	/// <summary>
	/// Set by every setter and by Remove, even when the key was absent; cleared by Load and after a
	/// successful write, so Save skips the file when nothing changed.
	/// </summary>
	static bool _modify = false;
	static Dictionary<string, string> _dict;

	public static void Load(string pathname)
	{
		Log.LogInfo("load PlayerPrefs, pathname:{0}", pathname);

		_pathname = pathname;
		_modify = false;

		// A missing file yields an empty dictionary, so every getter falls back to its default.
		if (File.Exists(pathname))
		{
			string s = File.ReadAllText(pathname);
			_dict = TextParser.ParseIni(s, null);
		}
		else
		{
			_dict = new Dictionary<string, string>();
		}
	}

	public static void Save()
	{
		if (_modify)
		{
			string s = TextParser.SaveIni(_dict);
			// A failed write is swallowed and _modify stays true, so the next Save tries again.
			try
			{
				File.WriteAllText(_pathname, s);
				_modify = false;
			}
			catch (System.Exception)
			{

			}
		}
	}

	public static void Remove(string key)
	{
		_dict.Remove(key);
		_modify = true;
	}

	public static int GetInt(string key, int def_value)
	{
		return StringDictUtils.GetInt(_dict, key, def_value);
	}
	public static void SetInt(string key, int value)
	{
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static long GetLong(string key, long def_value)
	{
		return StringDictUtils.GetLong(_dict, key, def_value);
	}
	public static void SetLong(string key, long value)
	{
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static string GetString(string key, string def_value)
	{
		return StringDictUtils.GetString(_dict, key, def_value);
	}
	public static void SetString(string key, string value)
	{
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static float GetFloat(string key, float def_value)
	{
		return StringDictUtils.GetFloat(_dict, key, def_value);
	}
	public static void SetFloat(string key, float value)
	{
		_dict[key] = value.ToString();
		_modify = true;
	}

	public static bool GetBoolean(string name, bool defaultValue)
	{
		// Stored as an int, so any nonzero value reads as true; a default of true looks up with
		// fallback 1.
		return GetInt(name, defaultValue ? 1 : 0) != 0;
	}
	public static void SetBoolean(string name, bool value)
	{
		SetInt(name, value ? 1 : 0);
	}

	//--------------------------
	public static void LoadObject(string name, object obj)
	{
		object value = null;
		System.Reflection.FieldInfo[] fields = GetFields(obj);
		foreach (System.Reflection.FieldInfo v in fields)
		{
			// 忽略
			if (v.Name.StartsWith("_")) { continue; }

			string key = name + "." + v.Name;
			//-
			object v0 = v.GetValue(obj);
			// Only int and bool fields are read; fields of other types keep their value, and the
			// current value is the default when the key is missing.
			if (v.FieldType == typeof(int))
			{
				value = MyPlayerPrefs.GetInt(key, (int)v0);
			}
			else if (v.FieldType == typeof(bool))
			{
				value = MyPlayerPrefs.GetBoolean(key, (bool)v0);
			}
			else
			{
				continue;
			}
			v.SetValue(obj, value);
		}
	}

	public static void SaveObject(string name, object obj, string prefix_has = null)
	{
		System.Reflection.FieldInfo[] fields = GetFields(obj);
		foreach (System.Reflection.FieldInfo v in fields)
		{
			// 忽略
			if (v.Name.StartsWith("_")) { continue; }
			// 存档bit(s)
			if (prefix_has != null && !v.Name.StartsWith(prefix_has)) { continue; }

			// With prefix_has set, only fields whose names start with it are written; field hp
			// under name player is saved as player.hp.
			string key = name + "." + v.Name;
			//-
			object v0 = v.GetValue(obj);
			if (v.FieldType == typeof(int))
			{
				MyPlayerPrefs.SetInt(key, (int)v0);
			}
			else if (v.FieldType == typeof(bool))
			{
				MyPlayerPrefs.SetBoolean(key, (bool)v0);
			}
		}
	}

	static System.Reflection.FieldInfo[] GetFields(object obj)
	{
		System.Type type = obj.GetType();
		// Only public instance fields are visited, which is why underscore names are skipped by a
		// separate check.
		return type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
	}
}
