/*
 * End-to-end tests boot the loader through LoaderPlayer, watch its printed screen and error log,
 * click through the server choice and then check prefs.ini, version.txt and the loader's results.
 * The later tests call single rules directly, after PlayerLoop.Reset, against a served world
 * config or hand-built platform data. Each test owns its player and temp folder, but
 * BuilderConfig, Config.res_url and DefaultSdk.DownloadAppUrl are statics: LoaderPlayer resets
 * most BuilderConfig fields, and the GetAreaUrl test puts back the two that it does not.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace GameLoader.Tests
{
	public class LoaderTests
	{
		/// <summary>
		/// A server list with a single platform and an empty config_str; serving it as servinfo.php
		/// makes the loader enter that platform without showing the choice.
		/// </summary>
		const string Solo = "[{\"name\":\"Solo\",\"res_url\":\"http://127.0.0.1:{port}/\",\"config_str\":\"\"}]";

		// --- the jobs, as the player runs them

		[Fact]
		public void Start_ShowsLoadingScreenStatusAndVersion()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				p.Start();
				// Before the arrow stand the device location and language, after it the area and
				// language chosen; the label covers the whole area above the bottom line.
				p.WaitScreen("label [0,0,1280,700] \"Choose a server: SG/en => sgp/en\"");
				// The background is wider than the 1280 screen and centred on it: (1280 − 1558.8)
				// / 2 = −139.4.
				Assert.Contains("texture [-139.4,0,1558.8,720] bg_loading", p.Screen);
				// The version text is local_version joined to ly_name, placed in the bottom left
				// corner with its bottom edge at 720.
				Rect ver = p.Find("label", "1.0.0-world");
				Assert.Equal(0, ver.x);
				Assert.Equal(720, ver.yMax);
				p.EnterGame("Test server 1");
			}
		}

		[Theory]
		[InlineData(true, "eu", "en")]   // the saved area and language; eu-langs then gives en
		[InlineData(false, "sgp", "cn")] // from the device (CN, zh)
		public void WorldBuild_ChoosesAreaAndLanguage(bool use_last, string area, string final_lang)
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				// The saved prefs say area eu and language cn while the device says cn and ZH;
				// _use_last_loc_lang decides which of the two is used.
				File.WriteAllText(Path.Combine(p.DataPath, "prefs.ini"), "area_id=eu\nlang_id=cn\n");
				p.Start(c =>
				{
					c._use_last_loc_lang = use_last;
					c._device_location_id = "cn";
					c._device_lang_id = "ZH";
				});
				// Both rows choose the language cn, so the screen shows the Chinese prompt; only
				// the area after the arrow differs.
				p.WaitScreen("请选择服务器: CN/zh => " + area + "/cn");
				p.EnterGame("Test server 1");
				// Quitting is what writes prefs.ini; the saved language need not be the chosen
				// one, as the eu row ends with en.
				PlayerLoop.Execute("quit");
				Assert.Equal(area, p.Prefs()["area_id"]);
				Assert.Equal(final_lang, p.Prefs()["lang_id"]);
			}
		}

		[Fact]
		public void AreaBuild_UsesTheBuildsAreaAndItsDomain()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				// Set after construction, because the constructor puts is_world back to 1 and the
				// area to sgp; in an area build the area comes from the build, while the device
				// still reads SG/en.
				BuilderConfig.is_world = 0;
				BuilderConfig.area_id = "cn";
				p.Start();
				p.WaitScreen("请选择服务器: SG/en => cn/cn");
				// Reads the cn entry of the shipped world config directly, checking that it
				// carries its own domain.
				Assert.Equal("pl-moyu.platform.example", WorldConfig.GetAreaInfo("cn").domain);
				p.EnterGame("Test server 1");
			}
		}

		[Fact]
		public void AreaBuild_ClosedAreaShowsItsNoticeAndStops()
		{
			// Puts a notice into the eu area's empty closed_info; the pattern only matches when no
			// closing brace lies between "eu": { and that key.
			Func<string, string> close_eu = json => Regex.Replace(json,
				"(\"eu\": \\{[^}]*\"closed_info\": )\"\"", "$1\"Closed for now\"");
			using (LoaderPlayer p = new LoaderPlayer(close_eu))
			{
				BuilderConfig.is_world = 0;
				BuilderConfig.area_id = "eu";
				p.Start();
				// The notice is followed by the device location and language.
				p.WaitScreen("\"Closed for now\\n:location:SG, language:en\"");
				// Twenty more frames show the loader stays on the notice and never moves on to the
				// server list.
				p.Frames(20);
				Assert.Contains("Closed for now", p.Screen);
				Assert.DoesNotContain("Choose a server", p.Screen);
				Assert.Contains("func:ShowDialog", p.Log);
			}
		}

		[Fact]
		public void PlatformList_ReconnectsThenOffersPlatformsAndLanguages()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				// Stopped before Start so the first request for the platform list fails.
				p.Server.Stop();
				p.Start();
				p.WaitScreen("cant get platform info");
				// Restarted on the same port, since the served world config already names that
				// port.
				p.Server.Start(p.Server.Port);
				p.Click("button", "Reconnect");
				p.WaitScreen("Choose a server");
				p.Find("button", "Test server 2");
				p.Find("toggle", "自动");
				p.Click("toggle", "cn");
				// Toggle lines print on or off before the quoted text, so this confirms the cn
				// toggle is now on.
				Assert.Contains("on \"cn\"", p.Screen);
				p.EnterGame("Test server 2");
				// With cn chosen, the in-game status appears in Chinese.
				Assert.Contains("游戏运行中", p.Screen);
			}
		}

		[Fact]
		public void PlatformList_OnePlatformIsEnteredAtOnce()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				p.WriteWww("servinfo.php", Solo);
				p.Start();
				p.WaitLog("the game has started");
				Assert.Contains("Running the game", p.Screen);
			}
		}

		[Theory]
		[InlineData("Test server 1", "Running the game")] // its inline config
		[InlineData("Test server 2", "Your version 1.0.0 is out of date, version 9.0.0 is needed.")] // fetched
		public void EnterPlatform_InlineOrFetchedConfigChecksTheVersion(string platform, string status)
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				// The served version file demands at least 9.0.0, but only a platform whose config
				// is fetched reads it; Test server 1 carries its config inline and runs.
				p.WriteWww("server_version_config.txt", "oldest_version:9.0.0\ndefault_version:9.1.0\ndll_version:1\n");
				p.Start();
				p.WaitScreen("Choose a server");
				p.Click("button", platform);
				p.WaitScreen(status);
				if (platform == "Test server 2")
				{
					Assert.Contains("func:ShowDialog, args:false|New version|", p.Log);
					// The download link is the resource URL plus bin/ and a file name built from
					// ly_name and default_version, here world_9.1.0.apk.
					Assert.Equal("http://127.0.0.1:" + p.Server.Port + "/bin/world_9.1.0.apk", DefaultSdk.DownloadAppUrl);
				}
			}
		}

		[Fact]
		public void EnterPlatform_UnreadableVersionFileGivesIoError()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				string version_txt = Path.Combine(p.DataPath, "version.txt");
				// A folder in place of version.txt makes reading it fail, and the loader reports
				// the failure with that path.
				Directory.CreateDirectory(version_txt);
				p.WriteWww("servinfo.php", Solo);
				p.Start();
				p.WaitScreen("Cannot access file " + version_txt + ":");
			}
		}

		[Fact]
		public void GameBase_DownloadedCachedAndDownloadedAgainOnNewVersion()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				string plugins = Path.Combine(p.Www, "share_data", "plugins");
				string version_txt = Path.Combine(p.DataPath, "version.txt");
				// Kept beside www rather than inside it, so the server cannot serve the dll while
				// it is stashed and it can be moved back later.
				string stash = p.Www + ".GameBase.dll";
				p.WriteWww("servinfo.php", Solo);
				p.Start();
				p.WaitLog("the game has started");
				// version.txt records the dll_version of the GameBase that was loaded.
				Assert.Equal("1", TextParser.ParseIni(File.ReadAllText(version_txt), null)["dll_version"]);

				// same version: the cached file, though the server has none now
				File.Move(Path.Combine(plugins, "GameBase.dll"), stash);
				// Booting again with the same dll_version has to use the cached copy, because the
				// server no longer has the dll.
				p.Start();
				p.WaitLog("the game has started");

				// a new version with a broken download
				p.WriteWww("server_version_config.txt", "dll_version:2\n");
				p.WriteWww("share_data/plugins/GameBase.dll.gz", "not gzip");
				p.Start();
				p.WaitScreen("Decompress GameBase Failed!");

				// With the .gz gone and the dll back, the download succeeds and version.txt moves
				// to 2.
				File.Delete(Path.Combine(plugins, "GameBase.dll.gz"));
				File.Move(stash, Path.Combine(plugins, "GameBase.dll"));
				p.Start();
				p.WaitLog("the game has started");
				Assert.Equal("2", TextParser.ParseIni(File.ReadAllText(version_txt), null)["dll_version"]);
			}
		}

		[Fact]
		public void Quit_SavesConfigAndPrefs()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				p.Start();
				p.WaitScreen("Choose a server");
				// Turning this toggle on is what shows up later as config.tex_quality 1.
				p.Click("toggle", "高画质");
				p.EnterGame("Test server 1");
				// Nothing is saved while the game runs; prefs.ini appears only on quit.
				Assert.False(File.Exists(Path.Combine(p.DataPath, "prefs.ini")));
				PlayerLoop.Execute("quit");
				Dictionary<string, string> prefs = p.Prefs();
				Assert.Equal("1", prefs["config.tex_quality"]);
				// Config settings are saved with a config. prefix next to plain keys such as
				// area_id, including settings the test never touched.
				Assert.Equal("1", prefs["config.trace_game_state"]);
				Assert.Equal("0", prefs["config.trace_net"]);
				Assert.Equal("sgp", prefs["area_id"]);
			}
		}

		[Fact]
		public void UpdatePlatform_ReloadsOrReportsAGonePlatform()
		{
			using (LoaderPlayer p = new LoaderPlayer())
			{
				p.Start();
				p.WaitScreen("Choose a server");
				p.EnterGame("Test server 2");
				// The loader object reached through MM after the game has started; UpdatePlatform
				// fetches the platform again while the game runs.
				GameLoaderControl loader = MM.game_loader;
				// A changed version file has to reach the running platform's config, as the next
				// assertion checks.
				p.WriteWww("server_version_config.txt", "dll_version:5\n");
				p.RunTask(loader.UpdatePlatform());
				Assert.Null(loader.UpdatePlatformError);
				Assert.Equal("5", loader.model.platform.config["dll_version"]);

				// Once the list no longer names Test server 2, the update records an error naming
				// that platform.
				p.WriteWww("servinfo.php", Solo);
				p.RunTask(loader.UpdatePlatform());
				Assert.Equal("Cant find platform:Test server 2", loader.UpdatePlatformError);
			}
		}

		// --- the rules the jobs rest on

		[Theory]
		[InlineData("zh", "CN", "cn", "cn")]
		[InlineData("zh", "TW", "en", null)]  // zh-tw is no language here; TW no area
		[InlineData("en-gb", "DE", "en", "eu")]
		[InlineData("fr", "US", "en", "sgp")] // US goes to sgp
		public void WorldConfig_LanguageAndAreaByDevice(string dev_lang, string dev_loc, string lang, string area)
		{
			// Clears the static state so the config read below is the one served here, not one
			// left by another test.
			PlayerLoop.Reset();
			// Adds a us area ahead of cn whose goto_area sends its devices to sgp; the pattern
			// depends on the shipped file's exact line break and tab indentation.
			string json = LoaderPlayer.WorldConfigText(s => s.Replace("\"cn\": {\n\t\t\t\"title\"",
				"\"us\": { \"title\": \"US\", \"lang\": \"en\", \"timezone\": -5, \"goto_area\": \"sgp\", \"locations\": \"US\" },\n\t\t\"cn\": {\n\t\t\t\"title\""));
			Resources.Serve("config/world_config", new TextAsset(json));
			Assert.True(WorldConfig.Load(false));
			// Maps device language and location to a supported language; unsupported ones fall
			// back to en, as the TW and fr rows show.
			Assert.Equal(lang, WorldConfig.GetLandIdByDevice(dev_lang, dev_loc));
			WorldConfig.AreaInfo info = WorldConfig.GetAreaByDevice(dev_loc);
			// A null area means no area claims that device location.
			Assert.Equal(area, info != null ? info.id : null);
		}

		/// <summary>
		/// Saved fields are written by SaveObject and read back by LoadObject; the field whose name
		/// starts with an underscore is expected to stay out of both.
		/// </summary>
		class Saved
		{
			public int count = 3;
			public bool on = true;
			public int _skipped = 4;
		}

		[Fact]
		public void MyPlayerPrefs_RoundTrip()
		{
			string path = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".ini");
			try
			{
				MyPlayerPrefs.Load(path);
				Assert.Equal("none", MyPlayerPrefs.GetString("area_id", "none"));
				MyPlayerPrefs.SetString("area_id", "eu");
				// 1L << 40 lies beyond int range, so the round trip shows a long is kept whole.
				MyPlayerPrefs.SetLong("time", 1L << 40);
				MyPlayerPrefs.SetBoolean("flag", true);
				MyPlayerPrefs.SaveObject("saved", new Saved());
				MyPlayerPrefs.Save();

				MyPlayerPrefs.Load(path);
				Assert.Equal("eu", MyPlayerPrefs.GetString("area_id", null));
				Assert.Equal(1L << 40, MyPlayerPrefs.GetLong("time", 0));
				Assert.True(MyPlayerPrefs.GetBoolean("flag", false));
				// Starting from other values shows the load really sets count and on, while
				// _skipped stays 0 because it was never saved.
				Saved loaded = new Saved { count = 0, on = false, _skipped = 0 };
				MyPlayerPrefs.LoadObject("saved", loaded);
				Assert.Equal(3, loaded.count);
				Assert.True(loaded.on);
				Assert.Equal(0, loaded._skipped);

				// nothing changed since the load: nothing written
				File.Delete(path);
				MyPlayerPrefs.Save();
				Assert.False(File.Exists(path));

				// a removed key is written out too
				MyPlayerPrefs.Remove("flag");
				MyPlayerPrefs.Save();
				MyPlayerPrefs.Load(path);
				Assert.Equal("eu", MyPlayerPrefs.GetString("area_id", null));
				// The removed key reads back as its default false, while the untouched area_id
				// survives.
				Assert.False(MyPlayerPrefs.GetBoolean("flag", false));
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Theory]
		[InlineData("pl-sgp.platform.example", 0, false, "http://pl-sgp.platform.example/servinfo.php?")]
		[InlineData("sgp.platform.example", 0, false, "http://pl.sgp.platform.example/servinfo.php?")]
		[InlineData("pl-a.example/list.php", 1, false, "http://pl-a.example/list.php?")]
		[InlineData("pl-a.example/list.php?x=1", 0, false, "http://pl-a.example/list.php?x=1&")]
		[InlineData("pl-a.example", 1, true, "https://pl-a.example/servinfo_shenhe.php?")]
		public void GetAreaUrl_Forms(string domain, int is_shenhe, bool app_store, string start)
		{
			// GetAreaUrl is private and static, so it is reached by reflection below; App.config,
			// App.sdk and the BuilderConfig values are set first because the URL is built from
			// them.
			PlayerLoop.Reset();
			GameObject go = new GameObject("main");
			App.config = go.AddComponent<Config>();
			App.sdk = go.AddComponent<DefaultSdk>();
			BuilderConfig.ly_name = "world";
			BuilderConfig.os_name = "android";
			BuilderConfig.local_version = "1.0.0";
			BuilderConfig.is_shenhe = is_shenhe;
			BuilderConfig.is_app_store = app_store;
			try
			{
				MethodInfo get_url = typeof(GameLoaderControl).GetMethod("GetAreaUrl", BindingFlags.NonPublic | BindingFlags.Static);
				string url = (string)get_url.Invoke(null, new object[] { new WorldConfig.AreaInfo { domain = domain } });
				// Every row ends in the same query from os_name, ly_name, local_version and the
				// device location SG; only the start varies. A domain without pl- gets pl. in
				// front, a given path is kept, an existing query is joined with &, and shenhe on
				// an app store build switches to https and servinfo_shenhe.php.
				Assert.Equal(start + "os_name=android&ly_name=world&version=1.0.0&kl_unition_id=1&dev_loc_id=SG", url);
			}
			finally
			{
				// These two are put back because LoaderPlayer does not reset them for later tests.
				BuilderConfig.is_shenhe = 0;
				BuilderConfig.is_app_store = false;
			}
		}

		[Theory]
		[InlineData("world_1:version=1.0.5&url=./new.apk", null, null)]
		[InlineData("world_1:version=1.1.0&url=./new.apk", "1.1.0", "http://res.example/bin/new.apk")]
		[InlineData("1.0.0-world:version=0.9.0", "0.9.0", "http://res.example/bin/world_0.9.0.apk")]
		[InlineData("oldest_version:0.9.0", null, null)]
		[InlineData("oldest_version:1.2.0,1.1.0\ndefault_version:1.3.0", "1.1.0", "http://res.example/bin/world_1.3.0.apk")]
		[InlineData("", null, null)]
		public void CheckVersion1_Branches(string config, string needed, string download_url)
		{
			PlayerLoop.Reset();
			GameObject go = new GameObject("main");
			App.sdk = go.AddComponent<DefaultSdk>();
			BuilderConfig.ly_name = "world";
			BuilderConfig.local_version = "1.0.0";
			BuilderConfig.lang_id = "en";
			LocalLang.Load();
			Config.res_url = "http://res.example/";
			DefaultSdk.DownloadAppUrl = null;
			// The platform config is parsed with ':' as separator, the same form as served version
			// files.
			MM.game_loader.model.platform = new PlatformInfo { config = TextParser.ParseIni(config, null, ':') };

			// The coroutine is run to its end on the spot, with no frames in between.
			IEnumerator e = MM.game_loader.CheckVersion1();
			while (e.MoveNext())
			{
			}
			// Rows with a null version expect no error and no download link; the others expect the
			// message naming that version, and a url in the config resolves against Config.res_url
			// plus bin/.
			string error = needed == null ? null : "Your version 1.0.0 is out of date, version " + needed + " is needed.";
			Assert.Equal(error, MM.game_loader.CheckVersion1Error);
			Assert.Equal(download_url, DefaultSdk.DownloadAppUrl);
		}
	}
}
