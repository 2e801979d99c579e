/// <summary>
/// Describes an invitable friend: the constructor sets id, name, silhouette flag and URL, while
/// isImageDownloaded stays false and sprite stays null until other code assigns them.
/// </summary>
public class InvitableFriendsData
{
    public string id { get; set; }
    public string name { get; set; }
    public bool is_silhouette { get; set; }
    public string url { get; set; }

    public bool isImageDownloaded;
    public UnityEngine.Sprite sprite;

    public InvitableFriendsData(string _id, string _name, bool _is_silhouette, string _url)
    {
        id = _id;
        name = _name;
        is_silhouette = _is_silhouette;
        url = _url;
    }
}
