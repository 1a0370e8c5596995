// The rules the games rest on: the cards' win checks and cells to call, the room's call
// validation and rewards, the jackpot, and the notifications of a level-up.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RulesTests
{
	static RoomController Room { get { return Singleton<RoomController>.Instance; } }

	public static IEnumerable<object[]> CardTypes()
	{
		// balls in the game, cells of the card's first and second line, numbers on a card
		yield return new object[] { BingoType.Bingo75, 75, new[] { 0, 1, 2, 3, 4 }, new[] { 5, 6, 7, 8, 9 }, 24 };
		yield return new object[] { BingoType.Bingo90, 90, new[] { 0, 3, 6, 9, 12, 15, 18, 21, 24 }, new[] { 1, 4, 7, 10, 13, 16, 19, 22, 25 }, 15 };
		yield return new object[] { BingoType.BingoFast60, 60, new[] { 0, 1, 2, 3 }, new[] { 4, 5, 6, 7 }, 16 };
	}

	static Card[] Factory(BingoType type, int ncards)
	{
		switch (type)
		{
			case BingoType.Bingo75: return Card75Factory.GenerateCardsNOrepitedNumbers(ncards);
			case BingoType.Bingo90: return Card90Factory.GenerateCardsNOrepitedNumbers(ncards);
			default: return CardFast60Factory.GenerateCardsNOrepitedNumbers(ncards);
		}
	}

	static List<int> Numbers(Card card, IEnumerable<int> cells)
	{
		return cells.Where(c => !card.isDisabled[c]).Select(c => card.numbers[c]).ToList();
	}

	[Theory]
	[MemberData(nameof(CardTypes))]
	public void CardsWinOnlyWithTheirLinesAndCountTheCellsStillToCall(BingoType type, int balls, int[] row0, int[] row1, int count)
	{
		UnityEngine.Random.InitState(3);
		Card[] cards = Factory(type, type == BingoType.Bingo90 ? 4 : 3);
		List<int> all = cards.SelectMany(c => Numbers(c, Enumerable.Range(0, c.numbers.Count))).ToList();
		Assert.Equal(cards.Length * count, all.Count);
		Assert.Equal(all.Count, all.Distinct().Count());
		Assert.All(all, n => Assert.InRange(n, 1, balls));

		Card card = cards[1];
		List<int> line = Numbers(card, row0);
		List<int> two = line.Concat(Numbers(card, row1)).ToList();
		List<int> full = Numbers(card, Enumerable.Range(0, card.numbers.Count));
		Assert.False(card.CheckFor(GameCallType.Line, line.Skip(1).ToList()));
		Assert.True(card.CheckFor(GameCallType.Line, line));
		Assert.False(card.CheckFor(GameCallType.DoubleLine, line));
		Assert.True(card.CheckFor(GameCallType.DoubleLine, two));
		Assert.False(card.CheckFor(GameCallType.Bingo, two));
		Assert.False(card.CheckFor(GameCallType.Bingo, full.Skip(1).ToList()));
		Assert.True(card.CheckFor(GameCallType.Bingo, full));
		Assert.Equal(count, card.Cells2Call(GameCallType.Bingo));

		// Daubing each called number as it comes, a card has nothing left to call exactly when
		// the called balls give it the prize (bots call on the one, the room checks the other).
		System.Random order = new System.Random(5);
		foreach (Card c in cards)
		{
			List<int> called = new List<int>();
			foreach (int ball in Enumerable.Range(1, balls).OrderBy(b => order.Next()))
			{
				called.Add(ball);
				c.daubNumber(ball);
				foreach (GameCallType prize in new[] { GameCallType.Line, GameCallType.DoubleLine, GameCallType.Bingo })
					Assert.True(c.CheckFor(prize, called) == (c.Cells2Call(prize) == 0), type + " " + prize + " after " + called.Count + " balls");
			}
			Assert.True(c.CheckFor(GameCallType.Bingo, called));
		}
	}

	[Fact]
	public void FiveOrSixCardsOf90ShareNoNumberAndEachColumnKeepsItsTens()
	{
		foreach (int ncards in new[] { 5, 6 })
			for (int seed = 0; seed < 20; seed++)
			{
				UnityEngine.Random.InitState(seed);
				Card[] cards = Card90Factory.GenerateCardsNOrepitedNumbers(ncards);
				List<int> all = cards.SelectMany(c => Numbers(c, Enumerable.Range(0, 27))).ToList();
				Assert.Equal(15 * ncards, all.Count);
				Assert.Equal(all.Count, all.Distinct().Count());
				// cell col*3+row: column 0 holds 1-9, column 8 80-90
				foreach (Card c in cards)
					for (int cell = 0; cell < 27; cell++)
						if (!c.isDisabled[cell])
							Assert.Equal(cell / 3, Math.Min(c.numbers[cell] / 10, 8));
			}
	}

	/// <summary>A player past the tutorial in room 0 with no bots, so that only the player's calls count.</summary>
	static Play AloneInRoom(Action<RoomProperties> config = null)
	{
		Play play = Play.AtMainMenu();
		play.SkipTutorial();
		RoomProperties room = Singleton<InfoController>.Instance.GameInfo.Rooms[0];
		room.maxBots = 0;
		if (config != null)
			config(room);
		play.EnterRoom(0);
		Assert.Single(Room.GetPlayersInRoom());
		return play;
	}

	/// <summary>Runs frames until the room plays for the prize and one of the player's cards has it.</summary>
	static int WaitForPrize(Play play, GameState toState, GameCallType prize)
	{
		int card = -1;
		play.WaitFor(() => Room.GetGameState() == toState
			&& (card = Array.FindIndex(Room.GetCards(), c => c.CheckFor(prize, Room.GetBallsCalled()))) >= 0, 400);
		return card;
	}

	static PlayerInRoom Me()
	{
		return Room.GetPlayersInRoom().Single(p => p.playerId == Play.Controller.GetPlayerId());
	}

	[Fact]
	public void TheRoomTakesOnlyAGoodCallInItsStateAndPaysItPerCardInPlay()
	{
		Play play = AloneInRoom();
		GameGUI gui = Play.Get<GameGUI>();
		string me = Play.Controller.GetPlayerId();
		play.Do("call GameGUI.SelectCards 1");
		Assert.Equal(2, Room.GetCards().Length);
		Assert.Equal(GameState.Waiting, Room.GetGameState());
		Assert.False(Room.CallLine(0));

		play.WaitFor(() => Room.GetGameState() == GameState.ToLine, 20);
		Assert.Empty(Room.GetBallsCalled());
		play.Do("call CardGUI[0].OnCall");
		Assert.False(Room.CallLine(1));
		Assert.Equal(GameState.ToLine, Room.GetGameState());
		Assert.Equal("", Room.GetGameWinners().line);
		Assert.Equal(0, Room.GetGameResult().coins);

		int card = WaitForPrize(play, GameState.ToLine, GameCallType.Line);
		Assert.False(Room.CallDoubleLine(card));
		Assert.False(Room.CallBingo(card));
		play.Do("call CardGUI[" + card + "].OnCall");
		Assert.Equal(GameState.Line, Room.GetGameState());
		Assert.Equal(me, Room.GetGameWinners().line);
		Assert.True(Room.GetCard(card).isLine);
		Assert.Equal(1, Me().lines);
		Assert.Equal(2 * (int)Room.GetRoomProperties().linepreward, Room.GetGameResult().coins);
		Assert.Equal("You called LINE!", gui.m_GameCallGUI.callText.text);

		// The line is gone: the same card calls it again in vain, and the balls go on for the double line.
		play.WaitFor(() => Room.GetGameState() == GameState.ToDoubleLine, 10);
		int balls = Room.GetBallsCalled().Count;
		Assert.False(Room.CallLine(card));
		Assert.Equal(1, Me().lines);
		Assert.Equal(2 * (int)Room.GetRoomProperties().linepreward, Room.GetGameResult().coins);
		play.WaitFor(() => Room.GetBallsCalled().Count > balls, 10);
	}

	/// <summary>The player calls every prize as soon as a card has it; returns the coins of the bingo call.</summary>
	static int PlayToBingo(Play play, out int jackpot)
	{
		play.Do("call GameGUI.SelectCards 1");
		play.Do("call CardGUI[" + WaitForPrize(play, GameState.ToLine, GameCallType.Line) + "].OnCall");
		play.Do("call CardGUI[" + WaitForPrize(play, GameState.ToDoubleLine, GameCallType.DoubleLine) + "].OnCall");
		int card = WaitForPrize(play, GameState.ToBingo, GameCallType.Bingo);
		int coins = Room.GetGameResult().coins;
		jackpot = Room.GetCoinsRewards()[GameCallType.Jackpot];
		play.Do("call CardGUI[" + card + "].OnCall");
		Assert.Equal(GameState.Bingo, Room.GetGameState());
		Assert.Equal(Play.Controller.GetPlayerId(), Room.GetGameWinners().bingo);
		int won = Room.GetGameResult().coins - coins;
		int total = Room.GetGameResult().coins;
		int before = Play.Controller.GetCoins();
		play.WaitFor(() => Room.GetGameState() == GameState.Waiting, 20);
		play.Do("call GameGUI.OnGameResultOK");
		Assert.Equal(before + total, Play.Controller.GetCoins());
		return won;
	}

	[Fact]
	public void ABingoWithinTheJackpotBallsWinsTheJackpotALaterOneDoesNot()
	{
		// Every ball is called, so a card always reaches its bingo; the first game's bingo comes
		// within the jackpot balls, the second's after them (a card holds more than 20 numbers).
		Play play = AloneInRoom(room => { room.callouts = 75; room.calloutsjackpot = 75; room.timeCallouts = 1; });
		int bingo = 2 * (int)Room.GetRoomProperties().bingopreward;
		int jackpot;
		int won = PlayToBingo(play, out jackpot);
		Assert.Equal(bingo + jackpot, won);
		Assert.True(jackpot > 500);
		Assert.Equal(Play.Controller.GetPlayerId(), Room.GetGameWinners().jackpot);
		Assert.Equal(1, Me().bingos);

		Room.GetRoomProperties().calloutsjackpot = 20;
		Assert.Equal(bingo, PlayToBingo(play, out jackpot));
		Assert.Equal(502, jackpot);
		Assert.Equal("", Room.GetGameWinners().jackpot);
		Assert.Equal(2, Me().bingos);
		Assert.Equal(502, Room.GetCoinsRewards()[GameCallType.Jackpot]);
	}

	[Fact]
	public void ALevelUpQueuesTheNewLevelThenEveryBotAndRoomOfThatLevel()
	{
		Play play = Play.AtMainMenu();
		play.EnterRoom(0);
		GameGUI.NotificationsGUI popups = Play.Get<GameGUI>().m_NotificationsGUI;
		GameInfo info = Singleton<InfoController>.Instance.GameInfo;
		int level = Play.Controller.GetLevel() + 1;
		int tickets = Play.Controller.GetTickets();
		Play.Controller.AddXP(Play.Controller.GetLevelXP() + 1, false);
		Assert.Equal(level, Play.Controller.GetLevel());

		play.Do("call GameGUI.ShowNextNotification");
		Assert.True(popups.newLevelPopup.activeSelf);
		Assert.Equal(level.ToString(), popups.newLeveText.text);
		play.Do("call GameGUI.OnNewLevelOK");
		Assert.Equal(tickets + Singleton<InfoController>.Instance.GetLevelReward(level), Play.Controller.GetTickets());
		foreach (Bot bot in info.Bots.Where(b => b.level == level))
		{
			Assert.True(popups.unlockedFriendPopup.activeSelf);
			Assert.Equal(bot.botName, popups.unlockedFriendNameText.text);
			play.Do("call GameGUI.OnNewFriendOK");
		}
		foreach (RoomProperties room in info.Rooms.Where(r => r.level == level))
		{
			Assert.True(popups.unlockedRoomPopup.activeSelf);
			Assert.Equal(Array.IndexOf(info.Rooms, room), popups.room);
			play.Do("call GameGUI.OnNewRoomClose");
		}
		Assert.False(popups.unlockedFriendPopup.activeSelf || popups.unlockedRoomPopup.activeSelf);
		Assert.False(Singleton<NotificationsController>.Instance.IsNotification());
		// The room takes in the bots of the new level, and shows the player's new level.
		Assert.Equal(info.Bots.Count(b => b.level <= level) + 1, Room.GetPlayersInRoom().Count);
		Assert.Equal(level, Singleton<InfoController>.Instance.GetPlayerLevel(Play.Controller.GetPlayerId()));
	}

	[Fact]
	public void ABotDaubsTheNewGamesBallsWhileTheLastGamesDaubsEndLate()
	{
		Play play = AloneInRoom();
		IBingoRoom room = Singleton<OfflineBingoRoom75>.Instance;
		PlayerBot bot = PlayerBot.NewBot(Singleton<InfoController>.Instance.GameInfo.Bots[0]);
		bot.InitBotAndBuy(room);
		play.Wait(4);
		int[] last = room.GetCards(bot.botId)[0].numbers.Where(n => n > 0).Take(4).ToArray();
		bot.OnBallCallOut(last);   // four daubs, each after a wait
		bot.OnGameState(GameState.Waiting, null);
		play.Wait(20);

		Card card = room.GetCards(bot.botId)[0];
		int first = card.numbers.First(n => n > 0 && !last.Contains(n));
		bot.OnBallCallOut(new[] { first });
		play.Wait(5);
		Assert.True(card.isDaub[card.numbers.IndexOf(first)]);
	}
}
