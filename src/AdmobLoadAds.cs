/*
 * Wraps the Google Mobile Ads banner, interstitial and rewarded-video APIs for AdsManager, which
 * passes in the unit IDs and receives close and reward callbacks. Each request method builds an
 * AdRequest that registers the testDevices list, then starts a load. The SDK event handlers record
 * load state in public flags that AdsManager reads before showing. The interstitial object is
 * recreated on each request, while the rewarded-video object is the SDK singleton, so its handlers
 * are attached once. isRewardWatched carries the outcome of the rewarded event through to the
 * later close event.
 */
using System;
using UnityEngine;
using GoogleMobileAds.Api;

public class AdmobLoadAds : MonoBehaviour
{
    /// <summary>
    /// Must be assigned in the Inspector; the interstitial close handler and the reward outcome
    /// methods call into it.
    /// </summary>
    public AdsManager adsManager;



    /// <summary>
    /// Holds the most recent banner; each AdmobRequestBanner call assigns a newly created view.
    /// </summary>
    private BannerView ad_bannerView;
    [HideInInspector]
    public InterstitialAd ad_interstitial;
    [HideInInspector]
    public RewardBasedVideoAd ad_rewardBasedVideo;

    /// <summary>
    /// True between a successful interstitial load and the next show, close or request;
    /// AdsManager.ShowInter checks it before showing.
    /// </summary>
    public bool admodInterLoaded;
    /// <summary>
    /// admobRewardLoaded and admobRewardLoading together stop AdsManager.RewairdRequest from
    /// starting a second load: loading is set by the manager after it requests, and both load
    /// callbacks clear it.
    /// </summary>
    public bool admobRewardLoaded;
    public bool admobRewardLoading;
    /// <summary>
    /// Set in HandleRewardBasedVideoRewarded and read in HandleRewardBasedVideoClosed to choose
    /// between granting and dismissing; it is reset only when the reward is granted.
    /// </summary>
    private bool isRewardWatched;

    /// <summary>
    /// Every AdRequest builder in this class adds these IDs so those devices receive test ads.
    /// </summary>
    private string[] testDevices = { "0d923fcfc28fd31fa02438dca4bdea48", "e141f52c9393a9e5d7e8a76cacf13b92", "70D5D559F1CDAE4C99820129A7E76842", "001961F46270E5C664865221AAB8D8D8", "E097BE42B92B4D52B05C288F8B6AEFE5", "132862F52B3DDEBC40EE669B4DC11070", "23399E4FEE5D3C26362D9EFA87B85E0D", "F413F5DB1B82B2A30D6F93D754E4D3BA" };

    /// <summary>
    /// Creates a standard-size banner anchored bottom-right or at the top, depending on
    /// showBannerAtBottom, and starts loading it with the test-device request; the two handlers
    /// below only log the result.
    /// </summary>
    public void AdmobRequestBanner(String admob_bannerID, bool showBannerAtBottom)
    {
        print("AdsLog: Start admob request banner");
        if (showBannerAtBottom)
        {
            ad_bannerView = new BannerView(admob_bannerID, AdSize.Banner, AdPosition.BottomRight);
        }
        else
        {
            ad_bannerView = new BannerView(admob_bannerID, AdSize.Banner, AdPosition.Top);
        }
        // SIMULATOR makes emulator runs count as test devices, in addition to the listed IDs.
        AdRequest.Builder builder = new AdRequest.Builder().AddTestDevice("SIMULATOR");
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        // Load a banner ad.
        AdRequest request = builder.Build();

        ad_bannerView.LoadAd(request);

        ad_bannerView.OnAdLoaded += HandleOnAdLoaded;

        ad_bannerView.OnAdFailedToLoad += HandleOnAdFailedToLoad;
    }

    public void HandleOnAdLoaded(object sender, EventArgs args)
    {
        print("AdsLog: Admob banner loaded");
    }

