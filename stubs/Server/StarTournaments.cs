// Stand-in for the star tournament API (…/bubble/bubble_api/*.php that TournamentController calls): tournaments
// with a start and an end, their slots of players, and each player's score and reward claim, kept in memory.
//   tournamentchk.php (uid, username): enters the player in the running tournament (or finds the entry already
//     made), in the newest slot that has room; answers the entry.
//   tournament_time.php (uid, tournamentid): answers the player's entry in that tournament.
//     An entry is answered as Message, Tournament_Id, SlotNo, StartTime, EndTime, CompletionTime (time left,
//     "hh:mm:ss"), Score and isClaim; Message is false when there is no running tournament or no such entry.
//   tournament_scoreudp.php (uid, tournamentid, slotno, score, username): sets the player's total score while
//     the tournament runs.
//   tournament_scorelist.php (tournamentid, slotno): the slot's players with their scores, highest first, as
//     {"data":[{"Unique_Id":{"S":..},"Tournament_Id":{"N":..},"SlotNo":{"N":..},"Score":{"N":..},"UserName":{"S":..}}]}.
//   userclaim.php (uid, tournamentid): marks the player's reward claimed, once.
// The live and the test address of the API share this one store. Tournaments are added by a test, or read from
// "<folder>/StarTournaments.json" when the setting GAME_SERVER_FOLDER names a folder (a JSON array of the
// tournaments with their entries); the store is then written back there after each change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace StandInServer
{
    public class StarTournaments
    {
        public const int SlotSize = 50;

        public class Tournament
        {
            public int Id;
            public DateTime Start, End;
            public List<Entry> Entries = new List<Entry>();
        }

        public class Entry
        {
            public string Uid;
            public string UserName;
            public int TournamentId;
            public int SlotNo;
            public int Score;
            public bool Claimed;
        }

        readonly object gate = new object();
        readonly List<Tournament> tournaments = new List<Tournament>();
        readonly string file;
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public StarTournaments()
        {
            string folder = Environment.GetEnvironmentVariable(Amazon.DynamoDBv2.InMemoryTables.FolderSetting);
            if (string.IsNullOrEmpty(folder)) return;
            file = Path.Combine(folder, "StarTournaments.json");
            if (File.Exists(file)) tournaments = JsonSerializer.Deserialize<List<Tournament>>(File.ReadAllText(file), json);
        }

        void Store()
        {
            if (file == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(tournaments, json));
        }

        // Times are UTC (a time of kind Local is converted); returns the new tournament's id.
        public int AddTournament(DateTime start, DateTime end)
        {
            lock (gate)
            {
                Tournament t = new Tournament { Id = tournaments.Count + 1, Start = Utc(start), End = Utc(end) };
                tournaments.Add(t);
                Store();
                return t.Id;
            }
        }

        // The player's entry in the tournament running now, made when there is none yet; null when none runs.
        public Entry Join(string uid, string userName)
        {
            lock (gate)
            {
                DateTime now = DateTime.UtcNow;
                Tournament t = tournaments.Where(o => o.Start <= now && now < o.End).OrderBy(o => o.Start).FirstOrDefault();
                if (t == null) return null;
                Entry entry = t.Entries.Find(e => e.Uid == uid);
                if (entry != null) return entry;
                int slot = t.Entries.Count == 0 ? 1 : t.Entries.Max(e => e.SlotNo);
                if (t.Entries.Count(e => e.SlotNo == slot) >= SlotSize) slot++;
                entry = new Entry { Uid = uid, UserName = userName, TournamentId = t.Id, SlotNo = slot };
                t.Entries.Add(entry);
                Store();
                return entry;
            }
        }

        public Entry Find(string uid, int tournamentId)
        {
            lock (gate)
            {
                Tournament t = tournaments.Find(o => o.Id == tournamentId);
                return t == null ? null : t.Entries.Find(e => e.Uid == uid);
            }
        }

        // Sets the player's total score in the tournament and slot while the tournament runs.
        public bool SetScore(string uid, int tournamentId, int slotNo, int score, string userName)
        {
            lock (gate)
            {
                Tournament t = tournaments.Find(o => o.Id == tournamentId);
                if (t == null || DateTime.UtcNow >= t.End) return false;
                Entry entry = t.Entries.Find(e => e.Uid == uid && e.SlotNo == slotNo);
                if (entry == null) return false;
                entry.Score = score;
                if (!string.IsNullOrEmpty(userName)) entry.UserName = userName;
                Store();
                return true;
            }
        }

        // The slot's players, highest score first.
        public List<Entry> Slot(int tournamentId, int slotNo)
        {
            lock (gate)
            {
                Tournament t = tournaments.Find(o => o.Id == tournamentId);
                if (t == null) return new List<Entry>();
                return t.Entries.Where(e => e.SlotNo == slotNo).OrderByDescending(e => e.Score).ToList();
            }
        }

        public bool Claim(string uid, int tournamentId)
        {
            lock (gate)
            {
                Entry entry = Find(uid, tournamentId);
                if (entry == null || entry.Claimed) return false;
                entry.Claimed = true;
                Store();
                return true;
            }
        }

        // The answer of the API page named, or null for a page the API doesn't have.
        internal Dictionary<string, object> Answer(string page, Dictionary<string, string> fields)
        {
            lock (gate)
            {
                switch (page)
                {
                    case "tournamentchk":
                        return EntryAnswer(Join(Text(fields, "uid"), Text(fields, "username")));
                    case "tournament_time":
                        return EntryAnswer(Find(Text(fields, "uid"), Number(fields, "tournamentid")));
                    case "tournament_scoreudp":
                        return Message(SetScore(Text(fields, "uid"), Number(fields, "tournamentid"), Number(fields, "slotno"), Number(fields, "score"), Text(fields, "username")));
                    case "tournament_scorelist":
                        List<object> data = new List<object>();
                        foreach (Entry e in Slot(Number(fields, "tournamentid"), Number(fields, "slotno")))
                            data.Add(new Dictionary<string, object>
                            {
                                { "Unique_Id", Attribute("S", e.Uid) },
                                { "Tournament_Id", Attribute("N", e.TournamentId.ToString(CultureInfo.InvariantCulture)) },
                                { "SlotNo", Attribute("N", e.SlotNo.ToString(CultureInfo.InvariantCulture)) },
                                { "Score", Attribute("N", e.Score.ToString(CultureInfo.InvariantCulture)) },
                                { "UserName", Attribute("S", e.UserName ?? "") },
                            });
                        return new Dictionary<string, object> { { "data", data } };
                    case "userclaim":
                        return Message(Claim(Text(fields, "uid"), Number(fields, "tournamentid")));
                    default:
                        return null;
                }
            }
        }

        Dictionary<string, object> EntryAnswer(Entry entry)
        {
            if (entry == null) return Message(false);
            Tournament t = tournaments.Find(o => o.Id == entry.TournamentId);
            TimeSpan left = t.End - DateTime.UtcNow;
            if (left < TimeSpan.Zero) left = TimeSpan.Zero;
            return new Dictionary<string, object>
            {
                { "Message", true },
                { "Tournament_Id", entry.TournamentId },
                { "SlotNo", entry.SlotNo },
                { "StartTime", t.Start.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
                { "EndTime", t.End.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) },
                { "CompletionTime", ((int)left.TotalHours).ToString("00") + ":" + left.Minutes.ToString("00") + ":" + left.Seconds.ToString("00") },
                { "Score", entry.Score },
                { "isClaim", entry.Claimed ? 1 : 0 },
            };
        }

        static Dictionary<string, object> Message(bool ok) { return new Dictionary<string, object> { { "Message", ok } }; }

        static Dictionary<string, object> Attribute(string type, string value) { return new Dictionary<string, object> { { type, value } }; }

        static string Text(Dictionary<string, string> fields, string name) { return fields.TryGetValue(name, out string v) ? v : ""; }

        static int Number(Dictionary<string, string> fields, string name)
        {
            int.TryParse(Text(fields, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n);
            return n;
        }

        static DateTime Utc(DateTime t) { return t.Kind == DateTimeKind.Local ? t.ToUniversalTime() : DateTime.SpecifyKind(t, DateTimeKind.Utc); }
    }
}
