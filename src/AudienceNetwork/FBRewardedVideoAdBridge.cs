using AudienceNetwork;
#if UNITY_EDITOR
using AudienceNetwork.Editor;
#endif
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBRewardedVideoAdBridgeCallback();

    public delegate void FBRewardedVideoAdBridgeErrorCallback(string error);

    delegate void FBRewardedVideoAdBridgeExternalCallback(int uniqueId);

    delegate void FBRewardedVideoAdBridgeErrorExternalCallback(int uniqueId, string error);
}
