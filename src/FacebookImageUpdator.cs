/*
 * Shows a friend's Facebook profile picture on this object's Image once FacebookManager reports
 * the download for Fb_Id. OnEnable subscribes to the completion event and also applies the picture
 * at once, so a sprite fetched while the object was disabled still appears; OnDisable
 * unsubscribes.
 */
#region

using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// Facebook image updator.
/// Attach this script only with Facebook Picture background image
/// </summary>
public class FacebookImageUpdator : MonoBehaviour
{
	public string Fb_Id = string.Empty;
	[HideInInspector]public bool isMapProgress = false;
	void OnEnable()
    {
        FacebookManager.OnImageDownloadCompleted += OnImageDownloadCompleted;
		if (Fb_Id != string.Empty)
			OnImageDownloadCompleted (Fb_Id);
    }

    void OnDisable()
    {
        FacebookManager.OnImageDownloadCompleted -= OnImageDownloadCompleted;
    }

    /// <summary>
    /// Raises the image download completed event.
    /// </summary>
    /// <param name="uid">Uid.</param>
    private void OnImageDownloadCompleted(string uid)
    {
		if (Fb_Id == uid)
		{
			int index = FacebookManager.Instance.lstPlayingFriendsData.FindIndex(f => f.id == uid);
	        if (index > -1 && FacebookManager.Instance.lstPlayingFriendsData[index].isImageDownloaded)
	        {
	            GetComponent<Image>().sprite = FacebookManager.Instance.lstPlayingFriendsData[index].sprite;
				// Map-progress avatars also hide the sibling fbFrame and, when present, the
				// Multi-frame image, both looked up under the parent.
				if (isMapProgress)
				{
					transform.parent.Find("fbFrame").gameObject.SetActive(false);
					if(transform.parent.Find ("Multi-frame") != null)
						transform.parent.Find ("Multi-frame/image").gameObject.SetActive (false);
				}
	        }
		}
    }
}
