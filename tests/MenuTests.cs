/*
 * Each test starts a new player at the main menu and drives the top bar's panels with the same
 * string commands. The test then reads the screen through Play.Show's text dump of visible
 * elements ("path: value"), or reads the player controller. A new player has 100 coins, 30
 * tickets, 10 energy and 3 keys, and the assertions count from these. A store purchase grants
 * nothing until Purchaser.CompletePendingPurchaseForTest completes the pending one. Player fields
 * are set directly (game counts, due times) to reach states such as the video or the rate prompt
 * without playing for them.
 */
using System;
using Appcoins.Purchasing;
using UnityEngine;
using Xunit;

/// <summary>The top bar and its panels (EconomicGUI): shop, billing, limited-time deal, rewarded video,
/// daily reward, settings and the rate-app prompt.</summary>
public class MenuTests
{
	/// <summary>
	/// Re-read on every use; prices and rewards come from the loaded economy data rather than from
	/// literals in the tests.
	/// </summary>
	static EconomyInfo Economy { get { return Singleton<InfoController>.Instance.EconomyInfo; } }

	// A player past the tutorial with three games over two starts (as the ads and the rate prompt ask).
	static void Veteran()
	{
		Play.Player.tutorial = false;
		Play.Player.totalGames = 3;
		Play.Player.timesPlayed = 2;
	}

	[Fact]
	public void TopBarFollowsTheCurrenciesInTheMenuAndInTheRoom()
	{
		Play play = Play.AtMainMenu();
		string screen = play.Show();
		Assert.Contains("m_TopBarGUI/coinsText: \"100\"", screen);
		Assert.Contains("m_TopBarGUI/ticketsText: \"30\"", screen);
		Assert.Contains("m_TopBarGUI/energyText: \"10\"", screen);
		Assert.Contains("m_TopBarGUI/keysText: \"3\"", screen);

		// Tickets are spent outside the GUI, and the bar catches up within 0.1 s.
		Play.Controller.SpendTickets(5);
		play.Wait(0.1f);
		Assert.Contains("m_TopBarGUI/ticketsText: \"25\"", play.Show());

		Veteran();
		play.EnterRoom(0);
		// In the room the same bar sits under Game/EconomicGUI and still shows 25.
		Assert.Contains("Game/EconomicGUI/m_TopBarGUI/ticketsText: \"25\"", play.Show());
		play.Do("call GameGUI.SelectCards 0");
		play.Wait(0.5f);
		Assert.Equal(24, Play.Controller.GetTickets());
		// Once cards are bought the tickets text is no longer in the dump.
		Assert.DoesNotContain("m_TopBarGUI/ticketsText", play.Show());
	}

	[Fact]
	public void EnergyIsBoughtWithCoinsAndRefusedWithTooFew()
	{
		Play play = Play.AtMainMenu();
		play.Do("call EconomicGUI.OpenPanelEnergy");
		play.Wait(0.1f);
		string screen = play.Show();
		// One row per energy deal, each showing its coin price.
		for (int i = 0; i < Economy.energyDeals.Length; i++)
			Assert.Contains("energyContent/EnergyDeal" + i + "/m_Coins: \"" + Economy.energyDeals[i].coins + "\"", screen);

		play.Do("call EconomicGUI.OnBuyEnergy 0");
		play.Wait(0.1f);
		// Deal 0's coin price comes out of the starting 100 coins, and its energy is added to the
		// starting 10.
		Assert.Equal(100 - Economy.energyDeals[0].coins, Play.Controller.GetCoins());
		Assert.Equal(10 + Economy.energyDeals[0].number, Play.Controller.GetEnergy());
		Assert.Contains("m_TopBarGUI/energyText: \"" + (10 + Economy.energyDeals[0].number) + "\"", play.Show());

		// Too few coins: nothing is bought and the coins shop opens instead.
		play.Do("call EconomicGUI.OnBuyEnergy 0", "call EconomicGUI.OnBuyKeys 0");
		Assert.Equal(10 + Economy.energyDeals[0].number, Play.Controller.GetEnergy());
		// The keys deal is refused as well, leaving the starting 3 keys.
		Assert.Equal(3, Play.Controller.GetKeys());
		screen = play.Show();
		// The coins shop has taken the energy panel's place.
		Assert.Contains("coinsContent/CoinsDeal0", screen);
		Assert.DoesNotContain("energyContent/EnergyDeal0", screen);
	}

