#if UNITY_IOS
#endif
using AudienceNetwork;
using UnityEngine;

namespace AudienceNetwork
{
    interface IAdSettingsBridge
    {
        void addTestDevice(string deviceID);
        void setUrlPrefix(string urlPrefix);
    }
}
