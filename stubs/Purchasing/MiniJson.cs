// Stand-in for Unity IAP's UnityEngine.Purchasing.MiniJson: JsonDecode reads receipts and payloads into plain
// objects, as Facebook.MiniJSON.Json.Deserialize does (the same MiniJSON parser).
namespace UnityEngine.Purchasing
{
    public static class MiniJson
    {
        public static object JsonDecode(string json)
        {
            return Facebook.MiniJSON.Json.Deserialize(json);
        }
    }
}