	[Fact]
	public void AStorePurchaseGrantsNothingUntilPaidThenOnce()
	{
		Play play = Play.AtMainMenu();
		play.Do("call EconomicGUI.OpenPanelTickets", "call EconomicGUI.OnBuyTickets 1");
		// Two seconds pass and nothing is granted: the store purchase is still pending.
		play.Wait(2);
		Assert.Equal(30, Play.Controller.GetTickets());
		Assert.False(Play.Player.isPayer);

		// Completing the pending purchase returns true and grants the deal's total; a second call
		// finds none, and nothing is granted twice.
		Assert.True(Purchaser.CompletePendingPurchaseForTest());
		Assert.Equal(30 + Economy.ticketDeals[1].total, Play.Controller.GetTickets());
		Assert.True(Play.Player.isPayer);
		Assert.False(Purchaser.CompletePendingPurchaseForTest());
		Assert.Equal(30 + Economy.ticketDeals[1].total, Play.Controller.GetTickets());

		play.Do("call EconomicGUI.OnBuyCoins 0");
		Assert.Equal(100, Play.Controller.GetCoins());
		Assert.True(Purchaser.CompletePendingPurchaseForTest());
		Assert.Equal(100 + Economy.coinDeals[0].total, Play.Controller.GetCoins());

		// Without analytics consent (settings) a purchase is not reported to Facebook.
		play.Do("call EconomicGUI.OpenPanelSettings", "set EconomicGUI.m_SettingsGUI.analyticsConsentToggle.isOn false",
			"call EconomicGUI.OnConsentsChange", "call EconomicGUI.OnBuyCoins 0");
		// Completing the purchase runs inside Logged, so its log output is checked.
		Assert.DoesNotContain("FB: purchase", Play.Logged(() => Assert.True(Purchaser.CompletePendingPurchaseForTest())));
	}

	[Fact]
	public void TheOneTimeTicketsPriceIsOfferedOnlyOnce()
	{
		Play play = Play.AtMainMenu();
		play.Do("call EconomicGUI.OnBuyOneTimeTickets 0");
		Assert.True(Purchaser.CompletePendingPurchaseForTest());
		Assert.Equal(30 + Economy.ticketDeals[0].total, Play.Controller.GetTickets());
		Assert.True(Play.Player.oneTimeDeal);

		// Bought once, and never for a deal without a one-time price.
		play.Do("call EconomicGUI.OnBuyOneTimeTickets 0", "call EconomicGUI.OnBuyOneTimeTickets 1");
		// Neither call left a purchase pending.
		Assert.False(Purchaser.CompletePendingPurchaseForTest());
	}

	[Fact]
	public void TheLimitedTimeDealShowsItsTimeLeftAndEndsWhenBought()
	{
		Play play = Play.AtMainMenu();
		play.Wait(1.1f);
		// A second after the start the deal's timer reads just under a day.
		Assert.Contains("m_TopBarGUI/timeDealTimeText: \"23h 59m", play.Show());

		TimeDeal deal = Play.Controller.GetCurrentTimeDeal();
		play.Do("call EconomicGUI.OpenPanelTimeDeal");
		string screen = play.Show();
		Assert.Contains("m_TimeDealGUI/descText: \"" + deal.desc + "\"", screen);
		Assert.Contains("m_TimeDealGUI/timeLeftText: \"23h 59m", screen);

		play.Do("call EconomicGUI.OnBuyTimeDeal");
		// Buying alone grants nothing until the purchase is completed.
		play.Wait(1);
		Assert.Equal(100, Play.Controller.GetCoins());
		Assert.True(Purchaser.CompletePendingPurchaseForTest());
		Assert.Equal(100 + deal.coins, Play.Controller.GetCoins());
		Assert.Equal(30 + deal.tickets, Play.Controller.GetTickets());
		Assert.Equal(10 + deal.energy, Play.Controller.GetEnergy());
		Assert.Equal(3 + deal.keys, Play.Controller.GetKeys());
		// Once bought the deal ends: a second later there is no current deal and its button is
		// gone.
		play.Wait(1.1f);
		Assert.Null(Play.Controller.GetCurrentTimeDeal());
		Assert.DoesNotContain("m_TopBarGUI/timeDealButton", play.Show());
	}

