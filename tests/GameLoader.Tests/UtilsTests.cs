/*
 * Checks the loader's helpers by feeding each one hand-built input and comparing the results:
 * version numbers, key-value and URL parsing, JSON decoding, filling fields from a table, the fast
 * compression format, rich-text tag scanning, coroutine tasks, the error record and GUI scaling.
 * The task checks drive enumerators by hand through Update or UpdateAll, so every step and clock
 * value is fixed by the check. Static state that one check alters is put back at its end:
 * Task.ExceptionHandler in a finally block, PlayerLoop through Reset, and GUIScale by scaling to
 * the real screen size.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

namespace GameLoader.Tests
{
	public class UtilsTests
	{
		// CheckVersion1: the platform's version against the build's, by number and not by text.
		[Theory]
		[InlineData("1.2.3", "1.2.9", true, false)]
		[InlineData("1.2", "1.3.0", false, true)]
		[InlineData("1.10.0", "1.9.5", false, false)]
		[InlineData("2.0", "10.0", false, true)]
		public void VersionNum_compares_major_minor(string local, string remote, bool equal, bool less)
		{
			var a = new VersionNum(local);
			var b = new VersionNum(remote);
			// "1.10.0" against "1.9.5" compares minor 10 with 9 as numbers, so it is neither equal
			// nor less, though as text it would sort first; "2.0" against "10.0" is less because 2
			// < 10.
			Assert.Equal(equal, a.IsMajorMinorEqual(b));
			Assert.Equal(less, a.IsMajorMinorLess(b));
			// ToString gives back the text as given, so "1.2" is not padded to "1.2.0".
			Assert.Equal(local, a.ToString());
		}

		[Fact]
		public void GetOldestVersion_picks_lowest_or_null()
		{
			// The value "1.10.0, 1.9.5" is a list from which the lowest by number is picked; a
			// single value comes back as it is, and a missing key gives null.
			var dict = TextParser.ParseIni("oldest_version: 1.10.0, 1.9.5\ndefault_version:1.2", null, ':');
			Assert.Equal("1.9.5", ConfigFileUtils.GetOldestVersion(dict, "oldest_version"));
			Assert.Equal("1.2", ConfigFileUtils.GetOldestVersion(dict, "default_version"));
			Assert.Null(ConfigFileUtils.GetOldestVersion(dict, "none"));
		}

		// Platform config is "key:value" lines; values keep later separators, comments are skipped.
		[Fact]
		public void ParseIni_platform_config_and_prefs_round_trip()
		{
			var cfg = TextParser.ParseIni("# comment\r\nsgp-langs: en,cn\r\n\r\nurl:http://127.0.0.1:8080/x\r\nbad line\r\n", null, ':');
			// Only two entries remain because the comment, the blank line and "bad line" (no
			// separator) give none; the url value splits at its first colon only.
			Assert.Equal(2, cfg.Count);
			Assert.Equal("en,cn", cfg["sgp-langs"]);
			Assert.Equal("http://127.0.0.1:8080/x", cfg["url"]);

			var prefs = new Dictionary<string, string> { { "area_id", "sgp" }, { "config.tex_quality", "2" } };
			// With a null third argument the default separator is used, so SaveIni's output parses
			// back to an equal dictionary.
			var back = TextParser.ParseIni(TextParser.SaveIni(prefs), null);
			Assert.Equal(prefs, back);
			Assert.Equal(2, StringDictUtils.GetInt(back, "config.tex_quality", 0));
			// "sgp" is not a number, so GetInt falls back to the default 7.
			Assert.Equal(7, StringDictUtils.GetInt(back, "area_id", 7));
		}

		[Fact]
		public void ParseUrl_splits_and_unescapes()
		{
			// "%2F" and "%20" unescape to '/' and a space, and "flag" with no '=' maps to an empty
			// string.
			var d = TextParser.ParseUrl("version=1.3.0&url=.%2Fgame.apk&title=New%20app&flag");
			Assert.Equal("1.3.0", d["version"]);
			Assert.Equal("./game.apk", d["url"]);
			Assert.Equal("New app", d["title"]);
			Assert.Equal("", d["flag"]);
		}

		// WorldConfig casts whole numbers with (int) and reads strings, lists and nulls.
		[Fact]
		public void JsonDecode_value_kinds()
		{
			var ht = (Hashtable)MiniJSON.JsonDecode(
				" {\"tz\": -8, \"big\": 5000000000, \"f\": 2.5, \"e\": 1e2, \"ok\": true, \"no\": false," +
				" \"n\": null, \"s\": \"a\\\"\\u0041\\n\", \"arr\": [1, \"2\", {}], \"o\": {\"k\": []}} ");
			Assert.Equal(-8, (int)ht["tz"]);
			Assert.Equal(5000000000L, ht["big"]);
			Assert.Equal(2.5, ht["f"]);
			Assert.Equal(100.0, ht["e"]);
			Assert.Equal(true, ht["ok"]);
			Assert.Equal(false, ht["no"]);
			Assert.True(ht.ContainsKey("n") && ht["n"] == null);
			Assert.Equal("a\"A\n", ht["s"]);
			var arr = (ArrayList)ht["arr"];
			// Array items keep their kinds: 1 stays an int and "2" stays a string.
			Assert.Equal(new object[] { 1, "2" }, arr.GetRange(0, 2).ToArray());
			Assert.IsType<Hashtable>(arr[2]);
			Assert.Empty((ArrayList)((Hashtable)ht["o"])["k"]);
		}

		[Theory]
		[InlineData("")]
		[InlineData("{")]
		[InlineData("[1,]")]
		[InlineData("{\"a\":1} x")]
		[InlineData("{a:1}")]
		[InlineData("tru")]
		[InlineData("\"\\q\"")]
		public void JsonDecode_bad_text_is_null(string text)
		{
			// An empty text, an unclosed object, a trailing comma, text after the value, an
			// unquoted key, a partial literal and an unknown escape each yield null.
			Assert.Null(MiniJSON.JsonDecode(text));
		}

		// _LoadPlatformInfo: each platform object fills the fields of its name, numbers converted.
		[Fact]
		public void FromHashtable_fills_fields_by_name()
		{
			var ht = (Hashtable)MiniJSON.JsonDecode("{\"name\":\"p1\",\"hide_error\":\"1\",\"is_shenhe\":2.0,\"config_time\":3,\"res_url\":null,\"other\":5}");
			var info = new PlatformInfo { res_url = "x" };
			// The string "1" becomes int 1, the double 2.0 becomes int 2, 3 becomes float 3, and a
			// JSON null overwrites the preset "x".
			ReflectionUtils.FromHashtable(ht, info);
			Assert.Equal("p1", info.name);
			Assert.Equal(1, info.hide_error);
			Assert.Equal(2, info.is_shenhe);
			Assert.Equal(3f, info.config_time);
			Assert.Null(info.res_url);
		}

		/// <summary>
		/// The fast format is FAST_MAGIC followed by raw deflate data; disposing the compressor
		/// before ToArray flushes its last block, and leaveOpen keeps the memory stream usable.
		/// </summary>
		static byte[] Pack(byte[] data, bool gzip)
		{
			var ms = new MemoryStream();
			if (!gzip) ms.Write(ZipUtils.FAST_MAGIC, 0, ZipUtils.FAST_MAGIC.Length);
			using (Stream z = gzip ? new GZipStream(ms, CompressionMode.Compress, true) : new DeflateStream(ms, CompressionMode.Compress, true))
				z.Write(data, 0, data.Length);
			return ms.ToArray();
		}

		// GameBase.dll.gz: the download may be in the fast format; the cache holds the once-unpacked
		// gzip data, which DecompressFast hands back unchanged on the next start.
		[Fact]
		public void DecompressFast_unpacks_own_format_and_passes_gzip()
		{
			byte[] dll = Encoding.UTF8.GetBytes("MZ dll bytes dll bytes dll bytes");
			byte[] gz = Pack(dll, true);
			// Gzip bytes wrapped in the fast format unpack back to exactly those gzip bytes.
			byte[] cached = ZipUtils.DecompressFast(Pack(gz, false));
			Assert.Equal(gz, cached);
			// Input without the magic comes back as the very same array, not a copy.
			Assert.Same(cached, ZipUtils.DecompressFast(cached));
			Assert.Equal(dll, ZipUtils.Decompress(ZipUtils.DecompressFast(cached)));
		}

		// RT_Parser looks up to 3 places past a '#' or '<': the buffer is padded after shorter text
		// and grows for longer text.
		[Fact]
		public void CopyToBuff_pads_and_grows_for_RT_Parser()
		{
			// '#' needs three characters after it: "#123" passes, "#12" does not.
			Assert.True(UnityEngine.UI.RT_Parser.HasValidTags("abc9#123"));
			Assert.False(UnityEngine.UI.RT_Parser.HasValidTags("#12"));
			// Text of 3000 and 5000 characters still has its last tag checked.
			Assert.True(UnityEngine.UI.RT_Parser.HasValidTags(new string('x', 3000) + "#123"));
			Assert.False(UnityEngine.UI.RT_Parser.HasValidTags(new string('x', 5000) + "<lin"));
		}

		static IEnumerator Steps(List<string> log)
		{
			log.Add("a");
			// An int yield waits that many milliseconds, a float yield waits too, and null waits
			// for the next update.
			yield return 800;
			log.Add("b");
			yield return 500f;
			log.Add("c");
			yield return null;
			log.Add("d");
		}

		[Fact]
		public void Task_waits_milliseconds_and_frames()
		{
			var log = new List<string>();
			var t = new Task(true);
			t.Start(Steps(log));
			// At 1000 "a" runs and waits 800, so 1799 still waits and 1800 logs "b"; the 500 wait
			// ends at 2300, which logs "c", and the null yield lets a second update at the same
			// time log "d".
			int[] now = { 1000, 1799, 1800, 2299, 2300, 2300 };
			var seen = new List<string>();
			foreach (int ms in now)
			{
				Task.UpdateAll(ms);
				seen.Add(string.Join("", log));
			}
			Assert.Equal(new[] { "a", "a", "ab", "ab", "abc", "abcd" }, seen);
		}

		static IEnumerator Callee(List<string> log, string msg)
		{
			log.Add("callee");
			yield return Task.Call(Inner(log));
			log.Add("callee-end");
			if (msg != null) Task.SetReturnMsg(msg);
		}

		static IEnumerator Inner(List<string> log)
		{
			yield return null;
			log.Add("inner");
		}

		static IEnumerator Caller(List<string> log)
		{
			yield return Task.Call(Callee(log, "error"));
			log.Add("msg1:" + Task.GetReturnMsg());
			yield return Task.Call(Callee(log, null));
			log.Add("msg2:" + (Task.GetReturnMsg() ?? "null"));
		}

		// _InitConfig: the callee runs to its end first, its message read after, cleared at each call.
		[Fact]
		public void Task_call_runs_callee_first_and_returns_message()
		{
			var log = new List<string>();
			var t = new Task(false);
			t.Start(Caller(log));
			t.Update();
			Assert.Equal(new[] { "callee" }, log);
			// The first update stopped inside Inner; the second finishes it, reads "error", and
			// starts the second callee up to its Inner; the third finishes that one.
			t.Update();
			t.Update();
			Assert.Equal(new[] { "callee", "inner", "callee-end", "msg1:error", "callee", "inner", "callee-end", "msg2:null" }, log);
		}

		static IEnumerator Throws(List<string> log)
		{
			log.Add("1");
			yield return null;
			throw new InvalidOperationException("boom");
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void Task_exception_goes_to_handler_and_ends_task(bool handled)
		{
			// The handler is static and shared by all checks, so it is saved here and restored in
			// finally.
			var old = Task.ExceptionHandler;
			var caught = new List<Exception>();
			Task.ExceptionHandler = e => { caught.Add(e); return handled; };
			try
			{
				var log = new List<string>();
				var t = new Task(false);
				t.Start(Throws(log));
				t.Update();
				// A handler returning true swallows the exception; returning false lets it escape
				// from Update.
				if (handled) t.Update();
				else Assert.Throws<InvalidOperationException>(() => t.Update());
				// After the exception the enumerator is not run again: the log stays at "1" and
				// the handler ran once.
				t.Update();
				Assert.Single(caught);
				Assert.Equal(new[] { "1" }, log);
			}
			finally
			{
				Task.ExceptionHandler = old;
			}
		}

		static IEnumerator Restarts(Task t, List<string> log)
		{
			log.Add("first");
			// The sub-task runs beside this enumerator; over four updates it logs "sub" only once,
			// so it does not outlive the restart.
			Task.RunSubTask(Forever(log));
			yield return null;
			// The current step still finishes after Start, so "first-end" is logged before
			// "second".
			t.Start(Second(log));
			log.Add("first-end");
		}

		static IEnumerator Second(List<string> log) { log.Add("second"); yield break; }

		static IEnumerator Forever(List<string> log)
		{
			while (true) { log.Add("sub"); yield return null; }
		}

		// StartGetPlatformInfo: a task restarted from inside goes on with the new enumerator at the
		// next step; its sub-task ran beside it until then.
		[Fact]
		public void Task_restart_from_inside_and_sub_task()
		{
			var log = new List<string>();
			var t = new Task(false);
			t.Start(Restarts(t, log));
			for (int i = 0; i < 4; i++) t.Update();
			Assert.Equal(new[] { "first", "sub", "first-end", "second" }, log);
		}

		[Fact]
		public void TaskGroup_named_tasks()
		{
			var log = new List<string>();
			var g = new TaskGroup();
			g.AddTask("a", Forever(log));
			// A second task under the name "a" replaces the first, which never logs.
			g.AddTask("a", Second(log));
			g.AddTask("b", Forever(log));
			g.Update();
			g.Stop("b");
			// After Stop("b") this update adds nothing, since "a" has finished and "b" is gone.
			g.Update();
			Assert.Equal(new[] { "second", "sub" }, log);
		}

		[Fact]
		public void Exceptions_and_logged_errors_reach_the_error_record()
		{
			PlayerLoop.Reset();
			// Errors written through the log reach MyExpception by this callback; PlayerLoop.Reset
			// clears the record before and after.
			Application.RegisterLogCallback(MyExpception.OnLogCallback);
			int count = MyExpception.ErrorCount;
			Log.AddTempLog("41");
			// The message "bad {0}" is kept literally, and the temp log "41" is included with it.
			Assert.True(MyExpception.HandleException(new Exception("bad {0}")));
			Assert.Contains("bad {0}", MyExpception.LastError);
			Assert.Contains("41", MyExpception.LastError);
			// An OutOfMemoryException makes HandleException return false; the error count still
			// rises by two over the two calls.
			Assert.False(MyExpception.HandleException(new OutOfMemoryException()));
			Assert.Equal(count + 2, MyExpception.ErrorCount);
			PlayerLoop.Reset();
		}

		[Theory]
		[InlineData(1280, 720, 18)]
		[InlineData(2560, 1440, 36)]
		[InlineData(2560, 720, 18)]
		[InlineData(640, 720, 9)]
		public void GUIScale_fits_design_into_screen(int w, int h, int size)
		{
			// Each case fits the smaller ratio to 1280x720: 2560x1440 gives 2 and 36, 2560x720
			// gives 1 and 18, 640x720 gives 0.5 and 9.
			GUIScale.UpdateScale(w, h);
			Assert.Equal(size, GUIScale.Scale(18));
			GUIScale.UpdateScale(Screen.width, Screen.height);
		}
	}
}