    public void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("AdsLog: Admob banner Failed to load: " + args.Message);
    }

    public void AdmobRequestInterstitial(String admob_interID)
    {
        // Each request destroys the old InterstitialAd and builds a new one. Handlers are attached
        // before LoadAd, so the load callbacks reach this object.
        if (ad_interstitial != null)
        {
            ad_interstitial.Destroy();
        }
        ad_interstitial = new InterstitialAd(admob_interID);
        ad_interstitial.OnAdLoaded += HandleInterstitialLoaded;
        ad_interstitial.OnAdFailedToLoad += HandleInterstitialFailedToLoad;
        ad_interstitial.OnAdClosed += HandleInterstitialClosed;
        ad_interstitial.OnAdOpening += HandleInterstitialOpening;
        // Load the interstitial with the request.

        AdRequest.Builder builder = new AdRequest.Builder().AddTestDevice("SIMULATOR");
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        AdRequest request = builder.Build();

        // Cleared before loading so ShowInter cannot show the new object until
        // HandleInterstitialLoaded sets the flag again.
        admodInterLoaded = false;
        print("AdsLog: Admob Interstitial start load");
        ad_interstitial.LoadAd(request);
    }

    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial loaded");
        admodInterLoaded = true;
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("AdsLog: Admob Interstitial Failed to load: " + args.Message);
        admodInterLoaded = false;
    }

    /// <summary>
    /// After an interstitial is dismissed, this at once requests the next one through
    /// AdsManager.InterRequest, which respects enable_inter and adsCat, and then lets the manager
    /// continue to the next scene.
    /// </summary>
    void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial Closed");

        admodInterLoaded = false;
        adsManager.InterRequest();
        adsManager.HandelAfterCloseInter();
    }

    void HandleInterstitialOpening(object sender, EventArgs args)
    {
        print("AdsLog: Admob Interstitial Opening");
    }

    /// <summary>
    /// The rewarded singleton keeps its subscriptions between calls, so handlers are attached only
    /// on first use; attaching them on every request would run each handler several times per
    /// event.
    /// </summary>
    public void AdmobRequestRewardedVideo(String admob_rewardID)
    {
        if (ad_rewardBasedVideo == null)
        {
            ad_rewardBasedVideo = RewardBasedVideoAd.Instance;
            ad_rewardBasedVideo.OnAdLoaded += HandleRewardBasedVideoLoaded;
            ad_rewardBasedVideo.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            ad_rewardBasedVideo.OnAdOpening += HandleRewardBasedVideoOpened;
            ad_rewardBasedVideo.OnAdStarted += HandleRewardBasedVideoStarted;
            ad_rewardBasedVideo.OnAdRewarded += HandleRewardBasedVideoRewarded;
            ad_rewardBasedVideo.OnAdClosed += HandleRewardBasedVideoClosed;
            ad_rewardBasedVideo.OnAdLeavingApplication += HandleRewardBasedVideoLeftApplication;
        }

        // Unlike the banner and interstitial builders, this one adds no SIMULATOR entry.
        AdRequest.Builder builder = new AdRequest.Builder();
        foreach (string device in testDevices)
        {
            builder.AddTestDevice(device);
        }
        AdRequest request = builder.Build();

        ad_rewardBasedVideo.LoadAd(request, admob_rewardID);
    }

    public void HandleRewardBasedVideoLoaded(object sender, EventArgs args)
    {
        admobRewardLoaded = true;
        print("AdsLog: Admob HandleRewardBasedVideoLoaded event received");
        admobRewardLoading = false;
    }

    public void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        admobRewardLoaded = false;
        admobRewardLoading = false;
        print("AdsLog: Admob HandleRewardBasedVideoFailedToLoad event received with message: "
                            + args.Message);
    }

    public void HandleRewardBasedVideoOpened(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoOpened event received");
    }

    public void HandleRewardBasedVideoStarted(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoStarted event received");
    }

    /// <summary>
    /// Routes to RewardRecieved when a reward event fired during this showing, otherwise to
    /// DismissReward; both end with AdsManager loading the next scene.
    /// </summary>
    public void HandleRewardBasedVideoClosed(object sender, EventArgs args)
    {
        print("AdsLog: Admob HandleRewardBasedVideoClosed event received");
        if (isRewardWatched)
         {
            RewardRecieved();
        } else
        {
            DismissReward();
        }
    }

    public void HandleRewardBasedVideoRewarded(object sender, Reward args)
    {
        string type = args.Type;
        double amount = args.Amount;

        print("HandleRewardBasedVideoRewarded event received for "+amount.ToString()+" " + type);
        isRewardWatched = true;

    }

    public void HandleRewardBasedVideoLeftApplication(object sender, EventArgs args)
    {
        print("HandleRewardBasedVideoLeftApplication event received");
    }

    /// <summary>
    /// The caller must make sure ad_interstitial has loaded. The show time in milliseconds is
    /// stored under time_show_ads so AdsManager.ShowInter can enforce its minimum gap between
    /// interstitials.
    /// </summary>
    public void AdmobShowInterAds()
    {
        ad_interstitial.Show();
        admodInterLoaded = false;
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }

    /// <summary>
    /// Clears the loaded flag so RewairdRequest may load again; admobRewardLoading is left as it
    /// is.
    /// </summary>
    public void admodShowReward()
    {
        ad_rewardBasedVideo.Show();
        admobRewardLoaded = false;
    }

    /// <summary>
    /// Resets isRewardWatched first, so the next rewarded showing starts out unrewarded.
    /// </summary>
    public void RewardRecieved()
    {
        isRewardWatched = false;
        adsManager.RewardRecieved();
    }

    public void DismissReward()
    {
        adsManager.DismissReward();
    }
}
