// Stand-in for the Audience Network SDK. A placement id that isn't empty loads, an empty one fails;
// the result arrives on the next frame. Show writes the ad as a log line and then fires what a
// user who watched and closed it would cause.
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public static class AdSettings
    {
        /// <summary>
        /// Does nothing in this stub, whereas the SDK registers the id as a test device.
        /// </summary>
        public static void AddTestDevice(string deviceID)
        {
        }
    }

    public abstract class PlacedAd
    {
        protected readonly string placementId;
        internal bool loaded, disposed;

        protected PlacedAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
        }

        // Releases the ad: a pending load no longer reports and it can't be shown.
        public void Dispose()
        {
            disposed = true;
            loaded = false;
        }

        protected void Load(Action didLoad, Action<string> didFail)
        {
            loaded = false;
            Engine.Later(() =>
            {
                if (disposed)
                    return;
                if (string.IsNullOrEmpty(placementId))
                {
                    didFail("No fill: empty placement id");
                    return;
                }
                loaded = true;
                didLoad();
            });
        }
    }

    public sealed class AdView : PlacedAd
    {
        public FBAdViewBridgeCallback AdViewDidLoad { get; set; }
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError { get; set; }

        public AdView(string placementId, AdSize size) : base(placementId)
        {
        }

        public void LoadAd()
        {
            Load(() => AdViewDidLoad?.Invoke(), error => AdViewDidFailWithError?.Invoke(error));
        }

        public bool Show(AdPosition position)
        {
            Debug.Log("Screen: FB banner " + placementId + " at " + position);
            return loaded;
        }
    }

    public sealed class InterstitialAd : PlacedAd
    {
        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { get; set; }
        public FBInterstitialAdBridgeErrorCallback InterstitialAdDidFailWithError { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdWillLogImpression { get; set; }
        public FBInterstitialAdBridgeCallback InterstitialAdDidClose { get; set; }

        public InterstitialAd(string placementId) : base(placementId)
        {
        }

        public void LoadAd()
        {
            Load(() => InterstitialAdDidLoad?.Invoke(), error => InterstitialAdDidFailWithError?.Invoke(error));
        }

        public bool Show()
        {
            if (!loaded)
                return false;
            loaded = false;
            Debug.Log("Screen: FB interstitial " + placementId);
            InterstitialAdWillLogImpression?.Invoke();
            InterstitialAdDidClose?.Invoke();
            return true;
        }
    }

    public sealed class RewardedVideoAd : PlacedAd
    {
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad { get; set; }
        public FBRewardedVideoAdBridgeErrorCallback RewardedVideoAdDidFailWithError { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdWillLogImpression { get; set; }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClick { get; set; }

        public RewardedVideoAd(string placementId) : base(placementId)
        {
        }

        public void LoadAd()
        {
            Load(() => RewardedVideoAdDidLoad?.Invoke(), error => RewardedVideoAdDidFailWithError?.Invoke(error));
        }

        public bool Show()
        {
            if (!loaded)
                return false;
            loaded = false;
            Debug.Log("Screen: FB rewarded video " + placementId);
            RewardedVideoAdWillLogImpression?.Invoke();
            return true;
        }
    }
}
