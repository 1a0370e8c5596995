/*
 * Shows the latest called balls: OnBallCallOut puts the i-th newest number in balls[i] and hides
 * slots that have none, and OnGameState hides every slot between games. Each ball is drawn with
 * the game type stored by OnRoomProperties.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The last balls called, newest first in balls[0].
/// </summary>
public class BingoBallsSlider : MonoBehaviour, IRoomReceiver
{
	public BingoBall[] balls;

	private BingoType m_BingoType;

	public void OnRoomProperties(RoomProperties _RoomProperties)
	{
		m_BingoType = _RoomProperties.type;
	}

	public void OnGameState(GameState gameState, string playerId)
	{
		if (gameState == GameState.Waiting || gameState == GameState.WaitingNextGame) {
			for (int i = 0; i < balls.Length; i++) {
				balls[i].gameObject.SetActive (false);
			}
		}
	}

	public void OnBallCallOut(IList<int> numbers)
	{
		for (int i = 0; i < balls.Length; i++) {
			// n counts back from the newest; with 10 balls called, slot 2 shows numbers[7] and
			// passes 8 as its position.
			int n = numbers.Count - 1 - i;
			balls[i].gameObject.SetActive (n >= 0);
			if (n >= 0) {
				balls[i].SetNumber (numbers[n], m_BingoType, n + 1);
			}
		}
	}

	public void OnUpdateAllCards() { }

	public void OnUpdateCard(int numcard) { }

	public void OnGameInfo(CurrentGameInfo m_CurrentGameInfo) { }

	public void OnGameChatMessage(ChatMessage message, string senderId) { }

	public void OnRanking(Dictionary<string, int> ranking) { }
}
