/*
 * Drives whole online sessions through Play. OnlinePlayer builds a player who enters rooms by menu
 * commands. PlayUntil runs frames and has DaubAndCall daub each newly called number and make a
 * call once a card has the current prize. Assertions read live state from the RoomController
 * singleton, PhotonNetwork and the screens found by Play.Get. Private games go through
 * PrivateGame, the operator tests start the Admin scene instead of a player, and each WaitFor
 * limit fails the test if the state is not reached in that many game seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Online rooms through Photon (the in-process server stand-in), private rooms and the operator screen.
public class OnlineTests
{
	/// <summary>
	/// A property rather than a field, so every access reads
	/// Singleton&lt;RoomController&gt;.Instance as it is at that moment.
	/// </summary>
	static RoomController Room { get { return Singleton<RoomController>.Instance; } }

	[Fact]
	public void OnlineGameIsPlayedThroughPhotonAndWonByThePlayer()
	{
		Play p = OnlinePlayer(4);
		p.EnterRoom(3);
		p.WaitFor(() => Room.GetGameState() == GameState.Waiting, 10);
		Assert.Equal("room75b", PhotonNetwork.room.name);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(Play.Controller.GetPlayerId(), PhotonNetwork.player.CustomProperties[PhotonManager.playerIdConst]);

		// Counted before buying: option index 3 must take 8 tickets and show 4 cards.
		int tickets = Play.Player.tickets;
		p.Do("call GameGUI.SelectCards 3");
		p.Wait(0.5f);
		Assert.Equal(tickets - 8, Play.Player.tickets);
		Assert.Equal("4", Play.Get<GameInfoGUI>().numCardsText.text);
		Assert.Equal("504", Play.Get<InfoRewardsGUI>().jackpotRewardText.text);

		PlayUntil(p, GameState.ToDoubleLine, 300);
		Assert.Equal(Play.Controller.GetPlayerId(), Room.GetGameWinners().line);
		Assert.True(Room.GetGameResult().line);
		Assert.Equal("4", Play.Get<InfoRewardsGUI>().lineRewardText.text);   // 1 coin a card, 4 cards in the game
		// Sums the boost of every daubed coin cell on every card; for example, two such cells with
		// boosts 2 and 3 give 5, so the result must show 4 + 5 = 9 coins.
		int boosts = Room.GetCards().Sum(c => Enumerable.Range(0, c.isDaub.Length).Where(i => c.isDaub[i] && c.isCoins[i]).Sum(i => c.boostNumbers[i]));
		Assert.Equal(4 + boosts, Room.GetGameResult().coins);   // the line and the coins of the daubed coin cells
		Assert.Equal("Ana", Play.Get<RankingGUI>().playerNameTexts[0].text);

		PlayUntil(p, GameState.EndGame, 400);
		Assert.Equal(Play.Controller.GetPlayerId(), Room.GetGameWinners().doubleline);
		// Read before OK is pressed, so the balance after OnGameResultOK must have grown by
		// exactly the won amount.
		int coins = Play.Player.coins, won = Room.GetGameResult().coins;
		p.WaitFor(() => Play.Get<GameGUI>().m_GameEndGUI.result.activeInHierarchy, 10);
		p.Do("call GameGUI.OnGameResultOK");
		Assert.Equal(coins + won, Play.Player.coins);

		// Back in Waiting, the buy panel is open for the next game.
		p.WaitFor(() => Room.GetGameState() == GameState.Waiting, 10);
		Assert.True(Play.Get<GameGUI>().m_BuyCardsGUI.panel.activeSelf);
		// Leaving through home and confirm must also leave the Photon room once the menu has
		// loaded.
		p.Do("call GameGUI.onHome", "call GameGUI.OnHomeConfirm");
		p.WaitFor(() => Application.loadedLevelName == "MainMenu", 10);
		p.Wait(0.5f);
		Assert.Null(PhotonNetwork.room);
	}

	[Fact]
	public void AnOnlineCallBeforeThePrizeIsCompleteWinsNothing()
	{
		Play p = OnlinePlayer(4);
		p.EnterRoom(3);
		p.WaitFor(() => Room.GetGameState() == GameState.Waiting, 10);
		// Buys with option 0 and calls on the very first ball, so the state stays ToLine with no
		// line winner and no coins.
		p.Do("call GameGUI.SelectCards 0");
		p.WaitFor(() => Room.GetBallsCalled().Count == 1, 30);
		p.Do("call CardGUI[0].OnCall");
		p.Wait(0.5f);
		Assert.Equal(GameState.ToLine, Room.GetGameState());
		Assert.Equal("", Room.GetGameWinners().line);
		Assert.Equal(0, Room.GetGameResult().coins);
	}

	[Fact]
	public void MainMenuShowsThePlayersOfEachOnlineRoomAndAFullRoomIsRefused()
	{
		Play p = OnlinePlayer(4);
		// Rooms on the server with their player counts and limits; the wait gives the menu list
		// frames to pick them up.
		PhotonServerStandIn.AddRoom("room75b", 3, 50);
		PhotonServerStandIn.AddRoom("room90b", 7, 50);
		p.Wait(1.5f);
		// Sorted by room index so the array index matches the config room, and rooms[3] is the one
		// given 3 players.
		ScrollRoom[] rooms = Object.FindObjectsOfType<ScrollRoom>().OrderBy(r => r.room).ToArray();
		Assert.Equal("3/50", rooms[3].onlinePlayersText.text);
		Assert.True(rooms[3].unlocked.interactable);
		Assert.False(rooms[4].onlinePlayersText.gameObject.activeSelf);   // level 5 room, still locked
		Assert.False(rooms[0].onlinePlayersText.gameObject.activeSelf);   // offline room

		// The same room filled to its limit: the list shows it full and disables its button.
		PhotonServerStandIn.AddRoom("room75b", 50, 50);
		p.Wait(1.5f);
		Assert.Equal("50/50", rooms[3].onlinePlayersText.text);
		Assert.True(rooms[3].roomFull.activeSelf);
		Assert.False(rooms[3].unlocked.interactable);

		// The menu command is sent directly, past the disabled button, so the refusal shows in the
		// game scene's room-full message and no room is held.
		p.EnterRoom(3);   // chosen before the list caught up
		p.Wait(1);
		GameGUI.OnlineMessagesGUI messages = Play.Get<GameGUI>().m_OnlineMessagesGUI;
		Assert.True(messages.roomFull.activeInHierarchy);
		Assert.Null(PhotonNetwork.room);
	}

	[Fact]
	public void PrivateGameIsPlayedOnlineInTheRoomOfItsPasswordAndOfflineWithBots()
	{
		Play p = OnlinePlayer(4);
		// The Photon room name gets the password in upper case, while the room properties keep the
		// config room's name.
		PrivateGame(p, "secret");
		p.WaitFor(() => PhotonNetwork.room != null && Room.GetGameState() == GameState.Waiting, 10);
		Assert.Equal("private75SECRET", PhotonNetwork.room.name);
		Assert.Equal("private75", Room.GetRoomProperties().roomName);
		Assert.False(Room.PublicGame);

		p.Do("call GameGUI.onHome", "call GameGUI.OnHomeConfirm");
		p.WaitFor(() => Application.loadedLevelName == "MainMenu", 10);
		p.Wait(1);
		// The toggle is set and its change handler then called, as a user's click would do both.
		p.Do("set EconomicGUI.m_SettingsGUI.offlineOnlyToggle.isOn true", "call EconomicGUI.OnOfflineOnlyChange");
		PrivateGame(p, "secret");
		// Offline, no Photon room is joined and the same private room is filled with bots.
		p.Wait(2);
		Assert.Null(PhotonNetwork.room);
		Assert.Equal("private75", Room.GetRoomProperties().roomName);
		Assert.Equal(GameState.Waiting, Room.GetGameState());
		Assert.True(Room.GetPlayersInRoom().Count > 1);   // the player and the room's bots
	}

	[Fact]
	public void OperatorHostsAnOnlineRoomWatchesItsGamesAndAddsToTheJackpot()
	{
		Play p = new Play("Admin");
		AdminGUI admin = Play.Get<AdminGUI>();
		p.WaitFor(() => admin.m_GroupPanel.activeSelf, 10);
		p.Do("call AdminGUI.SelectGroup 0");
		Assert.True(admin.m_SelectRoomPanel.activeSelf);
		// Room 0 cannot be hosted; room 3 can, and its name shows its game and online mode.
		Assert.False(admin.m_RoomButtons[0].interactable);
		Assert.Equal("room75b-Bingo75-online", admin.m_RoomNames[3].text);
		Assert.True(admin.m_RoomButtons[3].interactable);

		p.Do("call AdminGUI.SelectRoom 3");
		p.WaitFor(() => admin.m_RoomPanel.activeSelf, 5);
		GameInfoAdmin info = Play.Get<GameInfoAdmin>();
		// Waits until the first game has started; the operator is then the master client and the
		// count shows 1 player.
		p.WaitFor(() => info.m_GameStateText.text == "ToLine", 30);
		Assert.Equal("room75b", PhotonNetwork.room.name);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("room75b-Bingo75", admin.m_RoomName.text);
		Assert.Equal("1", info.m_NumPlayersText.text);
		Assert.Equal("500", info.m_JackpotReward.text);

		// One AddJackpot raises the shown jackpot from 500 to 750 at once.
		p.Do("call AdminGUI.AddJackpot");
		p.Wait(0.2f);
		Assert.Equal("750", info.m_JackpotReward.text);
		// Waits out the first game until a second one has started.
		p.WaitFor(() => info.m_GamesStarted.text == "2", 400);
		Assert.Equal("Waiting", info.m_GameStateText.text);
		Assert.Equal("750", info.m_JackpotReward.text);   // nobody won it: it carries over

		p.Do("call AdminGUI.OnLeaveRoom");
		Assert.False(admin.m_RoomPanel.activeSelf);
		Assert.True(admin.m_SelectRoomPanel.activeSelf);
	}

	[Fact]
	public void OperatorLeavesARoomAndHostsAnother()
	{
		Play p = new Play("Admin");
		AdminGUI admin = Play.Get<AdminGUI>();
		p.WaitFor(() => admin.m_GroupPanel.activeSelf, 10);
		p.Do("call AdminGUI.SelectGroup 0", "call AdminGUI.SelectRoom 3");
		PhotonManager photon = Play.Get<PhotonManager>();
		// Leaves as soon as the first ball is called; ten more seconds add no ball, so leaving
		// stops that room's draw.
		p.WaitFor(() => photon.BallsCalled.Count == 1, 30);
		GameInfoAdmin info = Play.Get<GameInfoAdmin>();
		p.Do("call AdminGUI.OnLeaveRoom");
		p.Wait(10);
		Assert.Null(PhotonNetwork.room);
		Assert.Single(photon.BallsCalled);

		// The new room keeps its own count, reaching its second ball while the list of the left
		// room stays at one.
		p.Do("call AdminGUI.SelectRoom 4");
		p.WaitFor(() => info.m_BallsCalledText.text == "2", 40);   // room75b stopped at 1
		Assert.Equal("room90b", PhotonNetwork.room.name);
		Assert.Equal("ToLine", info.m_GameStateText.text);
	}

	// A player past the tutorial (skipped in its first game) at the given level, back at the main menu.
	static Play OnlinePlayer(int level)
	{
		Play p = Play.AtMainMenu();
		p.EnterRoom(0);
		// Adds 1000 XP level - 1 times, for example three times for level 4.
		for (int i = 1; i < level; i++)
			Play.Controller.AddXP(1000, true);
		// Named before leaving the game, so the online ranking can be checked by that name.
		Play.Controller.SetNewPlayerName("Ana");
		p.Do("call GameGUI.onSkipTutorial");
		p.WaitFor(() => Application.loadedLevelName == "MainMenu", 10);
		p.Wait(1.5f);
		// The menu must be online by now, or the tests cannot reach Photon.
		Assert.True(PlayerController.online);
		return p;
	}

	static void PrivateGame(Play p, string password)
	{
		// Opens the private dialog, fills in the password and joins with option 0; only the scene
		// change is awaited, so callers wait for the room themselves.
		p.Do("call MainMenu.OpenPrivateGame", "set MainMenu.m_PrivateGameGUI.passwordInputField.text " + password, "call MainMenu.OnPrivateGame 0");
		p.WaitFor(() => Application.loadedLevelName == "Game", 10);
	}

	// Daubs every called number as it comes and calls with the first card that has the prize in play.
	static void PlayUntil(Play p, GameState goal, float seconds)
	{
		// Starting at -1 lets the first pass with cards run even before any ball is called; later
		// passes run only when the called count changes, so cells are not clicked again on every
		// frame.
		int seen = -1;
		p.WaitFor(() =>
		{
			if (Room.GetGameState() == goal)
				return true;
			// The room may have no cards yet, and then nothing is daubed.
			if (Room.HasCards() && Room.GetBallsCalled().Count != seen)
			{
				seen = Room.GetBallsCalled().Count;
				DaubAndCall(p);
			}
			return false;
		}, seconds);
	}

	static void DaubAndCall(Play p)
	{
		Card[] cards = Room.GetCards();
		IList<int> called = Room.GetBallsCalled();
		// Clicks each called number that is not yet daubed and not disabled, on every card,
		// addressing the card's GUI by the same index c.
		for (int c = 0; c < cards.Length; c++)
			for (int i = 0; i < cards[c].numbers.Count; i++)
				if (!cards[c].isDaub[i] && !cards[c].isDisabled[i] && called.Contains(cards[c].numbers[i]))
					p.Do("call CardGUI[" + c + "].OnCellClick " + i);
		GameState state = Room.GetGameState();
		GameCallType type = state == GameState.ToLine ? GameCallType.Line : state == GameState.ToDoubleLine ? GameCallType.DoubleLine : GameCallType.Bingo;
		if (state != GameState.ToLine && state != GameState.ToDoubleLine && state != GameState.ToBingo)
			return;
		// Calls with the first card that needs no more cells for that prize, then returns, so each
		// pass makes at most one call.
		for (int c = 0; c < cards.Length; c++)
			if (cards[c].Cells2Call(type) == 0)
			{
				p.Do("call CardGUI[" + c + "].OnCall");
				return;
			}
	}
}
