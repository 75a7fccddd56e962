/*
 * Text and data helpers of the loader: ini and url-query parsing, typed reads from a string
 * dictionary, string splitting and the shared char buffer of RT_Parser, a small JSON decoder
 * (Hashtable, ArrayList, string, int for whole numbers, double, bool, null), filling public fields
 * from a Hashtable, and version numbers such as "1.2.3".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

public static class TextParser
{
	// Lines of key<sep>value; blank lines, lines without sep and lines starting with # or ; are
	// skipped. Key and value are trimmed, the value keeps any further sep.
	public static Dictionary<string, string> ParseIni(string text, Dictionary<string, string> dict, char sep = '=')
	{
		if (dict == null)
		{
			dict = new Dictionary<string, string>();
		}
		if (text == null)
		{
			return dict;
		}

		foreach (string line0 in text.Split('\n'))
		{
			string line = line0.Trim();
			if (line.Length == 0 || line[0] == '#' || line[0] == ';')
			{
				continue;
			}
			int i = line.IndexOf(sep);
			if (i <= 0)
			{
				continue;
			}
			string key = line.Substring(0, i).Trim();
			string value = line.Substring(i + 1).Trim();
			dict[key] = value;
		}
		return dict;
	}

	public static string SaveIni(Dictionary<string, string> dict, char sep = '=')
	{
		StringBuilder sb = new StringBuilder();
		foreach (KeyValuePair<string, string> kv in dict)
		{
			sb.Append(kv.Key).Append(sep).Append(kv.Value).Append('\n');
		}
		return sb.ToString();
	}

	// a=1&b=2, values are url-unescaped
	public static Dictionary<string, string> ParseUrl(string text)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		if (string.IsNullOrEmpty(text))
		{
			return dict;
		}

		foreach (string part in text.Split('&'))
		{
			if (part.Length == 0)
			{
				continue;
			}
			int i = part.IndexOf('=');
			string key = i < 0 ? part : part.Substring(0, i);
			string value = i < 0 ? string.Empty : part.Substring(i + 1);
			dict[Uri.UnescapeDataString(key)] = Uri.UnescapeDataString(value);
		}
		return dict;
	}
}

// Typed reads; a missing key or a value that does not parse gives def_value.
public static class StringDictUtils
{
	public static int GetInt(Dictionary<string, string> dict, string key, int def_value)
	{
		string s; int v;
		if (dict.TryGetValue(key, out s) && int.TryParse(s, out v))
		{
			return v;
		}
		return def_value;
	}

	public static long GetLong(Dictionary<string, string> dict, string key, long def_value)
	{
		string s; long v;
		if (dict.TryGetValue(key, out s) && long.TryParse(s, out v))
		{
			return v;
		}
		return def_value;
	}

	public static float GetFloat(Dictionary<string, string> dict, string key, float def_value)
	{
		// Same culture as the value.ToString() that wrote it.
		string s; float v;
		if (dict.TryGetValue(key, out s) && float.TryParse(s, out v))
		{
			return v;
		}
		return def_value;
	}

	public static string GetString(Dictionary<string, string> dict, string key, string def_value)
	{
		string s;
		if (dict.TryGetValue(key, out s))
		{
			return s;
		}
		return def_value;
	}
}

public static class StringUtils
{
	// Places past the text that CopyToBuff clears, so a parser may look a few chars ahead.
	public const int BUFF_PAD = 8;

	// "a, b,,c" => {"a", "b", "c"}; null stays null.
	public static string[] ParseStringArr(string str, char sep)
	{
		if (str == null)
		{
			return null;
		}
		List<string> list = new List<string>();
		foreach (string s in str.Split(sep))
		{
			string t = s.Trim();
			if (t.Length > 0)
			{
				list.Add(t);
			}
		}
		return list.ToArray();
	}

	// Copies text to the start of buff, growing it when needed; with pad the BUFF_PAD places after
	// the text are cleared, so reads past the end see '\0' and not an older, longer text.
	public static void CopyToBuff(string text, ref char[] buff, bool pad)
	{
		int len = text.Length;
		int need = len + BUFF_PAD;
		if (buff == null || buff.Length < need)
		{
			int size = buff != null ? buff.Length : 0;
			buff = new char[Math.Max(size * 2, need)];
		}
		text.CopyTo(0, buff, 0, len);
		if (pad)
		{
			Array.Clear(buff, len, BUFF_PAD);
		}
	}
}

public static class MiniJSON
{
	// Hashtable, ArrayList, string, int (long when larger), double, bool or null; null when the
	// text is not JSON.
	public static object JsonDecode(string json)
	{
		if (json == null)
		{
			return null;
		}
		int i = 0;
		bool ok = true;
		object v = ParseValue(json, ref i, ref ok);
		SkipSpace(json, ref i);
		if (!ok || i != json.Length)
		{
			return null;
		}
		return v;
	}

	static void SkipSpace(string s, ref int i)
	{
		while (i < s.Length && char.IsWhiteSpace(s[i]))
		{
			i++;
		}
	}

	static object ParseValue(string s, ref int i, ref bool ok)
	{
		SkipSpace(s, ref i);
		if (i >= s.Length)
		{
			ok = false;
			return null;
		}

		char c = s[i];
		if (c == '{') return ParseObject(s, ref i, ref ok);
		if (c == '[') return ParseArray(s, ref i, ref ok);
		if (c == '"') return ParseString(s, ref i, ref ok);
		if (c == '-' || (c >= '0' && c <= '9')) return ParseNumber(s, ref i, ref ok);
		if (string.CompareOrdinal(s, i, "true", 0, 4) == 0) { i += 4; return true; }
		if (string.CompareOrdinal(s, i, "false", 0, 5) == 0) { i += 5; return false; }
		if (string.CompareOrdinal(s, i, "null", 0, 4) == 0) { i += 4; return null; }

		ok = false;
		return null;
	}

	// After '{' or '[': true when close follows at once.
	static bool OpenEmpty(string s, ref int i, char close)
	{
		i++;
		SkipSpace(s, ref i);
		if (i < s.Length && s[i] == close)
		{
			i++;
			return true;
		}
		return false;
	}

	// After an item: 1 when a ',' follows, 0 when close ends the container, -1 on anything else.
	static int NextItem(string s, ref int i, char close)
	{
		SkipSpace(s, ref i);
		if (i < s.Length && s[i] == ',')
		{
			i++;
			return 1;
		}
		if (i < s.Length && s[i] == close)
		{
			i++;
			return 0;
		}
		return -1;
	}

	static Hashtable ParseObject(string s, ref int i, ref bool ok)
	{
		Hashtable ht = new Hashtable();
		if (OpenEmpty(s, ref i, '}'))
		{
			return ht;
		}

		while (true)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length || s[i] != '"')
			{
				break;
			}
			string key = ParseString(s, ref i, ref ok);
			SkipSpace(s, ref i);
			if (!ok || i >= s.Length || s[i] != ':')
			{
				break;
			}
			i++;
			ht[key] = ParseValue(s, ref i, ref ok);
			int next = ok ? NextItem(s, ref i, '}') : -1;
			if (next == 0)
			{
				return ht;
			}
			if (next < 0)
			{
				break;
			}
		}
		ok = false;
		return null;
	}

	static ArrayList ParseArray(string s, ref int i, ref bool ok)
	{
		ArrayList arr = new ArrayList();
		if (OpenEmpty(s, ref i, ']'))
		{
			return arr;
		}

		while (true)
		{
			arr.Add(ParseValue(s, ref i, ref ok));
			int next = ok ? NextItem(s, ref i, ']') : -1;
			if (next == 0)
			{
				return arr;
			}
			if (next < 0)
			{
				break;
			}
		}
		ok = false;
		return null;
	}

	static string ParseString(string s, ref int i, ref bool ok)
	{
		StringBuilder sb = new StringBuilder();
		i++; // "
		while (i < s.Length)
		{
			char c = s[i++];
			if (c == '"')
			{
				return sb.ToString();
			}
			if (c != '\\')
			{
				sb.Append(c);
				continue;
			}
			if (i >= s.Length)
			{
				break;
			}
			c = s[i++];
			switch (c)
			{
			case '"': case '\\': case '/': sb.Append(c); break;
			case 'b': sb.Append('\b'); break;
			case 'f': sb.Append('\f'); break;
			case 'n': sb.Append('\n'); break;
			case 'r': sb.Append('\r'); break;
			case 't': sb.Append('\t'); break;
			case 'u':
				int code;
				if (i + 4 > s.Length
					|| !int.TryParse(s.Substring(i, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
				{
					ok = false;
					return null;
				}
				sb.Append((char)code);
				i += 4;
				break;
			default:
				ok = false;
				return null;
			}
		}
		ok = false;
		return null;
	}

	static object ParseNumber(string s, ref int i, ref bool ok)
	{
		int start = i;
		bool is_float = false;
		if (s[i] == '-')
		{
			i++;
		}
		while (i < s.Length)
		{
			char c = s[i];
			if (c == '.' || c == 'e' || c == 'E' || c == '+' || c == '-')
			{
				is_float = true;
			}
			else if (c < '0' || c > '9')
			{
				break;
			}
			i++;
		}

		string str = s.Substring(start, i - start);
		if (!is_float)
		{
			int iv; long lv;
			if (int.TryParse(str, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out iv)) return iv;
			if (long.TryParse(str, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out lv)) return lv;
		}
		double dv;
		if (double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out dv))
		{
			return dv;
		}
		ok = false;
		return null;
	}
}

public static class ReflectionUtils
{
	// Sets obj's public fields named by ht's keys; numbers and strings are converted to a
	// number or string field's type, keys without a field and values of another kind are left out.
	public static void FromHashtable(Hashtable ht, object obj)
	{
		Type type = obj.GetType();
		foreach (DictionaryEntry kv in ht)
		{
			FieldInfo field = type.GetField(kv.Key as string ?? string.Empty, BindingFlags.Public | BindingFlags.Instance);
			if (field == null)
			{
				continue;
			}

			object value = kv.Value;
			Type ft = field.FieldType;
			if (value == null)
			{
				if (!ft.IsValueType)
				{
					field.SetValue(obj, null);
				}
			}
			else if (ft.IsInstanceOfType(value))
			{
				field.SetValue(obj, value);
			}
			else if (value is IConvertible && (ft.IsPrimitive || ft == typeof(string) || ft == typeof(decimal)))
			{
				field.SetValue(obj, Convert.ChangeType(value, ft, CultureInfo.InvariantCulture));
			}
		}
	}
}

// "1.2.3": numbers split by '.', a part that is not a number counts as 0.
public class VersionNum
{
	int[] _nums;

	public VersionNum(string str)
	{
		string[] parts = (str ?? string.Empty).Trim().Split('.');
		_nums = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			int.TryParse(parts[i].Trim(), out _nums[i]);
		}
	}

	int Get(int i)
	{
		return i < _nums.Length ? _nums[i] : 0;
	}

	// Compares the first count parts, missing parts being 0.
	internal int Compare(VersionNum other, int count)
	{
		int n = Math.Min(count, Math.Max(_nums.Length, other._nums.Length));
		for (int i = 0; i < n; i++)
		{
			int d = Get(i).CompareTo(other.Get(i));
			if (d != 0)
			{
				return d;
			}
		}
		return 0;
	}

	public bool IsMajorMinorEqual(VersionNum other)
	{
		return Compare(other, 2) == 0;
	}

	public bool IsMajorMinorLess(VersionNum other)
	{
		return Compare(other, 2) < 0;
	}

	public override string ToString()
	{
		return string.Join(".", Array.ConvertAll(_nums, x => x.ToString()));
	}
}

public static class ConfigFileUtils
{
	// The value may list several versions ("1.2.0,1.1.5"); gives the oldest, null when the key
	// is missing or empty.
	public static string GetOldestVersion(Dictionary<string, string> dict, string key)
	{
		string value;
		if (!dict.TryGetValue(key, out value))
		{
			return null;
		}

		string oldest = null;
		VersionNum oldest_num = null;
		foreach (string s in StringUtils.ParseStringArr(value, ','))
		{
			VersionNum num = new VersionNum(s);
			if (oldest == null || num.Compare(oldest_num, int.MaxValue) < 0)
			{
				oldest = s;
				oldest_num = num;
			}
		}
		return oldest;
	}
}
