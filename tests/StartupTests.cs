/*
 * Starts both programs from their first scene and checks start-up and the main menu. Covered are
 * the consent and login popups, the player saved between starts, login refusals, the daily reward
 * after a missed day, and the server clock. Also covered are entering unlocked, locked and private
 * rooms, and the command runner used by every test. Sessions come from Play: new Play() opens
 * Loading, Play("Admin") opens the operator program, and Play.AtMainMenu runs the start-up through
 * to the menu. Play.Start restarts from a scene within the same session, and the tests that check
 * saved state depend on that.
 */
using System.IO;
using System.Text.RegularExpressions;
using Appcoins.Purchasing;
using PlayFab;
using UnityEngine;
using Xunit;

// The two programs' starts, the start-up (consent, login, saved player, daily reward, Facebook link), the main menu and
// the start's commands.
public class StartupTests
{
	[Fact]
	public void NewPlayerReachesTheMainMenuWithItsRooms()
	{
		Play play = Play.AtMainMenu();
		string screen = play.Show();
		GameInfo info = Singleton<InfoController>.Instance.GameInfo;
		// The menu holds one ScrollRoom per room in the config.
		Assert.Equal(info.Rooms.Length, Object.FindObjectsOfType<ScrollRoom>().Length);
		// Rooms above the player's level are locked.
		Assert.Contains("MainMenu/roomsContent/Room0/unlocked: button", screen);
		Assert.Contains("MainMenu/roomsContent/Room1/locked: button", screen);
		Assert.Contains("Room1/bingoTypeText: \"Bingo 90\"", screen);
		// The top bar shows the config's new player.
		Assert.Contains("m_TopBarGUI/coinsText: \"" + info.InitialPlayer.coins + "\"", screen);
		Assert.Contains("m_TopBarGUI/ticketsText: \"" + info.InitialPlayer.tickets + "\"", screen);
		Assert.Contains("m_TopBarGUI/energyText: \"" + info.InitialPlayer.energy + "\"", screen);
		Assert.Contains("m_TopBarGUI/keysText: \"" + info.InitialPlayer.keys + "\"", screen);
		Assert.Contains("m_TopBarGUI/levelText: \"" + info.InitialPlayer.level + "\"", screen);
		// The XP text is the current XP, a slash, then the level's XP.
		Assert.Contains("m_TopBarGUI/xpText: \"" + info.InitialPlayer.xp + "/", screen);
		// A new player is not asked to rate the game.
		Assert.False(Play.Get<RateFeedbackGUI>().m_EnjoyPopup.activeSelf);
	}

	[Fact]
	public void OperatorStartShowsItsRoomGroupButtons()
	{
		// The named scene starts the operator program instead of the game.
		Play play = new Play("Admin");
		play.WaitFor(() => Play.Get<AdminGUI>().m_GroupPanel.activeSelf, 10);
		string screen = play.Show();
		RoomGroup[] groups = Singleton<InfoController>.Instance.GameInfo.RoomGroups;
		for (int i = 0; i < groups.Length; i++)
			Assert.Contains("Admin/m_GroupPanel/m_GroupButtons[" + i + "]/name: \"" + groups[i].locales + "\"", screen);
	}

	[Fact]
	public void FirstStartAsksConsentAndLoginThenTheSecondStartLoadsTheSavedPlayer()
	{
		Play play = new Play();
		play.WaitFor(() => Play.Get<Loading>().m_ConsentPopup.activeSelf, 10);
		// Turns ads consent off before accepting, so the saved player must keep it off.
		play.Do("set Loading.m_AdsConsentToggle.isOn false", "call Loading.OnConsentOK");
		Assert.False(Play.Player.gdprAdsConsent);
		// Login is offered only after consent is given.
		Assert.True(Play.Get<Loading>().m_LoginPopup.activeSelf);
		play.Do("call Loading.OnGuestLogin");
		play.WaitFor(() => Application.loadedLevelName == "MainMenu", 20);
		string id = Play.Player.playerId;
		// A guest's player id is the backend account id.
		Assert.Equal(BackendController.PlayFabId, id);
		// Spending 10 coins makes the saved player differ from a new one, so the second start can
		// be told apart.
		Play.Controller.SpendCoins(10);

		play.Start("Loading");
		// No question this time: the saved player logs in by itself.
		play.WaitFor(() => Application.loadedLevelName == "MainMenu", 20);
		play.Wait(1);
		Assert.Equal(id, Play.Player.playerId);
		Assert.False(Play.Player.gdprAdsConsent);
		// Coins show the initial amount minus the 10 spent, so the saved player was loaded.
		Assert.Contains("m_TopBarGUI/coinsText: \"" + (Singleton<InfoController>.Instance.GameInfo.InitialPlayer.coins - 10) + "\"", play.Show());
	}

