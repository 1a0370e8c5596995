using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the bingo rooms: the cards by player, the players in the room and the card counts. It
/// runs the game itself, as PhotonManager's master client does online: a new game waits with a
/// countdown, then a ball is called every timeCallouts seconds while the line, the double line and
/// the bingo are played in turn, with a pause after each prize, and a new game follows the end.
/// The online rooms override what the network holds.
/// </summary>
public abstract class BingoRoom<T> : Singleton<T>, IBingoRoom where T : MonoBehaviour
{
	private const int SECONDS_TO_START = 15;
	private const float PAUSE_AFTER_PRIZE = 5f;
	private const float PAUSE_AFTER_LAST_BALL = 2f;
	// The end shows the round over, the winners and then the result (5 s), which the player collects
	// before the next game's cards are bought: buying starts a new game result.
	private const float PAUSE_AFTER_END = 10f;
	protected const int BASE_JACKPOT_CARDS = 500;
	// Ranking of a player whose cards are not counted yet.
	protected const int NO_RANKING = 99;

	protected RoomBroadcaster roomBroadcaster;
	protected RoomProperties roomProperties;

	protected Dictionary<string, Card[]> cards = new Dictionary<string, Card[]>();
	protected Dictionary<string, PlayerInRoom> playersInRoom = new Dictionary<string, PlayerInRoom>();
	protected int numPlayers;
	protected int numCards;
	protected int numCardsFromLastJackpot = BASE_JACKPOT_CARDS;
	protected GameState _GameState = GameState.Empty;

	private GameWinners gameWinners = new GameWinners();
	private List<int> ballsOnHype = new List<int>();
	private List<int> ballsCalled = new List<int>();
	private Dictionary<string, int> ranking = new Dictionary<string, int>();
	private int secondsLeft;
	private int ballsLeft;

	protected abstract int GetNumBalls();

	protected abstract Card[] NewCards(int ncards, bool noRepitNumbers, bool IsTutorial);

	public abstract string GetMatchId();

	public abstract void AddJackpot(int numcards);

	/// <summary>
	/// The room object outlives the scene, so a new visit first drops what the last one left.
	/// </summary>
	public virtual void InitRoom(RoomBroadcaster _RoomBroadcaster, RoomProperties _RoomProperties)
	{
		CancelInvoke();
		cards.Clear();
		playersInRoom.Clear();
		ranking.Clear();
		numPlayers = 0;
		numCards = 0;
		gameWinners = new GameWinners();
		_GameState = GameState.Empty;

		roomBroadcaster = _RoomBroadcaster;
		roomProperties = _RoomProperties;

		roomBroadcaster.BroadcastGameState(GameState.JoiningRoom, null);
		roomBroadcaster.BroadcastRoomProperties(_RoomProperties);
	}

	/// <summary>
	/// A player joins without cards and without a place in the ranking.
	/// </summary>
	public virtual void JoinRoom(string playerId, int level, int bingos, int doubles, int lines)
	{
		cards.Remove(playerId);
		ranking.Remove(playerId);
	}

	public virtual void NewLevel(int level)
	{
		InfoController.Instance.ChangePlayerLevel(PlayerController.Instance.GetPlayerId(), level);
	}

	/// <summary>
	/// When the local player leaves, the game's pending steps are dropped with it.
	/// </summary>
	public virtual void LeaveRoom(string playerId)
	{
		if (playersInRoom.Remove(playerId))
		{
			numPlayers--;
		}
		ranking.Remove(playerId);

		if (playerId.Equals(PlayerController.Instance.GetPlayerId()))
		{
			CancelInvoke();
		}
	}

	/// <summary>
	/// The cards get their initial chests and count for this game's prizes and for the jackpot.
	/// Only the local player's cards take the tutorial layout.
	/// </summary>
	public virtual void BuyCards(string playerId, int ncards, bool noRepitNumbers)
	{
		bool tutorial = PlayerController.Instance.Player.tutorial && playerId.Equals(PlayerController.Instance.GetPlayerId());
		Card[] _cards = NewCards(ncards, noRepitNumbers, tutorial);
		for (int i = 0; i < _cards.Length; ++i)
		{
			_cards[i].putInitialChests(roomProperties.pchests);
		}
		SetCards(playerId, _cards);

		numCards += _cards.Length;
		numCardsFromLastJackpot += _cards.Length;
		roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildPlayersCards(numPlayers, numCards));

