// Stand-in for the level designer's server (…/Test-Levels/BubbleShooter/): it serves the files of a levels
// folder, the setting GAME_LEVELS_FOLDER (an environment variable), by default the engine stand-in's
// Resources.Root (src/Resources copied to the build output). A file is looked up at its path under the folder;
// failing that, the first file of the same name under it (nearest the top), so a test-level folder such as
// "BetaTesting/Level-12_H.xml" serves the folder's Level-12_H.xml. The upload pages store the seed library
// posted to them, and "Tester/SeedLibrary.xml" then serves that library. The levels folder is never written;
// the uploaded library is kept in "<folder>/SeedLibrary.xml" when the setting GAME_SERVER_FOLDER names a folder
// (read at the server's start, written after each upload), else in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace StandInServer
{
    public class LevelDesignerFiles
    {
        public const string FolderSetting = "GAME_LEVELS_FOLDER";
        public const string SeedLibraryPath = "Tester/SeedLibrary.xml";

        readonly object gate = new object();
        readonly Dictionary<string, byte[]> uploaded = new Dictionary<string, byte[]>();
        readonly string file;

        public LevelDesignerFiles()
        {
            string folder = Environment.GetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting);
            if (string.IsNullOrEmpty(folder)) return;
            file = Path.Combine(folder, "SeedLibrary.xml");
            if (File.Exists(file)) uploaded[SeedLibraryPath] = File.ReadAllBytes(file);
        }

        public string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable(FolderSetting);
                return string.IsNullOrEmpty(folder) ? UnityEngine.Resources.Root : folder;
            }
        }

        public void StoreSeedLibrary(string libraryXml)
        {
            lock (gate)
            {
                uploaded[SeedLibraryPath] = Encoding.UTF8.GetBytes(libraryXml);
                if (file == null) return;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllBytes(file, uploaded[SeedLibraryPath]);
            }
        }

        // The file at that path under the server's root, or null.
        public byte[] Get(string relativePath)
        {
            lock (gate)
            {
                if (uploaded.TryGetValue(relativePath, out byte[] stored)) return stored;
            }
            string root = Path.GetFullPath(Folder);
            if (!Directory.Exists(root)) return null;
            string exact = Path.GetFullPath(Path.Combine(root, relativePath));
            if (exact.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(exact)) return File.ReadAllBytes(exact);
            string name = Path.GetFileName(relativePath);
            string match = Directory.EnumerateFiles(root, "*", SearchOption.AllDirectories)
                .Where(f => Path.GetFileName(f) == name)
                .OrderBy(f => f.Count(c => c == Path.DirectorySeparatorChar)).ThenBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault();
            return match == null ? null : File.ReadAllBytes(match);
        }
    }
}
