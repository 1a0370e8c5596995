/*
 * Drives one row of the friends list. A friend row is set up through Init with id, avatar URL and
 * display name, and can later receive SetLocation to show offline, lobby or room status. A bot row
 * is set up through InitBot and always shows one localized location term. The delete button opens
 * the shared delete dialog with this row's id, name and texture, and the toggle maps to following
 * or unfollowing the friend.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using System.Collections.Generic;

public class FriendItemGUI : MonoBehaviour
{
	public RawImage friendRawImage;
	public Text playerNameText;
	public Button deleteButton;
	public GameObject offlineText;
	public Text roomText;
	public Text botLocationText;
	public Toggle notificationsToggle;

	private FriendDeleteDialogGUI m_FriendDeleteDialogGUI;

	private string PlayerId;
	private string PlayerName;
	/// <summary>
	/// Set only by InitBot; it makes SetLocation ignore its arguments.
	/// </summary>
	private bool IsBot=false;

	//Interfaz navegacion 
	private FriendItemGUI prev;
	private FriendItemGUI next;
	private Selectable closeButton;
	private Selectable left;
	private static Dictionary<string, Texture> friendTextures = new Dictionary<string, Texture>();

	public void Init (string playerId, string avatarUrl, string playerName, FriendDeleteDialogGUI _FriendDeleteDialogGUI)
	{
		PlayerId = playerId;
		PlayerName = playerName;

		if (!string.IsNullOrEmpty(playerName))
		{
			// Keeps the text before the last "||" only when that separator is not at the start,
			// e.g. "Ann||42" shows "Ann" while "||42" stays as is; this trimmed name is also what
			// OnDelete passes to the dialog.
			if (playerName.LastIndexOf("||") > 0)
			{
				PlayerName = playerName.Substring(0, playerName.LastIndexOf("||")); 
			}

			playerNameText.text = PlayerName;
		}

		m_FriendDeleteDialogGUI = _FriendDeleteDialogGUI;

		if (!string.IsNullOrEmpty(avatarUrl))
		{
			Singleton<InfoController>.Instance.SetPlayerTextureByURL(avatarUrl, friendRawImage);
		}

		offlineText.SetActive(false);
		roomText.gameObject.SetActive(false);

		// On TV builds the toggle and the delete button are hidden.
		if (UtilsBingo.IsTV()) {
			notificationsToggle.gameObject.SetActive (false);
			deleteButton.gameObject.SetActive (false);
		}
			
		// The toggle is set to the current follow state but is hidden right after, on every
		// platform.
		notificationsToggle.isOn = Singleton<PlayerController>.Instance.IsFriendFollowing (playerId);
		notificationsToggle.gameObject.SetActive (false);
	}

	public void InitBot (string botName, Texture catTexture) {
		IsBot = true;

		playerNameText.text = botName;
		friendRawImage.texture = catTexture;

		deleteButton.gameObject.SetActive (false);
		roomText.gameObject.SetActive (false);
		botLocationText.text =  LocalizationManager.GetTermTranslation ("room.onffline");
		botLocationText.gameObject.SetActive (true);
		notificationsToggle.gameObject.SetActive (false);
	}

	public void OnDelete() {
		m_FriendDeleteDialogGUI.Show(PlayerId, PlayerName, friendRawImage.texture);
		SoundController.Instance.Play_SoundClick();
	}

	public void SetLocation (bool isOnline, bool isInRoom, string room)
	{
		if (IsBot)
		{
			botLocationText.text =  LocalizationManager.GetTermTranslation ("room.onffline");
			botLocationText.gameObject.SetActive (true);
			return;
		}

		// Offline shows only the offline label; online shows the room label with the room name, or
		// the localized lobby term when not in a room.
		offlineText.SetActive(!isOnline);
		roomText.gameObject.SetActive(isOnline);
		
		if (isInRoom)
		{
			roomText.text = room;
		}
		else
		{
			roomText.text = LocalizationManager.GetTermTranslation("lobby");
		}
	}

	public void OnNotificationValueChange()
	{
		// Reads the toggle after it has changed, so the follow call and the analytics event match
		// its new value.
		if (notificationsToggle.isOn)
		{
			Singleton<PlayerController>.Instance.FollowFriend (PlayerId);
			BingoAnalytics.TrackEventFriendNotifiqueYes ();
		}
		else
		{
			Singleton<PlayerController>.Instance.UnfollowFriend (PlayerId);
			BingoAnalytics.TrackEventFriendNotifiqueNo ();
		}
	}
}
