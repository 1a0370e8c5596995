/*
 * Checks the profile, reset, objectives, leaderboards, friends, collections and Facebook panels by
 * running menu commands through Play and reading either the text that Show returns or the
 * components themselves. OtherPlayer makes other title accounts straight through PlayFabClientAPI
 * and logs back into the player's own device account before returning, so later menu calls act as
 * the player. Index turns a component into the T[i] address the commands use, and Row and Names
 * find objective and leaderboard rows by their text. Tests that check saving call Start on the
 * same Play, so the game reloads from the same data folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using Xunit;

/// <summary>The panels of the menu's top bar around the player: profile and reset, objectives,
/// leaderboards, friends, collections, and Facebook.</summary>
public class ProfileTests
{
	/// <summary>
	/// Read through the InfoController singleton on each use, giving the loaded config with
	/// ResetPlayer, Bots and Rooms.
	/// </summary>
	static GameInfo Info { get { return Singleton<InfoController>.Instance.GameInfo; } }

	// Another player of the title: an account made by a login with another custom id, with a display
	// name and coin statistics; the player logs back in with its own device id after.
	static string OtherPlayer(Play play, string name, int periodCoins, int room0Coins)
	{
		// Set by the login's callback; the calls that follow act on that new account until the
		// second login.
		string id = null;
		PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "other-" + name, CreateAccount = true }, r => id = r.PlayFabId, null);
		// The name carries a || suffix, and the boards checked here show only the part before it.
		PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = name + "||9999" }, null, null);
		List<StatisticUpdate> stats = new List<StatisticUpdate> { new StatisticUpdate { StatisticName = "PeriodCoins", Value = periodCoins } };
		// Room0 is written only when it is positive, so an account made with 0 has no entry on the
		// room board.
		if (room0Coins > 0)
			stats.Add(new StatisticUpdate { StatisticName = "Room0", Value = room0Coins });
		PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = stats }, null, null);
		// Back into the player's own account, found by the device id; with CreateAccount false no
		// new account is made.
		PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier, CreateAccount = false }, null, null);
		// The wait runs frames before the id is checked, giving any callback delivered on a frame
		// its chance to run.
		play.Wait(0.2f);
		Assert.NotNull(id);
		return id;
	}

	static void Rename(Play play, string name)
	{
		// Quoted, so a name with spaces, including the all-blank one used below, goes in as one
		// value.
		play.Do("call EconomicGUI.OpenPanelProfile", "set ProfileGUI.dialogPlayerNameInputField.text \"" + name + "\"", "call ProfileGUI.OnPlayerNameChange");
		play.Wait(0.5f);
	}

	// The index of the active T the commands address as T[i].
	static int Index<T>(Func<T, bool> pick) where T : Component
	{
		// Only components on active game objects count, in AllGameObjects order, so the index is
		// right only while the commands number T over that same list.
		List<T> found = EngineHost.AllGameObjects().Where(g => g != null && g.activeInHierarchy)
			.SelectMany(g => g.GetComponents<Component>()).OfType<T>().ToList();
		int i = found.FindIndex(c => pick(c));
		Assert.True(i >= 0, "no such " + typeof(T).Name);
		return i;
	}

	static string Objective(string description)
	{
		return "ObjectiveGUI[" + Index<ObjectiveGUI>(o => o.descriptionText.text == description) + "]";
	}

	static string[] Names(int board)
	{
		// Rows are matched by parent, so only the board's own list is read and the player's
		// position panel is left out.
		Transform content = Play.Get<EconomicGUI>().m_LeaderboardsGUI.contents[board].transform;
		return UnityEngine.Object.FindObjectsOfType<LeaderboardItemGUI>().Where(r => r.transform.parent == content).Select(r => r.playerNameText.text).ToArray();
	}

	static ObjectiveGUI Row(string description)
	{
		// Single fails the test if no row, or more than one row, has that text.
		return UnityEngine.Object.FindObjectsOfType<ObjectiveGUI>().Single(o => o.descriptionText.text == description);
	}

	[Fact]
	public void ProfileRenamesChangesAvatarAndBirthdayAndShowsTheStatistics()
	{
		Play play = Play.AtMainMenu();
		// Set directly, then read back through the profile dialog's bingo count.
		Play.Player.totalBingos = 4;
		// The masked word comes back as four asterisks, and the rest of the name is kept.
		Rename(play, "Fuck Alice");
		play.Do("call AvatarToggle[7].SetIsOn true", "call AvatarToggle[7].OnValueChange",
			"set ProfileGUI.birthdayDay.value 21", "set ProfileGUI.birthdayMonth.value 4", "call ProfileGUI.OnBirthdayChange");
		string screen = play.Show();
		Assert.Contains("m_ProfileGUI/playerNameText: \"**** Alice\"", screen);
		Assert.Contains("panel/dialogBingosText: \"4\"", screen);
		ProfileGUI profile = Play.Get<ProfileGUI>();
		Assert.True(profile.signRawImage.gameObject.activeSelf);
		Assert.Equal("sign1", profile.signRawImage.texture.name);   // 21 April: Taurus

		// Saved: a new start of the program has them, and the others see the name on the board.
		play.Start("Loading");
		play.ToMainMenu();
		Assert.Equal("**** Alice", Play.Controller.GetPlayerName());
		Assert.Equal(7, Play.Player.avatar);
		Assert.Equal(21, Play.Player.birthDay);
		Assert.Equal(4, Play.Player.birthMonth);
		play.Do("call EconomicGUI.OpenPanelLeaderboards");
		play.Wait(0.5f);
		Assert.Contains("tabs[0]/content/kingText: \"**** Alice\"", play.Show());
	}

	[Fact]
	public void ProfileKeepsTheOldNameForABlankOneAndTheBirthdayForAHalfOne()
	{
		Play play = Play.AtMainMenu();
		Rename(play, "Alice");
		// A full birthday first, then a blank name and a month of 0: the name and month 11 both
		// stay, the sign is hidden and the signup button is disabled.
		play.Do("set ProfileGUI.birthdayDay.value 3", "set ProfileGUI.birthdayMonth.value 11", "call ProfileGUI.OnBirthdayChange");
		Rename(play, "   ");
		play.Do("set ProfileGUI.birthdayMonth.value 0", "call ProfileGUI.OnBirthdayChange");
		Assert.Equal("Alice", Play.Controller.GetPlayerName());
		Assert.Contains("panel/dialogSignupButton: button disabled", play.Show());
		Assert.False(Play.Get<ProfileGUI>().signRawImage.gameObject.activeSelf);
		Assert.Equal(11, Play.Player.birthMonth);
	}

	[Fact]
	public void ResetFromTheProfileDialogStartsAgainWithTheResetValues()
	{
		Play play = Play.AtMainMenu();
		Rename(play, "Alice");
		// Raised values that the reset must undo.
		Play.Player.coins = 5000;
		Play.Player.level = 6;
		Play.Player.totalBingos = 9;
		play.Do("call EconomicGUI.OpenResetDialog");
		Assert.True(Play.Get<ProfileGUI>().resetDialog.activeSelf);
		play.Do("call EconomicGUI.OnResetConfirm");
		// Confirming switches to Loading at once, before any frame runs.
		Assert.Equal("Loading", Application.loadedLevelName);
		play.ToMainMenu();

		InitialPlayer reset = Info.ResetPlayer;
		Assert.Equal(reset.coins, Play.Controller.GetCoins());
		Assert.Equal(reset.tickets, Play.Controller.GetTickets());
		Assert.Equal(reset.energy, Play.Controller.GetEnergy());
		Assert.Equal(reset.keys, Play.Controller.GetKeys());
		Assert.Equal(reset.level, Play.Controller.GetLevel());
		// GetTotalBingos gives text, hence the ToString.
		Assert.Equal(reset.bingos.ToString(), Play.Controller.GetTotalBingos());
		// The name set before the reset is gone as well.
		Assert.Equal("", Play.Controller.GetPlayerName());
		Assert.Contains("m_TopBarGUI/coinsText: \"" + reset.coins + "\"", play.Show());
	}

	[Fact]
	public void ObjectivesShowTheirProgressAndPayTheRewardOnceDone()
	{
		Play play = Play.AtMainMenu();
		play.Do("call EconomicGUI.OpenPanelObjectives");
		// Progress shows done against target, and collect stays off until the target is met.
		Assert.Equal("0/3", Row("Play 3 games").progressText.text);
		Assert.False(Row("Play 3 games").collectButton.interactable);

		// Liking the page is done at once; collect opens five seconds later and pays 20 coins, 2 tickets.
		play.Do("call " + Objective("Like our Facebook page") + ".OnDoIt");
		Assert.False(Row("Like our Facebook page").collectButton.gameObject.activeSelf);
		play.Wait(5.5f);
		Assert.True(Row("Like our Facebook page").collectButton.interactable);
		play.Do("call " + Objective("Like our Facebook page") + ".OnCollect");
		// Starting from 100 coins and 30 tickets, the reward gives 120 and 32.
		Assert.Equal(120, Play.Controller.GetCoins());
		Assert.Equal(32, Play.Controller.GetTickets());

		// Reopening rebuilds the list without the collected objective.
		play.Do("call EconomicGUI.OpenPanelObjectives");
		play.Wait(0.1f);
		Assert.DoesNotContain("Like our Facebook page", play.Show());
	}

	[Fact]
	public void FacebookObjectivesLogInThroughTheStartAndShareTheGame()
	{
		Play play = Play.AtMainMenu();
		// The guest's id, which must still be the account's id after linking.
		string id = Play.Player.playerId;
		play.Do("call EconomicGUI.OpenPanelObjectives");
		// Sharing stays off until the Facebook login is done.
		Assert.False(Row("Share the game on Facebook").doitButton.interactable);

		// The login's button goes back to the start, which links Facebook to the guest's account.
		play.Do("call " + Objective("Log in with Facebook") + ".OnDoIt");
		play.WaitFor(() => Play.Get<Loading>() != null && Play.Get<Loading>().m_LoginPopup.activeSelf, 10);
		play.Do("call Loading.OnFacebookLogin");
		play.WaitFor(() => Application.loadedLevelName == "MainMenu", 20);
		play.Do("call EconomicGUI.OpenPanelLeaderboards");
		play.Wait(1);
		Assert.Equal(id, BackendController.PlayFabId);
		Assert.Equal("100000000000001", Play.Player.fbId);
		// Exactly one row carries the Facebook name, so linking did not add a second entry for the
		// same player.
		Assert.Single(play.Show().Split('\n'), line => line.Contains("tabs[0]/content/LeaderboardItem(Clone)/playerNameText: \"Sam\""));

		play.Do("call EconomicGUI.OpenPanelObjectives");
		Assert.True(Row("Log in with Facebook").collectButton.interactable);
		Assert.True(Row("Share the game on Facebook").doitButton.interactable);
		play.Do("call " + Objective("Share the game on Facebook") + ".OnDoIt");
		play.Wait(0.5f);
		Assert.True(Row("Share the game on Facebook").collectButton.interactable);
		play.Do("call " + Objective("Share the game on Facebook") + ".OnCollect", "call " + Objective("Log in with Facebook") + ".OnCollect");
		// Both rewards together on top of 100 coins and 30 tickets.
		Assert.Equal(100 + 20 + 50, Play.Controller.GetCoins());
		Assert.Equal(30 + 2 + 5, Play.Controller.GetTickets());
	}

	[Fact]
	public void LeaderboardsShowTheGlobalFriendsAndRoomBoardsWithThePlayersPlace()
	{
		Play play = Play.AtMainMenu();
		Rename(play, "Alice");
		// The first other account has the most period coins and is the only one with a Room0
		// score, 40; the second has 300 and no room score.
		string bob = OtherPlayer(play, "Bob", 500, 40);
		OtherPlayer(play, "Eve", 300, 0);
		BackendController.AddFriend(bob, null);
		play.Wait(0.5f);

		play.Do("call EconomicGUI.OpenPanelLeaderboards");
		play.Wait(0.5f);
		string screen = play.Show();
		Assert.Contains("tabs[0]/content/kingText: \"Bob\"", screen);
		// Below both other accounts on the global board, so third, with the ticket reward for that
		// place.
		Assert.Contains("tabs[0]/position/positionText: \"#3\"", screen);
		Assert.Contains("tabs[0]/position/ticketsText: \"+" + Singleton<InfoController>.Instance.GetLeaderboardReward(3) + "\"", screen);
		Assert.Contains("m_LeaderboardsGUI/resetTimeLeftText: \"" + Play.Controller.GetLeaderboardResetTimeLeft() + "\"", screen);

		// Friends: Bob and the player, not Eve; no tickets on that board.
		play.Do("call EconomicGUI.OnLeaderboardTab 1");
		play.Wait(0.5f);
		screen = play.Show();
		Assert.Contains("tabs[1]/position/positionText: \"#2\"", screen);
		Assert.DoesNotContain("Eve", screen);
		Assert.DoesNotContain("tabs[1]/position/ticketsText", screen);

		play.Do("call EconomicGUI.OnLeaderboardTab 2");
		play.Wait(0.5f);
		screen = play.Show();
		// Only the account with a Room0 value is listed on the room board, while the position
		// panel still shows the player second.
		Assert.Contains("LeaderboardItem(Clone)/coinsText: \"40\"", screen);
		Assert.Equal(new[] { "Bob" }, Names(2));
		Assert.Contains("tabs[2]/position/positionText: \"#2\"", screen);
	}

	[Fact]
	public void FriendsListsBackendFriendsAndUnlockedBotsAndRemovesThroughTheDialog()
	{
		Play play = Play.AtMainMenu();
		string bob = OtherPlayer(play, "Bob", 0, 0);
		BackendController.AddFriend(bob, null);
		play.Do("call EconomicGUI.OpenPanelFriends");
		play.Wait(1);
		string[] names = UnityEngine.Object.FindObjectsOfType<FriendItemGUI>().Select(f => f.playerNameText.text).ToArray();
		// The backend friend comes first, then the config's bots of level 1 or less, in config
		// order.
		Assert.Equal(new[] { "Bob" }.Concat(Info.Bots.Where(b => b.level <= 1).Select(b => b.botName)), names);
		Assert.Contains("FriendItem(Clone)/offlineText", play.Show());

		int row = Index<FriendItemGUI>(f => f.playerNameText.text == "Bob");
		// The toggle is set and its handler called, which must mark the friend as followed.
		play.Do("set FriendItemGUI[" + row + "].notificationsToggle.isOn true", "call FriendItemGUI[" + row + "].OnNotificationValueChange");
		Assert.True(Play.Controller.IsFriendFollowing(bob));

		play.Do("call FriendItemGUI[" + row + "].OnDelete");
		Assert.Contains("friendDeleteDialogGUI/playerNameText: \"Bob\"", play.Show());
		// Confirming removes the friend both from the list and from the backend.
		play.Do("call FriendDeleteDialogGUI.OnDeleteConfirm");
		play.Wait(1);
		Assert.DoesNotContain("Bob", play.Show());
		Assert.False(BackendController.IsFriend(bob));
	}

	[Fact]
	public void FriendRequestsAreResetOnlyOnlineOnceTheirTimeHasPassed()
	{
		Play play = Play.AtMainMenu();
		// Two requests, and a reset time one minute in the past.
		Play.Player.friendsRequested = new[] { "a", "b" };
		Play.Player.friendsNextResetTime = BackendController.GetServerTime().AddMinutes(-1);
		// Offline, opening the panel keeps the requests even though the time has passed.
		PlayerController.online = false;
		play.Do("call EconomicGUI.OpenPanelFriends");
		Assert.Equal(2, Play.Player.friendsRequested.Length);

		PlayerController.online = true;
		// Online, the list is reset to a single empty entry and the next reset time moves past the
		// server time.
		play.Do("call EconomicGUI.OpenPanelFriends");
		Assert.Equal(new[] { "" }, Play.Player.friendsRequested);
		Assert.True(Play.Player.friendsNextResetTime > BackendController.GetServerTime());
		Assert.Contains("m_FriendsGUI/resetTimeLeftText: \"" + Play.Controller.GetFriendsResetTimeLeft() + "\"", play.Show());
	}

	[Fact]
	public void CollectionsShowTheFoundItemsAndACompletedOnesBonus()
	{
		Play play = Play.AtMainMenu();
		// Item 2 of room 0: only the third image shows, and the room is not complete.
		Play.Player.collectedItems[0, 2] = true;
		play.Do("call EconomicGUI.OpenPanelCollections");
		EconomicGUI.CollectionsGUI panel = Play.Get<EconomicGUI>().m_CollectionsGUI;
		Assert.Equal(new[] { false, false, true, false, false, false, false, false }, panel.itemImages.Select(i => i.gameObject.activeSelf));
		Assert.False(panel.completed.activeSelf);

		// All eight items are set; OnCollectionRoom 0 redraws room 0, which then shows as
		// completed with the room's daily reward coins as its bonus.
		for (int i = 0; i < 8; i++)
			Play.Player.collectedItems[0, i] = true;
		play.Do("call EconomicGUI.OnCollectionRoom 0");
		Assert.True(panel.completed.activeSelf);
		Assert.Contains("m_CollectionsGUI/bonusCoinsText: \"" + Info.Rooms[0].dailyRewardCoins + "\"", play.Show());
	}

	[Fact]
	public void FacebookLoginFromTheMenuLinksTheAccountAndInvitesFriends()
	{
		Play play = Play.AtMainMenu();
		string guestId = Play.Controller.GetPlayerId();
		play.Do("call EconomicGUI.OpenPanelFriends");
		Assert.Contains("m_FriendsGUI/facebookLoginButton", play.Show());
		// Logging in from the menu links the account, takes the Facebook name and marks the login
		// objective done, and the invite button replaces the login button.
		play.Do("call EconomicGUI.OnFacebookLogin");
		play.Wait(1);
		Assert.Equal("100000000000001", Play.Player.fbId);
		Assert.Equal("Sam", Play.Controller.GetPlayerName());
		Assert.Contains("m_FriendsGUI/facebookInviteButton", play.Show());
		Assert.Equal(ActionState.Done, Play.Controller.GetRewardedAction("obj.loginfacebook"));
		play.Do("call EconomicGUI.OnFacebookInvite");
		play.Wait(0.5f);
		// The three invited friends complete the invite objective once it is open (level 2).
		Play.Controller.AddXP(1000, true);
		// Checked by a direct call rather than by waiting, so the objective's state is read right
		// after.
		Play.Get<RewardedActionsController>().CheckRewardedActions();
		Assert.Equal(ActionState.Done, Play.Controller.GetRewardedAction("obj.invitefacebookfriends"));

		// Linked: the next start logs in with Facebook into the same account.
		play.Start("Loading");
		play.ToMainMenu();
		Assert.Equal(guestId, Play.Controller.GetPlayerId());
		Assert.Equal("Sam", Play.Controller.GetPlayerName());
	}

	[Fact]
	public void ATakenDisplayNameIsSentAgainWithALongerIdSuffix()
	{
		Play play = Play.AtMainMenu();
		string id = Play.Controller.GetPlayerId();
		// Another account with the same name and a suffix of the first four characters of the
		// player's id, given a stat so it shows on the board.
		PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "other", CreateAccount = true }, null, null);
		PlayFabClientAPI.UpdateUserTitleDisplayName(new UpdateUserTitleDisplayNameRequest { DisplayName = "Alice||" + id.Substring(0, 4) }, null, null);
		PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new List<StatisticUpdate> {
			new StatisticUpdate { StatisticName = "PeriodCoins", Value = 10 } } }, null, null);
		// Back into the player's account before renaming.
		PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = SystemInfo.deviceUniqueIdentifier }, null, null);
		Rename(play, "Alice");
		play.Do("call EconomicGUI.OpenPanelLeaderboards");
		play.Wait(0.5f);
		// Both rows read the same name, so the player's rename was stored despite the clash.
		Assert.Equal(new[] { "Alice", "Alice" }, Names(0));
	}
}
