/*
 * Builds a scrollable grid of avatar buttons from a UserAvatar asset, marks the picked one with a
 * badge, and edits the display name. Clicks move the badge and update the preview, tracking the
 * chosen id in oldSelectedAvatarId. Save writes that id and the name to PlayerPrefs, the profile,
 * tournament controllers and the database. It then raises OnDataChanged so SetUserImage components
 * refresh. Close and Save both lock input for 0.5s and run their work by name through Invoke after
 * 0.2s.
 */
using System;
using System.Collections.Generic;
using LannoLin.Controllers;
using UnityEngine;
using UnityEngine.UI;

public class SelectAvatar : MonoBehaviour
{
	/// <summary>
	/// Raised on every save, even when nothing changed; SetUserImage listens to refresh picture and
	/// name.
	/// </summary>
	public static event Action OnDataChanged;

	public UserAvatar useravtarData;

	public Transform frameContainer;

	public Transform ScrollContent;

	public Transform ScrollRect;

	public InputField nameField;

	public int CurrentSelectedAvatarId;

	/// <summary>
	/// Holds the currently chosen avatar, not the saved one: AssingnAvatar overwrites it, and
	/// SaveDetails writes it to UserProfile.avatarId.
	/// </summary>
	public int oldSelectedAvatarId;

	public Image selectedAvatarSprite;

	private Vector2 DownPosition;

	/// <summary>
	/// Name shown when the screen opened; a save only renames when the field differs from this.
	/// </summary>
	private string NameBefore = string.Empty;

	private void OnEnable()
	{
		InitiateFrames();
	}

	private void Start()
	{
		oldSelectedAvatarId = UserProfile.avatarId;
		selectedAvatarSprite.sprite = useravtarData.lst_avatarImages.Find((AvatarImages o) => o.avatarId == UserProfile.avatarId).avatarImage;
		// A "Guest User" or empty name is shown as the localized "txtYou" text for players not
		// above 13, otherwise as the short unique id.
		if (!Constants.isAgeAbove13)
		{
			nameField.text = ((UserProfile.UserName == "Guest User" || string.IsNullOrEmpty(UserProfile.UserName)) ? Singleton<LocaleManager>.Instance.GetTextFromID("txtYou") : UserProfile.UserName);
		}
		else
		{
			nameField.text = ((UserProfile.UserName == "Guest User" || string.IsNullOrEmpty(UserProfile.UserName)) ? UserProfile.instance.GetShortUniqueId() : UserProfile.UserName);
		}
		NameBefore = nameField.text;
	}

	private void OnDisable()
	{
	}

	/// <summary>
	/// Clones the frame template once per avatar entry, naming each clone "avatar_&lt;id&gt;", the
	/// name AssingnAvatar uses to find it again.
	/// </summary>
	private void InitiateFrames()
	{
		List<AvatarImages> lst_avatarImages = useravtarData.lst_avatarImages;
		foreach (AvatarImages data in lst_avatarImages)
		{
			GameObject frame = UnityEngine.Object.Instantiate(frameContainer.gameObject);
			frame.transform.SetParent(ScrollContent);
			frame.transform.localScale = Vector3.one;
			frame.GetComponent<Image>().sprite = data.avatarImage;
			frame.name = "avatar_" + data.avatarId;
			frame.SetActive(value: true);
			if (data.avatarId == UserProfile.avatarId)
			{
				frame.transform.Find("badge").gameObject.SetActive(value: true);
			}
			// The lambda captures the loop's data, so each button reports its own avatar id.
			frame.GetComponent<Button>().onClick.AddListener(delegate
			{
				OnAvatarButtonClicked(data.avatarId);
			});
		}
	}

