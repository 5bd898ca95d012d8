using AudienceNetwork;
#if UNITY_EDITOR
using AudienceNetwork.Editor;
#endif

using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBNativeAdBridgeCallback();

    public delegate void FBNativeAdBridgeErrorCallback(string error);
    
    public delegate void FBNativeAdHandlerValidationCallback(bool success);

    delegate void FBNativeAdBridgeExternalCallback(int uniqueId);

    delegate void FBNativeAdBridgeErrorExternalCallback(int uniqueId, string error);
}
