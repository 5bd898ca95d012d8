// Each test starts the game as the host does, on a fresh data folder, with the sample remote config
// and the static state of a fresh start. Tests run one at a time because that state is shared.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Firebase.RemoteConfig;
using GoogleMobileAds.Api;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid());
    protected int mark;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter output;
    readonly TextWriter console = Console.Out;

    protected GameTest(string remoteConfig = "host/remote-config.json", string installed = "", int seed = 1)
    {
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "host", "remote-config.json")))
            root = Path.GetDirectoryName(root);
        Directory.SetCurrentDirectory(root);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Environment.SetEnvironmentVariable("GAME_REMOTE_CONFIG", remoteConfig == null ? null : Path.Combine(root, remoteConfig));
        Environment.SetEnvironmentVariable("GAME_INSTALLED_PACKAGES", installed);
        output = TextWriter.Synchronized(log);
        Console.SetOut(output);
        UnityEngine.Random.InitState(seed);
        Reset();
    }

    protected void Reset()
    {
        SceneController.isMuteMusic = false;
        SceneController.isMuteSound = false;
        typeof(SceneController).GetField("isReset", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        FirebaseRemoteConfig.Reset();
        RewardBasedVideoAd.Reset();
        EasyTouch.Reset();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Game.Boot();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        Directory.Delete(dataPath, true);
    }

    protected string Log
    {
        get
        {
            lock (output)
                return log.ToString();
        }
    }

    // Runs frames until a remote-config reply, handled at the start of a frame, has logged the line
    // (up to 50 frames; each frame first lets a fetch in flight land).
    protected void Await(string line, int from = 0)
    {
        for (int frames = 0; frames < 50 && Log.IndexOf(line, from, StringComparison.Ordinal) < 0; frames++)
            Run("wait 0.02");
    }

    // Boots again with these apps installed and waits for the trailers' reply; mark is where its log starts.
    protected void Reboot(string installed)
    {
        mark = Log.Length;
        Environment.SetEnvironmentVariable("GAME_INSTALLED_PACKAGES", installed);
        Reset();
        Run("wait 0.02");
        Await("StreamVideo: Get Detail Complete", mark);
    }

    protected void Run(params string[] lines)
    {
        foreach (string line in lines)
            Game.Run(line);
    }

    protected static GameObject Find(string name)
    {
        return Engine.objects.First(go => go.name == name && !go.destroyed);
    }

    protected static T Get<T>(string name)
    {
        return Find(name).GetComponent<T>();
    }

    protected static object Field(object target, string name)
    {
        return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    protected static SceneController Scene
    {
        get { return Get<SceneController>("SceneController"); }
    }

    protected static GameManager Manager
    {
        get { return Get<GameManager>("GameManager"); }
    }

    protected static GameObject Player
    {
        get { return Scene.Player; }
    }

    // Presses Play on the demo and waits until the enemies move.
    protected void Play()
    {
        Run("wait 0.1", "send SceneController Play", "wait 1.1");
    }
}
