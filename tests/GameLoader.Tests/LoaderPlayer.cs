/*
 * Boots the loader the way the host does and drives it frame by frame from a test. The constructor
 * builds a temp folder, points the persistent data path at it through an environment variable,
 * copies the served www tree and GameBase.dll into it, starts the platform server with port 0 and
 * writes the port it got into the world config text, then sends Console.Error to a buffer that Log
 * searches. Start may be called more than once on one player to reboot the scene against the same
 * folder and server. Dispose puts back the old error writer, stops the server and deletes the
 * folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;
using Xunit;

namespace GameLoader.Tests
{
	// The player as the host starts it (a scene object with Config and Main), its persistent path
	// in a fresh temp folder, and the platform server stand-in over a copy of its www folder on a
	// free loopback port, which the world config's ips point at.
	sealed class LoaderPlayer : IDisposable
	{
		public readonly string DataPath;
		public readonly string Www;
		public readonly PlatformServer Server;
		readonly string _dir;
		readonly string _world_config;
		readonly StringWriter _log = new StringWriter();
		/// <summary>
		/// Captured before the constructor redirects standard error, so Dispose can restore
		/// whatever writer was in place.
		/// </summary>
		readonly TextWriter _old_error = Console.Error;

		public LoaderPlayer(Func<string, string> edit_world_config = null)
		{
			// A new GUID-named folder per player means no test sees another's prefs.ini,
			// version.txt or www edits.
			_dir = Path.Combine(Path.GetTempPath(), "loader-test-" + Guid.NewGuid().ToString("N"));
			DataPath = Path.Combine(_dir, "data");
			Directory.CreateDirectory(DataPath);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);

			Www = Path.Combine(_dir, "www");
			string src = Path.Combine(AppContext.BaseDirectory, "www");
			// Copies the tree file by file, creating each subfolder first, so tests can rewrite or
			// move served files without touching the build output.
			foreach (string f in Directory.GetFiles(src, "*", SearchOption.AllDirectories))
			{
				string dst = Path.Combine(Www, Path.GetRelativePath(src, f));
				Directory.CreateDirectory(Path.GetDirectoryName(dst));
				File.Copy(f, dst);
			}
			string plugins = Path.Combine(Www, "share_data", "plugins");
			Directory.CreateDirectory(plugins);
			// GameBase.dll comes from the test output rather than the www tree; it is served from
			// share_data/plugins, where the GameBase test moves it away and back.
			File.Copy(Path.Combine(AppContext.BaseDirectory, "GameBase.dll"), Path.Combine(plugins, "GameBase.dll"));

			Server = new PlatformServer(Www);
			Server.Start(0);
			// edit_world_config runs on the shipped text first, so its patterns still see the
			// fixed 8790 port; the replace then sends every platform request to this server.
			_world_config = WorldConfigText(edit_world_config).Replace("127.0.0.1:8790", "127.0.0.1:" + Server.Port);

			// the build's settings as shipped
			BuilderConfig.is_world = 1;
			// These statics outlive a player, so each new player resets them; a test that needs an
			// area build or another area changes them after construction and before Start.
			BuilderConfig.area_id = "sgp";
			BuilderConfig.lang_id = "en";
			BuilderConfig.ly_name = "world";
			BuilderConfig.os_name = "android";
			BuilderConfig.local_version = "1.0.0";
			// From here on the loader's error output lands in _log, which Log, WaitLog and the
			// timeout messages read.
			Console.SetError(_log);
		}

		public static string WorldConfigText(Func<string, string> edit = null)
		{
			string json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "config", "world_config.json"));
			return edit != null ? edit(json) : json;
		}

		/// <summary>
		/// Empty instead of null before anything is drawn, so the Contains checks in Until can run
		/// from the first frame.
		/// </summary>
		public string Screen { get { return PlayerLoop.ScreenText ?? string.Empty; } }
		public string Log { get { return _log.ToString(); } }

		public void Start(Action<Config> setup = null)
		{
			// Resetting the scene makes a second Start boot a new loader instead of adding to the
			// old one; clearing the log keeps WaitLog from matching the previous run.
			TestScene.Reset();
			_log.GetStringBuilder().Clear();
			// The config is served again on each Start because the scene reset comes first.
			Resources.Serve("config/world_config", new TextAsset(_world_config));
			App.BigLoadingMessage = null;
			GameObject go = new GameObject("main");
			Config config = (Config)go.AddComponent("Config");
			// setup sees the Config component before Main is added, so its field changes are
			// already in place when Main joins the object.
			if (setup != null)
			{
				setup(config);
			}
			((EmptyMain)go.AddComponent("Main")).skin = new GUISkin();
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				// Each frame advances game time by 0.05 s; the 2 ms real sleep gives work running
				// off the loop, such as the server's replies, time to move.
				PlayerLoop.Step(0.05f);
				Thread.Sleep(2);
			}
		}

		public void Until(Func<bool> done, string what)
		{
			// Waits at most 20 s of real time; on timeout the assertion message carries the whole
			// screen and log.
			DateTime end = DateTime.UtcNow.AddSeconds(20);
			// done is checked before each frame, so a condition that is already true costs no
			// frames.
			while (!done())
			{
				Assert.True(DateTime.UtcNow < end, "waited for " + what + "\nscreen:\n" + Screen + "\nlog:\n" + Log);
				Frames(1);
			}
		}

		public void WaitScreen(string text)
		{
			Until(() => Screen.Contains(text), text);
		}

		public void WaitLog(string text)
		{
			Until(() => Log.Contains(text), text);
		}

		// The rect of the printed item ("button", "toggle", "label") whose text is text.
		public Rect Find(string kind, string text)
		{
			// Matches one whole printed line, kind, the rect in brackets, an optional on or off
			// for toggles, then the quoted text. Multiline lets ^ and $ match per line, and the
			// text is escaped so its quotes and dots count literally. Example: label
			// [0,0,1280,700] "..." yields Rect(0, 0, 1280, 700).
			Match m = Regex.Match(Screen, "^" + kind + @" \[([-\d.]+),([-\d.]+),([-\d.]+),([-\d.]+)\] (?:on |off )?"""
			                              + Regex.Escape(text) + "\"$", RegexOptions.Multiline);
			Assert.True(m.Success, kind + " " + text + " not on screen:\n" + Screen);
			// Invariant culture so a value such as -139.4 parses the same under any locale.
			Func<int, float> num = i => float.Parse(m.Groups[i].Value, CultureInfo.InvariantCulture);
			return new Rect(num(1), num(2), num(3), num(4));
		}

		public void Click(string kind, string text)
		{
			Rect r = Find(kind, text);
			// Clicks the rect's centre, then runs three frames so the click has been handled
			// before the caller looks at the screen.
			PlayerLoop.Click(r.center.x, r.center.y);
			Frames(3);
		}

		public void EnterGame(string platform)
		{
			Click("button", platform);
			WaitLog("the game has started");
		}

		public void RunTask(IEnumerator e)
		{
			// Starts the coroutine as a task of its own and pumps frames until it has stopped,
			// with the same 20 s limit as any Until.
			Task task = new Task(true);
			task.Start(e);
			Until(() => !task.IsRunning, "task");
		}

		public void WriteWww(string rel, string text)
		{
			File.WriteAllText(Path.Combine(Www, rel), text);
		}

		public Dictionary<string, string> Prefs()
		{
			// Reads prefs.ini from disk each call, so it only sees what the loader has already
			// saved; it throws if the file has not been written yet.
			return TextParser.ParseIni(File.ReadAllText(Path.Combine(DataPath, "prefs.ini")), null);
		}

		public void Dispose()
		{
			Console.SetError(_old_error);
			Server.Stop();
			TestScene.Reset();
			Directory.Delete(_dir, true);
		}
	}
}
