/*
 * Loads an ad from a request; results arrive through a loaded event for custom native templates or
 * through a failure event.
 */
using System;

using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common {
    // Client interface for loading ad types.
    public interface IAdLoaderClient {
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        void LoadAd(AdRequest request);
    }
}
