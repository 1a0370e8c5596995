/*
 * Callbacks each room receiver implements; GameInfoGUI and InfoRewardsGUI fill in only the ones
 * they need and leave the rest empty.
 */
using System.Collections.Generic;

/// <summary>
/// What RoomBroadcaster hands to each registered receiver.
/// </summary>
public interface IRoomReceiver
{
	void OnRoomProperties(RoomProperties _RoomProperties);
	void OnGameState(GameState gameState, string playerId);
	void OnBallCallOut(IList<int> numbers);
	void OnUpdateAllCards();
	void OnUpdateCard(int numcard);
	void OnGameInfo(CurrentGameInfo m_CurrentGameInfo);
	void OnGameChatMessage(ChatMessage message, string senderId);
	void OnRanking(Dictionary<string, int> ranking);
}
