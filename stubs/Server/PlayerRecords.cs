// Stand-in for the game's small record-keeping pages, kept in memory:
//   api/insertfbcampaign.php: the ad campaign that brought an install, keyed by advertising id. Posted with
//     uniqueid "NA" it stores the campaign and answers true; posted with a unique id it answers whether a
//     campaign is stored for the advertising id;
//   api/incrementalvar.php: a counter that each request raises by one, answering the new value.
using System.Collections.Generic;

namespace StandInServer
{
    public class PlayerRecords
    {
        readonly object gate = new object();
        readonly HashSet<string> campaigns = new HashSet<string>();
        int incrementalValue;

        internal bool InsertCampaign(Dictionary<string, string> fields)
        {
            string advertisingId = Field(fields, "advertisingid");
            lock (gate)
            {
                if (Field(fields, "uniqueid") != "NA") return campaigns.Contains(advertisingId);
                campaigns.Add(advertisingId);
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
