/*
 * Shows the coins paid for line, double line, bingo and jackpot. The values are read from
 * RoomController each time the game enters Waiting or ToLine, and each time a players-and-cards
 * update arrives.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The coins each prize pays, which follow the cards in play.
/// </summary>
public class InfoRewardsGUI : MonoBehaviour, IRoomReceiver
{
	public Text lineRewardText;
	public Text doubleLineRewardText;
	public Text bingoRewardText;
	public Text jackpotRewardText;

	public void OnRoomProperties(RoomProperties _RoomProperties) { }

	public void OnGameState(GameState gameState, string playerId)
	{
		if (gameState == GameState.Waiting || gameState == GameState.ToLine) {
			UpdateRewards ();
		}
	}

	public void OnBallCallOut(IList<int> numbers) { }

	public void OnUpdateAllCards() { }

	public void OnUpdateCard(int numcard) { }

	public void OnGameInfo(CurrentGameInfo m_CurrentGameInfo)
	{
		if (m_CurrentGameInfo.type == CurrentGameInfoType.PlayersCards) {
			UpdateRewards ();
		}
	}

	public void OnGameChatMessage(ChatMessage message, string senderId) { }

	public void OnRanking(Dictionary<string, int> ranking) { }

	void UpdateRewards()
	{
		// The dictionary must hold all four call types, since a missing key makes the indexer
		// throw KeyNotFoundException.
		Dictionary<GameCallType, int> coinsRewards = Singleton<RoomController>.Instance.GetCoinsRewards ();
		lineRewardText.text = coinsRewards[GameCallType.Line].ToString ();
		doubleLineRewardText.text = coinsRewards[GameCallType.DoubleLine].ToString ();
		bingoRewardText.text = coinsRewards[GameCallType.Bingo].ToString ();
		jackpotRewardText.text = coinsRewards[GameCallType.Jackpot].ToString ();
	}
}
