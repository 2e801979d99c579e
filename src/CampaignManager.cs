/*
 * Tells where the install came from, for the purchase report. FacebookManager stores the deferred
 * app link of a Facebook ad campaign in PlayerPrefs ("Facebook_Ref", "Facebook_TargetUrl",
 * "Facebook_Url"; "NA" when never fetched, empty when the link had no such field). The campaign's
 * ref names the source; a link without a ref still counts as "Facebook"; no link means "Organic".
 */
using UnityEngine;

public class CampaignManager : Singleton<CampaignManager>
{
    public string CampaignSource
    {
        get
        {
            string campaignRef = PlayerPrefs.GetString("Facebook_Ref", "NA");
            if (HasValue(campaignRef))
            {
                return campaignRef;
            }
            if (HasValue(PlayerPrefs.GetString("Facebook_TargetUrl", "NA")) || HasValue(PlayerPrefs.GetString("Facebook_Url", "NA")))
            {
                return "Facebook";
            }
            return "Organic";
        }
    }

    bool HasValue(string value)
    {
        return !string.IsNullOrEmpty(value) && value != "NA";
    }
}
