/*
 * Loads and shows Audience Network banner, interstitial and rewarded-video ads for AdsManager, and
 * falls back to the AdMob path when a banner or interstitial fails to load. Each ad object is
 * registered with this GameObject and given its delegates before LoadAd. The load delegates set
 * the public flags that AdsManager reads before showing. The show methods clear those flags, and
 * the interstitial show records its time for the gap check in AdsManager.ShowInter.
 */
using AudienceNetwork;
using System;
using UnityEngine;

public class FacebookLoadAds : MonoBehaviour
{
    /// <summary>
    /// Must be set in the Inspector; the failure and close delegates call into it.
    /// </summary>
    public AdsManager adsManager;

    private AdView Fbbanner;
    public InterstitialAd fbInterstitialAd;
    private RewardedVideoAd fbrewardedVideoAd;
    //Test devices
    private String[] testDevicesFB = { "2cf9e1a63bf4786675b7383d9cfc2564", "ea46de0a-1ca8-4a3d-a06d-6ef0649de898" };
    /// <summary>
    /// The banner is shown only once it loads, at the chosen edge; a load error switches to an
    /// AdMob banner instead of retrying.
    /// </summary>
    public void FbBannerRequest(String fb_bannerID, bool showBannerAtBottom)
    {
        Fbbanner = new AdView(fb_bannerID, AdSize.BANNER_HEIGHT_50);
        foreach (var testDevice in testDevicesFB)
        {
            AdSettings.AddTestDevice(testDevice);
        }
        Fbbanner.Register(gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        Fbbanner.AdViewDidLoad = delegate ()
        {
            print("AdsLog: FB banner loaded");
            if (showBannerAtBottom)
            {
                Fbbanner.Show(AdPosition.BOTTOM);
            }
            else
            {
                Fbbanner.Show(AdPosition.TOP);
            }
        };

        Fbbanner.AdViewDidFailWithError = delegate (string error)
        {
            // ntry is static, so the failure count is shared by all instances and survives scene
            // loads.
            ntry++;
            print("AdsLog: FB banner load error " + ntry);
            adsManager.AdmobRequestBanner();

        };
        Fbbanner.LoadAd();
    }

    /// <summary>
    /// Disposes any previous interstitial first; fbInterLoaded is cleared before LoadAd and set by
    /// the load delegate.
    /// </summary>
    public void FbLoadInterstitial(String fb_interID)
    {
        if (fbInterstitialAd != null)
        {
            fbInterstitialAd.Dispose();
        }
        fbInterstitialAd = new InterstitialAd(fb_interID);
        fbInterstitialAd.Register(gameObject);

        // Set delegates to get notified on changes or when the user interacts with the ad.
        fbInterstitialAd.InterstitialAdDidLoad = delegate ()
        {
            print("AdsLog: FB Interstitial ad loaded.");
            fbInterLoaded = true;
        };
        fbInterstitialAd.InterstitialAdDidFailWithError = delegate (string error)
        {
            print("AdsLog: FB Interstitial failed to load with error: " + error);
            // A failure sends the request straight to AdMob, ignoring adsCat.
            adsManager.AdmobRequestInterstitial();
        };
        fbInterstitialAd.InterstitialAdWillLogImpression = delegate ()
        {
            print("AdsLog: FB Interstitial logged impression.");
        };
        fbInterstitialAd.InterstitialAdDidClose = delegate ()
        {
            print("AdsLog: fbInter ads Close");
            // Unlike the AdMob close handler, this one requests no new interstitial.
            adsManager.HandelAfterCloseInter();
        };

        fbInterLoaded = false;
        fbInterstitialAd.LoadAd();
    }

    /// <summary>
    /// Sets fbrewardIsLoaded on load; a failed load only logs and leaves the flag unchanged.
    /// </summary>
    public void FBLoadRewardedVideo(String fb_rewardID)
    {
        fbrewardedVideoAd = new RewardedVideoAd(fb_rewardID);
        fbrewardedVideoAd.Register(gameObject);
        // Set delegates to get notified on changes or when the user interacts with the
        // ad.
        fbrewardedVideoAd.RewardedVideoAdDidLoad = delegate ()
        {
            Debug.Log("RewardedVideo ad loaded.");
            fbrewardIsLoaded = true;
        };
        fbrewardedVideoAd.RewardedVideoAdDidFailWithError = delegate (string error)
        {
            Debug.Log("RewardedVideo ad failed to load with error: " + error);
        };
        fbrewardedVideoAd.RewardedVideoAdWillLogImpression = delegate ()
        {
            Debug.Log("RewardedVideo ad logged impression.");
        };
        fbrewardedVideoAd.RewardedVideoAdDidClick = delegate ()
        {
            Debug.Log("RewardedVideo ad clicked.");
        };

        fbrewardedVideoAd.LoadAd();
    }

    public bool fbInterLoaded, fbrewardIsLoaded;

    public void FbShowInterstitial()
    {
        fbInterstitialAd.Show();
        fbInterLoaded = false;
        PlayerPrefsX.SetLong("time_show_ads", GlobalCountDown.currentTimeMillis());
    }

    public void FbShowRewardedVideo()
    {
        fbrewardedVideoAd.Show();
        fbrewardIsLoaded = false;
    }

    static int ntry;
}
