using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using StandInServer;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Each test starts on a fresh engine (no objects, clock at zero, empty PlayerPrefs) with its own data folder,
// and with the static state of the game and the stand-ins as it was before any test ran, as at an app start.
public abstract class GameTest : IDisposable
{
    static readonly List<KeyValuePair<FieldInfo, object>> initialStatics = Snapshot();
    protected readonly string DataPath;
    protected GameServer Server { get; private set; }

    protected GameTest()
    {
        EngineLoop.Reset();
        foreach (KeyValuePair<FieldInfo, object> f in initialStatics) Restore(f.Key, f.Value);
        DataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        Application.persistentDataPath = DataPath;
    }

    // The stand-in server, which the game's web requests reach through GAME_SERVER_BASE until the test ends.
    protected GameServer StartServer()
    {
        Server = GameServer.Start(0);
        Environment.SetEnvironmentVariable("GAME_SERVER_BASE", Server.BaseUrl);
        return Server;
    }

    // The IP lookup of the stand-in server answers one of the game's office addresses (the setting GAME_PLAYER_IP):
    // the player is a test (non-Live) player.
    protected static void AtTheOffice()
    {
        Environment.SetEnvironmentVariable(GameServer.PlayerAddressSetting, "203.0.113.226");
    }

    public void Dispose()
    {
        EngineLoop.Reset();
        Environment.SetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting, null);
        if (Server != null)
        {
            Server.Stop();
            Environment.SetEnvironmentVariable("GAME_SERVER_BASE", null);
            Environment.SetEnvironmentVariable(GameServer.PlayerAddressSetting, null);
        }
        try { Directory.Delete(DataPath, true); } catch (IOException) { }
    }

    static List<KeyValuePair<FieldInfo, object>> Snapshot()
    {
        List<KeyValuePair<FieldInfo, object>> fields = new List<KeyValuePair<FieldInfo, object>>();
        foreach (Assembly assembly in new[] { typeof(GameController).Assembly, typeof(EngineLoop).Assembly })
            foreach (Type t in assembly.GetTypes())
            {
                if (t.ContainsGenericParameters) continue;
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsLiteral && (!f.IsInitOnly || f.GetValue(null) is IList || f.GetValue(null) is IDictionary))
                        fields.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
            }
        return fields;
    }

    // A readonly collection gets its first contents back; any other field its first value.
    static void Restore(FieldInfo f, object first)
    {
        if (!f.IsInitOnly) { f.SetValue(null, Copy(first)); return; }
        if (f.GetValue(null) is IDictionary dictionary)
        {
            dictionary.Clear();
            foreach (DictionaryEntry e in (IDictionary)first) dictionary[e.Key] = e.Value;
        }
        else if (f.GetValue(null) is IList list && !(list is Array))
        {
            list.Clear();
            foreach (object e in (IList)first) list.Add(e);
        }
    }

    static object Copy(object value)
    {
        if (value is Array array) return array.Clone();
        if ((value is IList || value is IDictionary) && value.GetType().IsGenericType) return Activator.CreateInstance(value.GetType(), value);
        return value;
    }
}