	public void OnCloseButtonPressed(Button clickedButton)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.close_button);
			// The string must match the method name onclose exactly, or nothing runs.
			Invoke("onclose", 0.2f);
		}
	}

	private void onclose()
	{
		GameController.instance.DespawnUIScreen();
	}

	public void OnSaveButtonPressed(Button clickedButton)
	{
		if (InputController.canInput)
		{
			Singleton<InputController>.Instance.DisableInputForDelay(0.5f);
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_type_1);
			Invoke("SaveDetails", 0.2f);
		}
	}

	private void SaveDetails()
	{
		bool avatarChanged = false;
		bool nameChanged = false;
		// Also counts as changed whenever the player is online and logged in to Facebook, so the
		// avatar id is rewritten even if unchanged.
		if (UserProfile.avatarId != oldSelectedAvatarId || (UserProfile.instance.isInternetAvailable() && Singleton<FacebookManager>.Instance.isUserLoggedIn()))
		{
			avatarChanged = true;
			UserProfile.avatarId = oldSelectedAvatarId;
			if (UserProfile.instance.isInternetAvailable() && Singleton<FacebookManager>.Instance.isUserLoggedIn())
			{
				// Set only in the online, logged-in case, alongside the id.
				PlayerPrefs.SetInt("OverwriteUserImage", 1);
			}
			PlayerPrefs.SetInt("AvatarID", UserProfile.avatarId);
		}
		// Whitespace-only input is rejected, but the untrimmed text is what gets stored.
		if (NameBefore != nameField.text && !string.IsNullOrEmpty(nameField.text.Trim()))
		{
			nameChanged = true;
			UserProfile.UserName = nameField.text;
			UserProfile.instance.SetUserName(UserProfile.UserName);
			Singleton<TournamentController>.Instance.UserName = UserProfile.UserName;
			Singleton<OnfireTournamentController>.Instance.UserName = UserProfile.UserName;
			if (Singleton<OnfireTournamentController>.Instance.IsOnFireTournamentRunning)
			{
				// The database slot is renamed only while an OnFire tournament is running.
				Singleton<DataBaseManager>.Instance.UpdateOnFireTournamentSlotUserName(Singleton<OnfireTournamentController>.Instance.UserName, Singleton<OnfireTournamentController>.Instance.OnfireTournamentId);
			}
			if (Singleton<TournamentController>.Instance.isTournamentStarted)
			{
				// Called with a zero increment, so the score value itself is unchanged.
				Singleton<TournamentController>.Instance.IncreamentTournamentScore(0);
			}
			if (Singleton<ValentineTournamentController>.Instance != null)
			{
				Singleton<ValentineTournamentController>.Instance.UserName = UserProfile.UserName;
				Singleton<ValentineTournamentController>.Instance.UpdateValentineUserName();
			}
		}
		if (avatarChanged || nameChanged)
		{
			PlayerPrefs.SetInt("setAvatarByUser", 1);
			// Runs if either the avatar or the name changed, and writes the avatar id even when
			// only the name changed.
			Singleton<DataBaseManager>.Instance.SetPlayersAvatarId(UserProfile.uniqueId, UserProfile.avatarId);
		}
		if (SelectAvatar.OnDataChanged != null)
		{
			SelectAvatar.OnDataChanged();
		}
		GameController.instance.DespawnUIScreen();
	}

	/// <summary>
	/// Moves the badge from the previous choice to the new one and updates the preview, then resets
	/// CurrentSelectedAvatarId to 0. Example: choosing 4 while 2 is chosen shows the badge on
	/// avatar_4, hides it on avatar_2, and leaves oldSelectedAvatarId = 4.
	/// </summary>
	private void AssingnAvatar()
	{
		Transform avatarFrame = ScrollContent.Find("avatar_" + CurrentSelectedAvatarId);
		AvatarImages avatarImages = useravtarData.lst_avatarImages.Find((AvatarImages o) => o.avatarId == CurrentSelectedAvatarId);
		if (avatarImages != null)
		{
			avatarFrame.GetComponent<Image>().sprite = avatarImages.avatarImage;
			avatarFrame.transform.Find("badge").gameObject.SetActive(value: true);
			selectedAvatarSprite.sprite = avatarImages.avatarImage;
		}
		// Re-clicking the chosen avatar skips this, so its badge stays on.
		if (oldSelectedAvatarId != CurrentSelectedAvatarId)
		{
			ScrollContent.Find("avatar_" + oldSelectedAvatarId).transform.Find("badge").gameObject.SetActive(value: false);
		}
		oldSelectedAvatarId = CurrentSelectedAvatarId;
		CurrentSelectedAvatarId = 0;
	}

	private void OnAvatarButtonClicked(int Id)
	{
		if (InputController.canInput)
		{
			CurrentSelectedAvatarId = Id;
			Button clickedButton = null;
			GameUIController.instance.OnButtonTap(clickedButton, GameUIController.ButtonType.Blue_type_1);
			AssingnAvatar();
		}
	}

	public void ClearName()
	{
		nameField.text = string.Empty;
	}

	public void OnValueChange(string s)
	{
		// Caps the name at 16 characters: a 17-character entry is cut to 16, and a 16-character
		// one is left as is.
		if (nameField.text.Length > 15)
		{
			nameField.text = nameField.text.Substring(0, 16);
		}
	}
}
