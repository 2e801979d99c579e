// Stand-in for the game's REST servers (the star tournament API, the offers server's clock, the purchase check,
// the IP lookup, the campaign and level-sequence APIs, the level designer's test-level server, and the
// sign-in service's picture address): one plain HTTP server on 127.0.0.1 (System.Net.HttpListener).
// The engine stand-in's WWW/UnityWebRequest send every request here when GAME_SERVER_BASE is this server's
// BaseUrl; only the request's path and query reach it, so the endpoints are told apart by path. State is kept in
// memory for the server's life (the star tournaments and the seed library also in GAME_SERVER_FOLDER, see
// StarTournaments and LevelDesignerFiles). Started by a test or the host (the setting GAME_PLAYER_IP, when set,
// is the address the IP lookup answers):
//   var server = GameServer.Start(port);   // 0 or none: a free port
//   Environment.SetEnvironmentVariable("GAME_SERVER_BASE", server.BaseUrl);
//   ... server.Stop();
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;

namespace StandInServer
{
    public class GameServer
    {
        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;

        public const string PlayerAddressSetting = "GAME_PLAYER_IP";

        public int Port { get; private set; }
        public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }

        public StarTournaments Tournaments { get; private set; }
        public LevelDesignerFiles LevelFiles { get; private set; }
        public PlayerRecords Records { get; private set; }

        GameServer(int port)
        {
            Port = port;
            Tournaments = new StarTournaments();
            LevelFiles = new LevelDesignerFiles();
            Records = new PlayerRecords();
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "StandInServer" };
            thread.Start();
        }

        // Unless the setting GAME_SERVER_FOLDER names a folder already, points it at the data folder's "Server",
        // filled on first use from the shipped sample (Server/Sample in the build output), whose S3 files go to the
        // data folder's "S3".
        public static void KeepDataIn(string dataFolder)
        {
            if (!string.IsNullOrEmpty(Environment.GetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting))) return;
            string folder = Path.Combine(dataFolder, "Server");
            string sample = Path.Combine(AppContext.BaseDirectory, "Server", "Sample");
            if (!Directory.Exists(folder))
                foreach (string file in Directory.GetFiles(sample, "*", SearchOption.AllDirectories))
                {
                    string copy = Path.Combine(dataFolder, Path.GetRelativePath(sample, file));
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(file, copy, true);
                }
            Environment.SetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting, folder);
        }

        // Listens on 127.0.0.1 at the port given, or at a free one when it is 0.
        public static GameServer Start(int port = 0)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            return new GameServer(port);
        }

        public void Stop()
        {
            listener.Close();
            thread.Join();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(context); }
                catch (Exception e) { Reply(context, 500, "text/plain", e.Message); }
            }
        }

        static readonly Regex tournamentApi = new Regex(@"^/obtavik2?/bubble/bubble_api/(\w+)\.php$");
        static readonly Regex testLevels = new Regex(@"^/Test-Levels/BubbleShooter/(.+)$");
        static readonly Regex graphPicture = new Regex(@"^/[^/]+/picture$");

        void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath;
            Dictionary<string, string> fields = Fields(context.Request);
            Match m;

            if ((m = tournamentApi.Match(path)).Success)
            {
                Dictionary<string, object> answer = Tournaments.Answer(m.Groups[1].Value, fields);
                if (answer == null) NotFound(context);
                else Reply(context, 200, "application/json", JsonSerializer.Serialize(answer));
            }
            else if (path == "/live/GetServerTime.php" || path == "/dev/GetServerTime.php")
            {
                // The offers server's clock.
                Reply(context, 200, "text/plain", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            }
            else if (path == "/games/verify_google_com.php")
            {
                // The purchase check: no purchase is verified here (the caller reads "true" as verified).
                Reply(context, 200, "text/plain", "false");
            }
            else if (path == "/myip/")
            {
                // The IP lookup answers the caller's own address, or the one the setting names.
                string address = Environment.GetEnvironmentVariable(PlayerAddressSetting);
                Reply(context, 200, "text/plain", string.IsNullOrEmpty(address) ? context.Request.RemoteEndPoint.Address.ToString() : address);
            }
            else if (path == "/api/insertfbcampaign.php")
            {
                Reply(context, 200, "text/plain", Records.InsertCampaign(fields) ? "true" : "false");
            }
            else if (path == "/api/incrementalvar.php")
            {
                // The level-sequence counter, answered as the updated attribute of its row.
                int value = Records.NextIncrementalValue();
                Dictionary<string, object> answer = new Dictionary<string, object>
                {
                    { "incrementalvalue", new Dictionary<string, object> { { "N", value.ToString(CultureInfo.InvariantCulture) } } }
                };
                Reply(context, 200, "application/json", JsonSerializer.Serialize(answer));
            }
            else if (path == "/Test-Levels/BubbleShooter/Tester/upload1.php" || path == "/Test-Levels/BubbleShooter/Uploader/upload1.php")
            {
                // Both upload pages take the whole seed library in "var1" and store it as the library.
                if (!fields.TryGetValue("var1", out string library)) { Reply(context, 400, "text/plain", "var1 missing"); return; }
                LevelFiles.StoreSeedLibrary(library);
                Reply(context, 200, "text/plain", "true");
            }
            else if ((m = testLevels.Match(path)).Success)
            {
                byte[] file = LevelFiles.Get(Uri.UnescapeDataString(m.Groups[1].Value));
                if (file == null) NotFound(context);
                else Reply(context, 200, ContentType(path), file);
            }
            else if (graphPicture.IsMatch(path))
            {
                // The sign-in service's profile pictures: a blank one-pixel PNG for every account.
                Reply(context, 200, "image/png", Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            }
            else
            {
                NotFound(context);
            }
        }

        // The request's fields as a PHP page sees them: the query's, then the posted form's.
        static Dictionary<string, string> Fields(HttpListenerRequest request)
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            ParseInto(fields, request.Url.Query.TrimStart('?'));
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    ParseInto(fields, reader.ReadToEnd());
            }
            return fields;
        }

        static void ParseInto(Dictionary<string, string> fields, string encoded)
        {
            foreach (string pair in encoded.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? "" : pair.Substring(eq + 1);
                fields[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
        }

        static string ContentType(string path)
        {
            switch (Path.GetExtension(path).ToLowerInvariant())
            {
                case ".xml": return "text/xml";
                case ".jpg": case ".jpeg": return "image/jpeg";
                case ".png": return "image/png";
                default: return "application/octet-stream";
            }
        }

        static void NotFound(HttpListenerContext context) { Reply(context, 404, "text/plain", "Not Found"); }

        static void Reply(HttpListenerContext context, int status, string contentType, string body)
        {
            Reply(context, status, contentType, Encoding.UTF8.GetBytes(body));
        }

        static void Reply(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = contentType;
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
