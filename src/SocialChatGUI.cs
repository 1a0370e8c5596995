/*
 * Keeps the last messages in m_Messages with the senderId of each in m_Partners at the same index,
 * both capped at the number of text lines, and redraws every line on each new message. The line
 * buttons pass a line index that is read back into m_Messages to befriend, report, ask for or
 * answer a private chat with that line's user. m_PrivatePartner holds the open private chat:
 * accepting a request or receiving a response OK sets it, and leaving or that partner's leave
 * message clears it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// The room's chat: the last messages, newest at the end of messageTexts, and the player's own
/// messages and stickers. A private message (senderId set) is shown after "@" and the other
/// player's name. A line's player can be added as a friend, reported or asked to a private chat;
/// while one is open the player's messages and stickers go to that player only.
/// </summary>
public class SocialChatGUI : MonoBehaviour, IRoomReceiver
{
	public Text[] messageTexts;
	public RawImage[] stickerImages;
	public InputField messageInputField;
	public GameObject stickersPanel;
	public Text privateChatText;

	/// <summary>
	/// m_Partners[i] is the senderId that came with m_Messages[i]; both lists grow and trim
	/// together so one index reads both.
	/// </summary>
	private List<ChatMessage> m_Messages = new List<ChatMessage>();
	private List<string> m_Partners = new List<string>();
	private string m_PrivatePartner;

	public void OnRoomProperties(RoomProperties _RoomProperties) { }

	public void OnGameState(GameState gameState, string playerId) { }

	public void OnBallCallOut(IList<int> numbers) { }

	public void OnUpdateAllCards() { }

	public void OnUpdateCard(int numcard) { }

	public void OnGameInfo(CurrentGameInfo m_CurrentGameInfo) { }

	public void OnGameChatMessage(ChatMessage message, string senderId)
	{
		// A response OK makes its user the partner; a leave message ends the chat only when it
		// comes from the current partner, so a leave from anyone else keeps it open.
		if (message.type == ChatMessageType.PrivateChatResponseOK) {
			SetPrivatePartner (message.user);
		} else if (message.type == ChatMessageType.UserLeavePrivateChat && message.user == m_PrivatePartner) {
			SetPrivatePartner (null);
		}

		m_Messages.Add (message);
		m_Partners.Add (senderId);
		if (m_Messages.Count > messageTexts.Length) {
			m_Messages.RemoveAt (0);
			m_Partners.RemoveAt (0);
		}

		for (int i = 0; i < messageTexts.Length; i++) {
			messageTexts[i].gameObject.SetActive (i < m_Messages.Count);
			// Sticker images show only on lines holding a sticker; the message text picks the
			// texture under Resources/Stickers.
			stickerImages[i].gameObject.SetActive (i < m_Messages.Count && m_Messages[i].type == ChatMessageType.Sticker);
			if (i < m_Messages.Count) {
				messageTexts[i].text = MessageText (m_Messages[i], m_Partners[i]);
				if (m_Messages[i].type == ChatMessageType.Sticker) {
					stickerImages[i].texture = Resources.Load<Texture> ("Stickers/sticker" + m_Messages[i].text);
				}
			}
		}
	}

	public void OnRanking(Dictionary<string, int> ranking) { }

	/// <summary>
	/// The typed message goes to the room, which moderates it.
	/// </summary>
	public void OnSendMessage()
	{
		string msg = messageInputField.text;
		// Blank input or a chat-banned player sends nothing, and the typed text stays in the
		// field.
		if (msg.Trim ().Length == 0 || Singleton<PlayerController>.Instance.Player.chatBanned) {
			return;
		}

		if (m_PrivatePartner != null) {
			Singleton<RoomController>.Instance.SendPrivateChatMessage (m_PrivatePartner, msg);
		} else {
			Singleton<RoomController>.Instance.SendChatMessage (msg);
		}
		messageInputField.text = "";
	}

	public void OnOpenStickers()
	{
		stickersPanel.SetActive (!stickersPanel.activeSelf);
		SoundController.Instance.Play_SoundClick ();
	}

	public void OnSendSticker(int sticker)
	{
		// The panel closes even for a banned player, who sends nothing.
		stickersPanel.SetActive (false);
		if (Singleton<PlayerController>.Instance.Player.chatBanned) {
			return;
		}
		if (m_PrivatePartner != null) {
			Singleton<RoomController>.Instance.SendPrivateChatSticker (m_PrivatePartner, sticker);
		} else {
			Singleton<RoomController>.Instance.SendChatSticker (sticker);
		}
	}

	public void OnRequestPrivateChat(int line)
	{
		// The line must be within m_Messages; on the player's own line no request is sent but the
		// click still sounds.
		string playerId = m_Messages[line].user;
		if (playerId != Singleton<PlayerController>.Instance.GetPlayerId ()) {
			Singleton<RoomController>.Instance.RequestPrivateChat (playerId);
		}
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// The request line's buttons: accept or decline the private chat request shown on that line.
	/// </summary>
	public void OnAcceptPrivateChat(int line)
	{
		AnswerPrivateChat (line, true);
	}

	public void OnDeclinePrivateChat(int line)
	{
		AnswerPrivateChat (line, false);
	}

	void AnswerPrivateChat(int line, bool wannachat)
	{
		// Only a request line can be answered; any other line returns without even the click
		// sound.
		if (m_Messages[line].type != ChatMessageType.PrivateChatRequest) {
			return;
		}
		Singleton<RoomController>.Instance.ResponsePrivateChat (m_Messages[line].user, wannachat);
		// Declining sends the answer but keeps any current partner.
		if (wannachat) {
			SetPrivatePartner (m_Messages[line].user);
		}
		SoundController.Instance.Play_SoundClick ();
	}

	public void OnLeavePrivateChat()
	{
		if (m_PrivatePartner != null) {
			Singleton<RoomController>.Instance.LeavePrivateChat (m_PrivatePartner);
			SetPrivatePartner (null);
		}
		SoundController.Instance.Play_SoundClick ();
	}

	void SetPrivatePartner(string playerId)
	{
		m_PrivatePartner = playerId;
		privateChatText.gameObject.SetActive (playerId != null);
		privateChatText.text = playerId != null ? "@" + Singleton<InfoController>.Instance.GetPlayerName (playerId) : "";
	}

	public void OnAddFriend(int line)
	{
		string playerId = m_Messages[line].user;
		// A player already a friend is not added again.
		if (!BackendController.IsFriend (playerId)) {
			BackendController.AddFriend (playerId, null);
		}
		SoundController.Instance.Play_SoundClick ();
	}

	public void OnReportPlayer(int line)
	{
		FindObjectOfType<GameGUI> ().OpenReportPlayer (m_Messages[line].user);
	}

	string MessageText(ChatMessage message, string partnerId)
	{
		string text = Singleton<InfoController>.Instance.GetPlayerName (message.user);
		// A sender id marks a private message: a Normal "hi" from A with partner B reads "@B A:
		// hi".
		if (!string.IsNullOrEmpty (partnerId)) {
			text = "@" + Singleton<InfoController>.Instance.GetPlayerName (partnerId) + " " + text;
		}

		switch (message.type) {
		case ChatMessageType.Normal:
			return text + ": " + message.text;
		case ChatMessageType.Sticker:
			// The sticker's image fills the rest of the line.
			return text + ":";
		case ChatMessageType.UserEnterRoom:
			return text + LocalizationManager.GetTermTranslation ("chat.user.enter");
		case ChatMessageType.UserLeaveRoom:
			return text + LocalizationManager.GetTermTranslation ("chat.user.leave");
		case ChatMessageType.Line:
			return text + LocalizationManager.GetTermTranslation ("player.calls.line");
		case ChatMessageType.DoubleLine:
			return text + LocalizationManager.GetTermTranslation ("player.calls.doubleline");
		case ChatMessageType.Bingo:
			return text + LocalizationManager.GetTermTranslation ("player.calls.bingo");
		case ChatMessageType.PrivateChatRequest:
			return text + LocalizationManager.GetTermTranslation ("chat.private.request");
		case ChatMessageType.PrivateChatResponseOK:
			return text + LocalizationManager.GetTermTranslation ("chat.private.ok");
		case ChatMessageType.PrivateChatResponseKO:
			return text + LocalizationManager.GetTermTranslation ("chat.private.ko");
		case ChatMessageType.UserLeavePrivateChat:
			return text + LocalizationManager.GetTermTranslation ("chat.private.leave");
		}
		// Any type without a case shows only the name part.
		return text;
	}
}
