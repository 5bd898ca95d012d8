// Rules, branches and error paths of the ads (AdsManager, AdmobLoadAds, FacebookLoadAds) and the
// trailers (StreamVideo), each on a remote config written for the test.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdRuleTests : GameTest
{

    /// <summary>
    /// Passing null removes GAME_REMOTE_CONFIG from the environment, so until Boot or BootOn writes
    /// a config there is no sample config to fetch; the defaults test starts from that state and
    /// expects "Fetch failed for unknown reason".
    /// </summary>
    public AdRuleTests() : base(null)
    {
    }

    // Boots again on the sample remote config with changes such as "adsCat=admob,ios.adsCat=fb" to
    // the "ads" value (an "ios" copy of "android" is added) and "frequency=3" to "suggest_detail".
    void Boot(string ads, string suggest = "", string installed = "")
    {
        Dictionary<string, string> config = JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText("host/remote-config.json"));
        // The ads and suggest_detail values are JSON text held inside the outer string map, so
        // each is parsed on its own here and written back as text at the end.
        JsonData adsData = JsonMapper.ToObject(config["ads"]), suggestData = JsonMapper.ToObject(config["suggest_detail"]);
        // The ios branch comes from a second parse rather than a reference to adsData["android"],
        // so a change made to one platform never shows on the other.
        adsData["ios"] = JsonMapper.ToObject(config["ads"])["android"];
        foreach (string change in ads.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            // Each change is key=value; a key without a dot edits android, while "ios.adsCat=fb"
            // splits into ios and adsCat. Values stay strings, so "enable_banner=True" stores the
            // text True and "fb_bannerID=" stores an empty string.
            string[] pair = change.Split('='), key = pair[0].Split('.');
            adsData[key.Length > 1 ? key[0] : "android"][key[key.Length - 1]] = pair[1];
        }
        foreach (string change in suggest.Split(',', StringSplitOptions.RemoveEmptyEntries))
            suggestData[change.Split('=')[0]] = int.Parse(change.Split('=')[1]);
        config["ads"] = adsData.ToJson();
        config["suggest_detail"] = suggestData.ToJson();
        BootOn(JsonMapper.ToJson(config), installed);
    }

    // Boots again on this remote config, written to the data folder.
    void BootOn(string config, string installed)
    {
        Run("wait 0.02");
        Directory.CreateDirectory(dataPath);
        string file = Path.Combine(dataPath, "remote-config.json");
        File.WriteAllText(file, config);
        // Points the next boot at the file just written instead of the path the constructor set.
        Environment.SetEnvironmentVariable("GAME_REMOTE_CONFIG", file);
        Reboot(installed);
    }

    // The log since the last Boot.
    string Fresh
    {
        // Reboot sets mark to the log length before it resets, so asserts on Fresh ignore lines
        // from earlier boots in the same test.
        get { return Log.Substring(mark); }
    }

    static int Count(string text, string part)
    {
        // Splitting on part gives one more piece than there are non-overlapping matches: "a x a"
        // split on "a" gives three pieces, so 2; empty text gives one piece, so 0.
        return text.Split(part).Length - 1;
    }

    static AdmobLoadAds Admob
    {
        // The Admob loader is a component of the object named AdsManager.
        get { return Get<AdmobLoadAds>("AdsManager"); }
    }

    static StreamVideo Video
    {
        get { return Get<StreamVideo>("StreamVideo"); }
    }

    // Enables the AdsManager, lets the fetch land and the first interstitial request load.
    void StartAds(string landed = "AdsLog: fbRewadID")
    {
        // PlayAgain enables the AdsManager; Await searches only from mark, so the landed line of a
        // previous boot cannot end the wait early, and the 3 seconds after it give the
        // interstitial request time to load.
        Run("send SceneController PlayAgain", "wait 0.02");
        Await(landed, mark);
        Run("wait 3");
    }

    [Fact]
    public void AdsManager_SwitchesAndNetworkChoice()
    {
        Boot("adsCat=admob,enable_banner=True");
        StartAds();
        Run("send AdsManager BannerRequest", "wait 0.04");
        Assert.DoesNotContain("BannerRequest", Fresh);
        Assert.DoesNotContain(" banner ", Fresh);
        Assert.Contains("AdsLog: Admob Interstitial loaded", Fresh);
        Assert.DoesNotContain("FB Interstitial", Fresh);

        Boot("adsCat=admob");
        StartAds();
        Run("send AdsManager BannerRequest", "wait 0.04");
        Assert.Contains("AdsLog: Start admob request banner", Fresh);
        Assert.Contains("AdsLog: Admob banner loaded", Fresh);
        Assert.DoesNotContain("FB banner", Fresh);

        // With adsCat=unity neither a banner nor an interstitial is requested, and PlayAgain only
        // logs "No ads loaded".
        Boot("adsCat=unity");
        StartAds();
        Run("send AdsManager BannerRequest", "send SceneController PlayAgain", "wait 0.04");
        Assert.DoesNotContain("BannerRequest", Fresh);
        Assert.DoesNotContain(" banner ", Fresh);
        Assert.DoesNotContain("Interstitial", Fresh);
        Assert.Contains("AdsLog: No ads loaded", Fresh);
    }

    [Fact]
    public void AdsManager_FrequencyCapAndShowTime()
    {
        Boot("adsCat=admob");
        StartAds();
        // A show 50 000 ms ago is still inside the sample config's interval, so PlayAgain reloads
        // the scene with no "Screen:" line and the loaded interstitial is kept.
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis() - 50000);
        GameObject scene = Scene.gameObject;
        Run("send SceneController PlayAgain", "wait 0.02");
        Assert.True(scene.destroyed);
        Assert.DoesNotContain("Screen:", Fresh);
        Assert.True(Admob.admodInterLoaded);

        // A stamp of 0 puts the last show far in the past, so the ad is shown at once, the loaded
        // flag drops and the stamp becomes the time of the show, between before and now.
        PlayerPrefsX.SetLong("time_show_ads", 0);
        long before = GlobalCountDown.currentTimeMillis();
        Run("send SceneController PlayAgain");
        Assert.Contains("Screen: Admob interstitial admob-inter-1", Fresh);
        Assert.False(Admob.admodInterLoaded);
        Assert.InRange(PlayerPrefsX.GetLong("time_show_ads"), before, GlobalCountDown.currentTimeMillis());
        // The ad reloads after the show, but the fresh stamp blocks the next PlayAgain, so only
        // one "Screen:" line appears.
        Run("wait 0.04");
        Assert.True(Admob.admodInterLoaded);
        Run("send SceneController PlayAgain", "wait 0.04");
        Assert.Equal(1, Count(Fresh, "Screen:"));
    }

    [Fact]
    public void AdsManager_ParsesAndroidValuesOrKeepsDefaults()
    {
        // No Boot has run, so the fetch fails and the defaults hold: no interstitial, no banner
        // request and rewards disabled. Log is read whole here because mark is still 0.
        StartAds("Fetch failed for unknown reason");
        Run("send AdsManager BannerRequest", "send SceneController PlayAgain", "wait 0.04");
        Assert.Contains("Fetch failed for unknown reason", Log);
        Assert.DoesNotContain("Interstitial", Log);
        Assert.DoesNotContain("BannerRequest", Log);
        Assert.Contains("AdsLog: Load Reward, enable reward =false", Log);

        // Only the ios copy gets fb, ios-inter and a 600 000 ms interval; the android values must
        // be the ones used.
        Boot("adsCat=admob,admob_interID=android-inter,ios.admob_interID=ios-inter,ios.adsCat=fb,ios.time_show_ads=600000");
        StartAds();
        // 100 000 ms ago lies inside the ios interval but outside the sample android one, so a
        // show proves the android interval was read.
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis() - 100000);
        Run("send SceneController PlayAgain");
        Assert.Contains("Screen: Admob interstitial android-inter", Fresh);
    }

    [Fact]
    public void FacebookBannerFailure_FallsBackToAdmobBanner()
    {
        // An empty FB banner ID makes the FB banner fail; the Admob banner must load in its place
        // and no FB banner reaches the screen.
        Boot("fb_bannerID=");
        StartAds();
        Run("send AdsManager BannerRequest", "wait 0.06");
        Assert.Contains("AdsLog: FB banner load error", Fresh);
        Assert.Contains("AdsLog: Admob banner loaded", Fresh);
        Assert.DoesNotContain("Screen: FB banner", Fresh);
    }

    [Fact]
    public void Rewarded_LoadingFlagBlocksSecondRequest()
    {
        Boot("");
        StartAds();
        // The second request in the same frame finds admobRewardLoading set and is dropped; once
        // loaded, a third request loads nothing new, so the loaded handler runs only once.
        Run("send AdsManager RewairdRequest", "send AdsManager RewairdRequest");
        Assert.True(Admob.admobRewardLoading);
        Run("wait 0.04", "send AdsManager RewairdRequest", "wait 0.04");
        Assert.Equal(1, Count(Fresh, "HandleRewardBasedVideoLoaded"));
        Assert.False(Admob.admobRewardLoading);

        // With an empty reward ID the two requests give one failure, the failure clears the
        // loading flag, and a later request tries again, giving a second failure.
        Boot("admob_rewardID=");
        StartAds();
        Run("send AdsManager RewairdRequest", "send AdsManager RewairdRequest", "wait 0.04");
        Assert.Equal(1, Count(Fresh, "HandleRewardBasedVideoFailedToLoad"));
        Assert.False(Admob.admobRewardLoading);
        Run("send AdsManager RewairdRequest", "wait 0.04");
        Assert.Equal(2, Count(Fresh, "HandleRewardBasedVideoFailedToLoad"));
    }

    [Fact]
    public void Rewarded_ShownInsteadOfMissingInterstitial_EndsInReward()
    {
        // With no interstitial ID, PlayAgain shows the loaded rewarded video instead; the reward
        // event fires, isRewardWatched and admobRewardLoaded are cleared, and the scene reloads on
        // the next frame.
        Boot("adsCat=admob,admob_interID=");
        StartAds();
        Run("send AdsManager RewairdRequest", "wait 0.04");
        GameObject scene = Scene.gameObject;
        Run("send SceneController PlayAgain");
        Assert.Contains("Screen: Admob rewarded video admob-reward-1", Fresh);
        Assert.Contains("HandleRewardBasedVideoRewarded event received", Fresh);
        Assert.False((bool)Field(Admob, "isRewardWatched"));
        Assert.False(Admob.admobRewardLoaded);
        Run("wait 0.02");
        Assert.True(scene.destroyed);
    }

    [Fact]
    public void StreamVideo_RotatesThroughApps()
    {
        Boot("");
        // Calling StartingPlayVideo twice keeps index_app at 0 with Ball Run in child 5's title;
        // each StopVideo then advances it, wrapping after the third app, so the indices run 1, 2,
        // 0.
        Run("wait 0.1", "send StreamVideo StartingPlayVideo", "send StreamVideo StartingPlayVideo");
        Assert.Equal(0, Field(Video, "index_app"));
        Assert.Equal("Ball Run", Video.transform.GetChild(5).GetComponent<Text>().text);
        foreach (int index in new[] { 1, 2, 0 })
        {
            Run("send StreamVideo StopVideo");
            Assert.Equal(index, Field(Video, "index_app"));
        }
    }

    [Fact]
    public void StreamVideo_SkipsInstalledAppsButNotTheDefault()
    {
        // A cached trailer for an installed app is deleted and the app skipped, so playback starts
        // at index 1.
        string trailer = Path.Combine(dataPath, "Video", "com.example.ballrun.mp4");
        Directory.CreateDirectory(Path.GetDirectoryName(trailer));
        File.WriteAllText(trailer, "cached");
        Boot("", "", "com.example.ballrun");
        Run("wait 0.1", "send StreamVideo StartingPlayVideo");
        Assert.False(File.Exists(trailer));
        Assert.Contains("app installed with bunder Id: com.example.ballrun", Fresh);
        Assert.Equal(1, Field(Video, "index_app"));

        // app_default=0 keeps app 0 playable although it is installed.
        Boot("", "app_default=0", "com.example.ballrun");
        Run("wait 0.1", "send StreamVideo StartingPlayVideo", "wait 0.1", "send StreamVideo StartingPlayVideo");
        Assert.Equal(0, Field(Video, "index_app"));
        Assert.Equal("Ball Run", Video.transform.GetChild(5).GetComponent<Text>().text);

        // With all three apps installed none is left: index_app becomes -1 and the log says so.
        Boot("", "", "com.example.ballrun,com.example.colorhop,com.example.blockstack");
        Run("wait 0.1", "send StreamVideo StartingPlayVideo");
        Assert.Contains("StreamVideo: All App installed", Fresh);
        Assert.Equal(-1, Field(Video, "index_app"));
    }

    [Fact]
    public void StreamVideo_FailedDownloadIsNotCached()
    {
        // Pointing the trailer URL at a file that does not exist makes the download fail, and no
        // file is written to the Video cache.
        BootOn(File.ReadAllText("host/remote-config.json").Replace("host/trailer.mp4", "host/missing.mp4"), "");
        Run("wait 0.1");
        Assert.Contains("WWW error", Fresh);
        Assert.False(File.Exists(Path.Combine(dataPath, "Video", "com.example.ballrun.mp4")));
    }

    [Fact]
    public void StreamVideo_PlaysOnReadyOnlyWhenPreparedAndDrawn()
    {
        // Before StartingPlayVideo the trailer is not drawn, so PlayVideoOnReady shows nothing;
        // afterwards each of the 20 calls logs the trailer playing, and frequency=3 with
        // max_frequency=4 holds none of them back.
        Boot("", "frequency=3,max_frequency=4");
        Run("wait 0.1", "send StreamVideo PlayVideoOnReady");
        Assert.DoesNotContain("Screen: trailer", Fresh);
        Run("send StreamVideo StartingPlayVideo", "wait 0.02");
        for (int i = 0; i < 20; i++)
            Run("send StreamVideo PlayVideoOnReady");
        Assert.Equal(20, Count(Fresh, "Screen: trailer com.example.ballrun.mp4 playing"));
        Assert.Equal(new Vector3(345f, 145f, 0), Video.transform.localPosition);
    }
}
