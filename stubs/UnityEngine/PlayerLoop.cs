// Stand-in for the Unity 4.6 engine: the player's frame loop, its input commands and its screen printout (the host's part).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		static TextWriter s_Output = Console.Out;
		static double s_LastReal = -1;
		static bool s_InStep;
		static bool s_QuitRequested;
		static bool s_QuitDone;
		static bool s_FocusSent;
		static string s_LastScreen;
		static readonly Queue<string> s_Commands = new Queue<string>();

		public static TextWriter Output
		{
			get { return s_Output; }
			set { s_Output = value ?? Console.Out; }
		}

		// The lines of the last screen printed, without its header.
		public static string ScreenText { get; private set; }

		// One frame; deltaSeconds below 0 takes the real time since the last frame.
		public static void Step(float deltaSeconds = -1f)
		{
			double now = Time.RealSeconds;
			double real = s_LastReal < 0 ? 0 : now - s_LastReal;
			s_LastReal = now;
			Time.Advance(deltaSeconds >= 0 ? deltaSeconds : (float)real, real);
			s_InStep = true;
			try
			{
				Input.ApplyPending();
				MonoBehaviour[] list = Scene.Behaviours();
				foreach (MonoBehaviour b in list)
				{
					if (!b.m_Started && b.m_Awoken && !b.m_Destroyed && b.isActiveAndEnabled) b.CallStart();
				}
				if (!s_FocusSent)
				{
					// The player starts focused and not paused, and says so in its first frame.
					s_FocusSent = true;
					Send(list, "OnApplicationFocus", true);
					Send(list, "OnApplicationPause", false);
				}
				Send(list, "FixedUpdate");
				Send(list, "Update");
				Coroutine.ResumeAll();
				Send(Scene.Behaviours(), "LateUpdate");
				Scene.FlushDestroyed();
				Canvas.SendWillRenderCanvases();
				GUI.BeginFrame();
				Send(Scene.Behaviours(), "OnGUI");
				PrintScreen(GUI.EndFrame());
			}
			finally
			{
				s_InStep = false;
			}
			if (s_QuitRequested && !s_QuitDone) FinishQuit();
		}

		// To the started, active and enabled behaviours that have the message.
		static void Send(MonoBehaviour[] list, string message, object arg = null)
		{
			foreach (MonoBehaviour b in list)
			{
				if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled) b.SendMessageTo(message, arg);
			}
		}

		static void PrintScreen(List<string> items)
		{
			string text = string.Join("\n", items);
			if (text == s_LastScreen) return;
			s_LastScreen = text;
			ScreenText = text;
			s_Output.WriteLine("--- screen (frame " + Time.frameCount + ") ---");
			foreach (string line in items) s_Output.WriteLine(line);
			s_Output.Flush();
		}

		// Frames at Application.targetFrameRate (60 when not above 0) until quit; the input's lines
		// are read on a worker and run between frames. The end of the input does not quit.
		public static void Run(TextReader input)
		{
			var reader = new Thread(() =>
			{
				string line;
				while ((line = input.ReadLine()) != null)
				{
					lock (s_Commands) s_Commands.Enqueue(line);
				}
			});
			reader.IsBackground = true;
			reader.Start();
			while (!s_QuitDone)
			{
				double start = Time.RealSeconds;
				while (!s_QuitDone)
				{
					string cmd;
					lock (s_Commands)
					{
						if (s_Commands.Count == 0) break;
						cmd = s_Commands.Dequeue();
					}
					Execute(cmd);
				}
				if (s_QuitDone) break;
				Step();
				int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
				double wait = 1.0 / fps - (Time.RealSeconds - start);
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
		}

		// "click X Y" in GUI coordinates (top-left origin), or "quit".
		public static void Execute(string command)
		{
			string[] parts = (command ?? string.Empty).Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0) return;
			float x, y;
			if (parts[0] == "click" && parts.Length == 3
				&& float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
				&& float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
			{
				Click(x, y);
			}
			else if (parts[0] == "quit" && parts.Length == 1)
			{
				Quit();
			}
			else
			{
				s_Output.WriteLine("unknown command: " + command.Trim() + " (commands: click X Y, quit)");
			}
		}

		// Pressed at (x, y) in the next frame, released in the frame after.
		public static void Click(float x, float y)
		{
			Input.QueueDown(x, y);
			Input.QueueUp();
		}

		public static void MouseDown(float x, float y)
		{
			Input.QueueDown(x, y);
		}

		public static void MouseUp()
		{
			Input.QueueUp();
		}

		// Asked inside a frame, the quit happens at its end.
		internal static void Quit()
		{
			if (s_QuitDone) return;
			s_QuitRequested = true;
			if (!s_InStep) FinishQuit();
		}

		static void FinishQuit()
		{
			s_QuitDone = true;
			foreach (MonoBehaviour b in Scene.Behaviours())
			{
				if (!b.m_Destroyed && b.gameObject.activeInHierarchy) b.SendMessageTo("OnApplicationQuit");
			}
		}

		// Every object gone (no callbacks) and the stand-in's static state as at start.
		public static void Reset()
		{
			Scene.Clear();
			Coroutine.Clear();
			Time.Reset();
			Input.Reset();
			Application.Reset();
			Resources.Reset();
			GUI.Reset();
			Screen.sleepTimeout = 0;
			Profiler.enabled = false;
			lock (s_Commands) s_Commands.Clear();
			s_LastReal = -1;
			s_QuitRequested = s_QuitDone = s_FocusSent = false;
			s_LastScreen = null;
			ScreenText = null;
		}
	}
}
