/*
 * Whole games are driven through the Play harness. A player is brought to the menu, past or into
 * the tutorial, levelled up and seated in a room. Then string commands ("call Class.Method args",
 * "set path value") stand in for the player's taps. Simulated time runs with Wait, and WaitFor
 * polls a condition until it holds or its time runs out. The tests then check the model (room,
 * player controller, game info) against the GUI texts and panels. The static properties re-read
 * the current singletons and GUI on every use, and PlayUntil plays a quick player inside WaitFor's
 * polling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Whole offline games through the Game scene as the start builds it.
public class GameTests
{
	/// <summary>
	/// Each of these is re-evaluated on every access, so after a scene load or a new game it
	/// returns whatever instance is current at that moment.
	/// </summary>
	static RoomController Room { get { return Singleton<RoomController>.Instance; } }
	static GameGUI Gui { get { return Play.Get<GameGUI>(); } }
	static GameInfo Info { get { return Singleton<InfoController>.Instance.GameInfo; } }
	static PlayerController Me { get { return Play.Controller; } }

	[Fact]
	public void AnOfflineRoomSeatsTheBotsUpToThePlayersLevelInItsThemeAndWaitsForCards()
	{
		Play p = InRoom(1);
		string screen = p.Show();
		// Lucy, Martin (level 1) and Rosa (level 2) join the level-2 player; Paul (level 3) does not.
		Assert.Equal("4", Play.Get<GameInfoGUI>().numPlayersText.text);
		Assert.Contains("Rosa has entered the room", screen);
		Assert.DoesNotContain("Paul", screen);
		// Both sides go through the same HexToColor conversion, so the test does not depend on the
		// colour's value.
		Assert.Equal(UtilsBingo.HexToColor(Info.Rooms[1].bgcolor), Gui.m_RoomThemeGUI.background.color);
		Assert.True(Gui.m_BuyCardsGUI.panel.activeSelf);
	}

	[Fact]
	public void CardsAreBoughtByTheCountsTheLevelOpensThenCountedDownAndTheBallsShow()
	{
		Play p = InRoom(0);
		// Option 2 is above the player's level here, so it is refused with the locked popup naming
		// the level that opens it, and nothing is bought.
		p.Do("call GameGUI.SelectCards 2");
		Assert.True(Gui.m_BuyCardsGUI.lockedPopup.activeSelf);
		Assert.Contains(Info.NumCards[2].level.ToString(), Gui.m_BuyCardsGUI.lockedPopupLevelText.text);
		Assert.False(Room.HasCards());

		// The popup is closed first; no-repeat is turned on before option 1 is bought, and the
		// ticket check below shows that option spends two of the starting 30 tickets.
		p.Do("call GameGUI.CloseLockedCardsPopup", "set GameGUI.m_BuyCardsGUI.noRepeatNumbersToggle.isOn true", "call GameGUI.SelectCards 1");
		Assert.True(Play.Player.noRepeatNumbers);
		Card[] cards = Room.GetCards();
		// Cells holding 0 are left out, since both cards may have them; every other number must
		// appear on only one card.
		Assert.Empty(cards[0].numbers.Where(n => n > 0).Intersect(cards[1].numbers));
		Assert.Equal(30 - 2, Me.GetTickets());

		// 1.5 simulated seconds into the countdown its text reads 14.
		p.Wait(1.5f);
		Assert.Equal("14", Gui.m_GameWaitGUI.texts[0].text);
		p.WaitFor(() => Room.GetBallsCalled().Count == 2, 30);
		// Index 1 is the newer of the two called balls; numbers start at 1, hence last - 1 for its
		// mark, and the newest ball is shown first in the slider.
		int last = Room.GetBallsCalled()[1];
		Assert.Equal("2", Gui.m_Room75.calledNumbersTable.ballsCalledText.text);
		Assert.True(Gui.m_Room75.calledNumbersTable.calledMarks[last - 1].activeSelf);
		Assert.Equal(last.ToString(), Play.Get<BingoBallsSlider>().balls[0].NumberText.text);
		// The jackpot counter drops by one per called ball from the room's calloutsjackpot.
		Assert.Equal((Info.Rooms[0].calloutsjackpot - 2).ToString(), Play.Get<GameInfoGUI>().ballsLeftJackpotText.text);
	}

	[Fact]
	public void SwitchingNoRepeatNumbersInA75RoomTurnsTheFourCardButtonOffAndOn()
	{
		Play p = PastTutorial();
		// Level 3 opens the four-card option whose button is checked below; InRoom would only
		// reach the room's own level.
		p.LevelUpTo(3);
		p.EnterRoom(0);
		// The toggle alone switches the four-card button off and on again, with no purchase in
		// between.
		p.Do("set GameGUI.m_BuyCardsGUI.noRepeatNumbersToggle.isOn true");
		Assert.False(Gui.m_BuyCardsGUI.cardsButtons[3].interactable);
		p.Do("set GameGUI.m_BuyCardsGUI.noRepeatNumbersToggle.isOn false");
		Assert.True(Gui.m_BuyCardsGUI.cardsButtons[3].interactable);
	}

	[Fact]
	public void WithTooFewTicketsTheTicketsShopOpensAndNoCardIsBought()
	{
		Play p = InRoom(0);
		// Spending 29 leaves one ticket of the starting 30, fewer than option 1 takes, so the buy
		// is refused and the tickets panel opens instead.
		Me.SpendTickets(29);
		p.Do("call GameGUI.SelectCards 1");
		Assert.True(Play.Get<EconomicGUI>().m_ShopGUI.ticketsPanel.activeInHierarchy);
		Assert.False(Room.HasCards());
		Assert.Equal(1, Me.GetTickets());
	}

	[Fact]
	public void ACalledNumberIsDaubedForItsXpAndBoostAndAnUncalledOneIsRefused()
	{
		Play p = InRoom(0);
		p.Do("call GameGUI.SelectCards 1");
		p.WaitFor(() => Room.GetBallsCalled().Count > 0, 30);
		Card card = Room.GetCard(0);
		// The first cell that is not disabled and whose number has not been called; clicking it
		// must leave no daub mark and give no XP.
		int uncalled = Enumerable.Range(0, 25).First(c => !card.isDisabled[c] && !Room.GetBallsCalled().Contains(card.numbers[c]));
		p.Do("call CardGUI.OnCellClick " + uncalled);
		Assert.False(Gui.m_Room75.cards[0].daubMarks[uncalled].activeSelf);
		Assert.Equal("0", Play.Get<PrizesGUI>().xpText.text);

		// Daubing what is called until a chest is daubed: each daub gives the room's XP, each chest counts.
		IEnumerable<(Card, int)> daubed = Room.GetCards().SelectMany(c => Enumerable.Range(0, 25).Where(i => c.isDaub[i]).Select(i => (c, i)));
		// daubed is a lazy query, so each use below counts the cells daubed at that moment; with
		// call false the player only daubs and never calls a prize.
		PlayUntil(p, "m_Room75", () => daubed.Any(d => d.Item1.isChests[d.Item2]), 300, false);
		// For example, 6 daubed cells in a room with xpRewardCell 5 must read "30".
		Assert.Equal((daubed.Count() * Info.Rooms[0].xpRewardCell).ToString(), Play.Get<PrizesGUI>().xpText.text);
		// Only chest cells add to the chest count, each by its boostNumbers value.
		Assert.Equal(daubed.Sum(d => d.Item1.isChests[d.Item2] ? d.Item1.boostNumbers[d.Item2] : 0).ToString(), Play.Get<PrizesGUI>().chestsText.text);
		// Every daub in the model must have exactly one visible mark on the cards that are shown.
		Assert.Equal(daubed.Count(), Gui.m_Room75.cards.Where(c => c.gameObject.activeSelf).Sum(c => c.daubMarks.Count(m => m.activeSelf)));
	}

	[Fact]
	public void ThePlayerCallsWhatItsCardsHaveAndABotFirstWins()
	{
		Play p = InRoom(1);
		p.Do("call GameGUI.SelectCards 2");

		// Games until the player and a bot have each been first to a prize: the call panel names each
		// winner, and the player's result holds its prizes' rewards, per card in play.
		bool playerWon = false, botWon = false;
		// At most four games; the loop ends early once both the player and a bot have been first
		// to a prize.
		for (int game = 0; game < 4 && !(playerWon && botWon); game++)
		{
			var shown = new List<string>();
			PlayUntil(p, "m_Room90", () =>
			{
				// The panel can stay up over several polls, so each call text is recorded once.
				if (Gui.m_GameCallGUI.panel.activeSelf && !shown.Contains(Gui.m_GameCallGUI.callText.text))
					shown.Add(Gui.m_GameCallGUI.callText.text);
				return Room.GetGameState() == GameState.EndGame;
			}, 400);
			GameWinners w = Room.GetGameWinners();
			// Rewards are paid per card in play, and only for prizes the player won: a line reward
			// of 10 with 2 cards gives 20 coins.
			int cards = int.Parse(Play.Get<GameInfoGUI>().numCardsText.text), coins = 0;
			RoomProperties r = Info.Rooms[1];
			var prizes = new[] { ("line", w.line, r.linepreward), ("doubleline", w.doubleline, r.doublelinepreward), ("bingo", w.bingo, r.bingopreward) };
			// A prize with an empty winner id was not won that game and is skipped.
			foreach (var (prize, winner, reward) in prizes.Where(x => !string.IsNullOrEmpty(x.Item2)))
			{
				bool mine = winner == Me.GetPlayerId();
				// The player's own call reads the user.call term; a bot's is its name followed by
				// the player.calls term.
				Assert.Contains(mine ? Term("user.call." + prize) : Info.Bots.Single(b => b.botId == winner).botName + Term("player.calls." + prize), shown);
				coins += mine ? (int)reward * cards : 0;
				playerWon |= mine;
				botWon |= !mine;
			}
			Assert.Equal(coins, Room.GetGameResult().coins);
			// The next round must be open before cards can be bought again.
			p.WaitFor(() => Room.GetGameState() == GameState.Waiting, 30);
			p.Do("call GameGUI.SelectCards 2");
		}
		Assert.True(playerWon && botWon);
	}

	[Fact]
	public void TheEndNamesTheWinnersAndOkCollectsTheRewardWithTheLevelUpAndItsNotificationsInTurn()
	{
		Play p = InRoom(0);
		Me.AddXP(Me.GetLevelXP(), true);
		p.Do("call GameGUI.SelectCards 0");   // one more XP levels up
		// The end screen first shows its resume part; the result part follows within five seconds.
		PlayUntil(p, "m_Room75", () => Gui.m_GameEndGUI.resume.activeInHierarchy, 400);
		string winner = Singleton<InfoController>.Instance.GetPlayerName(Room.GetGameWinners().line);
		Assert.Equal(winner + Term("player.calls.line"), Gui.m_GameEndGUI.linePlayerText.text);
		Assert.True(Gui.m_GameEndGUI.jackpotNextRound.activeSelf);   // no bingo within the jackpot balls
		p.WaitFor(() => Gui.m_GameEndGUI.result.activeInHierarchy, 5);
		GameResult result = Room.GetGameResult();
		Assert.Equal(result.xp.ToString(), Gui.m_GameEndGUI.xpText.text);
		// The balances are taken before OK, so the checks below see only what the result and the
		// level-up add.
		int coins = Me.GetCoins(), keys = Me.GetKeys(), tickets = Me.GetTickets();

		p.Do("call GameGUI.OnGameResultOK");
		Assert.Equal(2, Me.GetLevel());
		Assert.Equal(coins + result.coins, Me.GetCoins());
		Assert.True(result.chests > 0);   // each chest opened costs a key
		p.Do("call GameGUI.OnOpenAllChests");
		// For example, 3 keys, a result of 1 key and 2 chests leave 2 keys.
		Assert.Equal(keys + result.keys - result.chests, Me.GetKeys());
		p.Do("call GameGUI.OnCloseOpenChests");

		// In turn: the new level and its reward, the bot met at that level, the room it opens.
		GameGUI.NotificationsGUI notes = Gui.m_NotificationsGUI;
		// The level-2 ticket reward, which is paid only when the new-level notification is
		// confirmed.
		int reward = Singleton<InfoController>.Instance.GetLevelReward(2);
		Assert.Equal("2", notes.newLeveText.text);
		Assert.Equal(reward.ToString(), notes.newLeveRewardText.text);
		p.Do("call GameGUI.OnNewLevelShare");
		// The short wait gives the share time to switch its button off.
		p.Wait(0.2f);
		Assert.False(notes.unlockLevelShareButton.interactable);
		p.Do("call GameGUI.OnNewLevelOK");
		Assert.Equal(tickets + reward, Me.GetTickets());
		// The new level also removes the padlock from the third card option.
		Assert.False(Gui.m_BuyCardsGUI.padlocks[2].activeSelf);

		Assert.Equal("Rosa", notes.unlockedFriendNameText.text);
		p.Do("call GameGUI.OnNewFriendOK");

		Assert.Equal("Bingo 90", notes.unlockedRoomBingoTypeText.text);
		// Playing the new room goes back through the menu with room 1 selected.
		p.Do("call GameGUI.PlayNewRoom");
		p.WaitFor(() => Application.loadedLevelName == "MainMenu", 5);
		Assert.Equal(1, Me.GetSelectedRoom());
	}

	[Fact]
	public void ThePlayerWhoBoughtNothingWaitsForTheNextGameUntilPlayNow()
	{
		// Offline the countdown waits for the player's cards, so a game goes on without them only online.
		Play p = OnlineRoom();
		// Five balls into a game the player bought no cards for, the player is marked as waiting
		// for the next game and the buy panel stays closed.
		p.WaitFor(() => Room.GetBallsCalled().Count >= 5, 60);
		Assert.True(Gui.m_RoomCommonGUI.gameInfoWaitingNextGame.activeSelf);
		Assert.False(Gui.m_BuyCardsGUI.panel.activeSelf);
		// Auto-play turned on now has no cards to daub until the next game.
		string log = Play.Logged(() => { p.Do("set PlayerController.playauto true"); p.Wait(10); });
		p.Do("set PlayerController.playauto false");
		Assert.DoesNotContain("Exception", log);
		// Play now ends the wait and opens the buy panel at once.
		p.Do("call GameGUI.PlayNow");
		Assert.False(Gui.m_RoomCommonGUI.gameInfoWaitingNextGame.activeSelf);
		Assert.True(Gui.m_BuyCardsGUI.panel.activeSelf);
	}

	[Fact]
	public void TheTutorialIsAFreeTutorialCardWithPopupsOnLineAndDoubleAndEndsWithItsDialog()
	{
		Play p = Play.AtMainMenu();
		Info.Rooms[0].maxBots = 0;   // no bot takes the line first
		p.EnterRoom(0);
		// Without a skip the tutorial starts on entry, and the home button is hidden.
		Assert.True(Gui.m_Tutorial.activeSelf);
		Assert.False(Gui.m_HomeButton.activeSelf);
		// The tutorial gives a single card with fixed numbers, its first cell reading 11.
		Assert.Equal("1/1", Gui.m_Room75.cards[0].cardNumberText.text);
		Assert.Equal("11", Gui.m_Room75.cards[0].numberTexts[0].text);

		// With the line daubed a popup points at the call button, and the call closes it; then the double line.
		PlayUntil(p, "m_Room75", () => Gui.m_Room75.tutorialLine.activeSelf, 200, false);
		// CardGUI[0] is the first card, and OnCall is its call button.
		p.Do("call CardGUI[0].OnCall");
		Assert.False(Gui.m_Room75.tutorialLine.activeSelf);
		Assert.Equal(Term("user.call.line"), Gui.m_GameCallGUI.callText.text);
		PlayUntil(p, "m_Room75", () => Gui.m_Room75.tutorialDouble.activeSelf, 200, false);
		p.Do("call CardGUI[0].OnCall");
		Assert.False(Gui.m_Room75.tutorialDouble.activeSelf);

		PlayUntil(p, "m_Room75", () => Gui.m_GameEndGUI.result.activeInHierarchy, 400);
		Assert.True(Play.Player.tutorial);
		p.Wait(2);   // the player reads the result: the next game must not take it away meanwhile
		p.Do("call GameGUI.OnGameResultOK");
		// The XP total equals the result shown, so the tutorial game is the only XP gained so far.
		Assert.Equal(Gui.m_GameEndGUI.xpText.text, Me.GetXP().ToString());
		// Up to eight rounds of closing whichever chest or reward popup is up, until the
		// tutorial's end dialog shows.
		for (int i = 0; i < 8 && !Gui.m_TutorialEndDialog.activeSelf; i++)
			CloseChestsAndRewards(p);
		Assert.Equal(Term("tutorial.end"), Gui.m_TutorialEndText.text);
		Assert.False(Play.Player.tutorial);
		// The tutorial card cost nothing: the starting 30 tickets are all left.
		Assert.Equal(30, Me.GetTickets());
		// After the tutorial the next game is bought through the normal buy panel.
		p.WaitFor(() => Room.GetGameState() == GameState.Waiting, 30);
		Assert.True(Gui.m_BuyCardsGUI.panel.activeSelf);
	}

	[Fact]
	public void SkippingTheTutorialLeavesForTheMenuAndTheNextRoomSellsCards()
	{
		Play p = PastTutorial();
		Assert.False(Play.Player.tutorial);
		// With the tutorial skipped, room 0 opens straight at the buy panel.
		p.EnterRoom(0);
		Assert.True(Gui.m_BuyCardsGUI.panel.activeSelf);
	}

	[Fact]
	public void LeavingAsksFirstWithTheGamePausedAndGoesBackToTheMenu()
	{
		Play p = InRoom(0);
		p.Do("call GameGUI.SelectCards 0");
		p.WaitFor(() => Room.GetBallsCalled().Count == 1, 30);
		// Leaving during a game asks first and sets the time scale to 0, so ten seconds bring no
		// new ball.
		p.Do("call GameGUI.onHome");
		Assert.True(Gui.m_ConfirmLeaveRoomDialog.activeSelf);
		Assert.Equal(0, Time.timeScale);
		p.Wait(10);
		Assert.Single(Room.GetBallsCalled());

		// Discarding the dialog resumes the game: the second ball follows within five seconds.
		p.Do("call GameGUI.OnHomeDiscart");
		Assert.False(Gui.m_ConfirmLeaveRoomDialog.activeSelf);
		p.WaitFor(() => Room.GetBallsCalled().Count == 2, 5);
		Leave(p, "OnHomeConfirm");
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void LeavingAfterAServerErrorGivesBackTheGamesTicketsAndEnergy()
	{
		Play p = OnlineRoom();
		int tickets = Me.GetTickets(), energy = Me.GetEnergy();
		p.Do("call GameGUI.SelectCards 0");
		// A booster is bought and applied to the cards before the drop; the room's tickets and one
		// energy have been spent.
		Room.NewBooster();
		Room.BoostCards();
		Assert.Equal(tickets - Info.Rooms[3].tickets, Me.GetTickets());
		Assert.Equal(energy - 1, Me.GetEnergy());

		// The connection is dropped as a client timeout, and the server error panel shows shortly
		// after.
		PhotonServerStandIn.DropConnection(DisconnectCause.DisconnectByClientTimeout);
		p.Wait(0.2f);
		Assert.True(Gui.m_OnlineMessagesGUI.serverError.activeSelf);
		p.Do("call GameGUI.onHome");
		// With the error up, the leave dialog offers back the room's tickets and one energy, and
		// confirming pays both.
		Assert.Equal("+" + Info.Rooms[3].tickets, Gui.m_ConfirmLeaveRoomWithErrorTickets.text);
		Assert.Equal("+1", Gui.m_ConfirmLeaveRoomWithErrorEnergy.text);
		Leave(p, "OnHomeWithErrorConfirm");
		Assert.Equal(tickets, Me.GetTickets());
		Assert.Equal(energy, Me.GetEnergy());
	}

	[Fact]
	public void ReportingABotNeedsACommentAndEndsWithTheReportedPopup()
	{
		Play p = InRoom(0);
		// The first bot from the game info is reported, and its name fills the report form.
		p.Do("call GameGUI.OpenReportPlayer " + Info.Bots[0].botId);
		GameGUI.ReportPlayerGUI report = Gui.m_ReportPlayerGUI;
		Assert.Equal(Info.Bots[0].botName, report.player.text);
		Assert.False(report.reportButton.interactable);
		// The report button stays disabled until a comment is typed and OnCommentChange sees it.
		p.Do("set GameGUI.m_ReportPlayerGUI.comment.text \"cheats\"", "call GameGUI.OnCommentChange");
		Assert.True(report.reportButton.interactable);
		// A bot has no backend account: the backend refuses the report, and the popup says reported all the same.
		p.Do("call GameGUI.OnReportPlayer");
		Assert.False(report.reportButton.interactable);
		p.Wait(0.2f);
		Assert.False(report.popup.activeSelf);
		Assert.True(report.popupReported.activeSelf);
	}

	[Fact]
	public void WithPlayAutoThePlayerBuysDaubsAndCollectsByItself()
	{
		Play p = PastTutorial();
		// Auto-play is set before entering, so the player buys its cards without any command.
		p.Do("set PlayerController.playauto true");
		p.EnterRoom(0);
		p.WaitFor(() => Room.HasCards(), 20);
		// One ticket of the starting 30 is spent on the first game.
		Assert.Equal(29, Me.GetTickets());
		p.WaitFor(() => Room.GetGameState() == GameState.EndGame, 400);
		// Each daubed cell is paid once, and the game is counted once, the result screen included.
		Card card = Room.GetCard(0);
		// Each daubed cell gives xpRewardCell, plus its boost on XP-star cells: 4 daubs at 5 with
		// one star of 10 give 30.
		int xp = Enumerable.Range(0, card.isDaub.Length).Where(i => card.isDaub[i]).Sum(i => Info.Rooms[0].xpRewardCell + (card.isXpstars[i] ? card.boostNumbers[i] : 0));
		Assert.True(xp > 0);
		Assert.Equal(xp, Play.Player.xp);
		// Auto-play has bought the next game's cards: a second ticket is gone, and totalGames
		// counts the first game once.
		p.WaitFor(() => Room.GetGameState() == GameState.Waiting && Room.HasCards(), 30);
		Assert.Equal(1, Play.Player.totalGames);
		Assert.Equal(28, Me.GetTickets());
	}

	// A player past the tutorial (skipped), raised to the room's level by the game's XP, in the room.
	static Play InRoom(int room)
	{
		Play p = PastTutorial();
		p.LevelUpTo(Info.Rooms[room].level);
		p.EnterRoom(room);
		return p;
	}

	// The first online room (level 4), entered from an offline one.
	static Play OnlineRoom()
	{
		Play p = InRoom(0);
		Leave(p, "OnHomeConfirm");
		p.LevelUpTo(Info.Rooms[3].level);
		p.EnterRoom(3);
		// The online room counts as entered only once the network room has been joined.
		p.WaitFor(() => PhotonNetwork.room != null, 10);
		return p;
	}

	static Play PastTutorial()
	{
		// A new player at the main menu with the tutorial skipped.
		Play p = Play.AtMainMenu();
		p.SkipTutorial();
		return p;
	}

	static void Leave(Play p, string confirm)
	{
		// confirm names the GameGUI method that answers the leave dialog (the plain or the
		// server-error one).
		p.Do("call GameGUI.onHome", "call GameGUI." + confirm);
		p.WaitFor(() => Application.loadedLevelName == "MainMenu", 5);
	}

	// A quick player until done: daubs what shows as called and (with call) calls with a card needing no more cells.
	static void PlayUntil(Play p, string layout, Func<bool> done, float seconds, bool call = true)
	{
		// layout names a GameGUI field holding the room's RoomGUI (m_Room75 or m_Room90), which is
		// read by reflection.
		CardGUI[] cards = ((GameGUI.RoomGUI)typeof(GameGUI).GetField(layout).GetValue(Gui)).cards;
		p.WaitFor(() =>
		{
			// The loop stops at the first inactive card, so no card after it is played.
			for (int i = 0; i < cards.Length && cards[i].gameObject.activeSelf; i++)
			{
				string card = "call CardGUI[" + i + "].";
				for (int cell = 0; cell < cards[i].calledMarks.Length; cell++)
					if (cards[i].calledMarks[cell].activeSelf)
						p.Do(card + "OnCellClick " + cell);
				GameState state = Room.GetGameState();
				// A card is called only when it needs no more cells and the game is still heading
				// for a line, double line or bingo.
				if (call && cards[i].cells2CallText.text == "0" && (state == GameState.ToLine || state == GameState.ToDoubleLine || state == GameState.ToBingo))
					p.Do(card + "OnCall");
			}
			// done is tested after each round of daubing, within WaitFor's polling and its time
			// limit.
			return done();
		}, seconds);
	}

	static void CloseChestsAndRewards(Play p)
	{
		// With the close button showing, the chests are already open and the popup is closed;
		// otherwise all chests are opened first.
		if (Gui.m_GameEndGUI.openChestsPopup.activeSelf)
			p.Do(Gui.m_GameEndGUI.openChestsCloseButton.activeSelf ? "call GameGUI.OnCloseOpenChests" : "call GameGUI.OnOpenAllChests");
		else if (Gui.m_NotificationsGUI.chestsRewardPopup.activeSelf)
			p.Do("call GameGUI.OnChestRewardOK");
	}

	static string Term(string term)
	{
		// The localized text of a term, so the checks hold in whichever language is current.
		return I2.Loc.LocalizationManager.GetTermTranslation(term);
	}
}
