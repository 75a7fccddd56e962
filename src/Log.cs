/*
 * Logging through UnityEngine.Debug. LogInfo and LogError always write; LogGameState and LogUI
 * write only while their switch is on (App copies Config's trace_* fields into them every frame).
 * Messages are formatted only when arguments are given, so text with braces can be logged as is.
 * AddTempLog keeps the last few marks, which the next exception report prints and clears.
 * MyExpception reports exceptions and counts the errors the engine logs; Assert and FrameTime are
 * the small checks and the frame clock used beside them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using UnityEngine;

public static class Log
{
	public static bool EnableGameState = true;
	public static bool EnableNetLog = false;
	public static bool EnableUI = false;

	const int TEMP_LOG_MAX = 32;
	static List<string> _temp_logs = new List<string>();

	public static void LogInfo(string fmt, params object[] args)
	{
		UnityEngine.Debug.Log(Format(fmt, args));
	}

	public static void LogError(string fmt, params object[] args)
	{
		UnityEngine.Debug.LogError(Format(fmt, args));
	}

	public static void LogGameState(string fmt, params object[] args)
	{
		if (EnableGameState)
		{
			UnityEngine.Debug.Log(Format(fmt, args));
		}
	}

	public static void LogUI(string fmt, params object[] args)
	{
		if (EnableUI)
		{
			UnityEngine.Debug.Log(Format(fmt, args));
		}
	}

	// Keeps the last marks; the next exception report prints them.
	public static void AddTempLog(string msg)
	{
		if (_temp_logs.Count >= TEMP_LOG_MAX)
		{
			_temp_logs.RemoveAt(0);
		}
		_temp_logs.Add(msg);
	}

	// Takes the marks and clears them.
	internal static string TakeTempLog()
	{
		string s = string.Join(",", _temp_logs.ToArray());
		_temp_logs.Clear();
		return s;
	}

	static string Format(string fmt, object[] args)
	{
		if (args == null || args.Length == 0)
		{
			return fmt;
		}
		return string.Format(fmt, args);
	}
}

public static class MyExpception
{
	// Errors seen by OnLogCallback.
	public static int ErrorCount;
	public static string LastError;

	// Logs the exception with the temp log; false for those the program cannot go on after,
	// which the caller rethrows.
	public static bool HandleException(Exception e)
	{
		string temp_log = Log.TakeTempLog();
		if (temp_log.Length > 0)
		{
			Log.LogError("{0}\ntemp log: {1}", e, temp_log);
		}
		else
		{
			Log.LogError(e.ToString());
		}

		return !(e is OutOfMemoryException
			|| e is StackOverflowException
			|| e is System.Threading.ThreadAbortException);
	}

	// Application.RegisterLogCallback
	public static void OnLogCallback(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
		{
			++ErrorCount;
			LastError = string.IsNullOrEmpty(stackTrace) ? condition : condition + "\n" + stackTrace;
		}
	}

	// Call stack as "Type.Method <- ...": skip frames above the caller, at most count.
	public static string GetFramesDesc(int skip, int count)
	{
		StackFrame[] frames = new StackTrace(skip + 1, false).GetFrames();
		StringBuilder sb = new StringBuilder();
		for (int i = 0; frames != null && i < frames.Length && i < count; i++)
		{
			var m = frames[i].GetMethod();
			if (m == null) { continue; }
			if (sb.Length > 0) { sb.Append(" <- "); }
			if (m.DeclaringType != null)
			{
				sb.Append(m.DeclaringType.Name).Append('.');
			}
			sb.Append(m.Name);
		}
		return sb.ToString();
	}
}

// In its caller's namespace, so that no global Assert hides the test framework's.
namespace mygui2
{
	public static class Assert
	{
		public static void AssertObj(UnityEngine.Object obj, string msg)
		{
			if (obj == null)
			{
				throw new Exception("assert failed: " + msg);
			}
		}
	}
}

// Start time and length of the current frame.
public static class FrameTime
{
	public static float frame_start;
	public static float frame_length;

	public static void StartFrame(int target_frame_rate)
	{
		frame_start = Time.realtimeSinceStartup;
		frame_length = target_frame_rate > 0 ? 1f / target_frame_rate : 0f;
	}
}
