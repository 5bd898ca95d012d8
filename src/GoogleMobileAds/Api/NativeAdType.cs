/*
 * Native ad kinds in the ads API; only custom templates exist.
 */
namespace GoogleMobileAds.Api {
    public enum NativeAdType {
        CustomTemplate
    }
}
