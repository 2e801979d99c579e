// Stand-in for Firebase Remote Config (Firebase.RemoteConfig). The Remote Config server's values (key -> value as
// text) are kept in "<folder>/RemoteConfig.json" (a JSON object) when the setting GAME_SERVER_FOLDER names a
// folder, read at each fetch; unset, they are FirebaseRemoteConfig.ServerValues, empty unless a test fills it.
// FetchAsync answers on the next engine frame: with no server values the fetch fails (Info: LastFetchStatus.Failure /
// FetchFailureReason.Error, the task faults) and the game keeps its defaults; with values it succeeds (Info:
// Success) and keeps them as fetched, and ActivateFetched makes them the active values that Keys and GetValue
// give. A key with no active value gives the static default: "", 0, false.
// RemoteConfig.cs continues the fetch with ContinueWithOnMainThread (Extensions.cs), so the continuation runs
// on the engine loop a frame after the fetch; on success it starts a coroutine.
// Reset() (tests) forgets the server values, the fetched and active values and the last fetch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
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

    // A value as the SDK gives it: the text the server holds for the key, read as the type asked for; a key
    // with no value gives the static default.
    public struct ConfigValue
    {
        readonly string value;

        internal ConfigValue(string value) { this.value = value; }

        public IEnumerable<byte> ByteArrayValue { get { return Encoding.UTF8.GetBytes(StringValue); } }
        public string StringValue { get { return value ?? ""; } }
        public bool BooleanValue
        {
            get
            {
                if (value == null) return false;
                switch (value.ToLowerInvariant())
                {
                    case "1": case "true": case "t": case "yes": case "y": case "on": return true;
                    case "0": case "false": case "f": case "no": case "n": case "off": case "": return false;
                }
                throw new FormatException("Remote Config value is not a boolean: " + value);
            }
        }
        public long LongValue { get { return value == null ? 0 : long.Parse(value, CultureInfo.InvariantCulture); } }
        public double DoubleValue { get { return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture); } }
    }

    public static class FirebaseRemoteConfig
    {
        // The values the Remote Config server holds when no folder keeps them (tests fill it).
        public static readonly Dictionary<string, string> ServerValues = new Dictionary<string, string>();

        // The server's values now: the folder's file when the setting names a folder (none while it has no file).
        static Dictionary<string, string> Server()
        {
            Dictionary<string, string> kept = StandInServer.ServerFolder.Read<Dictionary<string, string>>("RemoteConfig.json", out string file);
            return file == null ? ServerValues : kept;
        }

        static Dictionary<string, string> fetched;
        static Dictionary<string, string> active = new Dictionary<string, string>();

        public static ConfigInfo Info { get; private set; } = new ConfigInfo(LastFetchStatus.Pending, FetchFailureReason.Invalid);

        // The keys of the active values.
        public static IEnumerable<string> Keys { get { return active.Keys.ToArray(); } }

        public static Task FetchAsync(TimeSpan cacheExpiration)
        {
            TaskCompletionSource<bool> fetch = new TaskCompletionSource<bool>();
            EngineLoop.Post(() =>
            {
                Dictionary<string, string> server = Server();
                if (server.Count == 0)
                {
                    Info = new ConfigInfo(LastFetchStatus.Failure, FetchFailureReason.Error);
                    fetch.SetException(new InvalidOperationException("Remote Config fetch failed: the server cannot be reached."));
                    return;
                }
                fetched = new Dictionary<string, string>(server);
                Info = new ConfigInfo(LastFetchStatus.Success, FetchFailureReason.Invalid);
                fetch.SetResult(true);
            });
            return fetch.Task;
        }

        // Makes the last fetched values active; false when no fetch has brought values since the last activation.
        public static bool ActivateFetched()
        {
            if (fetched == null) return false;
            active = fetched;
            fetched = null;
            return true;
        }

        public static ConfigValue GetValue(string key)
        {
            string value;
            return new ConfigValue(active.TryGetValue(key, out value) ? value : null);
        }

        public static void Reset()
        {
            ServerValues.Clear();
            fetched = null;
            active = new Dictionary<string, string>();
            Info = new ConfigInfo(LastFetchStatus.Pending, FetchFailureReason.Invalid);
        }
    }
}
