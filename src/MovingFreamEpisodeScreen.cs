/*
 * Shows the player's profile picture in the episode screen's frame once the player is logged in
 * and the image is downloaded, and otherwise shows the regular frame. Events are subscribed in
 * OnEnable and removed in OnDisable. OnEnable also applies the current login state at once, so the
 * frame is right without waiting for an event.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class MovingFreamEpisodeScreen : MonoBehaviour 
{
	void Start ()
	{
		
	}
	
	void OnEnable()
	{
		FacebookManager.OnImageDownloadCompleted += OnImageDownloadCompleted;
		FacebookManager.OnLogoutCompleted += OnLogoutCompleted;
		if(Singleton<FacebookManager>.Instance.isUserLoggedIn())
		{
			OnImageDownloadCompleted(Singleton<FacebookManager>.Instance.MeId);
		}
		else
		{
			OnLogoutCompleted(true);
		}
	}

	void OnLogoutCompleted(bool status)
	{
		transform.Find("Content/regular-frame").gameObject.SetActive(true);
		transform.Find("Content/Frame").gameObject.SetActive(false);
		transform.Find("Content/user_fb_Image").gameObject.SetActive(false);
	}
	
	void OnDisable()
	{
		FacebookManager.OnImageDownloadCompleted -= OnImageDownloadCompleted;
		FacebookManager.OnLogoutCompleted -= OnLogoutCompleted;
	}
	
	void OnImageDownloadCompleted(string uid)
	{
		// Download events can carry any user id; only the player's own id is handled, and nothing
		// changes until that entry exists in lstPlayingFriendsData with isImageDownloaded set.
		if(Singleton<FacebookManager>.Instance.MeId == uid)
		{
			int index = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex(f=>f.id == Singleton<FacebookManager>.Instance.MeId);
			if(index > -1 
				&& Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].isImageDownloaded)
			{			
				transform.Find("Content/regular-frame").gameObject.SetActive(false);
				transform.Find("Content/Frame").gameObject.SetActive(true);				
				transform.Find("Content/user_fb_Image").GetComponent<Image>().sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[index].sprite;				
				transform.Find("Content/user_fb_Image").gameObject.SetActive(true);
			}
		}		
	}
}
