/*
 * Drives whole play sessions through the room's boosters, public and private chat, friend adding,
 * player reports and ranking, and checks what the screen and player data show afterwards. Each
 * test gets a session from one of the helpers. PastTutorial leaves a player in the main menu.
 * OfflineGame adds the first room and a card purchase and waits for the first ball. OnlineRoom
 * levels the player up and joins the first online room. Screen actions go through text commands
 * passed to Play.Do, and screen text is read back with Play.Show. RoomController is reached as a
 * singleton, so its state carries across the calls within a test.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

// In the room: boosters, chat and private chat, friends and reports, the ranking.
public class RoomTests
{
	/// <summary>
	/// Shortcut to the shared room controller. Each read returns the current singleton instance.
	/// </summary>
	static RoomController Room { get { return Singleton<RoomController>.Instance; } }

	[Fact]
	public void DaubsFillTheBoosterStepsAndTheDrawnBoosterMarksTheCard()
	{
		Play p = OfflineGame(0);
		BoostersGUI boosters = Play.Get<BoostersGUI>();
		int steps = Room.GetRoomProperties().boosterSteps;
		// The predicate daubs every called number on the first card each time it is checked. It
		// stops when the steps text reads full, for example "5/5" if boosterSteps is 5.
		p.WaitFor(() => { DaubCalled(p); return boosters.stepsText.text == steps + "/" + steps; }, 120);
		Assert.True(boosters.newBoosterButton.interactable);

		p.Do("call BoostersGUI.OnNewBooster");
		Assert.True(boosters.boosterPopup.activeSelf);
		Assert.False(boosters.newBoosterButton.interactable);   // the drawn booster waits to be paid
		// Single throws unless exactly one booster has this description, so descriptions must be
		// unique in the config.
		Booster drawn = Info().Boosters.Single(b => b.description == boosters.boosterDescriptionText.text);
		int before = Marks(Card(0), drawn.type);
		p.Do("call BoostersGUI.OnBoostCards");

		// Boosting adds a number of marks between the booster's min and max, counted as active
		// mark objects before and after.
		Assert.InRange(Marks(Card(0), drawn.type) - before, drawn.min, drawn.max);
		// OfflineGame(0) buys a single card, so boosting costs one energy. The tests rely on a
		// starting energy of 10: spending 9 leaves exactly one.
		Assert.Equal(9, Play.Player.energy);
		Assert.False(boosters.boosterPopup.activeSelf);
		Assert.Equal("0/" + steps, boosters.stepsText.text);
	}

	[Fact]
	public void EveryBoosterTypeShowsItsMarksOnTheCard()
	{
		Play p = OfflineGame(0);
		var seen = new HashSet<BoosterType>();
		// Draws as many boosters as the config defines. The final check then needs every type to
		// come up once across those draws.
		foreach (Booster _ in Info().Boosters)
		{
			Booster drawn = DrawBooster(p);
			int before = Marks(Card(0), drawn.type);
			p.Do("call BoostersGUI.OnBoostCards");
			Assert.InRange(Marks(Card(0), drawn.type) - before, drawn.min, drawn.max);
			seen.Add(drawn.type);
		}
		Assert.Equal(Info().Boosters.Length, seen.Count);
	}

	[Fact]
	public void WithoutEnergyNothingIsBoostedAndTheEnergyShopOpens()
	{
		Play p = OfflineGame(0);
		// Spends all 10 energy, so the boost cannot be paid.
		Play.Controller.SpendEnergy(10);
		Booster drawn = DrawBooster(p);
		int before = Marks(Card(0), drawn.type);
		p.Do("call BoostersGUI.OnBoostCards");

		Assert.Equal(before, Marks(Card(0), drawn.type));
		Assert.True(Play.Get<EconomicGUI>().m_ShopGUI.energyPanel.activeInHierarchy);
		// The booster popup stays open alongside the energy shop.
		Assert.True(Play.Get<BoostersGUI>().boosterPopup.activeSelf);
	}

	[Fact]
	public void OneEnergyBoostsOneCardOnly()
	{
		Play p = OfflineGame(1);
		Play.Controller.SpendEnergy(9);
		Booster drawn = DrawBooster(p);
		// Buy button 1 gives two cards. With one energy, only the first is boosted.
		int before0 = Marks(Card(0), drawn.type), before1 = Marks(Card(1), drawn.type);
		p.Do("call BoostersGUI.OnBoostCards");

		Assert.True(Marks(Card(0), drawn.type) > before0);
		Assert.Equal(before1, Marks(Card(1), drawn.type));
		Assert.Equal(0, Play.Player.energy);
		// The room counts energy spent in this game apart from the player's balance.
		Assert.Equal(1, Room.GameSpendedEnergy);
	}

	[Fact]
	public void ChatShowsTheRoomsNewsAndTheModeratedMessagesAndStickers()
	{
		Play p = OfflineGame(0);
		string me = Play.Controller.GetPlayerName();   // a guest's: none
		// Runs in order: type the text, send it, then send sticker 3.
		p.Do("set SocialChatGUI.messageInputField.text \"what the fuck\"", "call SocialChatGUI.OnSendMessage", "call SocialChatGUI.OnSendSticker 3");
		string screen = p.Show();
		Assert.Contains("Lucy has entered the room", screen);
		// Moderation masks the word with asterisks. The closing quote shows the message ends
		// there.
		Assert.Contains(me + ": what the ****\"", screen);
		// A sticker line shows only the sender's name and a colon.
		Assert.Contains("\"" + me + ":\"", screen);
		Assert.Equal("", Play.Get<SocialChatGUI>().messageInputField.text);
		// A sent message and a sent sticker each count once.
		Assert.Equal(2, Play.Player.totalChatMessages);

		// Waits for a line winner, which in an offline room comes from the bots.
		p.WaitFor(() => Room.GetGameWinners().line != "", 300);
		string winner = Singleton<InfoController>.Instance.GetPlayerName(Room.GetGameWinners().line);
		Assert.Contains(winner + " calls LINE!", p.Show());
	}

	[Fact]
	public void PrivateChatOnlineRequestAnswerMessagesAndLeave()
	{
		Play p = OnlineRoom(PastTutorial());
		PhotonServerStandIn.AddRemotePlayer("ann", "Ann", 1, 5);
		// Gives the join message time to reach the chat.
		p.Wait(0.2f);
		// The argument is the chat line index of the join message, found by Line.
		p.Do("call SocialChatGUI.OnRequestPrivateChat " + Line(p, "Ann has entered"));
		PhotonServerStandIn.RemoteRPC("ann", "RPCResponsePrivateChat", "true");
		p.Wait(0.2f);
		Assert.Equal("@Ann", Play.Get<SocialChatGUI>().privateChatText.text);

		// A typed message and a sticker, both sent into the open private chat.
		p.Do("set SocialChatGUI.messageInputField.text \"hi Ann\"", "call SocialChatGUI.OnSendMessage", "call SocialChatGUI.OnSendSticker 2");
		PhotonServerStandIn.RemoteRPC("ann", "RPCPrivateChatMessage", "hello Max");
		p.Wait(0.2f);
		string screen = p.Show();
		Assert.Contains("\"@Ann Max: hi Ann\"", screen);
		Assert.Contains("\"@Ann Ann: hello Max\"", screen);
		// Only the two items this player sent are counted. The received message is not.
		Assert.Equal(2, Play.Player.totalPrivateChatMessages);
		Singleton<RewardedActionsController>.Instance.CheckRewardedActions();
		// The rewarded action tracks private messages against a target of 3.
		Assert.Equal("2/3", Singleton<RewardedActionsController>.Instance.progressDictionary["obj.privatechatmessages"]);

		p.Do("call SocialChatGUI.OnLeavePrivateChat", "set SocialChatGUI.messageInputField.text \"hi all\"", "call SocialChatGUI.OnSendMessage");
		Assert.False(Play.Get<SocialChatGUI>().privateChatText.gameObject.activeSelf);
		Assert.Contains("\"Max: hi all\"", p.Show());
		// After leaving, messages go to the public chat and no longer raise the private count.
		Assert.Equal(2, Play.Player.totalPrivateChatMessages);
	}

	[Fact]
	public void APrivateMessageReachesOnlyItsReceiver()
	{
		Play p = OnlineRoom(PastTutorial());
		PhotonServerStandIn.AddRemotePlayer("bob", "Bob", 2, 7);
		PhotonServerStandIn.AddRemotePlayer("ann", "Ann", 1, 5);
		p.Wait(0.2f);
		// The remote player asks for a private chat. The RPC carries no argument.
		PhotonServerStandIn.RemoteRPC("bob", "RPCRequestPrivateChat", null);
		p.Wait(0.2f);
		p.Do("call SocialChatGUI.OnAcceptPrivateChat " + Line(p, "Bob wants to chat"),
			"set SocialChatGUI.messageInputField.text \"secret\"", "call SocialChatGUI.OnSendMessage");

		// The message RPC reaches only the chat partner, carrying the sender's id followed by the
		// text.
		Assert.Contains("RPCPrivateChatMessage " + Play.Controller.GetPlayerId() + " secret", PhotonServerStandIn.Received("bob"));
		Assert.DoesNotContain(PhotonServerStandIn.Received("ann"), m => m.Contains("secret"));
		Assert.Contains("\"@Bob Max: secret\"", p.Show());
	}

	[Fact]
	public void BotsDeclineAPrivateChatAndMessagesStayPublic()
	{
		Play p = OfflineGame(0);
		// The bot declines at once, so the message that follows is sent publicly.
		p.Do("call SocialChatGUI.OnRequestPrivateChat " + Line(p, "Lucy has entered"),
			"set SocialChatGUI.messageInputField.text \"anyone?\"", "call SocialChatGUI.OnSendMessage");
		string screen = p.Show();
		Assert.Contains("\"@Lucy Lucy declined the private chat\"", screen);
		Assert.Contains("\"" + Play.Controller.GetPlayerName() + ": anyone?\"", screen);
		Assert.Equal(0, Play.Player.totalPrivateChatMessages);
	}

	[Fact]
	public void APlayerMetInTheRoomIsAddedAsFriendAndReported()
	{
		// Keeps the first account's player id, then deletes the saved id and player files. The
		// next start from Loading then creates a new account. The first id becomes the remote
		// player's id, so the friend request targets an account the backend has already seen.
		Play p = Play.AtMainMenu();
		string ann = Play.Controller.GetPlayerId();
		foreach (string file in new[] { "device-id", "PlayerPrefs.json", "player.gd" })
			File.Delete(Path.Combine(p.DataDir, file));
		p.Start("Loading");
		p = OnlineRoom(PastTutorial(p));
		PhotonServerStandIn.AddRemotePlayer(ann, "Ann", 1, 5);
		p.Wait(0.2f);

		p.Do("call SocialChatGUI.OnAddFriend " + Line(p, "Ann has entered"));
		p.Wait(0.2f);
		Assert.Contains(ann, BackendController.GetFriendIds());

		p.Do("call SocialChatGUI.OnReportPlayer " + Line(p, "Ann has entered"));
		GameGUI.ReportPlayerGUI report = Play.Get<GameGUI>().m_ReportPlayerGUI;
		Assert.Equal("Ann", report.player.text);
		// Sets the comment, runs the change handler as typing would, then sends the report.
		p.Do("set GameGUI.m_ReportPlayerGUI.comment.text \"rude\"", "call GameGUI.OnCommentChange", "call GameGUI.OnReportPlayer");
		p.Wait(0.2f);
		// On success the report form closes and the confirmation popup shows.
		Assert.True(report.popupReported.activeSelf);
		Assert.False(report.popup.activeSelf);
	}

	[Fact]
	public void RankingOrdersThePlayersAndShowsTheirCellsToCall()
	{
		Play p = OnlineRoom(PastTutorial());
		// Custom properties are set on the remote players before the ranking is read.
		PhotonServerStandIn.AddRemotePlayer("bob", "Bob", 2, 7).SetCustomProperties(new Hashtable { ["pd"] = 2 });
		PhotonServerStandIn.AddRemotePlayer("ann", "Ann", 1, 5).SetCustomProperties(new Hashtable { ["pb"] = 1 });
		p.Wait(0.2f);
		p.Do("call GameGUI.SelectCards 0");
		// Only one remote player sends a cells-to-call count, 3.
		PhotonServerStandIn.RemoteRPC("ann", "RPCRanking", "3");
		p.Wait(0.2f);

		RankingGUI ranking = Play.Get<RankingGUI>();
		// Expected order: the player who sent a count, then the other remote player, then the
		// local player.
		Assert.Equal(new[] { "Ann", "Bob", "Max" }, ranking.playerNameTexts.Take(3).Select(t => t.text));
		// A player who sent no count shows "-".
		Assert.Equal(new[] { "3", "-" }, ranking.cells2CallTexts.Take(2).Select(t => t.text));
		// The local player's entry mirrors their card's own cells-to-call text.
		Assert.Equal(Card(0).cells2CallText.text, ranking.cells2CallTexts[2].text);
	}

	// A player past the tutorial (skipped in the first room), back in the main menu.
	static Play PastTutorial(Play p = null)
	{
		// Starts a new session when none is passed. Otherwise the given session continues.
		p = p ?? new Play();
		p.ToMainMenu();
		p.SkipTutorial();
		return p;
	}

	// The first offline room with the cards of that buy button, its balls coming.
	static Play OfflineGame(int buyButton)
	{
		Play p = PastTutorial();
		p.EnterRoom(0);
		p.Do("call GameGUI.SelectCards " + buyButton);
		// Waits up to 30 for the first ball, so tests start with balls already in play.
		p.WaitFor(() => Room.GetBallsCalled().Count > 0, 30);
		return p;
	}

	// Levels up to the first online room (level 4) as "Max" and enters it.
	static Play OnlineRoom(Play p)
	{
		// The name set here is the one expected in the private chat lines.
		Play.Controller.SetNewPlayerName("Max");
		// Room index 3 only opens at its configured level, so the player is levelled to it first.
		p.LevelUpTo(Info().Rooms[3].level);
		p.EnterRoom(3);
		// Waits until the Photon room is joined, then half a second more so room events can
		// arrive.
		p.WaitFor(() => PhotonNetwork.room != null, 10);
		p.Wait(0.5f);
		return p;
	}

	static GameInfo Info() { return Singleton<InfoController>.Instance.GameInfo; }

	/// <summary>
	/// GUI of card i in the 75-ball room panel, the layout all these tests use.
	/// </summary>
	static CardGUI Card(int i) { return Play.Get<GameGUI>().m_Room75.cards[i]; }

	// Steps filled as daubs do, then a booster drawn.
	static Booster DrawBooster(Play p)
	{
		// One OnDaub per booster step fills the bar without playing any balls.
		for (int i = 0; i < Room.GetRoomProperties().boosterSteps; i++)
			p.Do("call BoostersGUI.OnDaub");
		p.Do("call BoostersGUI.OnNewBooster");
		string description = Play.Get<BoostersGUI>().boosterDescriptionText.text;
		return Info().Boosters.Single(b => b.description == description);
	}

	/// <summary>
	/// Clicks every undaubed cell on the first card whose number has been called. Already daubed
	/// cells are skipped, so repeated calls do not click twice.
	/// </summary>
	static void DaubCalled(Play p)
	{
		Card card = Room.GetCard(0);
		for (int cell = 0; cell < card.numbers.Count; cell++)
			if (!card.isDaub[cell] && Room.GetBallsCalled().Contains(card.numbers[cell]))
				p.Do("call CardGUI.OnCellClick " + cell);
	}

	static int Line(Play p, string text)
	{
		// Index of the first active chat line containing the text, or -1 if there is none.
		// Inactive lines are skipped even if they hold old text.
		return Play.Get<SocialChatGUI>().messageTexts.ToList().FindIndex(t => t.gameObject.activeSelf && t.text.Contains(text));
	}

	static int Marks(CardGUI card, BoosterType type)
	{
		// Maps the booster type to the card's row of marks. Any type not listed falls back to the
		// instant bingo marks.
		GameObject[] marks = type switch
		{
			BoosterType.XPBoost => card.xpMarks,
			BoosterType.CoinsBoost => card.coinsMarks,
			BoosterType.TicketsBoost => card.ticketsMarks,
			BoosterType.ChestsBoost => card.chestsMarks,
			BoosterType.EnergyBoost => card.energyMarks,
			BoosterType.KeysBoost => card.keysMarks,
			BoosterType.MarkCellsBoost => card.freeMarks,
			_ => card.instantBingoMarks,
		};
		// The mark count is the number of active mark objects.
		return marks.Count(m => m.activeSelf);
	}
}
