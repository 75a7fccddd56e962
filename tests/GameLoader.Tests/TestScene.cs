using System;
using System.Reflection;
using mygui2;
using UnityEngine;
using UnityEngine.EventSystems;

// A fresh scene for a test. UIChain.Init runs once in the program; a test scene starts it again,
// so the seed panel and the pointer-down subscription of the scene before are dropped first.
static class TestScene
{
	public static void Reset()
	{
		PlayerLoop.Reset();
		var flags = BindingFlags.Static | BindingFlags.NonPublic;
		typeof(UIChain).GetField("_panel_info_seed", flags).SetValue(null, null);
		var down = (Action<GameObject>)Delegate.CreateDelegate(typeof(Action<GameObject>), typeof(UIChain).GetMethod("OnPointerDown", flags));
		PointerInputModule.OnPointerDownEvent -= down;
	}
}
