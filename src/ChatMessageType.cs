/// <summary>
/// Kinds of chat entry: messages, stickers, private chat, room visits and prizes.
/// </summary>
public enum ChatMessageType
{
	Normal,
	Sticker,
	PrivateChatRequest,
	PrivateChatResponseOK,
	PrivateChatResponseKO,
	UserLeavePrivateChat,
	UserEnterRoom,
	UserLeaveRoom,
	Line,
	DoubleLine,
	Bingo
}