	[Fact]
	public void FacebookLoginLogsInTheFacebookUser()
	{
		Play play = new Play();
		play.WaitFor(() => Play.Get<Loading>().m_ConsentPopup.activeSelf, 10);
		play.Do("call Loading.OnConsentOK", "call Loading.OnFacebookLogin");
		play.WaitFor(() => Application.loadedLevelName == "MainMenu", 20);
		play.Wait(1);
		Assert.Equal("100000000000001", Play.Player.fbId);
		Assert.True(BackendController.IsLoggedIn());
		Assert.True(PlayerController.online);
		// The profile shows the name of the account the login returned.
		Assert.Contains("m_ProfileGUI/playerNameText: \"Sam\"", play.Show());
	}

	[Fact]
	public void AMissedDayRestartsTheDailyRewardAndTheStartIsCounted()
	{
		Play play = Play.AtMainMenu();
		// The saved backend copy: two days collected, then a day missed (the reward was due 36 h ago).
		Play.Player.rewardDaysCollected = 2;
		// The reward fell due 36 hours before server time, so a full day was missed.
		Play.Player.rewardLeftTime = BackendController.GetServerTime().AddHours(-36);
		// Pushes the changed player to the backend before the restart reads it back.
		BackendController.UpdatePlayerIfNedeed();
		play.Wait(1);

		play.Start("Loading");
		play.WaitFor(() => Application.loadedLevelName == "MainMenu", 20);
		play.Do("call EconomicGUI.OpenPanelDailyReward");
		play.Wait(1.1f);
		// The missed day resets the collected days to zero.
		Assert.Equal(0, Play.Player.rewardDaysCollected);
		Assert.Contains("m_DailyRewardGUI/coinsText: \"20\"", play.Show());
		// Counts the first start and the restart.
		Assert.Equal(2, Play.Player.timesPlayed);
	}

	[Fact]
	public void ServerTimeKeepsToTheBackendClockAfterALateLoginAndAReturnToLoading()
	{
		Play play = new Play();
		play.WaitFor(() => Play.Get<Loading>().m_ConsentPopup.activeSelf, 10);
		// Real time passes between start and login. The server clock must not fall behind by this
		// wait.
		System.Threading.Thread.Sleep(1500);   // the player answers a while after the start
		play.Do("call Loading.OnConsentOK", "call Loading.OnGuestLogin");
		play.WaitFor(() => Application.loadedLevelName == "MainMenu", 20);
		Assert.True(BackendController.IsServerTimeInit());
		// Server time must stay within a second of UTC.
		Assert.InRange((BackendController.GetServerTime() - System.DateTime.UtcNow).TotalSeconds, -1, 1);

		System.Threading.Thread.Sleep(1500);
		// Confirming a reset goes back to the Loading scene, where the clock is checked again.
		play.Do("call EconomicGUI.OnResetConfirm");   // starts again from Loading
		play.Wait(0.1f);
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.InRange((BackendController.GetServerTime() - System.DateTime.UtcNow).TotalSeconds, -1, 1);
	}

	[Fact]
	public void EnteringAnUnlockedRoomOpensTheGame()
	{
		Play play = Play.AtMainMenu();
		play.Do("call ScrollRoom[0].OnRoom");
		play.WaitFor(() => Application.loadedLevelName == "Game", 10);
		play.Wait(1);
		Assert.Equal(0, Play.Player.selectedRoom);
		// Entering from the room list makes a public game.
		Assert.True(Singleton<RoomController>.Instance.PublicGame);
		Assert.True(Play.Get<GameGUI>().m_Room75.panel.activeSelf);
	}

