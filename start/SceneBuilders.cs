// The start's scenes: one builder per scene name that the game loads. Each makes the scene's objects with
// the game's classes under an inactive root, wires what points at each other, fills the rest with blank
// objects (SceneKit) and activates the root; the game's own code does everything else.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class SceneBuilders
{
	// Cells of a card and balls of a game, per room layout (Card75 / Card90 / CardFast60).
	const int Cells75 = 25, Cells90 = 27, CellsFast60 = 16;
	const int Balls75 = 75, Balls90 = 90, BallsFast60 = 60;
	// Lines the room shows: chat messages, ranking rows and last balls.
	const int ChatLines = 5, RankingRows = 5, LastBalls = 5;

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	/// <summary>Registers the builders of "Loading", "MainMenu", "Game" and "Admin" with the engine stand-in.</summary>
	public static void Register()
	{
		EngineHost.RegisterScene("Loading", BuildLoading);
		EngineHost.RegisterScene("MainMenu", BuildMainMenu);
		EngineHost.RegisterScene("Game", BuildGame);
		EngineHost.RegisterScene("Admin", BuildAdmin);
	}

	static void BuildLoading()
	{
		KeepSoundController();
		GameObject root = SceneKit.Root("Loading");
		Loading loading = root.AddComponent<Loading>();
		AddPhotonManager(root);

		loading.m_ConsentPopup = SceneKit.Child(root, "m_ConsentPopup", false);
		loading.m_AdsConsentToggle = SceneKit.Add<Toggle>(loading.m_ConsentPopup, "m_AdsConsentToggle");
		loading.m_AnalyticsConsentToggle = SceneKit.Add<Toggle>(loading.m_ConsentPopup, "m_AnalyticsConsentToggle");
		SceneKit.Fill(loading);
		root.SetActive(true);
	}

	static void BuildMainMenu()
	{
		KeepSoundController();
		GameObject root = SceneKit.Root("MainMenu");
		MainMenu menu = root.AddComponent<MainMenu>();
		menu._PhotonManager = AddPhotonManager(root);
		menu.scrollRoomPrefab = Prefab<ScrollRoom>("ScrollRoom", room =>
		{
			SceneKit.Fill(room);
			room.locked.gameObject.AddComponent<Image>();
			room.unlocked.gameObject.AddComponent<Image>();
			room.onlyOnline.SetActive(false);
			room.roomFull.SetActive(false);
			room.outline.SetActive(false);
		});
		menu.m_LockedRoomPopup = SceneKit.Child(root, "m_LockedRoomPopup", false);
		menu.m_LockedRoomLevelText = SceneKit.Add<Text>(menu.m_LockedRoomPopup, "m_LockedRoomLevelText");
		SceneKit.FillPanel(root, menu.m_PrivateGameGUI, "MainMenu.m_PrivateGameGUI");

		// The rate prompt is turned on by MainMenu.Start.
		RateFeedbackGUI rate = menu.m_RateFeedbackGUI = SceneKit.Add<RateFeedbackGUI>(root, "m_RateFeedbackGUI");
		rate.m_FinalMessagePopup = SceneKit.Child(rate.gameObject, "m_FinalMessagePopup", false);
		rate.m_FinalMessageRated = SceneKit.Child(rate.m_FinalMessagePopup, "m_FinalMessageRated");
		rate.m_FinalMessageNotRated = SceneKit.Child(rate.m_FinalMessagePopup, "m_FinalMessageNotRated");
		rate.m_FinalMessageFeedback = SceneKit.Child(rate.m_FinalMessagePopup, "m_FinalMessageFeedback");
		SceneKit.Fill(rate);
		rate.gameObject.SetActive(false);

		AddEconomicGUI(root);
		SceneKit.Fill(menu);
		root.SetActive(true);
	}

	static void BuildGame()
	{
		KeepSoundController();
		GameInfo info = Singleton<InfoController>.Instance.GameInfo;
		int buyButtons = info.NumCards.Length;
		int maxCards = info.NumCards.Max(n => n.cards);

		GameObject root = SceneKit.Root("Game");
		GameGUI gui = root.AddComponent<GameGUI>();
		gui._PhotonManager = AddPhotonManager(root);
		gui.m_EconomicGUI = AddEconomicGUI(root);
		AddRoom(root, gui.m_Room75, "m_Room75", maxCards, Cells75, Balls75);
		AddRoom(root, gui.m_Room90, "m_Room90", maxCards, Cells90, Balls90);
		AddRoom(root, gui.m_RoomFast60, "m_RoomFast60", maxCards, CellsFast60, BallsFast60);

		var sizes = new Dictionary<string, int>
		{
			["GameGUI.m_BuyCardsGUI.cardsButtons"] = buyButtons,
			["GameGUI.m_BuyCardsGUI.isLocked"] = buyButtons,
			["GameGUI.m_BuyCardsGUI.padlocks"] = buyButtons,
			["GameGUI.m_BuyCardsGUI.cardsCost"] = buyButtons,
			["GameGUI.m_GameWaitGUI.texts"] = 1,   // the one text shows every count
		};
		SceneKit.FillPanel(root, gui.m_BuyCardsGUI, "GameGUI.m_BuyCardsGUI", false, sizes);
		SceneKit.FillPanel(root, gui.m_GameWaitGUI, "GameGUI.m_GameWaitGUI", false, sizes);
		SceneKit.FillPanel(root, gui.m_GameCallGUI, "GameGUI.m_GameCallGUI");
		SceneKit.FillPanel(root, gui.m_PlayerLevelGUI, "GameGUI.m_PlayerLevelGUI");
		AddGameEnd(root, gui.m_GameEndGUI);

		// Popups and dialogs hold their texts and buttons.
		GameGUI.NotificationsGUI notes = gui.m_NotificationsGUI;
		Popup(root, notes, "newLevelPopup", "newLeveText", "newLeveRewardText", "unlockLevelShareButton", "unlockLevelOKButton");
		Popup(root, notes, "unlockedFriendPopup", "unlockedFriendRawImage", "unlockedFriendNameText", "unlockFriendShareButton", "unlockFriendOKButton");
		Popup(root, notes, "unlockedRoomPopup", "unlockedRoomRawImage", "unlockedRoomBingoTypeText", "unlockedRoomOnlineText",
			"unlockRoomShareButton", "unlockRoomPlayNewRoomButton");
		Popup(root, notes, "chestsRewardPopup", "chestsRewardResultObject", "chestsRewardRawImage", "chestsRewardResultCoins",
			"chestsRewardCoinsText", "chestsRewardTicketsText");
		Popup(root, gui, "m_ConfirmLeaveRoomDialog", "m_ConfirmLeaveRoomDefaultSelected");
		Popup(root, gui, "m_ConfirmLeaveRoomWithErrorDialog", "m_ConfirmLeaveRoomWithErrorTickets", "m_ConfirmLeaveRoomWithErrorEnergy",
			"m_ConfirmLeaveRoomWithErrorDefaultSelected");
		Popup(root, gui, "m_TutorialEndDialog", "m_TutorialEndText", "m_TutorialEndDefaultSelected");
		Popup(root, gui, "m_Loading", "m_Slider");
		Popup(root, gui.m_ReportPlayerGUI, "popup", "player", "reportButton", "comment");
		Popup(root, gui.m_OnlineMessagesGUI, "popup", "joiningRoom", "serverError", "connectionLost", "leavingRoom", "roomFull");

		// Boosters and prizes are in the room's common panel and turned on when the cards are bought.
		GameGUI.RoomCommonGUI common = gui.m_RoomCommonGUI;
		common.panel = SceneKit.Child(root, "m_RoomCommonGUI", false);
		common.boostersGUI = SceneKit.Add<BoostersGUI>(common.panel, "boostersGUI");
		common.prizesGUI = SceneKit.Add<PrizesGUI>(common.panel, "prizesGUI");
		common.gameInfoWaitingNextGame = SceneKit.Child(root, "gameInfoWaitingNextGame", false);

		RoomBroadcaster broadcaster = SceneKit.Add<RoomBroadcaster>(root, "RoomBroadcaster");
		RoomBroadcaster.ElementsBrodcastGUI receivers = broadcaster.m_ElementsBrodcastGUI;
		receivers.gameGUI = gui;
		receivers.gameInfoGUI = SceneKit.Add<GameInfoGUI>(root, "GameInfoGUI");
		receivers.gameInfoWaitingNextGameGUI = common.gameInfoWaitingNextGame.AddComponent<GameInfoGUI>();
		receivers.socialChatGUI = SceneKit.Add<SocialChatGUI>(root, "SocialChatGUI");
		receivers.bingoBallsSlider = SceneKit.Add<BingoBallsSlider>(root, "BingoBallsSlider");
		receivers.rankingGUI = SceneKit.Add<RankingGUI>(root, "RankingGUI");
		receivers.playerAuto = SceneKit.Add<PlayerAuto>(root, "PlayerAuto");
		receivers.infoRewardsGUI = SceneKit.Add<InfoRewardsGUI>(root, "InfoRewardsGUI");
		AddRankingRows(receivers.rankingGUI);

		var roomSizes = new Dictionary<string, int>
		{
			["SocialChatGUI.messageTexts"] = ChatLines,
			["SocialChatGUI.stickerImages"] = ChatLines,
			["BingoBallsSlider.balls"] = LastBalls,
			["BingoBall.BgColours"] = 10,   // BingoBall.SetNumber colours by column (1..9) or by tens (0..9)
		};
		Popup(common.boostersGUI.gameObject, common.boostersGUI, "boosterPopup", "boosterDescriptionText", "energyCostText", "energyText");
		foreach (Component c in new Component[] { common.boostersGUI, common.prizesGUI, receivers.gameInfoGUI, receivers.gameInfoWaitingNextGameGUI,
			receivers.socialChatGUI, receivers.bingoBallsSlider, receivers.infoRewardsGUI })
			SceneKit.Fill(c, roomSizes);
		common.boostersGUI.gameObject.SetActive(false);
		common.prizesGUI.gameObject.SetActive(false);
		foreach (BingoBall ball in receivers.bingoBallsSlider.balls)
			ball.gameObject.SetActive(false);

		SceneKit.Fill(gui, sizes);
		root.SetActive(true);
	}

	// A room layout: its panel (hidden until the game shows it) holding the card slots and the tables.
	static void AddRoom(GameObject root, GameGUI.RoomGUI room, string name, int maxCards, int cells, int balls)
	{
		room.panel = SceneKit.Child(root, name, false);
		room.cards = new CardGUI[maxCards];
		// Every array of CardGUI is indexed like the card's cells.
		var cellSizes = typeof(CardGUI).GetFields().Where(f => f.FieldType.IsArray).ToDictionary(f => "CardGUI." + f.Name, f => cells);
		for (int i = 0; i < maxCards; i++)
		{
			room.cards[i] = SceneKit.Add<CardGUI>(room.panel, "cards[" + i + "]");
			SceneKit.Fill(room.cards[i], cellSizes);
		}
		SceneKit.FillPanel(root, room, "GameGUI." + name, sizes: new Dictionary<string, int> { ["CalledNumbersTable.calledMarks"] = balls });
	}

	// The end of a game: round over, the winners (resume) and the result in its panel; the chests popup
	// stays outside, as it opens after the panel closes.
	static void AddGameEnd(GameObject root, GameGUI.GameEndGUI end)
	{
		end.chestButtonPrefab = Prefab<ChestButtonGUI>("ChestButton", chest =>
		{
			SceneKit.Fill(chest);
			chest.itemRawImage.gameObject.SetActive(false);
			chest.coinsResult.SetActive(false);
		});
		SceneKit.FillPanel(root, end, "GameGUI.m_GameEndGUI", false, null, "panel", "roundOvertext", "result", "resume");
		Popup(end.panel, end, "result", "resultDefaultSelected", "resultPanel", "resultWTPanel");
		Popup(end.result, end, "resultPanel", "xpText", "coinsText", "keysText", "chestsText");
		Popup(end.result, end, "resultWTPanel", "xpWTText", "coinsWTText", "keysWTText", "chestsWTText", "ticketsWTText");
		Popup(end.panel, end, "resume", "bingoPlayerImage", "bingoPlayerText", "bingoRewardText", "doublePlayerImage", "doublePlayerText",
			"doubleRewardText", "linePlayerImage", "linePlayerText", "lineRewardText", "jackpotWin", "jackpotNextRound");
		Popup(end.resume, end, "jackpotWin", "jackpotPlayerImage", "jackpotPlayerText", "jackpotRewardText");
		Popup(end.resume, end, "jackpotNextRound", "jackpotNextRoundText");
		end.jackpotWin.SetActive(false);
		end.jackpotNextRound.SetActive(false);
		Popup(root, end, "openChestsPopup", "openChestsParent", "openChestsCloseButton", "openChestsDefaultSelected");
	}

	// The named fields of a group (or of the screen itself) inside its popup object, which starts hidden.
	static void Popup(GameObject parent, object group, string popup, params string[] fields)
	{
		SceneKit.FillPanel(parent, group, group.GetType().Name, false, null, popup, fields);
	}

	static void AddRankingRows(RankingGUI ranking)
	{
		ranking.rows = new GameObject[RankingRows];
		ranking.playerImages = new RawImage[RankingRows];
		ranking.playerNameTexts = new Text[RankingRows];
		ranking.cells2CallTexts = new Text[RankingRows];
		for (int i = 0; i < RankingRows; i++)
		{
			GameObject row = ranking.rows[i] = SceneKit.Child(ranking.gameObject, "rows[" + i + "]", false);
			ranking.playerImages[i] = SceneKit.Add<RawImage>(row, "playerImage");
			ranking.playerNameTexts[i] = SceneKit.Add<Text>(row, "playerNameText");
			ranking.cells2CallTexts[i] = SceneKit.Add<Text>(row, "cells2CallText");
		}
	}

	static void BuildAdmin()
	{
		KeepSoundController();
		GameInfo info = Singleton<InfoController>.Instance.GameInfo;
		GameObject root = SceneKit.Root("Admin");
		AdminGUI admin = root.AddComponent<AdminGUI>();
		AddPhotonManager(root);

		admin.m_GroupPanel = SceneKit.Child(root, "m_GroupPanel", false);
		admin.m_GroupButtons = Buttons(admin.m_GroupPanel, "m_GroupButtons", info.RoomGroups.Length, out admin.m_GroupNames);
		admin.m_SelectRoomPanel = SceneKit.Child(root, "m_SelectRoomPanel", false);
		admin.m_RoomButtons = Buttons(admin.m_SelectRoomPanel, "m_RoomButtons", info.Rooms.Length, out admin.m_RoomNames);
		admin.m_RoomPanel = SceneKit.Child(root, "m_RoomPanel", false);

		GameInfoAdmin gameInfo = SceneKit.Add<GameInfoAdmin>(admin.m_RoomPanel, "GameInfoAdmin");
		RoomBroadcaster broadcaster = SceneKit.Add<RoomBroadcaster>(root, "RoomBroadcaster");
		broadcaster.m_ElementsBrodcastGUI.adminGameInfo = gameInfo;
		SceneKit.Fill(gameInfo);
		gameInfo.m_Ready.SetActive(false);
		gameInfo.m_Go.SetActive(false);

		SceneKit.Fill(admin, under: admin.m_RoomPanel);
		root.SetActive(true);
	}

	// Buttons, each with its name as its label.
	static Button[] Buttons(GameObject parent, string name, int count, out Text[] labels)
	{
		var buttons = new Button[count];
		labels = new Text[count];
		for (int i = 0; i < count; i++)
		{
			buttons[i] = SceneKit.Add<Button>(parent, name + "[" + i + "]");
			labels[i] = SceneKit.Add<Text>(buttons[i].gameObject, "name");
		}
		return buttons;
	}

	// The top bar and its panels, the same in the main menu and in the room.
	static EconomicGUI AddEconomicGUI(GameObject root)
	{
		GameInfo info = Singleton<InfoController>.Instance.GameInfo;
		EconomicGUI eco = SceneKit.Add<EconomicGUI>(root, "EconomicGUI");
		GameObject go = eco.gameObject;
		var sizes = new Dictionary<string, int>
		{
			["EconomicGUI.m_CollectionsGUI.itemImages"] = info.Rooms.Min(r => r.collection.Length),
		};

		eco.m_ShopGUI.dealPrefab = Prefab<DealUI>("Deal", deal => SceneKit.Fill(deal));
		SceneKit.FillPanel(go, eco.m_TopBarGUI, "EconomicGUI.m_TopBarGUI", true, sizes);
		// The shop: one sub-panel per currency, each holding its deals.
		EconomicGUI.ShopGUI shop = eco.m_ShopGUI;
		shop.panel = SceneKit.Child(go, "m_ShopGUI", false);
		Popup(shop.panel, shop, "coinsPanel", "coinsContent");
		Popup(shop.panel, shop, "ticketsPanel", "ticketsContent", "rewardedVideoButton");
		Popup(shop.panel, shop, "energyPanel", "energyContent");
		Popup(shop.panel, shop, "keysPanel", "keysContent");
		SceneKit.FillPanel(go, eco.m_TimeDealGUI, "EconomicGUI.m_TimeDealGUI", false, sizes);
		SceneKit.FillPanel(go, eco.m_DailyRewardGUI, "EconomicGUI.m_DailyRewardGUI", false, sizes);
		SceneKit.FillPanel(go, eco.m_SettingsGUI, "EconomicGUI.m_SettingsGUI", false, sizes);
		eco.m_SettingsGUI.languageDropdown.AddOptions(info.AudioLocalizations.Select(a => a.locale).ToList());

		ObjectiveContent objectives = eco.m_ObjectivesGUI.objectiveContent = SceneKit.Add<ObjectiveContent>(
			eco.m_ObjectivesGUI.panel = SceneKit.Child(go, "m_ObjectivesGUI", false), "objectiveContent");
		objectives.objectivePrefab = Prefab<ObjectiveGUI>("Objective", row =>
		{
			SceneKit.Fill(row);
			row.doneImage.AddComponent<Selectable>();
		});
		SceneKit.Fill(objectives);
		SceneKit.FillPanel(go, eco.m_ObjectivesGUI, "EconomicGUI.m_ObjectivesGUI", false, sizes);

		// Global, friends and room boards, in that order, each tab with its list and the player's place.
		EconomicGUI.LeaderboardsGUI boards = eco.m_LeaderboardsGUI;
		boards.panel = SceneKit.Child(go, "m_LeaderboardsGUI", false);
		boards.tabs = new GameObject[3];
		boards.contents = new LeaderboardContent[3];
		boards.positions = new LeaderboardPositionGUI[3];
		GameObject leaderboardRow = Prefab<LeaderboardItemGUI>("LeaderboardItem", row => SceneKit.Fill(row));
		for (int i = 0; i < 3; i++)
		{
			boards.tabs[i] = SceneKit.Child(boards.panel, "tabs[" + i + "]");
			LeaderboardContent content = boards.contents[i] = SceneKit.Add<LeaderboardContent>(boards.tabs[i], "content");
			LeaderboardPositionGUI position = boards.positions[i] = SceneKit.Add<LeaderboardPositionGUI>(boards.tabs[i], "position");
			content.leaderboardPrefab = leaderboardRow;
			content.isFriends = position.isFriends = i == 1;
			content.isRoom = position.isRoom = i == 2;
			SceneKit.Fill(content);
			SceneKit.Fill(position);
		}
		SceneKit.FillPanel(go, boards, "EconomicGUI.m_LeaderboardsGUI", false, sizes);

		FriendsContent friends = eco.m_FriendsGUI.friendsContent = SceneKit.Add<FriendsContent>(
			eco.m_FriendsGUI.panel = SceneKit.Child(go, "m_FriendsGUI", false), "friendsContent");
		friends.friendsPrefab = Prefab<FriendItemGUI>("FriendItem", row =>
		{
			SceneKit.Fill(row);
			row.botLocationText.gameObject.SetActive(false);
			row.offlineText.SetActive(false);
		});
		SceneKit.Fill(friends);
		SceneKit.FillPanel(go, eco.m_FriendsGUI, "EconomicGUI.m_FriendsGUI", false, sizes);
		eco.m_FriendsGUI.friendDeleteDialogGUI.gameObject.SetActive(false);
		SceneKit.FillPanel(go, eco.m_CollectionsGUI, "EconomicGUI.m_CollectionsGUI", false, sizes);

		// The profile: the player's name, picture and level on the top bar, the rest in its panel.
		ProfileGUI profile = eco.m_ProfileGUI = SceneKit.Add<ProfileGUI>(eco.m_TopBarGUI.panel, "m_ProfileGUI");
		// The sign pictures, blank and named after the sign (UtilsBingo.GetSignByDate: 0 Aries .. 11 Pisces).
		profile.signs = Enumerable.Range(0, 12).Select(i => (Texture)new Texture2D(1, 1) { name = "sign" + i }).ToArray();
		profile.panel = SceneKit.Child(profile.gameObject, "panel", false);
		profile.playerImage = SceneKit.Add<RawImage>(profile.gameObject, "playerImage");
		profile.playerNameText = SceneKit.Add<Text>(profile.gameObject, "playerNameText");
		profile.playerLevelText = SceneKit.Add<Text>(profile.gameObject, "playerLevelText");
		profile.avatarTogglePrefab = Prefab<AvatarToggle>("AvatarToggle", toggle =>
		{
			SceneKit.Fill(toggle, null, null, "AvatarToggle.profileGUI");
			toggle.fbImage.gameObject.SetActive(false);
		});
		SceneKit.Fill(profile, sizes, profile.panel);
		// Index 0 of both dropdowns means "not set", then the days 1..31 and the months 1..12.
		profile.birthdayDay.AddOptions(Enumerable.Range(0, 32).Select(d => d == 0 ? "-" : d.ToString()).ToList());
		profile.birthdayMonth.AddOptions(Enumerable.Range(0, 13).Select(m => m == 0 ? "-" : m.ToString()).ToList());

		SceneKit.Fill(eco, sizes);
		return eco;
	}

	// Photon's manager is found per scene; its PhotonView comes with it (RequireComponent).
	static PhotonManager AddPhotonManager(GameObject root)
	{
		GameObject go = SceneKit.Child(root, "PhotonManager");
		go.AddComponent<PhotonView>();
		return go.AddComponent<PhotonManager>();
	}

	// The sound controller keeps itself across scenes (DontDestroyOnLoad in its Awake): made once.
	static void KeepSoundController()
	{
		if (UnityEngine.Object.FindObjectOfType<SoundController>() != null)
			return;
		GameObject go = SceneKit.Root("SoundController");
		SoundController sound = go.AddComponent<SoundController>();
		SceneKit.Fill(sound, new Dictionary<string, int>
		{
			// The number call-outs: 1..75 and 1..90 (SoundController.Play_CallOut).
			["SoundLocalization.m_Bingo75NumbersCallOuts"] = 75,
			["SoundLocalization.m_BingoNumbersCallOuts"] = 90,
		});
		go.SetActive(true);
	}

	// A prefab made once and kept (prefabs survive scene loads; EngineHost.Reset destroys them).
	static GameObject Prefab<T>(string name, Action<T> fill) where T : Component
	{
		if (prefabs.TryGetValue(name, out GameObject prefab) && prefab != null)
			return prefab;
		prefab = EngineHost.NewPrefab(name);
		fill(prefab.AddComponent<T>());
		return prefabs[name] = prefab;
	}
}