		CheckAllCardsPlayerRanking(playerId);
	}

	public virtual bool HasCards(string playerId)
	{
		return cards.ContainsKey(playerId);
	}

	public virtual Card[] GetCards(string playerId)
	{
		if (!HasCards(playerId))
		{
			return null;
		}
		return cards[playerId];
	}

	public virtual void SetCards(string playerId, Card[] _cards)
	{
		cards[playerId] = _cards;
	}

	public virtual Card GetCard(string playerId, int numcard)
	{
		Card[] playerCards = GetCards(playerId);
		if (playerCards == null || numcard < 0 || numcard >= playerCards.Length)
		{
			return null;
		}
		return playerCards[numcard];
	}

	public virtual IList<int> GetBallsCalled()
	{
		return ballsCalled;
	}

	public virtual bool IsBallCalled(int ball)
	{
		return ballsCalled.Contains(ball);
	}

	public virtual void DaubCell(string playerId, int numcard, int cell)
	{
		GetCard(playerId, numcard).daubCell(cell);
		CheckAllCardsPlayerRanking(playerId);
	}

	public virtual void DaubNumber(string playerId, int numcard, int number)
	{
		GetCard(playerId, numcard).daubNumber(number);
		CheckAllCardsPlayerRanking(playerId);
	}

	/// <summary>
	/// A call is good only in the state that plays for its prize and with a card that has it; a
	/// false call changes nothing.
	/// </summary>
	public bool Call(GameCallType callType, string playerId, int numcard)
	{
		switch (callType)
		{
			case GameCallType.Line:
				return CallLine(playerId, numcard);
			case GameCallType.DoubleLine:
				return CallDoubleLine(playerId, numcard);
			case GameCallType.Bingo:
				return CallBingo(playerId, numcard);
			case GameCallType.InstantBingo:
				return CallInstantBingo(playerId, numcard);
		}
		// The jackpot comes with a bingo and is never called on its own.
		return false;
	}

	protected virtual bool CallLine(string playerId, int numcard)
	{
		Card card = GetCard(playerId, numcard);
		if (_GameState != GameState.ToLine || card == null || !card.CheckFor(GameCallType.Line, ballsCalled))
		{
			return false;
		}
		card.isLine = true;
		gameWinners.line = playerId;
		if (playersInRoom.ContainsKey(playerId))
		{
			playersInRoom[playerId].lines++;
		}
		roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildLineChatMessage(playerId), null);
		PrizeWon(GameState.Line, playerId, "ToDoubleLine");
		return true;
	}

	protected virtual bool CallDoubleLine(string playerId, int numcard)
	{
		Card card = GetCard(playerId, numcard);
		if (_GameState != GameState.ToDoubleLine || card == null || !card.CheckFor(GameCallType.DoubleLine, ballsCalled))
		{
			return false;
		}
		card.isDoubleLine = true;
		gameWinners.doubleline = playerId;
		if (playersInRoom.ContainsKey(playerId))
		{
			playersInRoom[playerId].doubles++;
		}
		roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildDoubleLineChatMessage(playerId), null);
		PrizeWon(GameState.DoubleLine, playerId, "ToBingo");
		return true;
	}

	protected virtual bool CallBingo(string playerId, int numcard)
	{
		Card card = GetCard(playerId, numcard);
		if (_GameState != GameState.ToBingo || card == null || !card.CheckFor(GameCallType.Bingo, ballsCalled))
		{
			return false;
		}
		WinBingo(card, playerId);
		return true;
	}

	/// <summary>
	/// An instant bingo is won by daubing a cell boosted with it, not by covering the card.
	/// </summary>
	protected virtual bool CallInstantBingo(string playerId, int numcard)
	{
		Card card = GetCard(playerId, numcard);
		if (_GameState != GameState.ToBingo || card == null)
		{
			return false;
		}
		for (int cell = 0; cell < card.isInstantBingo.Length; cell++)
		{
			if (card.isInstantBingo[cell] && card.isDaub[cell])
			{
				WinBingo(card, playerId);
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Each prize pays its reward per card in play, e.g. a line reward of 5 with 40 cards gives
	/// 200 coins; the jackpot pays per card bought since it was last won.
	/// </summary>
	public virtual int GetCoinsReward(GameCallType callType)
	{
		switch (callType)
		{
			case GameCallType.Line:
				return (int)roomProperties.linepreward * numCards;
			case GameCallType.DoubleLine:
				return (int)roomProperties.doublelinepreward * numCards;
			case GameCallType.Bingo:
			case GameCallType.InstantBingo:
				return (int)roomProperties.bingopreward * numCards;
			case GameCallType.Jackpot:
				return (int)roomProperties.jackpotreward * numCardsFromLastJackpot;
		}
		return 0;
	}

	public virtual GameWinners GetLastWinners()
	{
		return gameWinners;
	}

	public virtual GameState GetGameState()
	{
		return _GameState;
	}

	public virtual IList<PlayerInRoom> GetPlayersInRoom()
	{
		List<PlayerInRoom> players = new List<PlayerInRoom>(playersInRoom.Values);
		players.Sort();
		return players;
	}

	public virtual void SendChatMessage(string playerId, string reciverId, string msg)
	{
		roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildChatMessage(playerId, UtilsBingo.ModerateString(msg)), reciverId);
		BingoAnalytics.TrackMessageSent();
	}

	public virtual void SendChatSticker(string playerId, string reciverId, int sticker)
	{
		roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildChatSticker(playerId, sticker), reciverId);
		BingoAnalytics.TrackMessageSent();
	}

	/// <summary>
	/// The other players here are bots, which decline a private chat at once.
	/// </summary>
	public virtual void RequestPrivateChat(string playerId, string reciverId)
	{
		if (string.IsNullOrEmpty(reciverId)) return;
		roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildPrivateChatResponse(reciverId, false), reciverId);
	}

	public virtual void ResponsePrivateChat(string playerId, string reciverId, bool wannachat)
	{
		Debug.LogWarning("No private chat with " + reciverId + " to answer in this room");
	}

	public virtual void LeavePrivateChat(string playerId, string reciverId)
	{
		Debug.LogWarning("No private chat with " + reciverId + " to leave in this room");
	}

	public virtual void CheckCardPlayerRanking(string playerId, int numcard)
	{
		CheckAllCardsPlayerRanking(playerId);
	}

	/// <summary>
	/// The player's ranking is the fewest cells still to call on any of the player's cards.
	/// </summary>
	protected virtual void CheckAllCardsPlayerRanking(string playerId)
	{
		RankPlayer(playerId);
		roomBroadcaster.BroadcastRanking(ranking);
	}

	/// <summary>
	/// Cells still to call for the prize being played, or for the next one during a pause.
	/// </summary>
	protected int CheckCardRanking(Card card)
	{
		switch (GetGameState())
		{
			case GameState.Line:
			case GameState.ToDoubleLine:
				return card.Cells2Call(GameCallType.DoubleLine);
			case GameState.DoubleLine:
			case GameState.ToBingo:
			case GameState.Bingo:
				return card.Cells2Call(GameCallType.Bingo);
		}
		return card.Cells2Call(GameCallType.Line);
	}

	/// <summary>
	/// A new game: the counts and the balls start again, and a jackpot won in the last game starts
	/// again from its base count. The countdown runs in WaitToStartLoop.
	/// </summary>
	protected virtual void StartNewGame()
	{
		if (!string.IsNullOrEmpty(gameWinners.jackpot))
		{
			numCardsFromLastJackpot = BASE_JACKPOT_CARDS;
		}
		numCards = 0;
		cards.Clear();
		ranking.Clear();
		secondsLeft = SECONDS_TO_START;
		ballsLeft = roomProperties.callouts;
		ballsOnHype.Clear();
		for (int ball = 1; ball <= GetNumBalls(); ball++)
		{
			ballsOnHype.Add(ball);
		}
		ballsCalled.Clear();

		_GameState = GameState.Waiting;
		roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildPlayersCards(numPlayers, numCards));
		roomBroadcaster.BroadcastGameState(_GameState, null);
	}

	/// <summary>
	/// Ticks once a second while Waiting: broadcasts the seconds left down to 0, then plays for the
	/// line. It stops itself in any other state.
	/// </summary>
	protected void WaitToStartLoop()
	{
		if (_GameState != GameState.Waiting)
		{
			CancelInvoke("WaitToStartLoop");
			return;
		}
		secondsLeft--;
		if (secondsLeft >= 0)
		{
			roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildSecondsLeft(secondsLeft));
		}
		else
		{
			CancelInvoke("WaitToStartLoop");
			gameWinners = new GameWinners();
			PlayFor(GameState.ToLine);
		}
	}

	/// <summary>
	/// Calls the next ball with the balls left, or the balls left for the jackpot while a bingo
	/// still wins it. Once the callouts are spent the game ends.
	/// </summary>
	protected void BallsCallOutLoop()
	{
		if (ballsLeft == 0 || ballsOnHype.Count == 0)
		{
			CancelInvoke("BallsCallOutLoop");
			Invoke("EndGame", PAUSE_AFTER_LAST_BALL);
			return;
		}
		ballsLeft--;
		int ball = ballsOnHype[Random.Range(0, ballsOnHype.Count)];
		ballsOnHype.Remove(ball);
		ballsCalled.Add(ball);

		roomBroadcaster.BroadcastBallCallOut(ballsCalled.ToArray());
		if (IsJackpot())
		{
			roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildBallsLeftJackpot(roomProperties.calloutsjackpot - ballsCalled.Count));
		}
		else
		{
			roomBroadcaster.BroadcastGameInfo(CurrentGameInfo.BuildBallsLeft(ballsLeft));
		}
	}

	private void ToDoubleLine()
	{
		PlayFor(GameState.ToDoubleLine);
	}

	private void ToBingo()
	{
		PlayFor(GameState.ToBingo);
	}

	private void EndGame()
	{
		CancelInvoke("ToDoubleLine");
		CancelInvoke("ToBingo");
		CancelInvoke("EndGame");
		CancelInvoke("BallsCallOutLoop");

		_GameState = GameState.EndGame;
		roomBroadcaster.BroadcastGameState(_GameState, null);
		Invoke("StartNewGame", PAUSE_AFTER_END);
	}

	/// <summary>
	/// Balls are called for the prize, and every player's ranking is counted for it.
	/// </summary>
	private void PlayFor(GameState toState)
	{
		_GameState = toState;
		InvokeRepeating("BallsCallOutLoop", roomProperties.timeCallouts, roomProperties.timeCallouts);
		foreach (string playerId in cards.Keys)
		{
			RankPlayer(playerId);
		}
		roomBroadcaster.BroadcastRanking(ranking);
		roomBroadcaster.BroadcastGameState(_GameState, null);
	}

	/// <summary>
	/// The balls stop while the prize is shown, and the game goes on with nextStep after a pause.
	/// </summary>
	private void PrizeWon(GameState prizeState, string playerId, string nextStep)
	{
		CancelInvoke("BallsCallOutLoop");
		_GameState = prizeState;
		roomBroadcaster.BroadcastGameState(_GameState, playerId);
		Invoke(nextStep, PAUSE_AFTER_PRIZE);
	}

	private void WinBingo(Card card, string playerId)
	{
		card.isBingo = true;
		if (IsJackpot())
		{
			gameWinners.jackpot = playerId;
		}
		gameWinners.bingo = playerId;
		if (playersInRoom.ContainsKey(playerId))
		{
			playersInRoom[playerId].bingos++;
		}
		roomBroadcaster.BroadcastGameChatMessage(ChatMessage.BuildBingoChatMessage(playerId), null);
		PrizeWon(GameState.Bingo, playerId, "EndGame");
	}

	private void RankPlayer(string playerId)
	{
		Card[] playerCards = GetCards(playerId);
		if (playerCards == null)
		{
			return;
		}
		int best = NO_RANKING;
		foreach (Card card in playerCards)
		{
			best = Mathf.Min(best, CheckCardRanking(card));
		}
		ranking[playerId] = best;
	}

	private bool IsJackpot()
	{
		return ballsCalled.Count <= roomProperties.calloutsjackpot;
	}
}
