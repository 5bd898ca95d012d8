// Stand-in for the Android toast plug-in: a toast is a log line.
using UnityEngine;

namespace ToastPlugin
{
    public static class ToastHelper
    {
        public static void ShowToast(string message, bool isLong)
        {
            Debug.Log("Toast: " + message);
        }
    }
}
