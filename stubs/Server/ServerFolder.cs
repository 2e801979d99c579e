// Part of the stand-ins that keep their records in a file of the server folder, "<GAME_SERVER_FOLDER>/<name>"
// (the sign-in services, read at first use and written whole after each change; the remote config, read at each
// fetch); with the setting unset there is no file and the records live in memory.
using System;
using System.IO;
using System.Text.Json;

namespace StandInServer
{
    public static class ServerFolder
    {
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        // The records kept in the file of that name, or new ones; path is null when the setting is unset.
        public static T Read<T>(string name, out string path) where T : new()
        {
            string folder = Environment.GetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting);
            path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, name);
            return path != null && File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), json) : new T();
        }

        public static void Write(string path, object records)
        {
            if (path == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(records, records.GetType(), json));
        }
    }
}
