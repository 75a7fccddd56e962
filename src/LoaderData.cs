/*
 * Data the loader passes between its steps: the unpacked files of GameBase (DataFile), the
 * version files (local version.txt and the remote version read from the platform config), one
 * platform of the platform server's list, and the interface GameBase's main type implements.
 */
using System.Collections.Generic;
using System.IO;

// 按文件名保存的数据
public class DataFile
{
	Dictionary<string, byte[]> _datas = new Dictionary<string, byte[]>();

	public void AddData(string name, byte[] data)
	{
		_datas[name] = data;
	}

	// 没有返回null
	public byte[] GetData2(string name)
	{
		byte[] data;
		_datas.TryGetValue(name, out data);
		return data;
	}
}

// 版本信息, dll_version为GameBase的版本
public abstract class VersionIniFile
{
	protected const string KEY_DLL_VER = "dll_version";

	protected Dictionary<string, string> _dict;

	public string Pathname { get; protected set; }

	public string GetDllVer()
	{
		return StringDictUtils.GetString(_dict, KEY_DLL_VER, null);
	}
}

// 本地的version.txt
public class LocalIniFile : VersionIniFile
{
	// 文件不存在为空, 读不了则抛出异常
	public void Load(string pathname)
	{
		Pathname = pathname;

		string s = string.Empty;
		try
		{
			s = File.ReadAllText(pathname);
		}
		catch (FileNotFoundException)
		{
		}
		_dict = TextParser.ParseIni(s, null);
	}

	// 立即写文件
	public void SetDllVer(string ver)
	{
		_dict[KEY_DLL_VER] = ver;
		File.WriteAllText(Pathname, TextParser.SaveIni(_dict));
	}
}

// 服务器上的版本, 来自平台配置
public class RemoteIniFile : VersionIniFile
{
	public void Load(string pathname, Dictionary<string, string> platform_config)
	{
		Pathname = pathname;
		_dict = platform_config;
	}
}

// 平台服务器列表中的一项
public class PlatformInfo
{
	public string name;
	public string res_url;
	public string res_ip;
	// 平台配置, 为空时从res_url下载
	public string config_str;
	public int hide_error;
	public int is_shenhe;

	public Dictionary<string, string> config;
	public float config_time;
}

// GameBase的入口
public interface IGamePlugin
{
	void Start();
}