	[Fact]
	public void LockedRoomShowsTheLevelThatUnlocksIt()
	{
		Play play = Play.AtMainMenu();
		play.Do("call ScrollRoom[2].OnLockedRoom");
		play.Wait(1);
		MainMenu menu = Play.Get<MainMenu>();
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(menu.m_LockedRoomPopup.activeSelf);
		// The popup shows the configured level of room 2.
		Assert.Equal(Singleton<InfoController>.Instance.GameInfo.Rooms[2].level.ToString(), menu.m_LockedRoomLevelText.text);
		play.Do("call MainMenu.OnLockedClose");
		Assert.False(menu.m_LockedRoomPopup.activeSelf);
	}

	[Fact]
	public void PrivateGameNeedsAPasswordAndSetsTheRoomsPrivateGame()
	{
		Play play = Play.AtMainMenu();
		// Without a password the game does not open.
		play.Do("call MainMenu.OpenPrivateGame", "call MainMenu.OnPrivateGame 0");
		play.Wait(1);
		Assert.Equal("MainMenu", Application.loadedLevelName);   // no password, no game

		// Surrounding spaces are trimmed: " abc " is stored as "abc".
		play.Do("set MainMenu.m_PrivateGameGUI.passwordInputField.text \" abc \"", "call MainMenu.OnPrivateGame 0");
		play.WaitFor(() => Application.loadedLevelName == "Game", 10);
		RoomController rooms = Singleton<RoomController>.Instance;
		Assert.False(rooms.PublicGame);
		// The room number is the argument passed to OnPrivateGame.
		Assert.Equal(0, rooms.PrivateRoomNum);
		Assert.Equal("abc", rooms.PrivateRoomPassword);
	}

	[Fact]
	public void LoginErrorPlaysOffline()
	{
		Play play = new Play();
		// Refuses this device's login before the start-up runs, so the player continues offline.
		PlayFabTitle.RefuseLogin(SystemInfo.deviceUniqueIdentifier, PlayFabErrorCode.InvalidParams);
		play.ToMainMenu();
		Assert.False(PlayerController.online);
		Assert.False(BackendController.IsLoggedIn());
		Assert.False(PhotonNetwork.connected);
		// Room 3 is an online room: still shown online.
		Assert.True(Singleton<InfoController>.Instance.GameInfo.Rooms[3].online);
		// An online room is still labelled online while playing offline.
		Assert.Contains("Room3/onlineText: \"Online\"", play.Show());
	}

	[Fact]
	public void BannedAccountStaysAtTheBannedPopup()
	{
		Play play = new Play();
		PlayFabTitle.RefuseLogin(SystemInfo.deviceUniqueIdentifier, PlayFabErrorCode.AccountBanned);
		play.WaitFor(() => Play.Get<Loading>().m_ConsentPopup.activeSelf, 10);
		play.Do("call Loading.OnConsentOK", "call Loading.OnGuestLogin");
		// Five seconds give the start-up time to move on if it were going to.
		play.Wait(5);
		Assert.Equal("Loading", Application.loadedLevelName);
		Assert.True(Play.Get<Loading>().m_BannedPopup.activeSelf);
		Assert.False(BackendController.IsLoggedIn());
	}

	[Fact]
	public void TheStartsCommandsDoOnlyWhatAClickTypingOrTheInspectorDoes()
	{
		Play play = Play.AtMainMenu();
		// Starts a ticket purchase and leaves it pending.
		play.Do("call EconomicGUI.OnBuyTickets 1");
		StringWriter output = new StringWriter();
		Commands commands = new Commands(output);
		commands.Run("call Purchaser.CompletePendingPurchaseForTest");   // not a component
		commands.Run("call PlayerController.BuyCoins coins.pack4 USD 0");   // more than one argument
		commands.Run("call PlayerController.GetLevel");   // returns a value
		commands.Run("set PlayerController.Player.coins 999999");   // a property, not a public field
		// Each of the four rejected commands writes exactly one line starting "error: ".
		Assert.Equal(4, Regex.Matches(output.ToString(), "^error: ", RegexOptions.Multiline).Count);
		Assert.Equal(30, Play.Controller.GetTickets());
		Assert.Equal(100, Play.Controller.GetCoins());
		// Returning true means the purchase was still pending, so the rejected call did not
		// complete it.
		Assert.True(Purchaser.CompletePendingPurchaseForTest());   // the purchase was still unpaid
	}
}
