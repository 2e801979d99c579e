// Stand-in for Firebase Remote Config (Firebase.RemoteConfig). There is no Remote Config server here,
// so a fetch brings no values: FetchAsync's task fails on the next engine frame with Info reporting
// LastFetchStatus.Failure / FetchFailureReason.Error, nothing is activated, and the game keeps its
// defaults. (RemoteConfig.cs continues the fetch with a plain Task.ContinueWith, which runs on the
// thread pool; on failure its continuation only reads Info, so nothing touches Unity objects off the
// loop.) With no active values, GetValue gives the static default for any key: "", 0, false.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase.RemoteConfig
{
    public enum LastFetchStatus { Success, Failure, Pending }

    public enum FetchFailureReason { Invalid, Throttled, Error }

    public class ConfigInfo
    {
        internal ConfigInfo(LastFetchStatus status, FetchFailureReason reason)
        {
            LastFetchStatus = status;
            LastFetchFailureReason = reason;
        }

        public LastFetchStatus LastFetchStatus { get; private set; }
        public FetchFailureReason LastFetchFailureReason { get; private set; }
    }

    // A value as the SDK gives it for a key that no source holds: the static default.
    public struct ConfigValue
    {
        public IEnumerable<byte> ByteArrayValue { get { return new byte[0]; } }
        public string StringValue { get { return ""; } }
        public bool BooleanValue { get { return false; } }
        public long LongValue { get { return 0; } }
        public double DoubleValue { get { return 0; } }
    }

    public static class FirebaseRemoteConfig
    {
        public static ConfigInfo Info { get; private set; } = new ConfigInfo(LastFetchStatus.Pending, FetchFailureReason.Invalid);

        // The active keys: none, as no fetch ever brings values.
        public static IEnumerable<string> Keys { get { return new string[0]; } }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            TaskCompletionSource<bool> fetch = new TaskCompletionSource<bool>();
            EngineLoop.Post(() =>
            {
                Info = new ConfigInfo(LastFetchStatus.Failure, FetchFailureReason.Error);
                fetch.SetException(new InvalidOperationException("Remote Config fetch failed: the server cannot be reached."));
            });
            return fetch.Task;
        }

        // Makes the last fetched values active; false, as no fetch has brought any.
        public static bool ActivateFetched()
        {
            return false;
        }

        public static ConfigValue GetValue(string key)
        {
            return new ConfigValue();
        }
    }
}
