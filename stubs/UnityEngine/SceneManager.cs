// Stand-in for the Unity engine: scenes by build index. The host registers one builder for each
// index. Loads and unloads are queued and run, in order, at the start of the next frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Queues scene loads and unloads by build index and runs them in Pump, which builds each scene
    /// through the host's builder and activates its root objects.
    /// </summary>
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<int, Action> builders = new Dictionary<int, Action>();
        // The loaded scenes: their handle and build index, in load order.
        internal static List<(int handle, int index)> loaded = new List<(int, int)>();
        static List<(int index, bool load, bool single)> queue = new List<(int, bool, bool)>();
        static int nextHandle;

        public static int sceneCount
        {
            get { return loaded.Count; }
        }

        internal static void Reset()
        {
            loaded = new List<(int, int)>();
            queue = new List<(int, bool, bool)>();
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
        {
            queue.Add((sceneBuildIndex, true, mode == LoadSceneMode.Single));
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            queue.Add((sceneBuildIndex, false, false));
            // The returned operation has no isDone, progress or completed event, unlike Unity's
            // AsyncOperation.
            return new AsyncOperation();
        }

        internal static void Pump()
        {
            (int index, bool load, bool single)[] due;
            due = queue.ToArray();
            queue.Clear();
            foreach ((int index, bool load, bool single) in due)
            {
                if (!load)
                {
                    int at = loaded.FindIndex(s => s.index == index);
                    if (at >= 0)
                        Unload(at);
                    continue;
                }
                if (single)
                    while (loaded.Count > 0)
                        Unload(0);
                Load(index);
            }
        }

        static void Unload(int at)
        {
            int handle = loaded[at].handle;
            loaded.RemoveAt(at);
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.scene == handle && go.transform.parent is null && !go.destroyed)
                    Engine.Destroy(go);
        }

        static void Load(int index)
        {
            int handle = ++nextHandle;
            loaded.Add((handle, index));
            Engine.currentScene = handle;
            Engine.building++;
            try
            {
                builders[index]();
            }
            finally
            {
                Engine.building--;
            }
            foreach (GameObject go in Engine.objects.ToArray())
                if (go.scene == handle && go.transform.parent is null && go.activeSelf)
                    Engine.Activate(go);
            Engine.currentScene = loaded[0].handle;
        }
    }
}

namespace UnityEngine
{
    public class AsyncOperation
    {
    }
}
