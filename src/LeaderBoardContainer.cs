/*
 * Fills one leaderboard row from a LevelScoreDetails record, using sprite and colour lists held by
 * the owning LeaderBoardScreen. Callers set currentUserDetails and then call
 * UpdateUserDetailsWithRank, UpdateUserDetailsWithSpecificRank or UpdateUserDetails. Each of these
 * restyles the badge, rank, frame, score and name, and picks an avatar sprite from UserProfile's
 * avatar list. While enabled, the row listens to SelectAvatar.OnDataChanged and redraws itself, so
 * a newly chosen avatar appears without rebuilding the list. Whether the row can be tapped is
 * controlled by adding or destroying a Button component, driven by the setAvatarByUser preference.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Attribute with a type argument that the constructor discards; it stores nothing and has no
/// members.
/// </summary>
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
	public MonoPInvokeCallbackAttribute (System.Type type) {
	}
}

public class LeaderBoardContainer : MonoBehaviour {

	public LeaderBoardScreen screenObj;
	/// <summary>
	/// Data shown by this row; its uID is compared with UserProfile.uniqueId throughout to decide
	/// whether the row belongs to the local player.
	/// </summary>
	public LevelScoreDetails currentUserDetails = new LevelScoreDetails();
	/// <summary>
	/// Not serialized, so every instance starts at -1, the sentinel that UpdateUserDetails replaces
	/// with rankToDisplay_anim.
	/// </summary>
	[System.NonSerialized]
	public int rankToDisplay = -1;

	public Text txt_rank;
	public Text txt_score;
	public Text txt_userName;

	public Image img_frame;
	public Image img_avatar;
	public Image img_scoreBG;
	public Transform img_badge;

	/// <summary>
	/// Shows the record's own rank; because rankToDisplay is then no longer -1, the animated rank
	/// is not used.
	/// </summary>
	public void UpdateUserDetailsWithRank() {
		rankToDisplay = currentUserDetails.rank;
		UpdateUserDetails();
	}

	private void OnDisable() {
		// Removing the Button and the subscription together keeps a disabled row from reacting to
		// taps or avatar changes; OnEnable subscribes again, and a later update adds the Button
		// back if it is still needed.
		if(GetComponent<Button>()) {
			Destroy(gameObject.GetComponent<Button>());
		}
		SelectAvatar.OnDataChanged -= OnDataChangedEvent;
	}

	private void OnEnable() {
		SelectAvatar.OnDataChanged += OnDataChangedEvent;
	}

	void OnDataChangedEvent() {

		// Only the local player's row loses its edit icon and tap target here, since the avatar
		// has now been chosen; every row then redraws.
		if(UserProfile.uniqueId == currentUserDetails.uID) {

			img_frame.transform.Find("img-edit").gameObject.SetActive(false);


			if(GetComponent<Button>() != null) {
				Destroy(gameObject.GetComponent<Button>());
			}
		}

		UpdateUserDetails();
	}

	public void UpdateUserDetailsWithSpecificRank(int rankToSet) {
		rankToDisplay = rankToSet;
		if(currentUserDetails.uID == UserProfile.uniqueId)
			GetComponent<Image>().sprite = screenObj.UserContainerBG;
		txt_rank.text = rankToDisplay + string.Empty;
		// Ranks 1 to 3 use list index rank-1 and the matching badge child, so rank 2 shows badge
		// child 1 and rank colour 1. The local player's frame, score colour and score background
		// use index 4 instead, so those lists need five entries and img_badge needs three
		// children. Ranks must be at least 1 for these indexes to be valid.
		if(rankToDisplay <= 3) {
			foreach (Transform child in img_badge) {
				child.gameObject.SetActive(false);
			}
			img_badge.transform.GetChild(rankToDisplay - 1).gameObject.SetActive(true);
			txt_rank.color = screenObj.lst_rankColor[rankToDisplay - 1];
			img_frame.sprite = screenObj.lst_userFrame[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : rankToDisplay - 1)];
			txt_score.color = screenObj.lst_scoreColor[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : rankToDisplay - 1)];
			img_scoreBG.sprite = screenObj.lst_scoreBG[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : rankToDisplay - 1)];
			txt_userName.color = (UserProfile.uniqueId == currentUserDetails.uID ? screenObj.currentUserName : screenObj.normalUserName);
		}
		else {
			foreach (Transform child in img_badge) {
				child.gameObject.SetActive(false);
			}
			// Ranks above 3 share index 3 and show no badge; only this branch caps the rank font
			// size at 30.
			txt_rank.color = screenObj.lst_rankColor[3];
			txt_rank.resizeTextMaxSize = 30;
			img_frame.sprite = screenObj.lst_userFrame[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : 3)];
			txt_score.color = screenObj.lst_scoreColor[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : 3)];
			img_scoreBG.sprite = screenObj.lst_scoreBG[UserProfile.uniqueId == currentUserDetails.uID ? 4 : 3];
			txt_userName.color = (UserProfile.uniqueId == currentUserDetails.uID ? screenObj.currentUserName : screenObj.normalUserName);
		}
		// Unlike UpdateUserDetails, this always uses the record's avatarId, even for the local
		// player. It falls back to the avatar that GetUserRandomAvatarId returns for an empty id.
		if(UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == currentUserDetails.avatarId) != null) {
			img_avatar.sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == currentUserDetails.avatarId).avatarImage;
		}
		else {
			img_avatar.sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == Singleton<DataBaseManager>.Instance.GetUserRandomAvatarId(string.Empty)).avatarImage;
		}
		// Until the setAvatarByUser preference is nonzero, the local player's row shows the edit
		// icon and becomes tappable. raycastTarget lets its Image receive clicks, and the Button's
		// listener opens avatar selection.
		if(UserProfile.uniqueId == currentUserDetails.uID && PlayerPrefs.GetInt("setAvatarByUser", 0) == 0) {

			img_frame.transform.Find("img-edit").gameObject.SetActive(true);

			transform.GetComponent<Image>().raycastTarget = true;
			if(GetComponent<Button>() == null) {
				gameObject.AddComponent<Button>();
			}

			if(GetComponent<Button>()) {
				transform.GetComponent<Button>().onClick.RemoveListener(OpenAvatarPopup);
				transform.GetComponent<Button>().onClick.AddListener(OpenAvatarPopup);
			}
		}
		else {
			// In every other case the tap target is removed, so the row is display only.
			img_frame.transform.Find("img-edit").gameObject.SetActive(false);
			if(GetComponent<Button>() != null) {
				Destroy(gameObject.GetComponent<Button>());
			}
			transform.GetComponent<Image>().raycastTarget = false;
		}

		// && binds tighter than ||, so a non-empty "Guest User" name, or a name equal to the
		// localized txtYou text, is replaced by GetShortUniqueId. The local player always shows
		// GetUserName.
		if(currentUserDetails.uID == UserProfile.uniqueId) {
			txt_userName.text = UserProfile.instance.GetUserName();
		}
		else if(!string.IsNullOrEmpty(currentUserDetails.userName) && currentUserDetails.userName == "Guest User" || currentUserDetails.userName == Singleton<LocaleManager>.Instance.GetTextFromID("txtYou")) {
			txt_userName.text = UserProfile.instance.GetShortUniqueId();
		}
		else {
			txt_userName.text = currentUserDetails.userName;
		}
		txt_score.text = currentUserDetails.score + string.Empty;
	}

	public void OpenAvatarPopup() {
		// Taps are ignored while input is blocked; blocking input for 0.5 s before spawning the
		// screen keeps a double tap from opening it twice.
		if(LannoLin.Controllers.InputController.canInput) {
			Singleton<LannoLin.Controllers.InputController>.Instance.DisableInputForDelay(0.5f);
			GameController.instance.SpawnUIScreenWithDealy("UserAvatarSelection", 1f, 0.7f, false);
		}
	}

	public void UpdateUserDetails() {
		// -1 means no rank was set, so the record's rankToDisplay_anim is shown instead.
		if(rankToDisplay == -1) {
			rankToDisplay = currentUserDetails.rankToDisplay_anim;
		}
		if(currentUserDetails.uID == UserProfile.uniqueId)
		GetComponent<Image>().sprite = screenObj.UserContainerBG;
		txt_rank.text = rankToDisplay + string.Empty;
		if(rankToDisplay <= 3) {
			foreach (Transform child in img_badge) {
				child.gameObject.SetActive(false);
			}
			img_badge.transform.GetChild(rankToDisplay - 1).gameObject.SetActive(true);
			txt_rank.color = screenObj.lst_rankColor[rankToDisplay - 1];
			img_frame.sprite = screenObj.lst_userFrame[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : rankToDisplay - 1)];
			txt_score.color = screenObj.lst_scoreColor[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : rankToDisplay - 1)];
			img_scoreBG.sprite = screenObj.lst_scoreBG[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : rankToDisplay - 1)];
			txt_userName.color = (UserProfile.uniqueId == currentUserDetails.uID ? screenObj.currentUserName : screenObj.normalUserName);
		}
		else {
			foreach (Transform child in img_badge) {
				child.gameObject.SetActive(false);
			}
			txt_rank.color = screenObj.lst_rankColor[3];
			txt_rank.resizeTextMaxSize = 30;
			img_frame.sprite = screenObj.lst_userFrame[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : 3)];
			txt_score.color = screenObj.lst_scoreColor[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : 3)];
			img_scoreBG.sprite = screenObj.lst_scoreBG[(UserProfile.uniqueId == currentUserDetails.uID ? 4 : 3)];
			txt_userName.color = (UserProfile.uniqueId == currentUserDetails.uID ? screenObj.currentUserName : screenObj.normalUserName);
		}

		// A missing avatar id (0 or below) is replaced by a random one and written back to the
		// record, so later redraws keep the same avatar.
		if(currentUserDetails.avatarId <= 0) {
			currentUserDetails.avatarId = Singleton<DataBaseManager>.Instance.GetUserRandomAvatarId(currentUserDetails.uID);
		}

		// The local player's avatar comes from UserProfile.avatarId; if that id isn't in the list,
		// the sprite is left as it was.
		if(UserProfile.uniqueId == currentUserDetails.uID) {
			if(UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == UserProfile.avatarId) != null) {
				img_avatar.sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == UserProfile.avatarId).avatarImage;
			}
		}
		else {
			if(UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == currentUserDetails.avatarId) != null) {
				img_avatar.sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == currentUserDetails.avatarId).avatarImage;
			}
			else {
				img_avatar.sprite = UserProfile.instance.AvatarDetails.lst_avatarImages.Find(o => o.avatarId == Singleton<DataBaseManager>.Instance.GetUserRandomAvatarId(string.Empty)).avatarImage;
			}
		}
		
		if(currentUserDetails.uID == UserProfile.uniqueId) {
			txt_userName.text = UserProfile.instance.GetUserName();
		}
		else if(!string.IsNullOrEmpty(currentUserDetails.userName) && currentUserDetails.userName == "Guest User" || currentUserDetails.userName == Singleton<LocaleManager>.Instance.GetTextFromID("txtYou")) {
			txt_userName.text = UserProfile.instance.GetShortUniqueId();
		}
		else {
			txt_userName.text = currentUserDetails.userName;
		}
		txt_score.text = currentUserDetails.score + string.Empty;

		// This method never adds the Button; it only removes the edit icon and tap target once the
		// avatar has been set.
		if(PlayerPrefs.GetInt("setAvatarByUser", 0) > 0) {

			img_frame.transform.Find("img-edit").gameObject.SetActive(false);
			if(GetComponent<Button>() != null) {
				Destroy(gameObject.GetComponent<Button>());
			}
		}
	}
}
