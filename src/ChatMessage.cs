/*
 * Builds chat messages through static factories. Each factory sets a type, a user id and text.
 * Event messages such as joins, leaves, claims and private-chat requests carry empty text, a
 * sticker's number travels as text, and the "User" variants take the id from
 * PlayerController.Instance.
 */
using UnityEngine;

public class ChatMessage
{
	public ChatMessageType type;
	
	public string text;
    public string user;

    public static ChatMessage BuildPrivateChatRequest(string playerId)
    {
        return new ChatMessage { type = ChatMessageType.PrivateChatRequest, user = playerId, text = "" };
    }

    public static ChatMessage BuildPrivateChatResponse(string playerId, bool wannachat)
    {
        ChatMessage _msg = new ChatMessage();
        // The reply to a private-chat request is encoded in the type, OK or KO, rather than in the
        // text.
        if (wannachat) { _msg.type = ChatMessageType.PrivateChatResponseOK; }
        else { _msg.type = ChatMessageType.PrivateChatResponseKO; }
        _msg.user = playerId;
        _msg.text = "";
        return _msg;
    }

    public static ChatMessage BuildChatMessage(string playerId, string msg)
    {
        return new ChatMessage { type = ChatMessageType.Normal, user = playerId, text = msg };
    }

    public static ChatMessage BuildChatSticker(string playerId, int sticker)
    {
        // The sticker number is stored as its decimal string in text, so readers must parse it
        // back.
        return new ChatMessage { type = ChatMessageType.Sticker, user = playerId, text = sticker.ToString() };
    }

    public static ChatMessage BuildUserChatMessage(string msg)
    {
        // Sender is the local player as reported by PlayerController.Instance at call time.
        return new ChatMessage { type = ChatMessageType.Normal, user = PlayerController.Instance.GetPlayerId(), text = msg };
    }

    public static ChatMessage BuildUserChatSticker(int sticker)
    {
        return new ChatMessage { type = ChatMessageType.Sticker, user = PlayerController.Instance.GetPlayerId(), text = sticker.ToString() };
    }

    public static ChatMessage BuildPlayerJoinRoomChatMessage(string user)
    {
        return new ChatMessage { type = ChatMessageType.UserEnterRoom, user = user, text = "" };
    }

    public static ChatMessage BuildPlayerLeaveRoomChatMessage(string user)
    {
        return new ChatMessage { type = ChatMessageType.UserLeaveRoom, user = user, text = "" };
    }

    public static ChatMessage BuildLineChatMessage(string user)
    {
        return new ChatMessage { type = ChatMessageType.Line, user = user, text = "" };
    }

    public static ChatMessage BuildDoubleLineChatMessage(string user)
    {
        return new ChatMessage { type = ChatMessageType.DoubleLine, user = user, text = "" };
    }

    public static ChatMessage BuildBingoChatMessage(string user)
    {
        return new ChatMessage { type = ChatMessageType.Bingo, user = user, text = "" };
    }

    public static ChatMessage BuildPlayerLeavePrivateChatMessage(string user)
    {
        return new ChatMessage { type = ChatMessageType.UserLeavePrivateChat, user = user, text = "" };
    }
}
