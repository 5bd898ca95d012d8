// Stand-in for the Unity engine: video, download, sound and the Android bridge. A trailer that
// plays and a sound that isn't muted write a log line (the screen, the speaker).
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length = 1;

        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        bool muted, playing;
        string last;
        float oneShotEnd = float.NegativeInfinity;

        public bool isPlaying
        {
            get { return playing || Time.time < oneShotEnd; }
        }

        // A toggle takes effect on a sound that is already playing.
        public bool mute
        {
            get { return muted; }
            set
            {
                if (muted != value && isPlaying)
                    Debug.Log("Speaker: " + last + " " + (value ? "muted" : "unmuted"));
                muted = value;
            }
        }

        public void Play()
        {
            playing = loop;
            last = clip.name;
            oneShotEnd = Time.time + clip.length;
            if (!muted)
                Debug.Log("Speaker: " + clip.name + (loop ? " (loop)" : ""));
        }

        public void PlayOneShot(AudioClip clip)
        {
            oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length);
            last = clip.name;
            if (!muted)
                Debug.Log("Speaker: " + clip.name);
        }

        public void Stop()
        {
            if (isPlaying)
                Debug.Log("Speaker: " + last + " stopped");
            playing = false;
            oneShotEnd = float.NegativeInfinity;
        }
    }

    // Reads an http(s) or file url into bytes when it is made. error is null on success; an error
    // status such as "404 Not Found" keeps its body in bytes.
    public sealed class WWW : IDisposable
    {
        public readonly byte[] bytes;
        public readonly string error;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("http://") || url.StartsWith("https://"))
                    using (HttpClient client = new HttpClient())
                    using (HttpResponseMessage response = client.GetAsync(url).Result)
                    {
                        bytes = response.Content.ReadAsByteArrayAsync().Result;
                        if (!response.IsSuccessStatusCode)
                            error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                else
                    bytes = File.ReadAllBytes(url.StartsWith("file://") ? url.Substring(7) : url);
            }
            catch (Exception e)
            {
                error = e.Message;
                bytes = new byte[0];
            }
            if (error != null)
                Debug.Log("WWW error: " + error);
        }

        // The response is already read and closed.
        public void Dispose()
        {
        }
    }

    // Only the chain that asks the package manager for an app's launch intent. A package counts as
    // installed when GAME_INSTALLED_PACKAGES (a comma list) names it.
    public class AndroidJavaObject : IDisposable
    {
        // No JNI reference is held here.
        public void Dispose()
        {
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new()
        {
            return new T();
        }

        public T Call<T>(string methodName, params object[] args) where T : AndroidJavaObject, new()
        {
            if (methodName != "getLaunchIntentForPackage")
                return new T();
            string installed = Environment.GetEnvironmentVariable("GAME_INSTALLED_PACKAGES") ?? "";
            return Array.IndexOf(installed.Split(','), (string)args[0]) >= 0 ? new T() : null;
        }
    }

    public sealed class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
        {
        }
    }
}

namespace UnityEngine.Video
{
    public enum VideoSource
    {
        VideoClip,
        Url
    }

    public enum VideoAudioOutputMode
    {
        None,
        AudioSource
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public event EventHandler loopPointReached;
        public bool playOnAwake = true;
        public bool isLooping;
        public VideoSource source;
        public string url;
        public VideoAudioOutputMode audioOutputMode;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        // Prepares an url that names an existing file.
        public void Prepare()
        {
            isPrepared = File.Exists(url);
            texture = isPrepared ? new Texture(Path.GetFileName(url)) : null;
        }

        public void Play()
        {
            isPlaying = true;
            Debug.Log("Screen: trailer " + Path.GetFileName(url) + " playing");
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
            isPrepared = false;
        }
    }
}
