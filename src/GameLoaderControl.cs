/*
 * Runs the game's startup as a chain of coroutines on one Task. First it loads configuration and
 * preferences and settles the area and language. World builds take these from saved prefs, the SDK
 * keychain and the device locale, while other builds use the build's own area. Next it fetches the
 * platform list from the area server and enters one platform, either automatically or from an
 * on-screen menu. It then loads that platform's key/value config, checks the app version, and
 * loads the GameBase assembly from an editor file, a cached file or a download before
 * instantiating and starting BaseMain. Steps share state through BuilderConfig, App, MyPlayerPrefs
 * and model, and report failures through error properties or Task return messages. UpdatePlatform
 * repeats the fetch and config load for the last chosen platform outside this chain.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Test;

public partial class GameLoaderControl
{
    /// <summary>
    /// Holds the fetched platform list, the entered platform and the last entered one;
    /// UpdatePlatform reads last_platform before calling Clear.
    /// </summary>
    public GameLoaderModel model = new GameLoaderModel();

    /// <summary>
    /// Created only in _SelectArea; while it is null, _StopSound does nothing.
    /// </summary>
    SimpleSound _sound;
    /// <summary>
    /// Shared runner for the top-level chains; StartGame and StartGetPlatformInfo both start
    /// coroutines on it.
    /// </summary>
    Task _task = new Task(true);
    /// <summary>
    /// On iOS world builds this holds the area matched from the keychain product id, or an empty
    /// string when nothing matched; _SelectArea also stores the panel's choice here.
    /// </summary>
    string _selected_area_id;

    public GameLoaderControl()
    {
    }

    /// <summary>
    /// Public entry point; the whole startup sequence follows from _InitConfig.
    /// </summary>
    public void StartGame()
    {
        _task.Start(_InitConfig());
    }

    /// <summary>
    /// Fades out and destroys the selection sound first, then builds base_type with its
    /// parameterless constructor and calls Start. If the type does not implement IGamePlugin, `as`
    /// yields null and Start throws; the catch block then shows the failure on the loading screen.
    /// </summary>
    IEnumerator _StartGameBase(Type base_type)
    {
        SetLoadingStatus(LocalLang.GetLang("stat_run_gamebase"));
        Log.LogGameState("start gamebase");

        // Waits for the sound's fade-out so no audio from the loader keeps playing once the game
        // base runs.
        yield return Task.Call(_StopSound());

        try
        {
            IGamePlugin gamebase = Activator.CreateInstance(base_type) as IGamePlugin;

            // The phase reports surround Start, so Done is reported only when Start returns
            // without throwing.
            LianYunReport.ReportPhase(LianYunPhase.Begin_Base_Start);
            gamebase.Start();
            LianYunReport.ReportPhase(LianYunPhase.End_Base_Start);

            LianYunReport.ReportPhase(LianYunPhase.Done);
        }
        catch (Exception e)
        {
            Log.LogError(e.ToString());
            SetLoadingStatus("运行 GameBase 失败:" + e.Message);
        }
    }

    /// <summary>
    /// The order matters: config is initialised first, SDK values may override the build's version
    /// and channel name, prefs are loaded, the area and language are settled, and only then are the
    /// language strings and the platform fetch loaded.
    /// </summary>
    IEnumerator _InitConfig()
    {
        Log.LogInfo("InitConfig");

        Config config = App.config;
        config.Init();

        // lyname for sdk
        if (App.sdk.IsSupported)
        {
            // gameVersion
            string game_version = App.sdk.CallSDKFuncString("getConfigValue", "smsy.gameversion");
            // The SDK returns an empty string when a key is absent; in that case the build's own
            // local_version and ly_name stay.
            if (game_version != string.Empty)
            {
                BuilderConfig.local_version = game_version;
            }

            string game_lyname = App.sdk.CallSDKFuncString("getConfigValue", "smsy.gamelyname");
            if (game_lyname != string.Empty)
            {
                BuilderConfig.ly_name = game_lyname;
            }
        }

        bool is_world = BuilderConfig.IsWorld;
        // Any non-zero value later makes GetAreaUrl request the _shenhe script.
        int is_shenhe = BuilderConfig.is_shenhe;

        Log.LogInfo(" ly_name:{0}, is_world:{1}, is_shenhe:{2}",
                    BuilderConfig.ly_name, is_world, is_shenhe);

        string fname = "prefs.ini";
        string pathname = Path.Combine(App.GetPersistentPath(), fname);
        // Preferences must be loaded before _EnterPlatform reads the privacy flag from
        // MyPlayerPrefs.
        MyPlayerPrefs.Load(pathname);

        // World builds pick their area at runtime; other builds keep the area set in
        // BuilderConfig.
        if (is_world)
        {
            yield return Task.Call(_InitWorldConfig());
        }
        else
        {
            yield return Task.Call(_InitAreaConfig());
        }

        // error msg
        if (Task.GetReturnMsg() != null)
        {
            // Both init coroutines report failure through Task.SetReturnMsg; a message stops
            // startup here, leaves the text on the loading screen and offers no retry.
            SetLoadingStatus(Task.GetReturnMsg());
            yield break;
        }

        // Reloaded because the area step may have changed BuilderConfig.lang_id.
        LocalLang.Load();

        // Starts a separate coroutine on _task rather than waiting for it, which is also how the
        // load-error retry restarts it.
        StartGetPlatformInfo();
    }

    /// <summary>
    /// Settles the area and language in this order: saved prefs when _use_last_loc_lang is set, the
    /// SDK keychain for the language, then the device location and language. The result is mapped
    /// to SDK location values and saved back to prefs.
    /// </summary>
    IEnumerator _InitWorldConfig()
    {
        Log.LogInfo("_InitWorldConfig");

        if (!WorldConfig.Load(false))
        {
            Task.SetReturnMsg("Cant load world-config");
            yield break;
        }

        string area_id = null;
        string lang_id = null;
        if (App.config._use_last_loc_lang)
        {
            area_id = App.LoadAreaConfig();
            lang_id = App.LoadLangConfig();

            Log.LogInfo("  load last config, area_id:{0}, lang_id:{1}", area_id, lang_id);
        }

        // lang_id from sdk
        if (lang_id == null)
        {
            // An empty keychain value becomes null so that the device fallback below runs.
            lang_id = App.sdk.CallSDKFuncString("GetKeyChain", "langid");
            if (lang_id == string.Empty)
            {
                lang_id = null;
            }
        }

        // Runs when either value is still missing. Off iOS the area always ends as "sgp" here,
        // even when one was loaded from prefs. On iOS, a matched product id overrides the
        // device-derived area.
        if (area_id == null || lang_id == null)
        {
            string device_location_id = App.GetDeviceLocationId();
            WorldConfig.AreaInfo area_info = WorldConfig.GetAreaByDevice(device_location_id);
            if (area_info != null)
            {
                area_id = area_info.id;
            }

            string device_lang_id = App.GetDeviceLangId();
            if (lang_id == null)
            {
                lang_id = WorldConfig.GetLandIdByDevice(device_lang_id, device_location_id);
            }

            Log.LogInfo("  load default config, device_location_id:{0}, area_id:{1}, device_lang_id:{2}, lang_id:{3}",
                        device_location_id, area_id, device_lang_id, lang_id);
            // Stored and reloaded now so the language strings follow the device-derived language
            // for the rest of startup.
            BuilderConfig.lang_id = lang_id;
            LocalLang.Load();

            if (BuilderConfig.os_name == "ios")
            {
                // kllocation and location are only logged; only productid affects the chosen area.
                string kllocation = App.sdk.CallSDKFuncString("GetKeyChain", "kl_location");
                string location = App.sdk.CallSDKFuncString("GetKeyChain", "location");
                string productid = App.sdk.CallSDKFuncString("GetKeyChain", "productid");
                // Reset to empty so that only an exact product-id match below sets an area; for
                // example, "4140" gives "na", while an unknown id leaves the device area.
                _selected_area_id = string.Empty;
                if (productid != string.Empty)
                {
                    if (productid == "4138")
                    {
                        _selected_area_id = "ru";
                    }
                    else if (productid == "4140")
                    {
                        _selected_area_id = "na";
                    }
                    else if (productid == "4166")
                    {
                        _selected_area_id = "ar";
                    }
                    else if (productid == "4142")
                    {
                        _selected_area_id = "eu";
                    }
                    else if (productid == "4108")
                    {
                        _selected_area_id = "sgp";
                    }
                    else if (productid == "4141")
                    {
                        _selected_area_id = "br";
                    }
                }

                if (_selected_area_id != string.Empty)
                {
                    area_id = _selected_area_id;
                }

                Log.LogInfo(" get kllocation:{0} location:{1} productid:{2} set_selected_area_id:{3} ",
                            kllocation, location, productid, _selected_area_id);
            }
            else
            {
                area_id = "sgp";
            }
            // Covers an iOS device whose location matches no area and whose product id matched
            // nothing: the area falls back to "sgp".
            if (area_id == string.Empty || area_id == null)
            {
                area_id = "sgp";
            }
            Log.LogInfo("  select, area_id:{0}, lang_id:{1}", area_id, lang_id);
        }

        // Translates the area id into the SDK's location value. Both "eu" and "ar" map to "eu-en".
        // Ids not listed, such as a saved "cn", are passed through unchanged.
        string sdk_location_id = area_id;
        if (area_id == "na")
        {
            sdk_location_id = "en";
        }
        else if (area_id == "br")
        {
            sdk_location_id = "world-br";
        }
        else if (area_id == "eu")
        {
            sdk_location_id = "eu-en";
        }
        else if (area_id == "ru")
        {
            sdk_location_id = "world-ru";
        }
        else if (area_id == "sgp")
        {
            sdk_location_id = "world-sgp";
        }
        else if (area_id == "ar")
        {
            sdk_location_id = "eu-en";
        }

        // On iOS the location and product id are pushed through direct SDK calls, with the same
        // mapping as sdk_location_id; an unlisted area makes no calls. Other platforms use
        // App.SetSdkLocation.
        if (BuilderConfig.os_name == "ios") // set ios data
        {
            if (area_id == "na")
            {
                App.sdk.CallSDKFunc("setkunlunLocation", "en");
                App.sdk.CallSDKFunc("SetKlLocation", "en");
                App.sdk.CallSDKFunc("SetProuduct", "4140");
            }
            else if (area_id == "br")
            {
                App.sdk.CallSDKFunc("SetKlLocation", "world-br");
                App.sdk.CallSDKFunc("setkunlunLocation", "world-br");
                App.sdk.CallSDKFunc("SetProuduct", "4141");
            }
            else if (area_id == "eu")
            {
                App.sdk.CallSDKFunc("SetKlLocation", "eu-en");
                App.sdk.CallSDKFunc("setkunlunLocation", "eu-en");
                App.sdk.CallSDKFunc("SetProuduct", "4142");
            }
            else if (area_id == "ru")
            {
                App.sdk.CallSDKFunc("SetKlLocation", "world-ru");
                App.sdk.CallSDKFunc("setkunlunLocation", "world-ru");
                App.sdk.CallSDKFunc("SetProuduct", "4138");
            }
            else if (area_id == "sgp")
            {
                App.sdk.CallSDKFunc("SetKlLocation", "world-sgp");
                App.sdk.CallSDKFunc("setkunlunLocation", "world-sgp");
                App.sdk.CallSDKFunc("SetProuduct", "4108");
            }
            else if (area_id == "ar")
            {
                App.sdk.CallSDKFunc("SetKlLocation", "eu-en");
                App.sdk.CallSDKFunc("setkunlunLocation", "eu-en");
                App.sdk.CallSDKFunc("SetProuduct", "4166");
            }
        }
        else
        {
            App.SetSdkLocation(sdk_location_id);
        }

        // Saved both in BuilderConfig and in prefs, so the next start can reuse the choice when
        // _use_last_loc_lang is set.
        BuilderConfig.area_id = area_id;
        BuilderConfig.lang_id = lang_id;

        // prefs
        App.SaveAreaConfig(area_id);
        App.SaveLangCofnig(lang_id);

        Log.LogInfo("  use, area_id:{0}, sdk_location_id:{1}, lang_id:{2}",
                    area_id, sdk_location_id, lang_id);
    }

    /// <summary>
    /// Starts from the area fixed in BuilderConfig, chooses a language from the area's config, the
    /// device, the channel or the saved prefs, and may override the area's server domain by
    /// channel.
    /// </summary>
    IEnumerator _InitAreaConfig()
    {
        Log.LogInfo("_InitAreaConfig");

        if (!WorldConfig.Load(false))
        {
            Task.SetReturnMsg("Cant load area-config");
            yield break;
        }

        WorldConfig.AreaInfo area_info = WorldConfig.GetAreaInfo(BuilderConfig.area_id);

        // _DoAreaClosed never ends, so when Task.Call waits on it, the lines below run only for an
        // existing, open area.
        if (area_info == null || area_info.IsClosed)
        {
            yield return Task.Call(_DoAreaClosed(area_info));
        }

        string area_id = area_info.id;

        string lang_id = area_info.lang;
        Log.LogInfo("  use area config, lang_id:{0}", lang_id);

        // Outside "cn", "cn2", "cn3" and "tw", and unless the build's area is "ar", the device
        // locale replaces the area's configured language.
        if (area_id != "cn" && area_id != "cn2" && area_id != "cn3" && area_id != "tw" && BuilderConfig.area_id != "ar")
        {
            string device_location_id = App.GetDeviceLocationId();
            string device_lang_id = App.GetDeviceLangId();
            lang_id = WorldConfig.GetLandIdByDevice(device_lang_id, device_location_id);
            Log.LogInfo("  use device config, lang_id:{0}", lang_id);
        }
        // This exact channel and app-id pair forces "cn1", overriding the device-derived choice.
        if (BuilderConfig.ly_name == "yinghu"
            && BuilderConfig.app_id_prefix == "com.seltenor.smsy.kl")
        {
            lang_id = "cn1";
        }

        // A non-empty saved language wins over everything chosen above.
        if (App.config._use_last_loc_lang)
        {
            string last_lang_id = App.LoadLangConfig();
            if (!string.IsNullOrEmpty(last_lang_id) && last_lang_id != lang_id)
            {
                lang_id = last_lang_id;
                Log.LogInfo("  load last config, last_lang_id:{0}", last_lang_id);
            }
        }

        // A language WorldConfig does not know falls back to the current BuilderConfig.lang_id,
        // which is not checked again here.
        if (WorldConfig.GetLang(lang_id) == null)
        {
            Log.LogError("cant support id:{0}, lang:{1}", area_id, lang_id);
            lang_id = BuilderConfig.lang_id;
        }
        Log.LogInfo("  default, area_id:{0}, lang_id:{1}", area_id, lang_id);

        // check domain

        if (area_id == "cn") // 统一使用该区服务器
        {
            // For "cn" the configured domain is cleared and replaced by a channel-specific host;
            // the first matching branch wins, so an iOS build on channel "qq" gets the qq host
            // rather than the generic iOS one. Most branches clear ips so the later request gets
            // no fixed IP; the iOS branch sets one, and the final branch keeps the area's own.
            area_info.domain = null; // ban
            if (BuilderConfig.ly_name == "qq" || BuilderConfig.ly_name == "caohua")
            {
                area_info.domain = "pl-moyu-yyb.platform.example";
                area_info.ips = null;
            }
            else if (BuilderConfig.ly_name == "quicknssy_ios" || BuilderConfig.ly_name == "quickmycs_ios" || BuilderConfig.ly_name == "quicksmsz_ios")
            {
                area_info.domain = "pl-moyu-quickios.platform.example";
                area_info.ips = null;
            }
            else if (App.isyinhu || BuilderConfig.ly_name == "songshu_ios")
            {
                area_info.domain = "pl-moyu-ttzrios.platform.example";
                area_info.ips = null;
            }
            else if (App.isyushi)
            {
                area_info.domain = "pl-moyu-sywj.platform.example";
                area_info.ips = null;
            }
            else if (BuilderConfig.ly_name == "leishen")
            {
                area_info.domain = "pl-moyu-yhzj.platform.example";
                area_info.ips = null;
            }
            else if (BuilderConfig.is_ios)
            {
                area_info.domain = "pl-moyu-ios.platform.example";
                area_info.ips = "203.0.113.96";
            }
            else
            {
                area_info.domain = "pl-moyu.platform.example";
            }
        }
        else if (area_id == "cn2")
        {
            // Only these cn2 channels and App.isqtld builds get a replacement domain; other cn2
            // builds keep the configured domain and ips.
            if (BuilderConfig.ly_name == "qy_ios" || BuilderConfig.ly_name == "qy_lmzg_ios" || BuilderConfig.ly_name == "tt_yhqs_ios" || 
                BuilderConfig.ly_name == "aq_lzqj_ios" || BuilderConfig.ly_name == "ql_lqjy_ios" || BuilderConfig.ly_name == "aq_mhqsjy_ios" || 
                BuilderConfig.ly_name == "ql_lyqs_ios" || BuilderConfig.ly_name == "aq_rxqszz_ios" || BuilderConfig.ly_name == "tt_lmsj_ios" || 
                BuilderConfig.ly_name == "ql_lzqs_ios")
            {
                area_info.domain = "pl-moyu-lmqs.platform.example";
                area_info.ips = null;
            }
            else if (App.isqtld)
            {
                area_info.domain = "pl-moyu-qtld.platform.example";
                area_info.ips = null;
            }
        }


        // save config

        BuilderConfig.area_id = area_id;
        BuilderConfig.lang_id = lang_id;

        // Persisted so _use_last_loc_lang can restore the language on the next start.
        App.SaveAreaConfig(area_id);
        App.SaveLangCofnig(lang_id);

        Log.LogInfo("  use, area_id:{0}, lang_id:{1}",
                    area_id, lang_id);
    }

    /// <summary>
    /// Called by _EnterPlatform once the platform config is loaded. If the config has
    /// "&lt;area&gt;-langs", the list is stored on model and an unlisted language is replaced by
    /// the first entry. For example, area "eu" with "eu-langs" set to "en,de" and language "fr"
    /// gives "en". An empty value splits into one empty entry, so the language becomes "".
    /// </summary>
    private void _InitLangConfig(PlatformInfo pi)
    {
        string langs_str = null;
        string area_id = BuilderConfig.area_id;
        string lang_id = BuilderConfig.lang_id;
        string langs_key = area_id + "-langs";
        if (pi.config.TryGetValue(langs_key, out langs_str))
        {
            string[] langs = model.supported_langs = langs_str.Split(',');
            if (langs.Length > 0 && Array.IndexOf(langs, lang_id) < 0)
            {
                Log.LogError("  platform-config not support lang:{0}", lang_id);
                lang_id = langs[0];
            }
        }
        Log.LogInfo("_InitLangConfig, area_id:{0}, langs:{1}, lang_id:{2}=>{3}",
                    area_id, langs_str, BuilderConfig.lang_id, lang_id);

        BuilderConfig.lang_id = lang_id;
        App.SaveLangCofnig(lang_id);

        // The SDK language is set only outside the cn areas, and for world builds the SDK is
        // initialised only here, after that call.
        string sdk_lang_id = WorldConfig.GetSdkLangId(lang_id);
        if (area_id != "cn" && area_id != "cn2" && area_id != "cn3")
        {
            App.SetSdkLangId(sdk_lang_id);
        }

        if (BuilderConfig.IsWorld)
        {
            LianYunReport.ReportPhase(LianYunPhase.Begin_Sdk_InitSdk);
            App.sdk.initSDK();
            LianYunReport.ReportPhase(LianYunPhase.End_Sdk_InitSdk);

            Log.LogInfo("_InitLangConfig, initSdk, sdk_lang_id:{0}", sdk_lang_id);
        }
    }

    /// <summary>
    /// Shows a dialog for a missing area (info null, using default text and link) or a closed one,
    /// and appends the device location and language to the text. The loop never exits, so startup
    /// stays parked here.
    /// </summary>
    IEnumerator _DoAreaClosed(WorldConfig.AreaInfo info)
    {
        Log.LogError("_DoAreaClosed, info:{0}, IsClosed:{1}",
                     info, info != null ? info.IsClosed : false);

        string desc = info != null ? info.closed_info :
                      "Oops. It is not open in your area yet. Please visit our fanpage for further information.";
        string url = info != null ? info.closed_url :
                     "http://fanpage.example/";
        desc += string.Format("\n:location:{0}, language:{1}",
                              App.GetDeviceLocationId(), App.GetDeviceLangId());

        DefaultSdk.FacebookUrl = url;
        App.sdk.CallSDKFunc("ShowDialog", "false", string.Empty, desc, "View", "Quit", string.Empty, "open_facebook");

        SetLoadingStatus(desc);

        // wait
        while (true)
        {
            yield return 10000;
        }
    }

    /// <summary>
    /// Shows the area panel, plays background music with click sounds while it is open, and waits
    /// until an area is picked. The frame rate and loading-screen state are restored afterwards,
    /// and the result goes to _selected_area_id.
    /// </summary>
    IEnumerator _SelectArea(string def_area_id)
    {
        SelectAreaPanel p = new SelectAreaPanel();
        p.def_area_id = def_area_id;
        p.Show();
        // Waits until the panel reports that it is visible before starting sound and animation.
        while (!p.Visible)
        {
            yield return null;
        }

        // sound
        _sound = SimpleUtils.CreateFromResource<SimpleSound>("sound/simple_sound");
        _sound.as_bg.Play();
        // Runs as a sub-task so the volume fades from 0 to 1 while the panel animates in.
        Task.RunSubTask(SimpleUtils.ChangeVolume(_sound.as_bg, 0, 1, 1));
        // PlayUISound uses _sound, so it is subscribed only after _sound exists and is removed
        // once the panel is hidden.
        UIBehaviour.BordcastEvent += PlayUISound;

        // ui
        int old_fr = Application.targetFrameRate;
        // Raised to 60 for the panel animations; the previous value is restored after the
        // selection.
        Application.targetFrameRate = 60;
        App.DrawBigLoadingEnabled = false;

        yield return Task.Call(p.PlayShow());

        // select
        while (p.selected_area_id == null)
        {
            yield return null;
        }

        yield return Task.Call(p.PlayHide());

        // The big loading screen is turned back on and faded in before the panel is hidden, so the
        // panel never disappears onto an empty screen.
        App.DrawBigLoadingEnabled = true;
        yield return Task.Call(App.ChangeBigLoadingAlpha(0, 1, 0.8f));

        p.Hide();

        // sound
        UIBehaviour.BordcastEvent -= PlayUISound;

        // ui
        Application.targetFrameRate = old_fr;

        // select
        _selected_area_id = p.selected_area_id;
    }

    /// <summary>
    /// Runs the fade in reverse, from 1 to 0, then stops the clip and destroys the sound object.
    /// </summary>
    IEnumerator _StopSound()
    {
        if (_sound != null)
        {
            yield return Task.Call(SimpleUtils.ChangeVolume(_sound.as_bg, 1, 0, 1));
            _sound.as_bg.Stop();
            UnityEngine.Object.Destroy(_sound.gameObject);
        }
    }

    private void PlayUISound(UIBehaviour sender,
                             string type,
                             UIEventData eventData)
    {
        // Plays the click on the "Up" event only, and only for interactable Selectable controls
        // whose names do not start with "ui_".
        if (type == "Up")
        {
            string name = sender.name;
            if (!name.StartsWith("ui_"))
            {
                Selectable sel = sender as Selectable;
                if (sel != null && sel.interactable)
                {
                    _sound.as_click.Play();
                }
            }
        }
    }

    private void SetLoadingStatus(string msg)
    {
        App.BigLoadingMessage = msg;
    }

    /// <summary>
    /// Builds the download link and shows the SDK dialog. A null url becomes res_url + "bin/" + the
    /// versioned binary name. A url such as "./x.apk" becomes res_url + "bin/x.apk". Null title and
    /// desc use the localized defaults.
    /// </summary>
    public void ShowDownload(string ver, string url = null,
                             string title = null, string desc = null)
    {
        if (url == null)
        {
            url = Config.res_url + "bin/" + BuilderConfig.GetAppBinName(ver);
        }
        else if (url.StartsWith("./"))
        {
            url = Config.res_url + "bin" + url.Substring(1);
        }

        if (title == null)
        {
            title = LocalLang.GetLang("txt_new_app_title");
        }

        if (desc == null)
        {
            desc = LocalLang.GetLang("txt_new_app_desc");
        }

        string txt_download = LocalLang.GetLang("btn_download");
        string txt_exit = LocalLang.GetLang("btn_exit");

        DefaultSdk.DownloadAppUrl = url;
        App.sdk.CallSDKFunc("ShowDialog", "false", title, desc, txt_download, txt_exit, string.Empty, "download_app");
    }

    // === LianYun

    private void StartGetPlatformInfo()
    {
        _task.Start(_GetPlatformInfo());
    }

    /// <summary>
    /// With no platforms it shows the error and offers retry through StartGetPlatformInfo; with
    /// exactly one it enters it directly; with more it shows the selection menu.
    /// </summary>
    IEnumerator _GetPlatformInfo()
    {
        SetLoadingStatus(LocalLang.GetLang("stat_get_platform_info"));

        yield return Task.Call(_LoadPlatformInfo());

        List<PlatformInfo> list = model.platform_list;
        if (list == null || list.Count == 0)
        {
            SetLoadingStatus(LoadPlatformError);
            AppLoader.ShowLoadError(StartGetPlatformInfo);
        }
        else if (list.Count == 1)
        {
            yield return Task.Call(_EnterPlatform(list[0]));
        }
        else
        {
            yield return Task.Call(_SelectPlatform(list));
        }
    }

    /// <summary>
    /// Requests the platform list from the area server and decodes it into model.platform_list. On
    /// failure it sets LoadPlatformError and leaves the list null.
    /// </summary>
    IEnumerator _LoadPlatformInfo()
    {
        Log.LogInfo("_LoadPlatformInfo");

        model.Clear();
        LoadPlatformError = null;
        string text = null;

        WorldConfig.AreaInfo area_info = WorldConfig.GetAreaInfo(BuilderConfig.area_id);
        if (area_info == null)
        {
            LoadPlatformError = "cant get area info, are_id:" + BuilderConfig.area_id;
            yield break;
        }

        string url = GetAreaUrl(area_info);
        string ip = area_info.ips;
        WWWLoader loader = new WWWLoader(url, ip);
        Log.LogInfo("  request url:{0}, ip:{1}", url, ip);
        while (!loader.IsDone)
        {
            yield return null;
        }

        // retry to backup area-server
        if (loader.HasError && area_info.id == "cn" && BuilderConfig.is_ios)
        {
            // Backup retry only for the "cn" area on iOS: a host starting "pl-moyu-" becomes
            // "pl2-moyu-", and the request goes without the fixed IP. A URL without that prefix is
            // not retried.
            string old_url = url;
            url = url.Replace("//pl-moyu-", "//pl2-moyu-");
            if (old_url != url)
            {
                loader.Dispose();
                loader = new WWWLoader(url, null, null);
                Log.LogInfo("  retry request url:{0}", url);
                while (!loader.IsDone)
                {
                    yield return null;
                }
            }
        }

        if (loader.HasError)
        {
            LoadPlatformError = "  cant get platform info.\nerror:" + loader.Error;
            // A Chinese message is shown when the language is "cn1".
            if (BuilderConfig.lang_id == "cn1")
            {
                LoadPlatformError = "  获取平台信息失败.\n错误: " + loader.Error;
            }
            loader.Dispose();
            yield break;
        }

        text = loader.Text;
        loader.Dispose();

        Log.LogInfo("  loaded, text:{0}", text);

        List<PlatformInfo> list = new List<PlatformInfo>();
        // The reply must be a JSON array of objects. Anything else gives an empty list and the "no
        // platform" error, and an element that is not an object throws on the foreach cast.
        ArrayList arr = MiniJSON.JsonDecode(text) as ArrayList;
        if (arr != null)
        {
            foreach (Hashtable ht in arr)
            {
                PlatformInfo info = new PlatformInfo();
                ReflectionUtils.FromHashtable(ht, info);
                list.Add(info);
            }
        }
        if (list.Count == 0)
        {
            LoadPlatformError = "no platform";
            // Set to null so callers handle an empty reply the same way as a failed request.
            list = null;
        }

        model.platform_list = list;
    }

    /// <summary>
    /// Null after a successful load; otherwise it holds the text shown on the loading screen.
    /// </summary>
    public string LoadPlatformError { get; private set; }

    private static string GetAreaUrl(WorldConfig.AreaInfo info)
    {
        string php_name = "servinfo";
        if (BuilderConfig.is_shenhe != 0)
        {
            php_name += "_shenhe";
        }
        if (Application.isEditor)
        {
            php_name += "_editor";
        }
        php_name += ".php";

        string args_part = string.Format(
                               "os_name={0}&ly_name={1}&version={2}&kl_unition_id={3}&dev_loc_id={4}",
                               BuilderConfig.os_name,
                               BuilderConfig.ly_name,
                               BuilderConfig.local_version,
                               BuilderConfig.ly_id,
                               App.GetDeviceLocationId());

        string domain_part = info.domain;
        // Expects a bare host: anything not starting with "pl-" gets "pl." in front.
        if (!domain_part.StartsWith("pl-"))
        {
            domain_part = "pl." + domain_part;
        }
        if (!domain_part.StartsWith("http"))
        {
            domain_part = "http://" + domain_part;
        }
        if (!domain_part.Contains(".php"))
        {
            domain_part = domain_part + "/" + php_name + "?" + args_part;
        }
        else if (!domain_part.Contains("?"))
        {
            domain_part = domain_part + "?" + args_part;
        }
        else
        {
            domain_part = domain_part + "&" + args_part;
        }

        if (BuilderConfig.is_app_store)
        {
            domain_part = domain_part.Replace("http:", "https:");
        }

        return domain_part;
    }

    /// <summary>
    /// Draws an on-screen menu with rows for platform, texture quality and language, and waits
    /// until a platform button is clicked. Changed language and quality choices are applied, then
    /// the chosen platform is entered.
    /// </summary>
    IEnumerator _SelectPlatform(List<PlatformInfo> list)
    {
        Log.LogGameState("_SelectPlatform, count:{0}", list.Count);
        string msg = string.Format(
                         ": {0}/{1} => {2}/{3}",
                         App.GetDeviceLocationId(),
                         App.GetDeviceLangId(),
                         BuilderConfig.area_id,
                         BuilderConfig.lang_id);
        SetLoadingStatus(LocalLang.GetLang("stat_select_platform") + msg);

        PlatformInfo sel = null;

        // platform
        int plat_width = GUIScale.Scale(200);
        int plat_height = GUIScale.Scale(50);
        int plat_gap = GUIScale.Scale(10);
        string[] plat_names = list.ConvertAll(x => x.name).ToArray();

        // quality
        int qt_width = GUIScale.Scale(120);
        int qt_height = GUIScale.Scale(30);
        int qt_gap = GUIScale.Scale(10);
        // The texture-quality labels are auto, high and low, at indexes 0 to 2; index 0 means
        // auto.
        string[] qt_names = new[]
        {
            "自动",
            "高画质",
            "低画质",
        };

        // lang
        int lang_width = GUIScale.Scale(40);
        int lang_height = GUIScale.Scale(30);
        int lang_gap = GUIScale.Scale(5);
        string[] lang_names = WorldConfig.GetLangList()
                              .OrderBy(x => x.id).Select(x => x.id).ToArray();

        int qt_sel = 0; // auto
        // This is -1 when the current language is not in the list; it is only applied if the user
        // picks a different entry.
        int lang_sel = Array.IndexOf(lang_names, BuilderConfig.lang_id);
        int lang_sel_old = lang_sel;

        // Runs on every GUI event; each row is laid out below the previous row's rect, and a
        // platform click sets sel, which ends the wait loop below.
        Action draw_fn = delegate
        {
            Rect rc = new Rect(0, 0, Screen.width, Screen.height);

            Rect rc1, rc2, rc3;
            float y;

            // platform
            {
                y = GUIScale.Scale(100);
                int idx = DrawButtonList(rc, y, plat_names, plat_width, plat_height, plat_gap,
                                         out rc1);
                if (idx >= 0)
                {
                    sel = list[idx];
                }
            }

            // qt
            {
                y = rc1.yMax + plat_gap;
                qt_sel = DrawToggleList(rc, y, qt_sel, qt_names, qt_width, qt_height, qt_gap,
                                        out rc2);
            }

            // lang
            {
                y = rc2.yMax + plat_gap;
                lang_sel = DrawToggleList(rc, y, lang_sel, lang_names, lang_width, lang_height, lang_gap,
                                          out rc3);
            }
        };

        App.OnGUIEvent2 += draw_fn;

        while (sel == null)
        {
            yield return null;
        }

        // Removed as soon as a platform is picked, so the menu stops drawing before loading
        // continues.
        App.OnGUIEvent2 -= draw_fn;

        // change lang
        if (lang_sel != lang_sel_old)
        {
            BuilderConfig.lang_id = lang_names[lang_sel];
            App.SaveLangCofnig(BuilderConfig.lang_id);
            LocalLang.Load();
        }
        // Auto (0) leaves the existing texture quality untouched; only an explicit choice is
        // stored and saved.
        if (qt_sel > 0)
        {
            App.config.tex_quality = qt_sel;
            App.SaveTexQualityConfig(qt_sel);
        }
        Log.LogGameState("_SelectPlatform, tex_quality:{0}, lang_id:{1}", App.config.tex_quality, BuilderConfig.lang_id);

        yield return Task.Call(_EnterPlatform(sel));
    }

    private IEnumerator CheckPrivacy()
    {
        // Polls every frame until the SDK reports that the privacy terms were accepted.
        while (!App.sdk.GetPrivacyAcceptState())
        {
            yield return null;
        }
        yield break;
    }
    /// <summary>
    /// Applies the platform's resource settings, loads its config, settles the language, and shows
    /// the privacy dialog where needed. It then checks the app version, loads the version files,
    /// finds or loads the GameBase assembly, and starts it.
    /// </summary>
    IEnumerator _EnterPlatform(PlatformInfo pi)
    {
        Log.LogInfo("_EnterPlatform, name:{0}, res_url:{1}, res_ip:{2}", pi.name, pi.res_url, pi.res_ip);
        SetLoadingStatus(LocalLang.GetLang("stat_load_gamebase"));
        model.platform = pi;
        model.last_platform = pi;

        // The platform's res_url is used unless LocalConfig supplies its own, which wins.
        Config.res_url = pi.res_url;
        // This flag also stops _LoadPlatformConfig from logging a missing config_str.
        App.is_test_169 = pi.res_url.Contains("192.168.0.169") || pi.res_url.Contains("192.168.1.169");
        App._hide_error = pi.hide_error != 0;
        App.is_shenhe = pi.is_shenhe == 1;

        if (LocalConfig.res_url != null)
        {
            Log.LogInfo("use local res_url:{0}", LocalConfig.res_url);
            Config.res_url = LocalConfig.res_url;
        }

        yield return Task.Call(_LoadPlatformConfig(pi));

        // _LoadPlatformConfig leaves config null on failure, and its error text is shown along
        // with a retry from the platform fetch.
        if (pi.config == null)
        {
            SetLoadingStatus(LoadPlatformConfigError);
            AppLoader.ShowLoadError(StartGetPlatformInfo);
            yield break;
        }

        string old_lang_id = BuilderConfig.lang_id;
        _InitLangConfig(pi);
        // Strings are reloaded only when _InitLangConfig actually changed the language.
        if (old_lang_id != BuilderConfig.lang_id)
        {
            LocalLang.Load();
        }

        // The dialog appears for "eu", "ru", or "br" with a supported SDK, and only while the
        // stored flag is 0; startup waits for acceptance.
        int haveaccept = MyPlayerPrefs.GetInt("accpet_euprivate", 0);
        if (BuilderConfig.area_id == "eu" || BuilderConfig.area_id == "ru"
            || (BuilderConfig.area_id == "br" && App.sdk.IsSupported))
        {
            if (haveaccept == 0)
            {
                string title = LocalLang.GetLang("privacy_title");
                string content = LocalLang.GetLang("privacy_content");
                string accept = LocalLang.GetLang("privacy_buttonaccept");
                string detail = LocalLang.GetLang("privacy_buttondetail");

                App.sdk.CallSDKFunc("ShowEuPrivacy", new[]
                {
                    title,
                    content,
                    accept,
                    detail,
                    "http://privacy.example/?act=service.privacy&lang=en"
                });
                yield return Task.Call(CheckPrivacy());
            }
        }
        // Set to 1 on every path, including areas that never showed the dialog.
        MyPlayerPrefs.SetInt("accpet_euprivate", 1);

        // A version mismatch stops startup with the message and the SDK download dialog, and
        // offers no retry.
        yield return Task.Call(CheckVersion1());
        if (CheckVersion1Error != null)
        {
            SetLoadingStatus(CheckVersion1Error);
            yield break;
        }

        // local version
        string base_path = App.GetLocalSavePath();
        // Kept on AppLoader so other code can read the local version info; a read failure shows an
        // I/O message and stops.
        LocalIniFile local_vi = AppLoader.local_version_info = new LocalIniFile();
        string local_fname = Path.Combine(base_path, "version.txt");
        Log.LogInfo("load local version:{0}", local_fname);
        try
        {
            local_vi.Load(local_fname);
        }
        catch (Exception e)
        {
            HandleIOError(local_vi.Pathname, true, e);
            yield break;
        }

        // remote version
        RemoteIniFile remote_vi1 = AppLoader.remote_version_info1 = new RemoteIniFile();
        // The remote version info comes from the platform config just loaded.
        remote_vi1.Load(Config.ShareAssetPath, pi.config);

        // find remote dat
        string dat_name = "GameBase.dll.gz";
        string base_type_name = "BaseMain";
        // Type.GetType with a plain name searches only the calling assembly and mscorlib, so the
        // loading below is skipped when BaseMain is built into this assembly.
        Type base_type = Type.GetType(base_type_name);
        if (base_type == null)
        {
            string dll_name = "GameBase.dll";
            string symbol_name = dll_name + ".mdb";
            DataFile df = new DataFile();

            Action on_init_ok = null;

            // local dll at editor
            string save_dll_version = null;
            bool loaded = false;
            // Sources are tried in order: the editor's working-directory dll with optional .mdb
            // symbols, the dll in the local save path when Profiler is enabled, then the cached or
            // downloaded compressed file.
            if (!loaded
                && Application.isEditor
                && App.config._use_local_dll_base
                && File.Exists(dll_name))
            {
                Log.LogGameState("load editor dll: {0}", dll_name);
                byte[] bytes = File.ReadAllBytes(dll_name);
                df.AddData(dll_name, bytes);

                if (File.Exists(symbol_name))
                {
                    Log.LogGameState("load editor symbol: {0}", symbol_name);
                    bytes = File.ReadAllBytes(symbol_name);
                    df.AddData(symbol_name, bytes);
                }

                loaded = true;
            }

            // local dll at profiler
            if (!loaded
                && Profiler.enabled)
            {
                string fname = Path.Combine(App.GetLocalSavePath(), dll_name);
                if (File.Exists(fname))
                {
                    Log.LogGameState("load local-profile dll: {0}", fname);
                    byte[] bytes = File.ReadAllBytes(fname);
                    df.AddData(dll_name, bytes);

                    loaded = true;
                }
            }

            if (!loaded)
            {
                byte[] bytes = null;

                string remote_version_num = remote_vi1.GetDllVer();
                string local_version_num = local_vi.GetDllVer();

                string local_dat_fname = Path.Combine(base_path, dat_name);
                Log.LogInfo("use www, remote_version:{0}, local_version:{1}, dat_fname:{2}",
                            remote_version_num, local_version_num, dat_name);

                // load from local
                if (File.Exists(local_dat_fname)
                    && local_version_num != null
                    && local_version_num == remote_version_num)
                {
                    Log.LogInfo("load local dat:{0}", local_dat_fname);
                    bytes = File.ReadAllBytes(local_dat_fname);
                }
                else // load from remote
                {
                    string remote_path = Config.ShareAssetbundlesUrl;
                    string rel_pathname = "share_data/plugins/" + dat_name;
                    string url = WWWLoader.GetVersionedUrl(remote_path, rel_pathname, remote_version_num);

                    // The download is not cached at once: on_init_ok writes the file and its
                    // version only after the assembly and its type have loaded.
                    WWWLoader www = new WWWLoader(url, 0, null);
                    Log.LogInfo("load remote dat:{0}", url);

                    while (!www.IsDone)
                    {
                        yield return null;
                    }
                    if (www.HasError)
                    {
                        SetLoadingStatus("load www failed:" + rel_pathname);
                        AppLoader.ShowLoadError(StartGetPlatformInfo);
                        www.Dispose();
                        yield break;
                    }

                    bytes = www.Bytes;
                    www.Dispose();

                    // The delegate captures the variable bytes, so it writes whatever bytes holds
                    // when it runs, which is after the reassignment below.
                    on_init_ok = delegate
                    {
                        Log.LogInfo("save local dat, fname:{0}", local_dat_fname);
                        ZipUtils.DecompressFast(bytes);
                        File.WriteAllBytes(local_dat_fname, bytes);
                        local_vi.SetDllVer(remote_version_num);
                    };
                }

                // decompress dat
                try
                {
                    // Both cached and downloaded data go through two decompression steps,
                    // DecompressFast and then Decompress; a failure stops startup without retry.
                    bytes = ZipUtils.DecompressFast(bytes);
                    df.AddData(dll_name, ZipUtils.Decompress(bytes));
                }
                catch (Exception)
                {
                    SetLoadingStatus("Decompress GameBase Failed!");
                    yield break;
                }

                save_dll_version = remote_version_num;
            }

            // load asm
            Log.LogInfo("load assembly");
            SetLoadingStatus(LocalLang.GetLang("stat_init_gamebase"));
            try
            {
                // The dll version is set to "0" before loading, so a load failure leaves a value
                // that normally matches no remote version, and the cache is skipped next time. A
                // write failure here is shown as an I/O error.
                local_vi.SetDllVer("0");
            }
            catch (Exception e)
            {
                HandleIOError(local_vi.Pathname, false, e);
                yield break;
            }

            Assembly asm = null;
            try
            {
                byte[] bytes_asm = df.GetData2(dll_name);
                byte[] bytes_symbol = df.GetData2(symbol_name);

                asm = Assembly.Load(bytes_asm, bytes_symbol);
                base_type = asm.GetType(base_type_name);
            }
            catch (Exception e)
            {
                Log.LogError(e.Message);
            }
            // Covers both an exception from Assembly.Load and an assembly without BaseMain;
            // startup stops with the message.
            if (base_type == null)
            {
                SetLoadingStatus("Cant load type:" + base_type_name);
                yield break;
            }

            // Only after a successful type lookup is the real version recorded, and then the
            // downloaded file is written.
            if (save_dll_version != null)
            {
                local_vi.SetDllVer(save_dll_version);
            }

            if (on_init_ok != null)
            {
                on_init_ok();
                on_init_ok = null;
            }
        }

        yield return Task.Call(_StartGameBase(base_type));
    }

    private void HandleIOError(string fname, bool is_read, Exception e)
    {
        string error_msg = LocalLang.GetLang("err_io", fname, e.Message);
        SetLoadingStatus(error_msg);
    }

    /// <summary>
    /// Looks up a channel entry in the platform config by channel id, then by version-and-channel,
    /// then by "&lt;appid&gt;-&lt;os&gt;". If one is found, its version must match the local major
    /// and minor numbers. Otherwise the local version must not be below "oldest_version". A failure
    /// sets CheckVersion1Error and shows the download dialog.
    /// </summary>
    public IEnumerator CheckVersion1()
    {
        CheckVersion1Error = null;
        Log.LogGameState("CheckVersion1, ly_name:{0}, local_version:{1}",
                         BuilderConfig.ly_name, BuilderConfig.local_version);

        VersionNum local_ver = new VersionNum(BuilderConfig.local_version);
        Dictionary<string, string> config_dict = MM.game_loader.model.platform.config;

        string app_id_and_os_name = BuilderConfig.GetAppId() + "-" + BuilderConfig.os_name;
        string ly_config_str;
        if (
            config_dict.TryGetValue(BuilderConfig.ly_name_id, out ly_config_str) ||
            config_dict.TryGetValue(BuilderConfig.GetVersionAndLianYun(), out ly_config_str) ||
            config_dict.TryGetValue(app_id_and_os_name, out ly_config_str))
        {
            Dictionary<string, string> ly_config = TextParser.ParseUrl(ly_config_str);
            // Missing keys stay null, and ShowDownload then uses its default url, title and text.
            string version_str; ly_config.TryGetValue("version", out version_str);
            string title_str; ly_config.TryGetValue("title", out title_str);
            string desc_str; ly_config.TryGetValue("desc", out desc_str);
            string url_str; ly_config.TryGetValue("url", out url_str);

            Log.LogGameState(" check ly-config, version:{0}, title:{1}, desc:{2}, url:{3}",
                             version_str, title_str, desc_str, url_str);

            if (!string.IsNullOrEmpty(version_str))
            {
                VersionNum remote_ver = new VersionNum(version_str);
                // For example, local 1.2.5 against a channel version of 1.3.0 fails the
                // major/minor comparison and shows the download dialog.
                if (!local_ver.IsMajorMinorEqual(remote_ver))
                {
                    CheckVersion1Error = string.Format(LocalLang.GetLang("err_version_imcompare"), local_ver, remote_ver);
                    ShowDownload(version_str, url_str, title_str, desc_str);
                    yield break;
                }
            }
        }
        else
        {
            string version_str = ConfigFileUtils.GetOldestVersion(config_dict, "oldest_version");
            if (!string.IsNullOrEmpty(version_str))
            {
                VersionNum remote_ver = new VersionNum(version_str);
                if (local_ver.IsMajorMinorLess(remote_ver))
                {
                    // The dialog links to the "default_version" build, while the message shows the
                    // oldest version that was required.
                    version_str = ConfigFileUtils.GetOldestVersion(config_dict, "default_version");
                    CheckVersion1Error = string.Format(LocalLang.GetLang("err_version_imcompare"), local_ver, remote_ver);
                    ShowDownload(version_str);
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Null when the version check passed; otherwise it holds the message shown on the loading
    /// screen.
    /// </summary>
    public string CheckVersion1Error { get; private set; }

    /// <summary>
    /// Resets config first, so a null config afterwards signals failure. It uses the platform's
    /// embedded config_str or, failing that, downloads the server version config, then parses it as
    /// INI with ':' separators and records the load time.
    /// </summary>
    IEnumerator _LoadPlatformConfig(PlatformInfo pi)
    {
        pi.config = null;
        pi.config_time = 0;
        LoadPlatformConfigError = null;

        string config_str = pi.config_str;
        // The local-resource debug setting drops config_str so the config is always downloaded.
        if (LocalConfig.use_local_res_url)
        {
            // clear config for server debug
            config_str = null;
        }

        if (string.IsNullOrEmpty(config_str))
        {
            if (!App.is_test_169)
            {
                Log.LogError("平台信息中缺少 config_str 字段");
            }

            string cfg_url = Config.ServerVersionConfigUrl;
            cfg_url = WWWLoader.GetVersionedUrl(cfg_url);

            WWWLoader loader = new WWWLoader(cfg_url, 0, null);
            Log.LogGameState("load config, url:{0}", cfg_url);
            while (!loader.IsDone)
            {
                yield return null;
            }

            if (loader.HasError)
            {
                LoadPlatformConfigError = "cant load config_str: " + loader.Error;
                loader.Dispose();
                yield break;
            }

            config_str = loader.Text;
            loader.Dispose();
        }

        Dictionary<string, string> config = TextParser.ParseIni(config_str, null, ':');

        Log.LogInfo("_LoadPlatformConfig, count:{0}, text:\n{1}", config.Count, config_str);

        pi.config = config;
        pi.config_time = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Null after a successful config load.
    /// </summary>
    public string LoadPlatformConfigError { get; private set; }

    // for setting

    public IEnumerator UpdatePlatform()
    {
        // Copied before Clear, because the platform is matched again by name in the newly fetched
        // list.
        PlatformInfo last_pi = model.last_platform;
        model.Clear();
        UpdatePlatformError = null;

        yield return Task.Call(_LoadPlatformInfo());

        List<PlatformInfo> list = model.platform_list;
        if (list == null)
        {
            UpdatePlatformError = LoadPlatformError;
            yield break;
        }

        // Matching is by name only; if the platform is gone from the list, the update fails with
        // UpdatePlatformError.
        PlatformInfo cur_pi = list.Find(x => x.name == last_pi.name);
        if (cur_pi == null)
        {
            UpdatePlatformError = "Cant find platform:" + last_pi.name;
            yield break;
        }

        yield return Task.Call(_LoadPlatformConfig(cur_pi));
        if (cur_pi.config == null)
        {
            UpdatePlatformError = "Cant load platform-config";
            yield break;
        }

        // The model is updated only after the new config has loaded.
        model.platform = cur_pi;
        model.last_platform = cur_pi;
    }

    /// <summary>
    /// Null when UpdatePlatform succeeded.
    /// </summary>
    public string UpdatePlatformError { get; private set; }
}
