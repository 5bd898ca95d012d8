/*
 * Shows short trailers that suggest other apps, driven by a JSON list fetched from Firebase Remote
 * Config under the key "suggest_detail". When the fetch succeeds, the list is parsed into
 * SuggestApp. On Android, entries whose app is installed are recorded and their trailers deleted,
 * while the others are downloaded to the Video folder in persistent data as "<android id>.mp4".
 * StartingPlayVideo picks the next entry that is not installed, prepares its local file and leaves
 * it paused. PlayVideoOnReady then shows it by random chance, and StopVideo hides it and prepares
 * the next one. The isplay flag, the index_app rotation and the app_installed index list are
 * shared across these calls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using LitJson;
using System.IO;
using Firebase.RemoteConfig;
using System.Threading.Tasks;
using Firebase.Analytics;

public class StreamVideo : MonoBehaviour
{
    public RawImage image;

    /// <summary>
    /// Holds the local file path of the chosen trailer, not a remote address.
    /// </summary>
    string url_video;
    string app_title = "Helix Jump";
    string app_des = "How far can you go?";
    string app_id_android;
    string app_id_ios;
    /// <summary>
    /// Compared as text with "true"; until the config arrives, suggestions stay off.
    /// </summary>
    string enable_suggest = "false";
    string suggest_detail = string.Empty;

    private VideoPlayer videoPlayer;
    private VideoSource videoSource;
    /// <summary>
    /// Together with max_frequency, sets the chance that a prepared trailer is shown; see
    /// PlayVideoOnReady.
    /// </summary>
    int frequency;
    int max_frequency;
    /// <summary>
    /// -1 means no fixed entry, so entries rotate; any other value pins the choice to that index.
    /// </summary>
    int app_default = -1;
    /// <summary>
    /// Starts at -1 so that the first rotation step lands on index 0.
    /// </summary>
    int index_app = -1;
    SuggestApp suggests;
    bool isplay = false;
    /// <summary>
    /// Indexes into suggests.app_detail of entries whose app is installed.
    /// </summary>
    List<int> app_installed;
	string appPath = string.Empty;
    // Use this for initialization
    void Awake()
    {
        app_installed = new List<int>();
        suggests = new SuggestApp();
        videoPlayer = GetComponent<VideoPlayer>();
        // Creating the folder up front lets File.WriteAllBytes save trailers there; it throws when
        // the directory is missing.
        appPath = Application.persistentDataPath + "/Video/";
        if (!Directory.Exists(appPath))
        {
            Directory.CreateDirectory(appPath);
        }   
    }
    void Start()
    {
        FetchData();
        // Clears isplay when a clip reaches its end, so a new trailer may be prepared.
        videoPlayer.loopPointReached += EndReached;
    }

    public void FetchData()
    {
        ConfigSettings configSettings = new ConfigSettings();
        configSettings.IsDeveloperMode = true;

        Debug.Log("Fetching Video...");
        Task fetchTask = null;
        if (configSettings.IsDeveloperMode)
        {
            // A zero cache expiration asks the server for fresh values on each fetch.
            fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        }
        else
        {
            fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.FromTicks(TimeSpan.TicksPerHour));
        }
        // ContinueWith runs FetchComplete however the task ends, including faulted or canceled, on
        // the main thread, where StartCoroutine may be called.
        fetchTask.ContinueWith(FetchComplete, TaskScheduler.FromCurrentSynchronizationContext());
    }
    void FetchComplete(Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch video detail canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch video encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch Video completed successfully!");
        }

        // The outcome is read from Info rather than from the task, so a canceled or faulted task
        // still reaches this switch, and only Success parses anything.
        var info = FirebaseRemoteConfig.Info;
        switch (info.LastFetchStatus)
        {
            case LastFetchStatus.Success:
                // The fetched values must be activated before GetValue, or it returns the
                // previously active ones.
                FirebaseRemoteConfig.ActivateFetched();
                Debug.Log(String.Format("Remote data loaded and ready (last fetch time {0}).",
                               info.FetchTime));

                suggest_detail = FirebaseRemoteConfig.GetValue("suggest_detail").StringValue;
                GetSuggestDetail(suggest_detail);
                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason)
                {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch video detail failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch video detail throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest video detail Fetch call still pending.");
                break;
        }
    }
    void GetSuggestDetail(string suggest_detail)
    {
        print("Stream Video");
        // LitJson maps JSON keys to the SuggestApp property names, e.g.
        // {"enable_suggest":"true","app_default":-1,"frequency":3,"max_frequency":10,"app_detail":[...]}.
        suggests = JsonMapper.ToObject<SuggestApp>(suggest_detail);
        enable_suggest = suggests.enable_suggest;
        app_default = suggests.app_default;
        frequency = suggests.frequency;
        max_frequency = suggests.max_frequency;
        // Runs after the fields are copied, so the installed list matches the newly parsed
        // entries.
        DetectAppInstalled(suggests);
        print("StreamVideo: Get Detail Complete");
    }
    void DownLoadVideoFromUrl(string ulr_link, string appPath)
    {
        StartCoroutine(SaveAndDownload(ulr_link, appPath));
    }
    IEnumerator SaveAndDownload(string url, string appPath)
    {
        WWW www = new WWW(url);
        // Suspends the coroutine until the request finishes, successfully or not.
        yield return www;
        // A failed request saves nothing, so the trailer is downloaded again next time.
        if (!string.IsNullOrEmpty(www.error))
        {
            www.Dispose();
            yield break;
        }
        byte[] bytes = www.bytes;   // then save to disk
        www.Dispose();
        File.WriteAllBytes(appPath, bytes);
        print("Stream Video " + appPath + " downloaded");
    }
    /// <summary>
    /// For each entry, an installed app gets its index recorded and its stale trailer deleted. A
    /// missing trailer for an app that is not installed is downloaded when the network is
    /// reachable. Downloads start without being awaited, so several may run at once.
    /// </summary>
    void DetectAppInstalled(SuggestApp suggests)
    {
        for (int i = 0; i < suggests.app_detail.Count; i++)
        {
            // An entry counts as installed only with a non-empty Android id that resolves to a
            // launch intent.
            if (IsAppInstalled(suggests.app_detail[i].app_id_android) && !suggests.app_detail[i].app_id_android.Equals(string.Empty))
            {
                app_installed.Add(i);
                if (File.Exists(appPath + suggests.app_detail[i].app_id_android + ".mp4"))
                {
                    File.Delete(appPath + suggests.app_detail[i].app_id_android + ".mp4");
                }
            }
            else
            {
                if(!File.Exists(appPath + suggests.app_detail[i].app_id_android + ".mp4") && Application.internetReachability != NetworkReachability.NotReachable)
                {
                    StartCoroutine(SaveAndDownload(suggests.app_detail[i].url_video, appPath + suggests.app_detail[i].app_id_android + ".mp4"));
                }     
            }
        }
    }

    public void StartingPlayVideo()
    {
        // Keeps a second trailer from being prepared while one is active.
        if (isplay)// neu tao them video thi tat
        {
            return;
        }
        if (enable_suggest.Equals("true"))
        {
            // Nothing is left to suggest when every entry is installed.
            if (app_installed.Count == suggests.app_detail.Count)
            {
                print("StreamVideo: All App installed");
            }
            else
            {
                // Round-robin step: with 3 entries and index_app 2, the next index is 0.
                index_app = (index_app + 1) % suggests.app_detail.Count;
                if (app_default != -1) // app default co config
                {
                    index_app = app_default;
                }
                else if (app_default == -1 && app_installed.Contains(index_app)) // app default khong hop le
                {
                    print("Stream video: app installed with bunder Id: " + suggests.app_detail[index_app].app_id_android);
                    StartingPlayVideo();
                    return;
                }
                app_title = suggests.app_detail[index_app].app_title;
                app_des = suggests.app_detail[index_app].app_des;
                app_id_android = suggests.app_detail[index_app].app_id_android;
                app_id_ios = suggests.app_detail[index_app].app_id_ios;
                // The trailer is played from the downloaded copy, keyed by Android id.
                url_video = appPath + suggests.app_detail[index_app].app_id_android + ".mp4";
                // When the file is not on disk yet, the download is started and this call returns;
                // a later call finds the file and plays it.
                if (!File.Exists(url_video))
                {
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        DownLoadVideoFromUrl(suggests.app_detail[index_app].url_video, url_video);
                    }
                    return;
                }
                ActiveVideoChild(app_title, app_des);
                Application.runInBackground = true;
                isplay = true;
                StartCoroutine(playVideo());
            }  
        }
        
    }

    /// <summary>
    /// Prepares the clip and pauses it after its first frame is ready, so nothing plays until
    /// PlayVideoOnReady.
    /// </summary>
    IEnumerator playVideo()
    {
        videoPlayer.playOnAwake = false;
        videoPlayer.source = VideoSource.Url;
        videoPlayer.url = url_video;
        videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
        videoPlayer.EnableAudioTrack(0, true);

        videoPlayer.Prepare();
        while (!videoPlayer.isPrepared)
        {
            yield return null;
        }
        Debug.Log("Done Preparing Video");

        videoPlayer.Pause();
        // After Pause, isPlaying is false, so this loop ends at once.
        while (videoPlayer.isPlaying)
        {
            yield return null;
        }
    }
    void ActiveVideoChild(string app_title, string app_des)
    {
        // Turns on every child; the text fields below depend on children 4 and 5 holding Text
        // components in that order.
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(true);    
        }
        transform.GetChild(4).GetComponent<Text>().text = app_des;
        transform.GetChild(5).GetComponent<Text>().text = app_title;
    }
    void DisActiveVideoChild()
    {
        isplay = false;
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    public void StopVideo()
    {
        // Moves the view off-screen rather than deactivating the object, so the component keeps
        // running.
        transform.localPosition = new Vector3(-1000f, -1000f, -1000f);
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // A disabled component is only re-enabled here; when it is already enabled, the
            // current trailer is stopped and hidden, and the next one is prepared.
            if (!GetComponent<StreamVideo>().isActiveAndEnabled)
            {
                GetComponent<StreamVideo>().enabled = true;
            }
            else
            {
                videoPlayer.Stop();
                isplay = false;
                DisActiveVideoChild();
                StartingPlayVideo();
            } 
        }
    }

    public void PlayVideoOnReady()
    {
        // Random.Range with ints excludes the upper bound, so rand is 0..max_frequency-1. With
        // frequency 3 and max_frequency 10, values 0-3 pass, a 4-in-10 chance. With max_frequency
        // 0 it returns 0.
        int rand = UnityEngine.Random.Range(0, max_frequency);
        print(rand);
        if (!videoPlayer.isPrepared || rand > frequency)
        {
            return; 
        }
        // Brings the view back on-screen and binds the player's texture to the RawImage before
        // playing.
        transform.localPosition = new Vector3(345f, 145f, 0);
        image.texture = videoPlayer.texture;
        videoPlayer.Play();
        videoPlayer.isLooping = true;
        Debug.Log("Done Playing Video");
    }

    void EndReached(VideoPlayer vp)
    {
        isplay = false;
    }
   
    /// <summary>
    /// Asks the Android PackageManager for a launch intent for the package. A null result or an
    /// exception counts as not installed. It only works where the Android Java bridge exists.
    /// </summary>
    public bool IsAppInstalled(string bundleID)
    {
        using AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        using AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");
        using AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");
        Debug.Log(" ********LaunchOtherApp ");
        AndroidJavaObject launchIntent = null;
        try
        {
            launchIntent = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", bundleID);
        }
        catch (Exception ex)
        {
            Debug.Log("exception" + ex.Message);
        }
        if (launchIntent == null)
        {//app not installed
            return false;
        }
        launchIntent.Dispose();
        return true;
    }
    #region event

    public void OpenAppRef()
    {
        // Spaces become underscores in the event name, e.g. "My Game" logs "Open_ref_app_My_Game".
        FirebaseAnalytics.LogEvent("Open_ref_app_" + app_title.Replace(" ", "_"));
        // Opens the store page of the currently chosen app, with a referrer parameter appended.
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + app_id_android + "&referrer=tracking_id%3DfireRide");
    }
    #endregion
    # region model
    /// <summary>
    /// Shape of the "suggest_detail" JSON; property names must match its keys exactly for
    /// JsonMapper to fill them.
    /// </summary>
    public class SuggestApp
    {

        public string enable_suggest { get; set; }
        public int app_default { get; set; }
        public List<AppDetail> app_detail { get; set; }
        public int max_frequency { get; set; }
        public int frequency { get; set; }

        /// <summary>
        /// One suggested app: the texts shown on screen, the trailer download address, and its
        /// Android and iOS ids.
        /// </summary>
        public class AppDetail
        {
            public string app_title { get; set; }
            public string app_des { get; set; }
            public string url_video { get; set; }
            public string app_id_android { get; set; }
            public string app_id_ios { get; set; }
        }
    }
    #endregion
}