	[Fact]
	public void TheRoomsTicketsPanelOffersAVideoThatPaysTickets()
	{
		Play play = Play.AtMainMenu();
		Veteran();
		// With no tickets, any card option opens the tickets panel.
		Play.Player.tickets = 0;
		play.EnterRoom(0);

		// Too few tickets for the cards: the tickets panel opens with its video.
		play.Do("call GameGUI.SelectCards 0");
		Assert.Contains("m_ShopGUI/ticketsPanel/rewardedVideoButton", play.Show());
		// The video pays its rewardTickets and is counted once.
		play.Do("call EconomicGUI.ShowRewardedVideo true");
		Assert.Equal(Economy.ShowAds.rewardTickets, Play.Controller.GetTickets());
		Assert.Equal(1, Play.Player.rewardedVideos);

		// Buying option 0 uses the tickets the video paid, leaving 0.
		play.Do("call GameGUI.SelectCards 0");
		Assert.Equal(0, Play.Controller.GetTickets());
	}

	[Fact]
	public void TheTicketsVideoWaitsForEnoughGamesAndIsNotForPayers()
	{
		Play play = Play.AtMainMenu();
		play.Do("call EconomicGUI.OpenPanelTickets");
		// A new player with no games gets no video on the tickets panel.
		Assert.DoesNotContain("ticketsPanel/rewardedVideoButton", play.Show());

		Veteran();
		play.Do("call EconomicGUI.OpenPanelTickets");
		Assert.Contains("ticketsPanel/rewardedVideoButton", play.Show());

		// After a completed purchase the player is a payer, and the video is hidden again.
		play.Do("call EconomicGUI.OnBuyTickets 0");
		Assert.True(Purchaser.CompletePendingPurchaseForTest());
		play.Do("call EconomicGUI.OpenPanelTickets");
		Assert.DoesNotContain("ticketsPanel/rewardedVideoButton", play.Show());
	}

	[Fact]
	public void TheDailyRewardIsCollectedWhenDueWithItsLeaderboardBonus()
	{
		Play play = Play.AtMainMenu();
		// A new player's reward is not due yet: collecting gives nothing and the timer shows
		// nearly a day.
		play.Do("call EconomicGUI.OpenPanelDailyReward", "call EconomicGUI.OnCollectDailyReward");
		play.Wait(1.1f);
		string screen = play.Show();
		Assert.Contains("m_DailyRewardGUI/collectButton: button disabled", screen);
		Assert.Contains("m_DailyRewardGUI/timeLeftText: \"23h 59m", screen);
		Assert.Equal(100, Play.Controller.GetCoins());

		// Moving the due time an hour into the past makes the reward collectable.
		Play.Player.rewardLeftTime = DateTime.UtcNow.AddHours(-1);
		play.Do("call EconomicGUI.OpenPanelDailyReward");
		play.Wait(1.1f);
		int bonus = Singleton<InfoController>.Instance.GetLeaderboardReward(1);   // alone on the board: first
		screen = play.Show();
		// An enabled button is dumped as "button" with nothing after it; carriage returns are
		// removed so the line ends the same way on any platform.
		Assert.Contains("m_DailyRewardGUI/collectButton: button\n", screen.Replace("\r", ""));
		Assert.Contains("m_DailyRewardGUI/leaderboardTicketsText: \"" + bonus + "\"", screen);

		play.Do("call EconomicGUI.OnCollectDailyReward");
		Assert.Equal(100 + Economy.DailyRewards[0].coins, Play.Controller.GetCoins());
		// Tickets gain both the day's tickets and the leaderboard bonus.
		Assert.Equal(30 + Economy.DailyRewards[0].tickets + bonus, Play.Controller.GetTickets());
		play.Wait(1.1f);
		screen = play.Show();
		// After collecting, the panel shows the next day's reward and its button is disabled.
		Assert.Contains("m_DailyRewardGUI/coinsText: \"" + Economy.DailyRewards[1].coins + "\"", screen);
		Assert.Contains("m_DailyRewardGUI/collectButton: button disabled", screen);
	}

	[Fact]
	public void ACompletedCollectionAddsItsRoomsDailyBonus()
	{
		Play play = Play.AtMainMenu();
		// Marking every item of room 0's collection completes it, which adds the room's daily
		// coins to the reward.
		for (int i = 0; i < Play.Player.collectedItems.GetLength(1); i++)
			Play.Player.collectedItems[0, i] = true;
		Play.Player.rewardLeftTime = DateTime.UtcNow.AddHours(-1);
		RoomProperties room = Singleton<InfoController>.Instance.GameInfo.Rooms[0];

		play.Do("call EconomicGUI.OpenPanelDailyReward");
		play.Wait(1.1f);
		Assert.Contains("m_DailyRewardGUI/collectionsCoinsText: \"" + room.dailyRewardCoins + "\"", play.Show());
		play.Do("call EconomicGUI.OnCollectDailyReward");
		Assert.Equal(100 + Economy.DailyRewards[0].coins + room.dailyRewardCoins, Play.Controller.GetCoins());
	}

