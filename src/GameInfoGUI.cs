using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The game's figures: players and cards, seconds to start, balls left and, while the jackpot can
/// still be won, the balls left for it.
/// </summary>
public class GameInfoGUI : MonoBehaviour, IRoomReceiver
{
	public Text numPlayersText;
	public Text numCardsText;
	public Text secondsLeftText;
	public Text ballsLeftText;
	public GameObject jackpotPanel;
	public Text ballsLeftJackpotText;

	private RoomProperties m_RoomProperties;

	public void OnRoomProperties(RoomProperties _RoomProperties)
	{
		m_RoomProperties = _RoomProperties;
	}

	public void OnGameState(GameState gameState, string playerId)
	{
		// A new game starts with every ball left and the jackpot open again.
		if (gameState == GameState.Waiting || gameState == GameState.WaitingNextGame) {
			ballsLeftText.text = m_RoomProperties.callouts.ToString ();
			ballsLeftJackpotText.text = m_RoomProperties.calloutsjackpot.ToString ();
			jackpotPanel.SetActive (true);
		}
	}

	public void OnBallCallOut(IList<int> numbers) { }

	public void OnUpdateAllCards() { }

	public void OnUpdateCard(int numcard) { }

	public void OnGameInfo(CurrentGameInfo m_CurrentGameInfo)
	{
		switch (m_CurrentGameInfo.type) {
		case CurrentGameInfoType.PlayersCards:
			numPlayersText.text = m_CurrentGameInfo.numPlayers.ToString ();
			numCardsText.text = m_CurrentGameInfo.numCards.ToString ();
			break;
		case CurrentGameInfoType.SecondsLeft:
			secondsLeftText.text = m_CurrentGameInfo.num.ToString ();
			break;
		case CurrentGameInfoType.BallsLeft:
			ballsLeftText.text = m_CurrentGameInfo.num.ToString ();
			jackpotPanel.SetActive (false);
			break;
		case CurrentGameInfoType.BallsLeftJackpot:
			ballsLeftJackpotText.text = m_CurrentGameInfo.num.ToString ();
			jackpotPanel.SetActive (true);
			break;
		}
	}

	public void OnGameChatMessage(ChatMessage message, string senderId) { }

	public void OnRanking(Dictionary<string, int> ranking) { }
}
