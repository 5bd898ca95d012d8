// Stand-in for Firebase Analytics: each event is a log line.
using UnityEngine;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name)
        {
            Debug.Log("Analytics: " + name);
        }

        public static void LogEvent(string name, string parameterName, long parameterValue)
        {
            Debug.Log("Analytics: " + name + " " + parameterName + "=" + parameterValue);
        }
    }
}
