using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// One card of the room: its numbers, the called ones, the daubed ones and the boosted cells.
/// Every cell array is indexed like Card.numbers, so its length is the card's cell count.
/// </summary>
public class CardGUI : MonoBehaviour
{
	public Text[] numberTexts;
	public GameObject[] calledMarks;
	public GameObject[] daubMarks;
	public GameObject[] freeMarks;

	public GameObject[] xpMarks;
	public GameObject[] coinsMarks;
	public GameObject[] ticketsMarks;
	public GameObject[] chestsMarks;
	public GameObject[] energyMarks;
	public GameObject[] keysMarks;
	public GameObject[] instantBingoMarks;
	public Text[] boostTexts;

	public Text cardNumberText;
	public Text ticketsText;
	public Text cells2CallText;
	public Button callButton;

	private Card m_Card;
	private int m_NumCard;
	private GameCallType m_CallType = GameCallType.Line;
	private GameGUI m_GameGUI;

	public void InitCard(Card card, BingoType bingoType, int numCards, int tickets, IList<int> ballsCalled, GameState gameState)
	{
		m_Card = card;
		// The card's number is its place among the player's cards, which RewardDaub and the calls need.
		m_NumCard = Array.IndexOf (Singleton<RoomController>.Instance.GetCards (), card);
		m_GameGUI = FindObjectOfType<GameGUI> ();

		cardNumberText.text = (m_NumCard + 1) + "/" + numCards;
		ticketsText.text = tickets.ToString ();

		if (gameState == GameState.ToDoubleLine || gameState == GameState.DoubleLine) {
			m_CallType = GameCallType.DoubleLine;
		} else if (gameState == GameState.ToBingo || gameState == GameState.Bingo) {
			m_CallType = GameCallType.Bingo;
		} else {
			m_CallType = GameCallType.Line;
		}

		for (int i = 0; i < numberTexts.Length; i++) {
			calledMarks[i].SetActive (false);
		}
		for (int i = 0; i < ballsCalled.Count; i++) {
			NewBallCall (ballsCalled[i]);
		}

		OnUpdateAllCards ();
	}

	/// <summary>
	/// A called number that is on the card and not daubed yet is shown as ready to daub.
	/// </summary>
	public void NewBallCall(int number)
	{
		if (m_Card == null || !m_Card.hasNumber (number)) {
			return;
		}
		int cell = m_Card.numbers.IndexOf (number);
		calledMarks[cell].SetActive (!m_Card.isDaub[cell] && !m_Card.isDisabled[cell]);
	}

	public void OnUpdateAllCards()
	{
		if (m_Card == null) {
			return;
		}

		for (int i = 0; i < numberTexts.Length; i++) {
			UpdateCell (i);
		}
		UpdateCells2Call ();
	}

	public void OnUpdateCard(int numcard)
	{
		OnUpdateAllCards ();
	}

	public void OnNoMoreLines()
	{
		if (m_CallType == GameCallType.Line) {
			m_CallType = GameCallType.DoubleLine;
		}
		UpdateCells2Call ();
	}

	public void OnNoMoreDoubleLines()
	{
		m_CallType = GameCallType.Bingo;
		UpdateCells2Call ();
	}

	public GameObject GetSelectableCallButton()
	{
		return callButton.gameObject;
	}

	/// <summary>
	/// Daubs a cell; only a called number is daubed, anything else is refused by RoomController.
	/// </summary>
	public void OnCellClick(int cell)
	{
		if (m_Card == null || m_Card.isDaub[cell] || m_Card.isDisabled[cell]) {
			return;
		}

		bool instantBingo = Singleton<RoomController>.Instance.RewardDaub (m_NumCard, cell);

		if (!m_Card.isDaub[cell]) {
			return;
		}

		SoundController.Instance.Play_Daub ();
		UpdateCell (cell);
		UpdateCells2Call ();

		if (instantBingo) {
			SoundController.Instance.Play_Bingo ();
		}

		m_GameGUI.CellMarked ();
	}

	/// <summary>
	/// Calls the prize the room is playing for with this card. A false call wins nothing and plays
	/// the bad call sound.
	/// </summary>
	public void OnCall()
	{
		RoomProperties roomProperties = Singleton<RoomController>.Instance.GetRoomProperties ();
		string matchId = Singleton<RoomController>.Instance.GetMatchId ();
		bool tutorial = Singleton<PlayerController>.Instance.Player.tutorial;

		switch (Singleton<RoomController>.Instance.GetGameState ()) {
		case GameState.ToLine:
			if (Singleton<RoomController>.Instance.CallLine (m_NumCard)) {
				SoundController.Instance.Play_Line ();
				BingoAnalytics.TrackEventMatchLine (roomProperties.roomName, roomProperties.type.ToString (), matchId, tutorial);
				return;
			}
			break;
		case GameState.ToDoubleLine:
			if (Singleton<RoomController>.Instance.CallDoubleLine (m_NumCard)) {
				SoundController.Instance.Play_DoubleLine ();
				BingoAnalytics.TrackEventMatchDoubleLine (roomProperties.roomName, roomProperties.type.ToString (), matchId, tutorial);
				return;
			}
			break;
		case GameState.ToBingo:
			if (Singleton<RoomController>.Instance.CallBingo (m_NumCard)) {
				SoundController.Instance.Play_Bingo ();
				BingoAnalytics.TrackEventMatchBingo (roomProperties.roomName, roomProperties.type.ToString (), matchId, tutorial);
				return;
			}
			break;
		}

		SoundController.Instance.Play_BadCall ();
	}

	void UpdateCell(int cell)
	{
		bool disabled = m_Card.isDisabled[cell];
		bool daubed = m_Card.isDaub[cell];

		numberTexts[cell].text = (disabled || m_Card.numbers[cell] == 0) ? "" : m_Card.numbers[cell].ToString ();
		freeMarks[cell].SetActive (disabled);
		daubMarks[cell].SetActive (daubed && !disabled);
		if (daubed || disabled) {
			calledMarks[cell].SetActive (false);
		}

		xpMarks[cell].SetActive (m_Card.isXpstars[cell]);
		coinsMarks[cell].SetActive (m_Card.isCoins[cell]);
		ticketsMarks[cell].SetActive (m_Card.isTickets[cell]);
		chestsMarks[cell].SetActive (m_Card.isChests[cell]);
		energyMarks[cell].SetActive (m_Card.isEnergy[cell]);
		keysMarks[cell].SetActive (m_Card.isKey[cell]);
		instantBingoMarks[cell].SetActive (m_Card.isInstantBingo[cell]);

		bool boosted = m_Card.isXpstars[cell] || m_Card.isCoins[cell] || m_Card.isTickets[cell] || m_Card.isChests[cell] || m_Card.isEnergy[cell] || m_Card.isKey[cell];
		boostTexts[cell].text = boosted ? m_Card.boostNumbers[cell].ToString () : "";
	}

	void UpdateCells2Call()
	{
		if (m_Card != null) {
			cells2CallText.text = m_Card.Cells2Call (m_CallType).ToString ();
		}
	}
}
