// Stand-in for the Unity engine: the phone around the game (application, input, vibration, log),
// PlayerPrefs kept in a file, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        // Scripts run off the phone, as in the editor's play mode.
        public const bool isEditor = true;
        // The host's `network on|off` switches this.
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static int targetFrameRate;
        public static bool runInBackground;

        // The folder named by GAME_DATA_PATH, else data/ under the working folder.
        public static string persistentDataPath
        {
            get { return Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_PATH") ?? "data"); }
        }

        public static void OpenURL(string url)
        {
            Debug.Log("Phone: open " + url);
        }

        // Ends the host's loop, never the process.
        public static void Quit()
        {
            Debug.Log("Phone: quit");
            Engine.quit = true;
        }
    }

    public static class Handheld
    {
        public static void Vibrate()
        {
            Debug.Log("Phone: vibrate");
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        // Set by the host's `back`, for the next frame only.
        internal static bool backPressed;

        public static bool GetKeyDown(KeyCode key)
        {
            return key == KeyCode.Escape && backPressed;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }

        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    public static class Resources
    {
        public static void UnloadUnusedAssets()
        {
        }
    }

    // String values kept in prefs.json under Application.persistentDataPath.
    public static class PlayerPrefs
    {
        static string loadedFrom;
        static Dictionary<string, string> values = new Dictionary<string, string>();

        static string File
        {
            get { return Path.Combine(Application.persistentDataPath, "prefs.json"); }
        }

        static Dictionary<string, string> Values
        {
            get
            {
                if (loadedFrom != File)
                {
                    loadedFrom = File;
                    values = System.IO.File.Exists(File) ? JsonMapper.ToObject<Dictionary<string, string>>(System.IO.File.ReadAllText(File)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            System.IO.File.WriteAllText(File, JsonMapper.ToJson(values));
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
