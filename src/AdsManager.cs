/*
 * Chooses and drives ad loading from remote settings, delegating to the AdmobLoadAds and
 * FacebookLoadAds components on the same GameObject. Start applies Firebase Remote Config defaults
 * and begins an asynchronous fetch. When that fetch succeeds, its JSON "ads" value overwrites the
 * IDs and switches. Two seconds after Start, the first interstitial is requested. The enable_*
 * fields must equal the exact string "true", and adsCat picks the "fb" or "admob" network for
 * banners and interstitials. The show methods prefer a loaded fb ad, then AdMob, and the fallbacks
 * and close callbacks call SceneController.LoadScene.
 */
using Firebase.RemoteConfig;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    private String admob_bannerID, admob_interID, admob_rewardID;
    /// <summary>
    /// Minimum number of milliseconds between interstitials, compared in ShowInter with the time
    /// the show methods store.
    /// </summary>
    private long time_show_ads;
    private String fb_bannerID, fb_interID, fb_rewardID;
    /// <summary>
    /// Kept as strings; only the exact lowercase value "true" enables a request type.
    /// </summary>
    private String enable_banner = "false", enable_inter = "false", enable_reward = "false";

    /// <summary>
    /// Network selector, "fb" or "admob"; any other value makes BannerRequest and InterRequest do
    /// nothing.
    /// </summary>
    private String adsCat = "fb";

    private String json = string.Empty;

    public bool showBannerAtBottom;
    private AdmobLoadAds admobAds;
    private FacebookLoadAds fbAds;
    private SceneController sceneController;

    /// <summary>
    /// Shape that LitJson maps the remote "ads" JSON onto. It has separate android and ios
    /// sections, and every value is a string, including time_show_ads.
    /// </summary>
    public class AdsObject
    {
        public AdsField android { get; set; }
        public AdsField ios { get; set; }
        public class AdsField
        {
            public String admob_bannerID { get; set; }
            public String admob_interID { get; set; }
            public String admob_rewardID { get; set; }
            public String fb_bannerID { get; set; }
            public String fb_interID { get; set; }
            public String fb_rewardID { get; set; }
            public String time_show_ads { get; set; }
            public String enable_banner { get; set; }
            public String enable_inter { get; set; }
            public String enable_reward { get; set; }
            public String adsCat { get; set; }
        }
    }

    /// <summary>
    /// Components are resolved in Awake so admobAds is set before Start writes to it.
    /// </summary>
    private void Awake()
    {
        InitField();
    }

    private void InitField()
    {
        // Both components must sit on this GameObject; otherwise GetComponent returns null.
        admobAds = GetComponent<AdmobLoadAds>();
        fbAds = GetComponent<FacebookLoadAds>();
    }

    // Use this for initialization
    void Start()
    {
        // Requires a GameObject named SceneController that carries that component; every scene
        // change in this class goes through it.
        sceneController = GameObject.Find("SceneController").GetComponent<SceneController>();
        admobAds.admobRewardLoading = false;
        firebaseConfig();
        FetchData();
        // The delay gives the fetch time to finish before the first interstitial request; if it
        // has not finished, the request uses the values read in firebaseConfig.
        StartCoroutine(LoadAllAds(2));
    }

    public void BannerRequest()
    {
        if (enable_banner.Equals("true"))
        {
            if (adsCat.Equals("fb"))
            {
                FbBannerRequest();
                print("AdsLog: fb BannerRequest");
            }
            else if (adsCat.Equals("admob"))
            {
                AdmobRequestBanner();
                print("AdsLog: admob BannerRequest");
            }
        }
    }

    public void InterRequest()
    {
        if (enable_inter.Equals("true"))
        {
            if (adsCat.Equals("fb"))
            {
                FbLoadInterstitial();
            }
            else if (adsCat.Equals("admob"))
            {
                AdmobRequestInterstitial();
            }
        }
    }
	
    /// <summary>
    /// Rewarded loading always uses AdMob, whatever adsCat says; the two flags prevent a second
    /// load while one is in flight or while a video is ready.
    /// </summary>
    public void RewairdRequest()
    {
        print("AdsLog: Load Reward, enable reward =" + enable_reward);
        if (enable_reward.Equals("true"))
        {
            if (!admobAds.admobRewardLoading && !admobAds.admobRewardLoaded)
            {
                AdmobRequestRewardedVideo();
                // Set after the request call; the AdMob load and fail handlers clear it.
                admobAds.admobRewardLoading = true;
            }
        }
    }

    /// <summary>
    /// Example: with time_show_ads at 300000, an interstitial shown at t ms blocks others until the
    /// clock passes t+300000, and during that window this method goes straight to the next scene.
    /// When a show is allowed, fb is tried before AdMob regardless of adsCat.
    /// </summary>
    public void ShowInter()
    {
            if (GlobalCountDown.currentTimeMillis() - PlayerPrefsX.GetLong("time_show_ads") > this.time_show_ads)
            {
                if (fbAds.fbInterstitialAd != null && fbAds.fbInterLoaded)
                {
                    fbAds.FbShowInterstitial();
                    return;
                }

                if (admobAds.ad_interstitial != null && admobAds.admodInterLoaded)
                {
                    admobAds.AdmobShowInterAds();
                    return;
                }

                // With nothing loaded, a new interstitial load is started and a rewarded video is
                // offered instead; ShowReward moves to the next scene if that is not ready either.
                print("AdsLog: No ads loaded");
                InterRequest();
                ShowReward();
            }
            else
            {
                HandelAfterCloseInter();
            }
    }

    /// <summary>
    /// Tries fb first, then AdMob rewarded video; the AdMob outcome comes back through
    /// RewardRecieved or DismissReward.
    /// </summary>
    public void ShowReward()
    {
        if (fbAds.fbrewardIsLoaded)
        {
            fbAds.FbShowRewardedVideo();
            print("AdsLog: Show Reward fb");
            return;
        }

        if (admobAds.admobRewardLoaded)
        {
            admobAds.admodShowReward();
            print("AdsLog: Show Reward ads");
            return;
        }

        // Requests a new AdMob reward for next time and continues to the next scene.
        print("AdsLog: No rewardLoaded");
        RewairdRequest();
        HandelAfterCloseInter();
    }

    public void AdmobRequestBanner()
    {
        admobAds.AdmobRequestBanner(admob_bannerID, showBannerAtBottom);
    }

    public void FbBannerRequest()
    {
        fbAds.FbBannerRequest(fb_bannerID, showBannerAtBottom);
    }
    public void FbLoadInterstitial()
    {
        fbAds.FbLoadInterstitial(fb_interID);
    }

    public void AdmobRequestInterstitial()
    {
        admobAds.AdmobRequestInterstitial(admob_interID);
    }

    private void AdmobRequestRewardedVideo()
    {
        admobAds.AdmobRequestRewardedVideo(admob_rewardID);
    }

    /// <summary>
    /// Registers defaults and reads every key synchronously, so the fields hold cached or default
    /// values before any fetch completes.
    /// </summary>
    private void firebaseConfig()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>();

        // These are the values that are used if we haven't fetched data from the
        // server
        // yet, or if we ask for values that the server doesn't have:
        defaults.Add("time_show_ads", 300000);
        defaults.Add("enable_banner", "false");
        defaults.Add("enable_inter", "false");
        defaults.Add("enable_reward", "false");
        defaults.Add("adsCat", "fb");

        FirebaseRemoteConfig.SetDefaults(defaults);

        admob_bannerID = FirebaseRemoteConfig.GetValue("admob_bannerID").StringValue;
        admob_interID = FirebaseRemoteConfig.GetValue("admob_interID").StringValue;
        admob_rewardID = FirebaseRemoteConfig.GetValue("admob_rewardID").StringValue;
        fb_bannerID = FirebaseRemoteConfig.GetValue("fb_bannerID").StringValue;
        fb_interID = FirebaseRemoteConfig.GetValue("fb_interID").StringValue;
        fb_rewardID = FirebaseRemoteConfig.GetValue("fb_rewardID").StringValue;
        enable_banner = FirebaseRemoteConfig.GetValue("enable_banner").StringValue;
        enable_inter = FirebaseRemoteConfig.GetValue("enable_inter").StringValue;
        enable_reward = FirebaseRemoteConfig.GetValue("enable_reward").StringValue;
        // The default of 300000 ms is five minutes.
        time_show_ads = FirebaseRemoteConfig.GetValue("time_show_ads").LongValue;
        adsCat = FirebaseRemoteConfig.GetValue("adsCat").StringValue;
    }

    public void FetchData()
    {
        // By default, we prevent fetches from happening more than at most once every
        // hour
        // to save on data and API requests.

        // In developer mode the cached data is bypassed and every fetch goes to the
        // server:
        ConfigSettings configSettings = new ConfigSettings();
        // Developer mode is off, so the one-hour cache branch below is the one that runs.
        configSettings.IsDeveloperMode = false;
        Debug.Log("Fetching data...");

        // Start a fetch request.
        // FetchAsync only fetches new data if the current data is older than the
        // provided
        // timespan. Otherwise it assumes the data is "recent enough", and does nothing.
        Task fetchTask = null;

        if (configSettings.IsDeveloperMode)
        {
            fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        } else
        {
            // One hour is the minimum fetch interval.
            fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.FromTicks(TimeSpan.TicksPerHour));
        }

        // FetchComplete runs on Unity's main thread, so the ad fields are written between frames.
        fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
    }

    /// <summary>
    /// Logs the task outcome, then acts on LastFetchStatus. Fetched values are activated and the
    /// "ads" JSON applied only on Success, so a failure or throttling keeps the values read by
    /// firebaseConfig.
    /// </summary>
    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }

        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format(
                    "Remote data loaded and ready (last fetch time {0}).",
                    info.FetchTime));

                // The per-key values are not read again here; the single "ads" JSON string
                // supplies them instead.
                json = FirebaseRemoteConfig.GetValue("ads").StringValue;

                LoadDataFromFireBase(json);

                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }

    /// <summary>
    /// Only the android section is applied, on every platform. long.Parse throws if time_show_ads
    /// is missing or not a number, and a missing android section throws on first access; either way
    /// the fields assigned before the throw keep their new values and the rest keep their old ones.
    /// </summary>
    private void LoadDataFromFireBase(String json)
    {
        AdsObject data = JsonMapper.ToObject<AdsObject>(json);

        admob_bannerID = data.android.admob_bannerID;
        admob_interID = data.android.admob_interID;
        admob_rewardID = data.android.admob_rewardID;
        fb_bannerID = data.android.fb_bannerID;
        fb_interID = data.android.fb_interID;
        fb_rewardID = data.android.fb_rewardID;
        enable_banner = data.android.enable_banner;
        enable_inter = data.android.enable_inter;
        enable_reward = data.android.enable_reward;
        time_show_ads = long.Parse(data.android.time_show_ads);
        adsCat = data.android.adsCat;
        print("AdsLog: fbbannerId " + fb_bannerID + ",adMobBannerId " + admob_bannerID);
        print("AdsLog: fbInterID " + fb_interID + ",adMobInterID " + admob_interID);
        print("AdsLog: fbRewadID " + fb_rewardID + ",adMobRewardID " + admob_rewardID);
    }

    IEnumerator LoadAllAds(float t)
    {
        // WaitForSeconds counts scaled game time.
        yield return new WaitForSeconds(t);
        LoadALlADs();
    }

    /// <summary>
    /// Loads only the interstitial; BannerRequest and RewairdRequest are not called from here.
    /// </summary>
    public void LoadALlADs()
    {
        InterRequest();
    }

    public void buttonInterClick()
    {
        ShowInter();
    }

    public void buttonRewardCLick()
    {
        ShowReward();
    }

    /// <summary>
    /// RewardRecieved, DismissReward and HandelAfterCloseInter all load the next scene in the same
    /// way.
    /// </summary>
    public void RewardRecieved()
    {
        sceneController.LoadScene();
    }

    public void DismissReward()
    {
        sceneController.LoadScene();
    }

    public void HandelAfterCloseInter()
    {
        sceneController.LoadScene();
    }
}
