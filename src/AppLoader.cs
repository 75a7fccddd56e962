/*
 * Shows a network-error message with a reconnect button over all other GUI, and runs the caller's
 * action once the button is pressed; it also holds the local and remote version info.
 */
using System;
using UnityEngine;
using Test;


public static class AppLoader
{
	//当前(老的)
	public static LocalIniFile local_version_info;
	//最新
	public static RemoteIniFile remote_version_info1;

    //无网络等情况下，后退可以重试
	public static void ShowLoadError(Action callback)
	{
        Log.LogGameState("ShowLoadError, stat, callback:{0}", callback);
        // Styles are copied before their font sizes are scaled, so the shared skin keeps its
        // original sizes.
        GUIStyle lab_style = new GUIStyle(App.skin.GetStyle("lab_error"));
        GUIStyle btn_style = new GUIStyle(App.skin.GetStyle("btn_green"));
        lab_style.fontSize = GUIScale.Scale(lab_style.fontSize);
        btn_style.fontSize = GUIScale.Scale(btn_style.fontSize);
        string lab_text = LocalLang.GetLang("err_network");
        Vector2 sz1 = lab_style.CalcSize(new GUIContent(lab_text));
        string btn_text = LocalLang.GetLang("btn_reconect");
        Vector2 sz2 = btn_style.CalcSize(new GUIContent(btn_text));
        // The button is centred on screen and the label sits directly above it; sizes and
        // positions are fixed when ShowLoadError is called.
        Rect btn_rc = new Rect((Screen.width - sz2.x) / 2, (Screen.height - sz2.y) / 2, sz2.x, sz2.y);
        Rect lab_rc = new Rect((Screen.width - sz1.x) / 2, btn_rc.yMin - sz1.y, sz1.x, sz1.y);
        Action draw_fn = null;
        // The delegate removes itself through the captured draw_fn before invoking callback, so
        // one click ends the prompt; calling ShowLoadError twice adds two separate prompts.
        draw_fn = delegate ()  
        {
            GUI.Label(lab_rc, lab_text, lab_style);
            if (GUI.Button(btn_rc, btn_text, btn_style))
            {
                App.OnGUIEvent2 -= draw_fn;
                Log.LogGameState("ShowLoadError, on_click, callback:{0}", callback);
                // Invoked without a null check, so callback must not be null.
                callback();
            }
        };
        App.OnGUIEvent2 += draw_fn;
	}
}
