/*
 * Fills the ranking rows from RoomController's players, sorted, with the cells-to-call counts kept
 * from the last ranking message. A new ranking replaces the kept counts, a waiting state clears
 * them, and a players-and-cards update redraws with the counts already held.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// The players in the room, in PlayerInRoom order, with the cells each still has to call for the
/// current prize.
/// </summary>
public class RankingGUI : MonoBehaviour, IRoomReceiver
{
	public GameObject[] rows;
	public RawImage[] playerImages;
	public Text[] playerNameTexts;
	public Text[] cells2CallTexts;

	private Dictionary<string, int> m_Ranking = new Dictionary<string, int>();

	public void OnRoomProperties(RoomProperties _RoomProperties) { }

	public void OnGameState(GameState gameState, string playerId)
	{
		if (gameState == GameState.Waiting || gameState == GameState.WaitingNextGame) {
			m_Ranking.Clear ();
			UpdateRanking ();
		}
	}

	public void OnBallCallOut(IList<int> numbers) { }

	public void OnUpdateAllCards() { }

	public void OnUpdateCard(int numcard) { }

	public void OnGameInfo(CurrentGameInfo m_CurrentGameInfo)
	{
		if (m_CurrentGameInfo.type == CurrentGameInfoType.PlayersCards) {
			UpdateRanking ();
		}
	}

	public void OnGameChatMessage(ChatMessage message, string senderId) { }

	public void OnRanking(Dictionary<string, int> ranking)
	{
		// Copied, so later changes to the caller's dictionary don't change what is shown.
		m_Ranking = new Dictionary<string, int> (ranking);
		UpdateRanking ();
	}

	/// <summary>
	/// 99 is the rooms' value for a player without cards, shown as "-".
	/// </summary>
	void UpdateRanking()
	{
		// Sorted on a copy, so RoomController's list keeps its order.
		List<PlayerInRoom> players = new List<PlayerInRoom> (Singleton<RoomController>.Instance.GetPlayersInRoom ());
		players.Sort ();

		for (int i = 0; i < rows.Length; i++) {
			// Rows past the player count are hidden, and players past the last row are not shown.
			rows[i].SetActive (i < players.Count);
			if (i < players.Count) {
				string playerId = players[i].playerId;
				playerImages[i].texture = Singleton<InfoController>.Instance.GetPlayerSprite (playerId);
				playerNameTexts[i].text = Singleton<InfoController>.Instance.GetPlayerName (playerId);
				// A missing count, or one of 99 and above, shows "-"; e.g. 3 shows "3".
				cells2CallTexts[i].text = (m_Ranking.ContainsKey (playerId) && m_Ranking[playerId] < 99) ? m_Ranking[playerId].ToString () : "-";
			}
		}
	}
}
