/*
 * The SDK the loader talks to. DefaultSdk is the component App adds: with no native SDK present it
 * supports nothing, logs each call and answers empty, and treats privacy as accepted. A native SDK
 * answers a dialog shown with "ShowDialog" by calling OnShowDialog with "<callback_id>,<button>":
 * the first button opens the address kept for that dialog, the other quits.
 */
using UnityEngine;
using mygame;

namespace mygame
{
	public interface ISdk
	{
		bool IsSupported { get; }
		void Init();
		void initSDK();
		void CallSDKFunc(string func_name, params string[] args);
		string CallSDKFuncString(string func_name, params string[] args);
		bool GetPrivacyAcceptState();
	}
}

public class DefaultSdk : MonoBehaviour, ISdk
{
	// 对话框的回调id为"open_facebook"时打开的地址
	public static string FacebookUrl;
	// 对话框的回调id为"download_app"时打开的地址
	public static string DownloadAppUrl;

	// 没有原生SDK
	public bool IsSupported { get { return false; } }

	public void Init()
	{
		Log.LogInfo("DefaultSdk.Init, IsSupported:{0}", IsSupported);
	}

	public void initSDK()
	{
		Log.LogInfo("DefaultSdk.initSDK");
	}

	public void CallSDKFunc(string func_name, params string[] args)
	{
		Log.LogGameState("CallSDKFunc, func:{0}, args:{1}", func_name, string.Join("|", args));
	}

	public string CallSDKFuncString(string func_name, params string[] args)
	{
		Log.LogGameState("CallSDKFuncString, func:{0}, args:{1}", func_name, string.Join("|", args));
		return string.Empty;
	}

	public bool GetPrivacyAcceptState()
	{
		return true;
	}

	// SDK回调: "<callback_id>,<button>", button 0为第一个按钮
	public void OnShowDialog(string msg)
	{
		Log.LogGameState("OnShowDialog, msg:{0}", msg);
		string[] parts = msg.Split(',');
		string url = parts[0] == "open_facebook" ? FacebookUrl : DownloadAppUrl;
		if (parts[1] == "0")
		{
			Application.OpenURL(url);
		}
		else
		{
			Application.Quit();
		}
	}
}
