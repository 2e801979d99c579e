// Stand-in for the game's small record-keeping pages, kept in memory:
//   serverdata/usercomments.php: stores the posted comment (AppVersion, OS, platform, Model, isPaying, Comment);
//   api/insertfbcampaign.php: the ad campaign that brought an install, keyed by advertising id. Posted with
//     uniqueid "NA" it stores the campaign (targeturl, ref, url, version, platform) and answers true; posted with
//     a unique id it adds that id to the advertising id's stored campaign, answering false when none is stored;
//   api/incrementalvar.php: a counter that each request raises by one, answering the new value.
using System.Collections.Generic;

namespace StandInServer
{
    public class PlayerRecords
    {
        public class Comment
        {
            public string AppVersion, OS, Platform, Model, Text;
            public int IsPaying;
        }

        public class Campaign
        {
            public string AdvertisingId, TargetUrl, Ref, Url, Version, Platform, UniqueId;
        }

        readonly object gate = new object();
        readonly List<Comment> comments = new List<Comment>();
        readonly Dictionary<string, Campaign> campaigns = new Dictionary<string, Campaign>();
        int incrementalValue;

        public List<Comment> Comments { get { lock (gate) return new List<Comment>(comments); } }

        public Campaign FindCampaign(string advertisingId)
        {
            lock (gate) return campaigns.TryGetValue(advertisingId, out Campaign c) ? c : null;
        }

        internal void AddComment(Dictionary<string, string> fields)
        {
            int.TryParse(Field(fields, "isPaying"), out int paying);
            lock (gate)
                comments.Add(new Comment
                {
                    AppVersion = Field(fields, "AppVersion"),
                    OS = Field(fields, "OS"),
                    Platform = Field(fields, "platform"),
                    Model = Field(fields, "Model"),
                    IsPaying = paying,
                    Text = Field(fields, "Comment"),
                });
        }

        internal bool InsertCampaign(Dictionary<string, string> fields)
        {
            string advertisingId = Field(fields, "advertisingid");
            string uniqueId = Field(fields, "uniqueid");
            lock (gate)
            {
                if (uniqueId == "NA")
                {
                    campaigns[advertisingId] = new Campaign
                    {
                        AdvertisingId = advertisingId,
                        TargetUrl = Field(fields, "targeturl"),
                        Ref = Field(fields, "ref"),
                        Url = Field(fields, "url"),
                        Version = Field(fields, "version"),
                        Platform = Field(fields, "platform"),
                        UniqueId = uniqueId,
                    };
                    return true;
                }
                if (!campaigns.TryGetValue(advertisingId, out Campaign stored)) return false;
                stored.UniqueId = uniqueId;
                return true;
            }
        }

        internal int NextIncrementalValue()
        {
            lock (gate) return ++incrementalValue;
        }

        static string Field(Dictionary<string, string> fields, string name) { return fields.TryGetValue(name, out string v) ? v : ""; }
    }
}