	[Fact]
	public void SettingsAreKeptAcrossStarts()
	{
		Play play = Play.AtMainMenu();
		// A new language sends the game through the Loading scene for its sounds.
		play.Do("call EconomicGUI.OpenPanelSettings", "set EconomicGUI.m_SettingsGUI.languageDropdown.value 1", "call EconomicGUI.OnLanguageChange");
		// Back at the menu before the other settings are changed.
		play.ToMainMenu();
		play.Do("call EconomicGUI.OpenPanelSettings",
			"set EconomicGUI.m_SettingsGUI.musicSlider.value 0.1", "call EconomicGUI.OnMusicVolumeChange",
			"set EconomicGUI.m_SettingsGUI.soundSlider.value 0.7", "call EconomicGUI.OnSoundVolumeChange",
			"set EconomicGUI.m_SettingsGUI.offlineOnlyToggle.isOn true", "call EconomicGUI.OnOfflineOnlyChange",
			"set EconomicGUI.m_SettingsGUI.adsConsentToggle.isOn false", "call EconomicGUI.OnConsentsChange");

		// A fresh start through Loading: everything checked after this has to survive it.
		play.Start("Loading");
		play.ToMainMenu();
		play.Do("call EconomicGUI.OpenPanelSettings");
		string screen = play.Show();
		Assert.Contains("m_SettingsGUI/musicSlider: slider 0.1", screen);
		Assert.Contains("m_SettingsGUI/soundSlider: slider 0.7", screen);
		Assert.Contains("m_SettingsGUI/offlineOnlyToggle: toggle on", screen);
		Assert.Contains("m_SettingsGUI/languageDropdown: dropdown 1", screen);
		Assert.Contains("m_SettingsGUI/adsConsentToggle: toggle off", screen);
		// The chosen language is stored as its dropdown index.
		Assert.Equal("1", Play.Player.locale);
		// Online rooms are then not joined (their label in the chosen Spanish).
		Assert.False(PlayerController.online);
		Assert.Contains("Room3/onlineText: \"En línea\"", screen);
	}

	// From the menu into room 0 and back, as after a game.
	static void ToRoomAndBack(Play play)
	{
		play.EnterRoom(0);
		play.Do("call GameGUI.onHome", "call GameGUI.OnHomeConfirm");
		play.WaitFor(() => Application.loadedLevelName == "MainMenu");
		// One more second passes at the menu before the checks.
		play.Wait(1);
	}

	[Fact]
	public void TheRatePromptComesBackToTheMenuAfterGamesAndKeepsTheRating()
	{
		Play play = Play.AtMainMenu();
		Veteran();
		// Last asked two days ago, so the prompt is due again after the games.
		Play.Player.appRateLastAskedTime = DateTime.UtcNow.AddDays(-2);
		ToRoomAndBack(play);
		Assert.Contains("m_RateFeedbackGUI/m_EnjoyPopup", play.Show());

		// Saying yes to enjoying and to rating ends in the rated message and marks the app as
		// rated.
		play.Do("call RateFeedbackGUI.OnEnjoyYes", "call RateFeedbackGUI.OnRateYes");
		Assert.Contains("m_FinalMessagePopup/m_FinalMessageRated", play.Show());
		Assert.Equal(AppRated.Done, Play.Player.appRated);
	}

	[Fact]
	public void APlayerWhoDeclinesFeedbackIsNotAskedAgain()
	{
		Play play = Play.AtMainMenu();
		Veteran();
		Play.Player.appRateLastAskedTime = DateTime.UtcNow.AddDays(-2);
		ToRoomAndBack(play);
		// Saying no to enjoying and to feedback marks the player as not to be asked again.
		play.Do("call RateFeedbackGUI.OnEnjoyNo", "call RateFeedbackGUI.OnFeedbackNo");
		Assert.Contains("m_FinalMessagePopup/m_FinalMessageFeedback", play.Show());
		Assert.Equal(AppRated.DontAskMore, Play.Player.appRated);

		// Even once the time is due again, the prompt no longer shows.
		Play.Player.appRateLastAskedTime = DateTime.UtcNow.AddDays(-2);
		ToRoomAndBack(play);
		Assert.DoesNotContain("m_EnjoyPopup", play.Show());
	}
}
