// Stand-in for the Unity player and the game's scene: one object "Main" with the Config and Main
// components (added by class name, as the scene holds them), a GUISkin on Main, then the player loop.
using System;
using System.Reflection;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Assembly.Load("GameLoader");
		GameObject go = new GameObject("Main");
		go.AddComponent("Config");
		Component main = go.AddComponent("Main");
		main.GetType().GetField("skin").SetValue(main, new GUISkin());
		PlayerLoop.Run(Console.In);
	}
}
