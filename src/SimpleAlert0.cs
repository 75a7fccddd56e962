/*
 * A message with OK and Cancel buttons drawn with IMGUI over everything else (App.OnGUIEvent2),
 * as AppLoader.ShowLoadError draws its prompt. Either button closes it; OK then runs on_ok.
 */
using System;
using UnityEngine;

namespace game_loader
{
	public static class SimpleAlert0
	{
		public static void ShowOkCancel(string msg, Action on_ok)
		{
			Log.LogGameState("SimpleAlert0.ShowOkCancel, msg:{0}", msg);
			// The skin's standard styles are already scaled (GUIUtils.ScaleSkin).
			GUIStyle lab_style = new GUIStyle(App.skin.label);
			GUIStyle btn_style = App.skin.button;
			lab_style.alignment = TextAnchor.MiddleCenter;

			string ok_text = LocalLang.GetLang("btn_ok");
			string cancel_text = LocalLang.GetLang("btn_cancel");
			Vector2 sz_msg = lab_style.CalcSize(new GUIContent(msg));
			Vector2 sz_ok = btn_style.CalcSize(new GUIContent(ok_text));
			Vector2 sz_cancel = btn_style.CalcSize(new GUIContent(cancel_text));

			// The message is centred on screen, the two buttons side by side below it.
			float gap = GUIScale.Scale(20);
			Rect lab_rc = new Rect((Screen.width - sz_msg.x) / 2, (Screen.height - sz_msg.y) / 2, sz_msg.x, sz_msg.y);
			float btn_x = (Screen.width - sz_ok.x - gap - sz_cancel.x) / 2;
			Rect ok_rc = new Rect(btn_x, lab_rc.yMax + gap, sz_ok.x, sz_ok.y);
			Rect cancel_rc = new Rect(ok_rc.xMax + gap, ok_rc.y, sz_cancel.x, sz_cancel.y);

			Action draw_fn = null;
			draw_fn = delegate ()
			{
				GUI.Label(lab_rc, msg, lab_style);
				if (GUI.Button(ok_rc, ok_text, btn_style))
				{
					App.OnGUIEvent2 -= draw_fn;
					on_ok();
				}
				else if (GUI.Button(cancel_rc, cancel_text, btn_style))
				{
					App.OnGUIEvent2 -= draw_fn;
				}
			};
			App.OnGUIEvent2 += draw_fn;
		}
	}
}
