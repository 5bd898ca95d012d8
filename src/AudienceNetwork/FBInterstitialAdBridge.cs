#if UNITY_IOS
#endif
using AudienceNetwork;
#if UNITY_EDITOR
using AudienceNetwork.Editor;
#endif
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback();

    public delegate void FBInterstitialAdBridgeErrorCallback(string error);

    delegate void FBInterstitialAdBridgeExternalCallback(int uniqueId);

    delegate void FBInterstitialAdBridgeErrorExternalCallback(int uniqueId, string error);
}
