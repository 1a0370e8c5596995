/*
 * Set up once with InitRoom, which hands the room its broadcaster and properties. Players then
 * join, buy cards, daub cells or numbers against the called balls and claim prizes with Call.
 */
using System.Collections.Generic;

/// <summary>
/// A bingo room as RoomController and the bots use it; players are named by their id.
/// </summary>
public interface IBingoRoom
{
	void InitRoom(RoomBroadcaster _RoomBroadcaster, RoomProperties _RoomProperties);
	/// <summary>
	/// Joining passes the player's level and its bingo, double and line counts.
	/// </summary>
	void JoinRoom(string playerId, int level, int bingos, int doubles, int lines);
	void NewLevel(int level);
	void LeaveRoom(string playerId);

	void BuyCards(string playerId, int ncards, bool noRepitNumbers);
	bool HasCards(string playerId);
	Card[] GetCards(string playerId);
	Card GetCard(string playerId, int numcard);

	IList<int> GetBallsCalled();
	bool IsBallCalled(int ball);
	void DaubCell(string playerId, int numcard, int cell);
	void DaubNumber(string playerId, int numcard, int number);
	void CheckCardPlayerRanking(string playerId, int numcard);

	/// <summary>
	/// Takes a card number, so each claim is tied to one card of the player, and returns a bool.
	/// </summary>
	bool Call(GameCallType callType, string playerId, int numcard);
	int GetCoinsReward(GameCallType callType);
	GameWinners GetLastWinners();
	GameState GetGameState();
	IList<PlayerInRoom> GetPlayersInRoom();
	string GetMatchId();
	void AddJackpot(int numcards);

	void SendChatMessage(string playerId, string reciverId, string msg);
	void SendChatSticker(string playerId, string reciverId, int sticker);
	void RequestPrivateChat(string playerId, string reciverId);
	void ResponsePrivateChat(string playerId, string reciverId, bool wannachat);
	void LeavePrivateChat(string playerId, string reciverId);
}
