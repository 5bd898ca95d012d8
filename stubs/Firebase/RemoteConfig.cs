// Replacement for Firebase Remote Config, client and server in one. The published parameters are
// a JSON object of key to string value in the file that GAME_REMOTE_CONFIG names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using LitJson;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus
    {
        Success,
        Failure,
        Pending
    }

    public enum FetchFailureReason
    {
        Invalid,
        /// <summary>
        /// This stub never reports Throttled and leaves ThrottledEndTime unset, whereas the
        /// Firebase client reports throttling when fetches come too often.
        /// </summary>
        Throttled,
        Error
    }

    public sealed class ConfigSettings
    {
        public bool IsDeveloperMode { get; set; }
    }

    public sealed class ConfigInfo
    {
        public LastFetchStatus LastFetchStatus { get; internal set; } = LastFetchStatus.Pending;
        public FetchFailureReason LastFetchFailureReason { get; internal set; }
        public DateTime FetchTime { get; internal set; }
        public DateTime ThrottledEndTime { get; internal set; }
    }

    public sealed class ConfigValue
    {
        readonly object value;

        internal ConfigValue(object value)
        {
            this.value = value;
        }

        public string StringValue
        {
            get { return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); }
        }

        public long LongValue
        {
            get { return long.TryParse(StringValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out long n) ? n : 0; }
        }
    }

    public static class FirebaseRemoteConfig
    {
        sealed class State
        {
            internal Dictionary<string, object> defaults = new Dictionary<string, object>();
            internal Dictionary<string, string> fetched, active = new Dictionary<string, string>();
            internal DateTime? lastSuccess;
            internal ConfigInfo info = new ConfigInfo();
        }

        static State state = new State();
        // Fetches under way. One counts until its continuations are queued; the host lets them land.
        internal static int inFlight;

        // A fresh install: no defaults, nothing fetched.
        internal static void Reset()
        {
            state = new State();
        }

        public static ConfigInfo Info
        {
            get { return state.info; }
        }

        public static void SetDefaults(IDictionary<string, object> defaults)
        {
            lock (state)
                state.defaults = new Dictionary<string, object>(defaults);
        }

        public static ConfigValue GetValue(string key)
        {
            lock (state)
            {
                if (state.active.TryGetValue(key, out string value))
                    return new ConfigValue(value);
                return new ConfigValue(state.defaults.TryGetValue(key, out object fallback) ? fallback : null);
            }
        }

        // Fetches only when the last successful fetch is older than cacheExpiration.
        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            State s = state;
            System.Threading.Interlocked.Increment(ref inFlight);
            TaskCompletionSource done = new TaskCompletionSource();
            Task.Run(() =>
            {
                try
                {
                    Fetch(s, cacheExpiration);
                }
                finally
                {
                    // Completing posts a continuation bound to the main thread's context there and then.
                    done.SetResult();
                    System.Threading.Interlocked.Decrement(ref inFlight);
                }
            });
            return done.Task;
        }

        static void Fetch(State s, TimeSpan cacheExpiration)
        {
            lock (s)
            {
                if (s.lastSuccess != null && DateTime.UtcNow - s.lastSuccess.Value < cacheExpiration)
                    return;
                try
                {
                    string file = Environment.GetEnvironmentVariable("GAME_REMOTE_CONFIG");
                    s.fetched = JsonMapper.ToObject<Dictionary<string, string>>(File.ReadAllText(file));
                    s.lastSuccess = DateTime.UtcNow;
                    s.info.FetchTime = s.lastSuccess.Value;
                    s.info.LastFetchStatus = LastFetchStatus.Success;
                }
                catch (Exception)
                {
                    s.info.LastFetchStatus = LastFetchStatus.Failure;
                    s.info.LastFetchFailureReason = FetchFailureReason.Error;
                }
            }
        }

        public static bool ActivateFetched()
        {
            lock (state)
            {
                if (state.fetched == null)
                    return false;
                state.active = new Dictionary<string, string>(state.fetched);
                return true;
            }
        }
    }
}
