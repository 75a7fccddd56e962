// Stand-in for the Unity 4.6 engine: Time, Application, Screen, Debug, Input and Profiler of a desktop player.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace UnityEngine
{
	public static class Time
	{
		static float s_Time, s_DeltaTime, s_UnscaledTime, s_UnscaledDeltaTime;
		static int s_FrameCount;
		static readonly Stopwatch s_Watch = Stopwatch.StartNew();
		// Added to the real clock so that frames stepped by a fixed time never run behind it.
		static double s_RealOffset;

		public static float time { get { return s_Time; } }
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledTime { get { return s_UnscaledTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float realtimeSinceStartup { get { return (float)(s_Watch.Elapsed.TotalSeconds + s_RealOffset); } }
		public static int frameCount { get { return s_FrameCount; } }

		// A new frame: both times move by dt (the scale is always 1), the real clock by at least dt.
		internal static void Advance(float dt, double realElapsed)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			s_UnscaledTime += dt;
			s_DeltaTime = dt;
			s_Time += s_DeltaTime;
			if (dt > realElapsed) s_RealOffset += dt - realElapsed;
		}

		internal static double RealSeconds { get { return s_Watch.Elapsed.TotalSeconds; } }

		internal static void Reset()
		{
			s_Time = s_DeltaTime = s_UnscaledTime = s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_RealOffset = 0;
			s_Watch.Restart();
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		static int s_TargetFrameRate = -1;
		static LogCallback s_LogCallback;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		// UNITY_PERSISTENT_DATA_PATH when set (read each time), else a folder in the user's data folder.
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path))
				{
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "unity3d", "GameLoader");
				}
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static int targetFrameRate
		{
			get { return s_TargetFrameRate; }
			set { s_TargetFrameRate = value; }
		}

		// Unity 4 keeps one handler: the last one registered.
		public static void RegisterLogCallback(LogCallback handler)
		{
			s_LogCallback = handler;
		}

		internal static LogCallback logCallback { get { return s_LogCallback; } }

		public static void Quit()
		{
			PlayerLoop.Quit();
		}

		public static void OpenURL(string url)
		{
			PlayerLoop.Output.WriteLine("open url: " + url);
		}

		internal static void Reset()
		{
			s_TargetFrameRate = -1;
			s_LogCallback = null;
		}
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; }
	}

	public static class Debug
	{
		static readonly object s_Lock = new object();
		[ThreadStatic] static bool s_InCallback;

		public static void Log(object message) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }

		public static void LogException(Exception exception)
		{
			Send(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.ToString(), exception.StackTrace ?? string.Empty);
		}

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			string stack = new StackTrace(2, false).ToString();
			Send(type, text, text, stack);
		}

		// To the error stream, then to the handler the application registered (not again from inside it).
		static void Send(LogType type, string condition, string printed, string stackTrace)
		{
			lock (s_Lock)
			{
				Console.Error.WriteLine(type == LogType.Log ? printed : type + ": " + printed);
			}
			Application.LogCallback cb = Application.logCallback;
			if (cb == null || s_InCallback) return;
			s_InCallback = true;
			try
			{
				cb(condition, stackTrace, type);
			}
			finally
			{
				s_InCallback = false;
			}
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled,
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	// The mouse as the player drives it (PlayerLoop.Click / MouseDown / MouseUp); no keys, axes or touches.
	public static class Input
	{
		static Vector2 s_Mouse;
		static bool s_Held;
		static int s_DownFrame = -1, s_UpFrame = -1;
		static readonly Queue<KeyValuePair<bool, Vector2>> s_Pending = new Queue<KeyValuePair<bool, Vector2>>();

		// Bottom-left origin, as the engine gives it.
		public static Vector3 mousePosition { get { return new Vector3(s_Mouse.x, Screen.height - s_Mouse.y, 0f); } }
		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentOutOfRangeException("index", "Index out of bounds.");
		}

		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_DownFrame == Time.frameCount; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_UpFrame == Time.frameCount; }

		// No keyboard or pad: a button is never pressed.
		public static bool GetButtonDown(string buttonName) { return false; }

		// GUI coordinates (top-left origin), as PlayerLoop takes them.
		internal static Vector2 guiMousePosition { get { return s_Mouse; } }

		internal static void QueueDown(float x, float y)
		{
			lock (s_Pending) s_Pending.Enqueue(new KeyValuePair<bool, Vector2>(true, new Vector2(x, y)));
		}

		internal static void QueueUp()
		{
			lock (s_Pending) s_Pending.Enqueue(new KeyValuePair<bool, Vector2>(false, Vector2.zero));
		}

		// One pending press or release a frame.
		internal static void ApplyPending()
		{
			KeyValuePair<bool, Vector2> e;
			lock (s_Pending)
			{
				if (s_Pending.Count == 0) return;
				e = s_Pending.Dequeue();
			}
			if (e.Key)
			{
				s_Mouse = e.Value;
				s_Held = true;
				s_DownFrame = Time.frameCount;
			}
			else if (s_Held)
			{
				s_Held = false;
				s_UpFrame = Time.frameCount;
			}
		}

		internal static void Reset()
		{
			lock (s_Pending) s_Pending.Clear();
			s_Mouse = Vector2.zero;
			s_Held = false;
			s_DownFrame = s_UpFrame = -1;
		}
	}

	public static class Profiler
	{
		public static bool enabled { get; set; }
	}
}
