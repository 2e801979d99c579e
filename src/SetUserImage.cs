/*
 * Shows the player's picture and name on any widget with this component, refreshing on enable, on
 * OnDataChanged and after logout. When online and logged in to Facebook, it uses the player's own
 * entry in the friends list. Otherwise it uses the avatar sprite for UserProfile.avatarId. Event
 * handlers are added in OnEnable and removed in OnDisable.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class SetUserImage : MonoBehaviour
{
	public Image imgUser;

	public Text txtUserName;

	public bool doWrapName;

	private void Awake()
	{
		// With no image assigned, falls back to an Image on the same object.
		if (imgUser == null && base.GetComponent<Image>() != null)
		{
			imgUser = base.GetComponent<Image>();
		}
	}

	private void OnEnable()
	{
		SelectAvatar.OnDataChanged += UserAvatarChanged;
		FacebookManager.OnImageDownloadCompleted += OnImageDownloadCompleted;
		FacebookManager.OnLogoutCompleted += OnLogoutCompleted;
		UserAvatarChanged();
	}

	private void OnLogoutCompleted(bool status)
	{
		// Refreshes one second after logout rather than immediately.
		Invoke("UserAvatarChanged", 1f);
	}

	private void UserAvatarChanged()
	{
		setImage();
		setUserName();
	}

	private void setUserName()
	{
		if (!(txtUserName == null))
		{
			txtUserName.text = UserProfile.instance.GetUserName();
			if (doWrapName)
			{
				string fullName = txtUserName.text;
				// Names over 7 characters are cut to 7 plus "..", so "Alexandra" becomes
				// "Alexand..".
				txtUserName.text = ((fullName.Length > 7) ? (fullName.Substring(0, 7) + "..") : fullName);
			}
		}
	}

	private void setImage()
	{
		if (!(imgUser == null))
		{
			if (UserProfile.instance.isInternetAvailable() && Singleton<FacebookManager>.Instance.isUserLoggedIn())
			{
				int friendIndex = Singleton<FacebookManager>.Instance.lstPlayingFriendsData.FindIndex((PlayingFriendsData data) => data.id == Singleton<FacebookManager>.Instance.MeId);
				// If the player's own id isn't in the friends list, the picture is left unchanged.
				if (friendIndex > -1)
				{
					if (Singleton<FacebookManager>.Instance.lstPlayingFriendsData[friendIndex].isImageDownloaded)
					{
						imgUser.sprite = Singleton<FacebookManager>.Instance.lstPlayingFriendsData[friendIndex].sprite;
					}
					else
					{
						// When the photo isn't downloaded yet, a FacebookImageUpdator for the
						// player's id is attached if none is present; OnImageDownloadCompleted
						// later re-runs setImage.
						FacebookImageUpdator updator = imgUser.GetComponent<FacebookImageUpdator>();
						if (updator == null)
						{
							updator = imgUser.gameObject.AddComponent<FacebookImageUpdator>();
						}
						updator.Fb_Id = Singleton<FacebookManager>.Instance.MeId;
						updator.isMapProgress = false;
					}
				}
			}
			else
			{
				imgUser.sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find((AvatarImages o) => o.avatarId == UserProfile.avatarId).avatarImage;
			}
		}
	}

	private void OnImageDownloadCompleted(string uid)
	{
		if (Singleton<FacebookManager>.Instance.MeId == uid)
		{
			setImage();
		}
	}

	private void OnDisable()
	{
		SelectAvatar.OnDataChanged -= UserAvatarChanged;
		FacebookManager.OnImageDownloadCompleted -= OnImageDownloadCompleted;
		FacebookManager.OnLogoutCompleted -= OnLogoutCompleted;
	}
}
