/*
 * Describes a friend who plays the game, built either from Facebook profile data or from a name
 * and last unlocked level. The profile constructor works out canSendLife from the stored send_life
 * timestamp, so FacebookManager and GameDataManager must already exist.
 */
using UnityEngine;

public class PlayingFriendsData
{
    public string id { get; set; }
    public string name { get; set; }
    public string url { get; set; }

    public int LastUnlockedLevel { get; set; }

    public bool isImageDownloaded;
    public Sprite sprite;

    public bool canSendLife;
    private double storeTimeStamp;

    public string uniqueId = string.Empty;

    public PlayingFriendsData(string _id, string _name, string _url)
    {
        id = _id;
        name = _name;
        url = _url;

        string userId = FacebookManager.Instance.MeId;
        // When ServerUserId is unset or equals 1111111, that value replaces MeId as the sender id.
        if (PlayerPrefs.GetString("ServerUserId", "1111111") == "1111111")
        { userId = "1111111"; }


        // For the user's own entry, canSendLife stays false.
        if (userId != id)
        {
            canSendLife = false;

            storeTimeStamp = GameDataManager.Instance.Get_RequestTimeStamp(userId, id, "send_life");
            // Sending is allowed once the current time passes the stored time plus hours; for
            // example, with stored 1000, hours 3600 and current 5000, 5000 - 4600 = 400 > 0 gives
            // true.
            if ((FacebookManager.Instance.currentFbTimestamp - (storeTimeStamp + FacebookManager.Instance.hours)) > 0)
            {
                canSendLife = true;
            }
        }
    }

    public PlayingFriendsData(string _id, string _name, int _lastlevel)
    {
        id = _id;
        name = _name;
        LastUnlockedLevel = _lastlevel;
    }
}
