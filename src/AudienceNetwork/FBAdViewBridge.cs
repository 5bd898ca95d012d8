#if UNITY_IOS
#endif
using AudienceNetwork;
#if UNITY_EDITOR
using AudienceNetwork.Editor;
#endif
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBAdViewBridgeCallback();

    public delegate void FBAdViewBridgeErrorCallback(string error);

    delegate void FBAdViewBridgeExternalCallback(int uniqueId);

    delegate void FBAdViewBridgeErrorExternalCallback(int uniqueId, string error);
}
