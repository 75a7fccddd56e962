/*
 * A WWW request for the loader. Given an ip (host[:port]) the request goes to that address and
 * names the URL's host in its Host header, so a domain can be reached without asking DNS. Given a
 * timeout (milliseconds, 0 for none) a request not done by then ends with the error "timeout".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WWWLoader
{
	public static bool EnableInfo = false;

	WWW _www;
	string _url;
	int _timeout;
	float _start_time;
	string _error;
	bool _done;

	public WWWLoader(string url, string ip)
		: this(url, ip, null)
	{
	}

	public WWWLoader(string url, string ip, byte[] post)
	{
		Dictionary<string, string> headers = new Dictionary<string, string>();
		if (!string.IsNullOrEmpty(ip))
		{
			Uri uri = new Uri(url);
			headers["Host"] = uri.Authority;
			url = uri.Scheme + "://" + ip + uri.PathAndQuery;
		}
		Start(url, post, headers, 0);
	}

	public WWWLoader(string url, int timeout, byte[] post)
	{
		Start(url, post, new Dictionary<string, string>(), timeout);
	}

	void Start(string url, byte[] post, Dictionary<string, string> headers, int timeout)
	{
		if (EnableInfo)
		{
			Log.LogInfo("WWWLoader, url:{0}, headers:{1}", url, string.Join(",", headers));
		}
		_url = url;
		_timeout = timeout;
		_start_time = Time.realtimeSinceStartup;
		_www = new WWW(url, post, headers);
	}

	public bool IsDone
	{
		get
		{
			if (_done) { return true; }
			if (_www.isDone)
			{
				_done = true;
			}
			else if (_timeout > 0 && (Time.realtimeSinceStartup - _start_time) * 1000 >= _timeout)
			{
				_error = "timeout";
				_done = true;
			}
			if (_done && EnableInfo)
			{
				Log.LogInfo("WWWLoader, done, url:{0}, error:{1}", _url, Error);
			}
			return _done;
		}
	}

	public bool HasError { get { return !string.IsNullOrEmpty(Error); } }

	public string Error { get { return _error ?? _www.error; } }

	public string Text { get { return _www.text; } }

	public byte[] Bytes { get { return _www.bytes; } }

	public void Dispose()
	{
		_www.Dispose();
	}

	// 加上版本号, 相同版本可用缓存
	public static string GetVersionedUrl(string base_url, string rel_pathname, string ver)
	{
		return AddVersion(base_url + rel_pathname, ver);
	}

	// 加上时间, 每次都取最新的
	public static string GetVersionedUrl(string url)
	{
		return AddVersion(url, DateTime.UtcNow.Ticks.ToString());
	}

	static string AddVersion(string url, string ver)
	{
		return url + (url.Contains("?") ? "&" : "?") + "v=" + ver;
	}
}
