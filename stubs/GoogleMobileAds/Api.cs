// Stand-in for the Google Mobile Ads SDK. An ad unit id that isn't empty loads, an empty one fails;
// the result arrives on the next frame. Show writes the ad as a log line and then fires what a
// user who watched and closed it would cause.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public sealed class AdRequest
    {
        public sealed class Builder
        {
            public Builder AddTestDevice(string deviceId)
            {
                return this;
            }

            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public sealed class AdSize
    {
        public static readonly AdSize Banner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        BottomRight
    }

    public sealed class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public sealed class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public sealed class CustomNativeEventArgs : EventArgs
    {
    }

    // What the three ad formats share: the load by ad unit id and its two results.
    public abstract class LoadableAd
    {
        internal bool loaded, destroyed;
        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        internal void Load(string adUnitId)
        {
            loaded = false;
            Engine.Later(() =>
            {
                if (destroyed)
                    return;
                if (string.IsNullOrEmpty(adUnitId))
                {
                    OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs { Message = "Invalid ad unit id" });
                    return;
                }
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public sealed class BannerView : LoadableAd
    {
        readonly string adUnitId;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(adUnitId);
        }
    }

    public sealed class InterstitialAd : LoadableAd
    {
        readonly string adUnitId;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId)
        {
            this.adUnitId = adUnitId;
        }

        public void LoadAd(AdRequest request)
        {
            Load(adUnitId);
        }

        // Releases the ad: a pending load no longer reports and it can't be shown.
        public void Destroy()
        {
            destroyed = true;
            loaded = false;
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("Screen: Admob interstitial " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class RewardBasedVideoAd : LoadableAd
    {
        static RewardBasedVideoAd instance;
        string adUnitId;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public static RewardBasedVideoAd Instance
        {
            get { return instance ?? (instance = new RewardBasedVideoAd()); }
        }

        // A fresh install of the SDK, for tests.
        internal static void Reset()
        {
            instance = null;
        }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            this.adUnitId = adUnitId;
            Load(adUnitId);
        }

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("Screen: Admob rewarded video " + adUnitId);
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
