/*
 * Runs the in-room bingo screen. Start picks the room (the selected public room, or the private
 * room for private games), shows that bingo type's layout and theme, and asks RoomController to
 * join. After that, the IRoomReceiver callbacks (OnGameState, OnBallCallOut, OnGameInfo) switch
 * panels, cards, banners and sounds as the round moves from buying cards through line, double line
 * and bingo to the end. After EndGame the screen runs a timed chain: round-over text, then
 * winners, then the result, then chests, then queued notifications, each popup's OK handler
 * calling ShowNextNotification for the next one. m_NumCards and nBallsCalled are reset per round,
 * and m_SelectedOnClose carries controller focus across popups so it can be restored when they
 * close.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using I2.Loc;
using UnityEngine.EventSystems;

public class GameGUI : MonoBehaviour,IRoomReceiver 
{
	private int m_CardRows = 1;

	/// <summary>
	/// Progress bar of the loading overlay; this class only resets it to 0 before the main menu
	/// loads.
	/// </summary>
	public Slider m_Slider;
	public GameObject m_Loading;
	/// <summary>
	/// Holds the async load started by LoadMainMenuScene so the coroutine can yield on it.
	/// </summary>
	AsyncOperation m_Async;


	/// <summary>
	/// Start overwrites whatever the inspector assigned with the instance found in the scene; later
	/// calls such as Hide, Show and OpenPanelTickets use it without a null check.
	/// </summary>
	public EconomicGUI m_EconomicGUI;

	/// <summary>
	/// Level number, XP bar and "xp/levelXP" text, filled by UpdatePlayerLevelXP; the panel is
	/// shown only while the buy-cards screen is up.
	/// </summary>
	[System.Serializable]
	public class PlayerLevelGUI {
		public GameObject panel;
		public Text levelText;
		public Slider xpSlider;
		public Text xpText;
	}
	public PlayerLevelGUI m_PlayerLevelGUI;


	/// <summary>
	/// Every array here is indexed by card-count row, the same index as GameInfo.NumCards. isLocked
	/// is written by CheckForLockedBuyCardButtons and read by SelectCards. UpdateFourthBuyButton
	/// touches cardsButtons[3], so at least four buttons are expected.
	/// </summary>
	[System.Serializable]
	public class BuyCardsGUI {
		public GameObject panel;
		public GameObject defaultSelected;
		public Button[] cardsButtons;
		public bool[] isLocked;
		public GameObject[] padlocks;
		public Text[] cardsCost;
		public GameObject lockedPopup;
		public Text lockedPopupLevelText;
		public GameObject lockedDefaultSelected;
		public Toggle noRepeatNumbersToggle;
	}
	public BuyCardsGUI m_BuyCardsGUI;



	/// <summary>
	/// Panel shared by all bingo types, holding boosters, prizes and the waiting-for-next-game
	/// info.
	/// </summary>
	[System.Serializable]
	public class RoomCommonGUI {
		public GameObject panel;
		public BoostersGUI boostersGUI;
		public PrizesGUI prizesGUI;
		public GameObject gameInfoWaitingNextGame;
	}
	public RoomCommonGUI m_RoomCommonGUI;

	/// <summary>
	/// One layout per bingo type. cards must hold as many slots as the largest card count that can
	/// be bought, because InitCardsGUI and OnBallCallOut index it by card number. The tutorial
	/// objects are used only while the player is in the tutorial.
	/// </summary>
	[System.Serializable]
	public class RoomGUI {
		public GameObject panel;
		public CardGUI[] cards;
		public CalledNumbersTable calledNumbersTable;
		public BingosInfo bingosInfo;
		public GameObject tutorialDefaultSelected;
		public GameObject tutorialLine;
		public GameObject tutorialLineSelected;
		public GameObject tutorialDouble;
		public GameObject tutorialDoubleSelected;

	}
	/// <summary>
	/// Start chooses one of these three as m_ActiveRoom. The panels of m_Room90 and m_RoomFast60
	/// are null-checked before hiding, but the panel of m_Room75 is not.
	/// </summary>
	public RoomGUI m_Room75;
	public RoomGUI m_Room90;
	public RoomGUI m_RoomFast60;


	/// <summary>
	/// Countdown texts indexed by seconds left; the last entry also displays any count that does
	/// not have its own text (see OnGameInfo).
	/// </summary>
	[System.Serializable]
	public class GameWaitGUI {
		public GameObject panel;
		public Text[] texts;
	}
	public GameWaitGUI m_GameWaitGUI;


	/// <summary>
	/// Banner announcing who called a line, double line or bingo, with that player's picture.
	/// </summary>
	[System.Serializable]
	public class GameCallGUI {
		public GameObject panel;
		public Text callText;
		public RawImage playerRawImage;
	}
	public GameCallGUI m_GameCallGUI;


	/// <summary>
	/// End-of-round screens in display order: roundOvertext, then resume (winners and rewards),
	/// then result. The WT panel and texts replace the plain ones when tickets were won.
	/// </summary>
	[System.Serializable]
	public class GameEndGUI {
		public GameObject panel;
		public GameObject roundOvertext;
		public GameObject result;
		public GameObject resultDefaultSelected;
		public GameObject resume;
		public RawImage bingoPlayerImage;
		public Text bingoPlayerText;
		public Text bingoRewardText;
		public RawImage doublePlayerImage;
		public Text doublePlayerText;
		public Text doubleRewardText;
		public RawImage linePlayerImage;
		public Text linePlayerText;
		public Text lineRewardText;

		public GameObject jackpotWin;
		public RawImage jackpotPlayerImage;
		public Text jackpotPlayerText;
		public Text jackpotRewardText;
		public GameObject jackpotNextRound;
		public Text jackpotNextRoundText;

		public GameObject resultPanel;
		public GameObject resultWTPanel;
		public Text xpText;
		public Text coinsText;
		public Text keysText;
		public Text chestsText;
		public Text xpWTText;
		public Text coinsWTText;
		public Text keysWTText;
		public Text chestsWTText;
		public Text ticketsWTText;

		public GameObject openChestsPopup;
		public GameObject openChestsParent;
		public GameObject openChestsCloseButton;
		public GameObject openChestsDefaultSelected;
		public GameObject chestButtonPrefab;
	}
	public GameEndGUI m_GameEndGUI;


	/// <summary>
	/// The int fields hold the index of the notification currently on screen, so the share and play
	/// handlers know which level, bot or room to use after the popup is open.
	/// </summary>
	[System.Serializable]
	public class NotificationsGUI {
		// --------------------------------------------
		// New Level
		public GameObject newLevelPopup;
		public GameObject unlockedFriendPopup;
		public GameObject unlockedRoomPopup;
		public Text newLeveText;
		public Text newLeveRewardText;
		public int level;
		public Button unlockLevelShareButton;
		public Button unlockLevelOKButton;
		public RawImage unlockedFriendRawImage;
		public Text unlockedFriendNameText;
		public int friend;
		public Button unlockFriendShareButton;
		public Button unlockFriendOKButton;
		public RawImage unlockedRoomRawImage;
		public Text unlockedRoomBingoTypeText;
		public Text unlockedRoomOnlineText;
		public int room;
		public Button unlockRoomShareButton;
		public Button unlockRoomPlayNewRoomButton;
		public GameObject chestsRewardPopup;
		public GameObject chestsRewardResultObject;
		public RawImage chestsRewardRawImage;
		public GameObject chestsRewardResultCoins;
		public Text chestsRewardCoinsText;
		public Text chestsRewardTicketsText;
		public int newRoom;
	}
	public NotificationsGUI m_NotificationsGUI;




	/// <summary>
	/// Two leave dialogs: the plain one, and the error one that offers a refund of the tickets and
	/// energy spent. The pause overlay is shown only when time is frozen.
	/// </summary>
	public GameObject m_ConfirmLeaveRoomDialog;
	public GameObject m_ConfirmLeaveRoomPause;
	public GameObject m_ConfirmLeaveRoomDefaultSelected;
	public GameObject m_ConfirmLeaveRoomWithErrorDialog;
	public Text m_ConfirmLeaveRoomWithErrorTickets;
	public Text m_ConfirmLeaveRoomWithErrorEnergy;
	public GameObject m_ConfirmLeaveRoomWithErrorDefaultSelected;
	public GameObject m_ConfirmLeaveRoomOnCancelSelected;


	[System.Serializable]
	public class ReportPlayerGUI {
		public GameObject popup;
		public GameObject popupReported;
		public Text player;
		public Button reportButton;
		public InputField comment;
	}
	public ReportPlayerGUI m_ReportPlayerGUI;

	/// <summary>
	/// Set when the report popup opens and sent by OnReportPlayer.
	/// </summary>
	private string ReporteeID = string.Empty;
	/// <summary>
	/// Mirror of the comment field, updated on every edit by OnCommentChange.
	/// </summary>
	private string reportPlayerComment = string.Empty;





	public GameObject m_TutorialEndDialog;
	public Text m_TutorialEndText;
	public GameObject m_TutorialEndDefaultSelected;








	/// <summary>
	/// One shared popup with one child per message. OnGameState and OnBallCallOut hide every child
	/// first, so at most one message shows at a time.
	/// </summary>
	[System.Serializable]
	public class OnlineMessagesGUI {
		public GameObject popup;
		public GameObject joiningRoom;
		public GameObject serverError;
		public GameObject connectionLost;
		public GameObject leavingRoom;
		public GameObject roomFull;
	}
	public OnlineMessagesGUI m_OnlineMessagesGUI;



	[System.Serializable]
	public class RoomThemeGUI {
		public RawImage background;
		public RawImage skyline;
	}
	public RoomThemeGUI m_RoomThemeGUI;

	public ParticleSystem m_BingoEffect;

	/// <summary>
	/// Layout of the current bingo type, chosen once in Start; every card, table and tutorial
	/// access goes through it.
	/// </summary>
	private RoomGUI m_ActiveRoom;

	/// <summary>
	/// Set only by the OnRoomProperties callback. Start reads its online flag right after calling
	/// JoinRoom, and InitCardsGUI reads its type and tickets.
	/// </summary>
	private RoomProperties m_RoomProperties;

	/// <summary>
	/// Passed to the callout sound so the right voice set plays for the bingo type.
	/// </summary>
	private BingoType m_BingoType;

	/// <summary>
	/// Cards the player holds this round. Zero means spectating. It is set by InitCardsGUI, reset
	/// by OnGameWait, and only that many card slots receive ball calls.
	/// </summary>
	private int m_NumCards;

	/// <summary>
	/// How many entries of the server's ball list have already been applied, so OnBallCallOut
	/// handles only the new tail.
	/// </summary>
	private int nBallsCalled;
	
	public GameObject m_Tutorial;

	public GameObject m_HomeButton;

  /// <summary>
  /// True after ServerError or ConnectionLost until the next EndGame; onHome uses it to offer the
  /// refund dialog.
  /// </summary>
  private bool gameWithError;

	/// <summary>
	/// Focus to restore when a popup or call banner closes. It is written by every method that
	/// opens one and read by the matching close handler.
	/// </summary>
	private GameObject m_SelectedOnClose;

	/// <summary>
	/// Unity entry point: sets up the room layout, theme and buy buttons, then joins the room.
	/// Everything after that is driven by the IRoomReceiver callbacks.
	/// </summary>
	void Start()
	{
		m_EconomicGUI = FindObjectOfType<EconomicGUI>();
		if (m_EconomicGUI == null) {
			Debug.LogWarning ("NO Economic GUI found");
		}

		UpdatePlayerLevelXP ();

		// The toggle is set before its listeners are added, so this initial assignment does not
		// call SetNoRepeatNumbers or UpdateFourthBuyButton.
		m_BuyCardsGUI.noRepeatNumbersToggle.isOn = Singleton<PlayerController>.Instance.Player.noRepeatNumbers;
		m_BuyCardsGUI.noRepeatNumbersToggle.onValueChanged.AddListener(Singleton<PlayerController>.Instance.SetNoRepeatNumbers);
		// Changing the no-repeat option can change whether four cards are allowed, so the fourth
		// buy button is recomputed on each change.
		m_BuyCardsGUI.noRepeatNumbersToggle.onValueChanged.AddListener(noRepeat => UpdateFourthBuyButton ());

		int currentRoomNumber = Singleton<PlayerController>.Instance.GetSelectedRoom();
		// A negative selected room falls back to room 0, which also sets the music track below.
		if (currentRoomNumber < 0) {
			currentRoomNumber = 0;
		}

		RoomProperties roomProperties = Singleton<InfoController>.Instance.GetRoomProperties (currentRoomNumber, true);

		// Private games replace the public room with the private room number; the second argument
		// to GetRoomProperties is passed through as given.
		if(!Singleton<RoomController>.Instance.PublicGame){
			roomProperties = Singleton<InfoController>.Instance.GetRoomProperties (Singleton<RoomController>.Instance.PrivateRoomNum, false);
		}

		m_BingoType = roomProperties.type;

		// Any type that is neither Bingo75 nor BingoFast60 gets the 90-ball layout.
		if (m_BingoType == BingoType.Bingo75) {
			m_ActiveRoom = m_Room75;
		}else if(m_BingoType == BingoType.BingoFast60) {
			m_ActiveRoom = m_RoomFast60;
		}
		else {
			m_ActiveRoom = m_Room90;
		}

		// All layouts start hidden; OnCardsBougth shows the active one once cards exist.
		m_Room75.panel.SetActive (false);
		if (m_Room90.panel != null) {
			m_Room90.panel.SetActive (false);
		}
		if (m_RoomFast60.panel != null) {
			m_RoomFast60.panel.SetActive (false);
		}


		m_RoomThemeGUI.background.color = UtilsBingo.HexToColor (roomProperties.bgcolor);
		m_RoomThemeGUI.skyline.texture = Resources.Load (roomProperties.skylinePath) as Texture;	


		// The joining message stays up until the first OnGameState or OnBallCallOut hides it.
		m_OnlineMessagesGUI.popup.SetActive (true);
		m_OnlineMessagesGUI.joiningRoom.SetActive (true);

		Singleton<RoomController>.Instance.JoinRoom (roomProperties);

		// Fills the buy-button costs and padlocks from the room ticket price and the player's
		// level.
		CheckForLockedBuyCardButtons ();

		//Hide Home button if tutorial
		m_HomeButton.SetActive(!Singleton<PlayerController>.Instance.Player.tutorial);
		if (m_Tutorial != null) {
			m_Tutorial.SetActive(Singleton<PlayerController>.Instance.Player.tutorial);
		}


		// The music track is the room number plus one, so room 0 plays track 1. Private games
		// still use the public selection here.
		SoundController.Instance.Play_Music(currentRoomNumber+1);

		BingoAnalytics.TrackEventJoinRoom(roomProperties.roomName, roomProperties.type.ToString(), Singleton<PlayerController>.Instance.Player.tutorial);

		_PhotonManager = GameObject.FindObjectOfType<PhotonManager>();
		// Offline rooms and the tutorial play without Photon, so an existing connection is
		// dropped.
		if(_PhotonManager != null && (m_RoomProperties.online == false || Singleton<PlayerController>.Instance.Player.tutorial == true)){
			_PhotonManager.Disconnect();
		}
	}
		

	public PhotonManager _PhotonManager;

	/// <summary>
	/// Escape, or whatever UtilsBingo treats as escape, opens the leave dialog through onHome.
	/// </summary>
	void Update ()
    {
			if (UtilsBingo.IsKeyEscape())
	    {
				onHome();
				return;
	    }
	}




	#region IRoomReceiver implementation

	public void OnRoomProperties (RoomProperties _RoomProperties)
	{
		m_RoomProperties = _RoomProperties;
	}

	/// <summary>
	/// Hides every online message first. Each state then shows only its own popup, or none, so an
	/// earlier error or joining message never lingers.
	/// </summary>
	public void OnGameState (GameState gameState, string playerId)
	{
		m_OnlineMessagesGUI.popup.SetActive (false);
		m_OnlineMessagesGUI.joiningRoom.SetActive (false);
		m_OnlineMessagesGUI.leavingRoom.SetActive (false);
		m_OnlineMessagesGUI.serverError.SetActive (false);
		m_OnlineMessagesGUI.connectionLost.SetActive (false);
		m_OnlineMessagesGUI.roomFull.SetActive (false);
		
		
		
		switch (gameState) {
		case GameState.JoiningRoom:
			m_OnlineMessagesGUI.popup.SetActive (true);
			m_OnlineMessagesGUI.joiningRoom.SetActive (true);
			break;

		case GameState.WaitingNextGame:
			OnGameWaitNextGame ();
			break;

		// A new round is starting, so the waiting-for-next-game info from a spectated round is
		// cleared before the buy step.
		case GameState.Waiting:
			m_RoomCommonGUI.gameInfoWaitingNextGame.SetActive (false);
			OnGameWait ();
			break;

		case GameState.ToLine:
			m_ActiveRoom.bingosInfo.ShowLines ();
			OnGameStart ();

			// In the tutorial, focus goes to the tutorial prompt; otherwise it goes to the first
			// card's call button, unless something active is already selected.
			if(Singleton<PlayerController>.Instance.Player.tutorial == true){
				EventSystem.current.SetSelectedGameObject(m_ActiveRoom.tutorialDefaultSelected);
			}else{
				UtilsBingo.SelectIfNotActiveSelected(m_ActiveRoom.cards[0].GetComponent<CardGUI>().GetSelectableCallButton());
			}
			break;

		// A line was called. Cards stop offering line calls, the banner shows who called it, and
		// focus is saved and cleared while the banner is up.
		case GameState.Line:

			if(m_ActiveRoom.tutorialLine){
				m_ActiveRoom.tutorialLine.SetActive(false);
			}

			OnLineCalled (playerId);
			NavigationSaveSelected();
			break;

		// Play moves on to double lines. The banner is hidden and focus returns to what was saved
		// when the line was called, or to the first card's call button.
		case GameState.ToDoubleLine:
			for (int i = 0; i < m_ActiveRoom.cards.Length; i++) {
				m_ActiveRoom.cards[i].OnNoMoreLines();
			}
			m_ActiveRoom.bingosInfo.ShowDoubleLines ();
			m_GameCallGUI.panel.SetActive (false);
			SoundController.Instance.Play_LetsContinue2DoubleLine ();

			m_RoomCommonGUI.prizesGUI.OnDaub ();
			NavigationSetLastSelected();
			break;

		case GameState.DoubleLine:

			// The tutorial double-line hint is closed and the focus from before it is restored,
			// which NavigationSaveSelected then stores again.
			if(m_ActiveRoom.tutorialDouble){
				m_ActiveRoom.tutorialDouble.SetActive(false);
				EventSystem.current.SetSelectedGameObject(m_SelectedOnClose);
			}

			OnDoubleLineCalled (playerId);
			NavigationSaveSelected();
			break;

		case GameState.ToBingo:
			for (int i = 0; i < m_ActiveRoom.cards.Length; i++) {
				m_ActiveRoom.cards[i].OnNoMoreDoubleLines();
			}
			m_ActiveRoom.bingosInfo.ShowBingo ();
			m_GameCallGUI.panel.SetActive (false);
			SoundController.Instance.Play_LetsContinue2Bingo ();

			m_RoomCommonGUI.prizesGUI.OnDaub ();
			NavigationSetLastSelected();
			break;

		case GameState.Bingo:
			OnBingoCalled (playerId);
			break;

		// Round over: analytics reads the match result before OnGameEnd starts the result screens.
		case GameState.EndGame:

			BingoAnalytics.TrackEventEndMatch(
				Singleton<RoomController>.Instance.GetRoomProperties().roomName, 
				Singleton<RoomController>.Instance.GetRoomProperties().type.ToString(),
				Singleton<RoomController>.Instance.GetMatchId(),
				Singleton<PlayerController>.Instance.Player.tutorial,
				Singleton<RoomController>.Instance.GetGameResult().coins,
				Singleton<RoomController>.Instance.GetGameResult().tickets);

			//Hide Home button if tutorial
			if(Singleton<PlayerController>.Instance.Player.tutorial){
				m_ActiveRoom.tutorialLine.SetActive(false);
				m_ActiveRoom.tutorialDouble.SetActive(false);


				m_HomeButton.SetActive(!Singleton<PlayerController>.Instance.Player.tutorial);
				m_Tutorial.SetActive(Singleton<PlayerController>.Instance.Player.tutorial);

				BingoAnalytics.TrackEventCompletedTutorial();
			}
				
			m_GameCallGUI.panel.SetActive (false);
			OnGameEnd ();

		    // The round finished normally, so Home goes back to the plain leave dialog without a
		    // refund.
		    gameWithError = false;
			break;

		case GameState.RoomFull:
			m_OnlineMessagesGUI.popup.SetActive (true);
			m_OnlineMessagesGUI.roomFull.SetActive (true);
			break;

		// From here until the next EndGame, leaving through Home offers a refund of what was spent
		// on this round.
		case GameState.ServerError:
			m_OnlineMessagesGUI.popup.SetActive (true);
			m_OnlineMessagesGUI.serverError.SetActive (true);
			gameWithError = true;
			break;

		case GameState.ConnectionLost:
			m_OnlineMessagesGUI.popup.SetActive (true);
			m_OnlineMessagesGUI.connectionLost.SetActive (true);
			gameWithError = true;
			break;

		case GameState.LeavingRoom:
			m_OnlineMessagesGUI.popup.SetActive (true);
			m_OnlineMessagesGUI.leavingRoom.SetActive (true);
			break;

		// The room has been left; the main menu loads asynchronously.
		case GameState.ExitRoom:
			StartCoroutine (LoadMainMenuScene ());
			break;
		}
	}

	#endregion


	#region game ballcalling
	/// <summary>
	/// The player joined a round already in progress: cards are hidden and the called-numbers table
	/// is cleared until the next round.
	/// </summary>
	void OnGameWaitNextGame()
	{
		m_ActiveRoom.panel.SetActive (false);

		ShowWaitingNextGame ();

		m_ActiveRoom.calledNumbersTable.Init ();
	}

	/// <summary>
	/// Start of a buy step. Card and ball counts reset. A tutorial player gets one card bought
	/// automatically; everyone else sees the buy panel.
	/// </summary>
	void OnGameWait()
	{
		m_NumCards = 0;
		nBallsCalled = 0;

		if (Singleton<PlayerController>.Instance.Player.tutorial == true) {
			Singleton<RoomController>.Instance.BuyCards (1);

			OnCardsBougth ();
		} else {
			ShowBuyCardsPanel ();
		}

		m_ActiveRoom.calledNumbersTable.Init ();
	}

	void OnGameStart()
	{
		m_GameWaitGUI.panel.SetActive (false);
	}
	
	/// <summary>
	/// numbers is the full list of balls called so far. Only entries from nBallsCalled onward are
	/// applied. For example, with 3 already applied and a list of 5, indices 3 and 4 update the
	/// table and every held card, and only index 4, the newest, plays its callout.
	/// </summary>
	public void OnBallCallOut (IList<int> numbers)
	{
		m_OnlineMessagesGUI.popup.SetActive (false);
		m_OnlineMessagesGUI.joiningRoom.SetActive (false);
		m_OnlineMessagesGUI.leavingRoom.SetActive (false);
		m_OnlineMessagesGUI.serverError.SetActive (false);
		m_OnlineMessagesGUI.connectionLost.SetActive (false);
		m_OnlineMessagesGUI.roomFull.SetActive (false);

		for (int i = nBallsCalled; i < numbers.Count; i++) {
			int num = numbers[i];

			if(i == numbers.Count-1){
				SoundController.Instance.Play_CallOut(num, m_BingoType);
			}

			m_ActiveRoom.calledNumbersTable.NewBallCall(num);

			for (int j = 0; j < m_NumCards; j++) {
				m_ActiveRoom.cards[j].NewBallCall(num);
			}

			CheckCell2Mark();
		}

		// Saved as the full count so the next call starts after the last applied ball.
		nBallsCalled = numbers.Count;

		// If the count reaches exactly 5 on this call and no cards were bought, the player is
		// treated as a spectator: the buy panel is replaced by the waiting-for-next-game screen.
		if (nBallsCalled == 5 && m_NumCards == 0) {

			ShowWaitingNextGame();

			m_PlayerLevelGUI.panel.SetActive(false);
			m_BuyCardsGUI.panel.SetActive(false);
			m_RoomCommonGUI.panel.SetActive (true);
			m_RoomCommonGUI.boostersGUI.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Hides the top economy bar and the level panel and shows the waiting info; the room panel
	/// itself is left as it is.
	/// </summary>
	private void ShowWaitingNextGame()
    {
		Debug.Log ("GameGUI ShowWaitingNextGame");

		m_EconomicGUI.HideTopElements();

		m_RoomCommonGUI.gameInfoWaitingNextGame.SetActive(true);

		m_PlayerLevelGUI.panel.SetActive(false);
	}

	/// <summary>
	/// Forwards to every card slot in the layout, including inactive ones beyond m_NumCards.
	/// </summary>
	public void OnUpdateAllCards()
	{
		for (int i = 0; i < m_ActiveRoom.cards.Length; i++) {
			m_ActiveRoom.cards[i].OnUpdateAllCards();
		}
	}

	/// <summary>
	/// _numcard indexes the layout's card slots directly and is also passed on to the card.
	/// </summary>
	public void OnUpdateCard(int _numcard)
	{
		m_ActiveRoom.cards[_numcard].OnUpdateCard(_numcard);
	}


	/// <summary>
	/// When the local player made the call, only the "you called" text shows. For another player,
	/// their name is prefixed to the localized suffix and the line sound plays.
	/// </summary>
	void OnLineCalled(string playerId)
	{
		for (int i = 0; i < m_ActiveRoom.cards.Length; i++) {
			m_ActiveRoom.cards[i].OnNoMoreLines();
		}

		m_GameCallGUI.playerRawImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(playerId);

		if (playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
		{
			string text_line = LocalizationManager.GetTermTranslation("user.call.line");
			m_GameCallGUI.callText.text = text_line;
		} else {
			string text_line = LocalizationManager.GetTermTranslation("player.calls.line");
			m_GameCallGUI.callText.text = Singleton<InfoController>.Instance.GetPlayerName(playerId) + text_line;
			SoundController.Instance.Play_LineCalled();
		}

		m_GameCallGUI.panel.SetActive (true);
	}

	/// <summary>
	/// Same flow as OnLineCalled for double lines: cards stop offering double-line calls and the
	/// banner names the caller.
	/// </summary>
	void OnDoubleLineCalled(string playerId)
	{
		for (int i = 0; i < m_ActiveRoom.cards.Length; i++) {
			m_ActiveRoom.cards[i].OnNoMoreDoubleLines();
		}

		m_GameCallGUI.playerRawImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(playerId);

		if (playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
		{
			string text_line = LocalizationManager.GetTermTranslation("user.call.doubleline");
			m_GameCallGUI.callText.text = text_line;
		} else {
			string text_line = LocalizationManager.GetTermTranslation("player.calls.doubleline");
			m_GameCallGUI.callText.text = Singleton<InfoController>.Instance.GetPlayerName(playerId) + text_line;
			SoundController.Instance.Play_DoubleLineCalled();
		}

		m_GameCallGUI.panel.SetActive (true);
	}

	/// <summary>
	/// Cards are not told anything here, since bingo ends play. The local player's bingo plays the
	/// particle effect instead of the call sound. Focus is saved and cleared while the banner is
	/// up.
	/// </summary>
	void OnBingoCalled(string playerId)
	{
		
		m_GameCallGUI.playerRawImage.texture = Singleton<InfoController>.Instance.GetPlayerSprite(playerId);

		if (playerId.Equals(Singleton<PlayerController>.Instance.GetPlayerId()))
		{
			string text_line = LocalizationManager.GetTermTranslation("user.call.bingo");
			m_GameCallGUI.callText.text = text_line;
			m_BingoEffect.Play();
		} else {
			string text_line = LocalizationManager.GetTermTranslation("player.calls.bingo");
			m_GameCallGUI.callText.text = Singleton<InfoController>.Instance.GetPlayerName(playerId) + text_line;
			SoundController.Instance.Play_BingoCalled();
		}

		m_GameCallGUI.panel.SetActive (true);


		m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
		EventSystem.current.SetSelectedGameObject(null);
	}
	#endregion


	/// <summary>
	/// Shows the round-over text and starts the timed chain: ShowGameResume after 2 seconds, then
	/// ShowGameResult after 3 more. Invoke looks methods up by name, so renaming them breaks the
	/// chain, and it runs on scaled time, so a pause from onHome delays it.
	/// </summary>
	void OnGameEnd()
	{
		m_GameEndGUI.resume.SetActive (false);
		m_GameEndGUI.result.SetActive (false);
		m_GameEndGUI.panel.SetActive (true);
		m_GameEndGUI.roundOvertext.SetActive (true);

		SoundController.Instance.Play_GameEnds();		

		Invoke("ShowGameResume", 2);

		Singleton<RewardedActionsController>.Instance.CheckRewardedActions();
	}


	/// <summary>
	/// Countdown before a round. Only the text whose index equals the seconds left is shown. A
	/// count at or past the last index is written into the last text. For example, with 6 texts and
	/// 9 seconds the loop hides all of them, then texts[5] shows "9". With 2 seconds, texts[2]
	/// shows and the zap plays.
	/// </summary>
	public void OnGameInfo (CurrentGameInfo m_CurrentGameInfo)
	{
		if (m_CurrentGameInfo.type == CurrentGameInfoType.SecondsLeft) {

			for (int i = 0; i < m_GameWaitGUI.texts.Length; i++) {
				m_GameWaitGUI.texts[i].gameObject.SetActive(i == m_CurrentGameInfo.num);
			}
			if(m_CurrentGameInfo.num >= m_GameWaitGUI.texts.Length-1){
				m_GameWaitGUI.texts[m_GameWaitGUI.texts.Length-1].text = m_CurrentGameInfo.num.ToString();
				m_GameWaitGUI.texts[m_GameWaitGUI.texts.Length-1].gameObject.SetActive(true);
			}

			// Sounds: zap for 2 to 4 seconds left, "ready" at 1, and the start sound at 0.
			if(m_CurrentGameInfo.num > 1 && m_CurrentGameInfo.num <= 4){
				SoundController.Instance.Play_Zap();
			}

			if(m_CurrentGameInfo.num == 1){
				SoundController.Instance.Play_Ready();
			}

			if(m_CurrentGameInfo.num == 0){
				SoundController.Instance.Play_GameStarts();
			}
		}
	}

	#region IRoomReceiver implementation

	/// <summary>
	/// Chat messages get no display on this screen.
	/// </summary>
	public void OnGameChatMessage (ChatMessage message, string senderId)
	{}

	#endregion

	#region IRoomReceiver implementation

	/// <summary>
	/// Rankings get no display on this screen.
	/// </summary>
	public void OnRanking (Dictionary<string, int> ranking)
	{}

	#endregion

	/// <summary>
	/// Called after the player daubs a cell. Boosters and prizes update their state from the new
	/// daub.
	/// </summary>
	public void CellMarked()
	{
		CheckCell2Mark();
		m_RoomCommonGUI.boostersGUI.OnDaub();
		m_RoomCommonGUI.prizesGUI.OnDaub();

		// In the tutorial, once card 0 needs no more cells for the current target, the matching
		// hint opens with focus on it. The previous focus is saved for when the hint closes in
		// OnGameState.
		if(Singleton<PlayerController>.Instance.Player.tutorial){
			if(Singleton<RoomController>.Instance.GetGameState() == GameState.ToLine && 
				Singleton<RoomController>.Instance.GetCard(0).Cells2Call(GameCallType.Line) == 0){
				m_ActiveRoom.tutorialLine.SetActive(true);
				m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
				EventSystem.current.SetSelectedGameObject(m_ActiveRoom.tutorialLineSelected);
			}

			if(Singleton<RoomController>.Instance.GetGameState() == GameState.ToDoubleLine && 
				Singleton<RoomController>.Instance.GetCard(0).Cells2Call(GameCallType.DoubleLine) == 0){
				m_ActiveRoom.tutorialDouble.SetActive(true);
				m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
				EventSystem.current.SetSelectedGameObject(m_ActiveRoom.tutorialDoubleSelected);
			}
		}
	}

	void CheckCell2Mark()
	{}

	/// <summary>
	/// Opens the leave dialog. The refund version is used only when an error happened and tickets
	/// were actually spent this round; its texts show the amounts with a "+" in front, for example
	/// "+6".
	/// </summary>
	public void onHome()
	{
        if (!gameWithError || Singleton<RoomController>.Instance.GameSpendedTickets == 0)
	    {
        m_ConfirmLeaveRoomDialog.SetActive(true);
            EventSystem.current.SetSelectedGameObject(m_ConfirmLeaveRoomDefaultSelected);
	    }
	    else
	    {
        m_ConfirmLeaveRoomWithErrorDialog.SetActive(true);
	        m_ConfirmLeaveRoomWithErrorTickets.text = "+" + Singleton<RoomController>.Instance.GameSpendedTickets;
	        m_ConfirmLeaveRoomWithErrorEnergy.text = "+" + Singleton<RoomController>.Instance.GameSpendedEnergy;
        EventSystem.current.SetSelectedGameObject(m_ConfirmLeaveRoomWithErrorDefaultSelected);
	    }

		// Offline rooms and the tutorial freeze time while the dialog is open. Every confirm or
		// cancel handler sets it back to 1.
		if (m_RoomProperties.online == false || Singleton<PlayerController>.Instance.Player.tutorial == true) {
			Time.timeScale = 0;
			m_ConfirmLeaveRoomPause.SetActive(true);
		}

		//Close all notifications if was opened
		if(UtilsBingo.IsTV())
		{
			m_NotificationsGUI.newLevelPopup.SetActive(false);
			m_NotificationsGUI.unlockedFriendPopup.SetActive(false);
			m_NotificationsGUI.unlockedRoomPopup.SetActive(false);
			m_NotificationsGUI.chestsRewardPopup.SetActive(false);
		}


		SoundController.Instance.Play_SoundClick();
	}

	/// <summary>
	/// Leaves the room and unfreezes time; the scene change follows from the ExitRoom state.
	/// </summary>
	public void OnHomeConfirm()
	{
		Singleton<RoomController>.Instance.LeaveRoom();

		m_ConfirmLeaveRoomDialog.SetActive(false);
		Time.timeScale = 1;
		m_ConfirmLeaveRoomPause.SetActive(false);
		SoundController.Instance.Play_SoundClick();
	}

    /// <summary>
    /// Returns the tickets and energy spent this round before leaving, reading both amounts from
    /// RoomController first.
    /// </summary>
    public void OnHomeWithErrorConfirm()
    {
        m_ConfirmLeaveRoomWithErrorDialog.SetActive(false);

	    Singleton<PlayerController>.Instance.ReturnSpendedForError(
			Singleton<RoomController>.Instance.GameSpendedTickets, 
			Singleton<RoomController>.Instance.GameSpendedEnergy);

        Singleton<RoomController>.Instance.LeaveRoom();

        Time.timeScale = 1;
        m_ConfirmLeaveRoomPause.SetActive(false);
        SoundController.Instance.Play_SoundClick();
    }

    /// <summary>
    /// Cancels whichever leave dialog is open, unfreezes time and moves focus to the configured
    /// cancel target.
    /// </summary>
    public void OnHomeDiscart()
	{
		m_ConfirmLeaveRoomDialog.SetActive(false);
		m_ConfirmLeaveRoomWithErrorDialog.SetActive(false);

		Time.timeScale = 1;
		m_ConfirmLeaveRoomPause.SetActive(false);
		SoundController.Instance.Play_SoundClick();
		EventSystem.current.SetSelectedGameObject(m_ConfirmLeaveRoomOnCancelSelected);
	}

	/// <summary>
	/// The tutorial flag is cleared before leaving, so whatever runs on leave already sees a normal
	/// player. Analytics still reads the room and match after LeaveRoom.
	/// </summary>
	public void onSkipTutorial(){
		Singleton<PlayerController>.Instance.Player.tutorial = false;
		Singleton<RoomController>.Instance.LeaveRoom();
		SoundController.Instance.Play_SoundClick();
		BingoAnalytics.TrackEventTutorialSkip(
			Singleton<RoomController>.Instance.GetRoomProperties().roomName, 
			Singleton<RoomController>.Instance.GetRoomProperties().type.ToString(),
			Singleton<RoomController>.Instance.GetMatchId());
	}

	/// <summary>
	/// rowNumCards is a row index into GameInfo.NumCards. Cost is the room ticket price times the
	/// cards in that row; for example, 2 tickets times 3 cards is 6. With fewer tickets than that,
	/// the ticket shop opens instead of buying.
	/// </summary>
	public void SelectCards(int rowNumCards)
	{
		if (m_BuyCardsGUI.isLocked [rowNumCards]) {
			OpenLockedCardsPopup(rowNumCards);
		} else {
			int numCards = Singleton<InfoController>.Instance.GameInfo.NumCards [rowNumCards].cards;

			int ticketsToPlay = Singleton<RoomController>.Instance.GetRoomProperties ().tickets * numCards;

			if(Singleton<PlayerController>.Instance.GetTickets () < ticketsToPlay){
				m_EconomicGUI.OpenPanelTickets();
			}else{
				Singleton<RoomController>.Instance.BuyCards (numCards);

				OnCardsBougth ();

				BingoAnalytics.TrackEventMatchBuyCards(
					Singleton<RoomController>.Instance.GetRoomProperties().roomName, 
					Singleton<RoomController>.Instance.GetRoomProperties().type.ToString(),
					Singleton<RoomController>.Instance.GetMatchId(),
					false, 
					numCards,
					ticketsToPlay);
			}
		}

		// Focus returns to the buy button at index m_NumCards minus 1, clamped to 0 when nothing
		// was bought. It is set as firstSelectedGameObject, which ShowNextNotification falls back
		// to later.
		int selectBuyButton = m_NumCards-1;
		if (selectBuyButton < 0) {
			selectBuyButton = 0;
		}
		EventSystem.current.firstSelectedGameObject = m_BuyCardsGUI.cardsButtons [selectBuyButton].gameObject;
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// InitCardsGUI runs first because it sets m_NumCards, which the boosters need.
	/// </summary>
	void OnCardsBougth()
	{
		InitCardsGUI ();

		m_RoomCommonGUI.boostersGUI.Init (m_NumCards);
		m_RoomCommonGUI.prizesGUI.Init ();

		m_EconomicGUI.Hide();

		m_PlayerLevelGUI.panel.SetActive(false);
		m_BuyCardsGUI.panel.SetActive (false);
		m_RoomCommonGUI.panel.SetActive (true);
		m_ActiveRoom.panel.SetActive (true);

		// Cards bought before the round started: the countdown panel shows with every text hidden
		// until OnGameInfo picks one. If the round is already running, focus goes straight to the
		// first card's call button.
		if (Singleton<RoomController>.Instance.GetGameState() == GameState.Waiting) {
			m_GameWaitGUI.panel.SetActive (true);

			for (int i = 0; i < m_GameWaitGUI.texts.Length; i++) {
				m_GameWaitGUI.texts [i].gameObject.SetActive (false);
			}
		} else {
			GameObject buttonGUI = m_ActiveRoom.cards[0].GetComponent<CardGUI>().GetSelectableCallButton();
			EventSystem.current.SetSelectedGameObject(buttonGUI);
		}
	}

	/// <summary>
	/// The localized message is a format string filled with the level required by that row, then
	/// focus moves to the popup after saving the previous selection.
	/// </summary>
	public void OpenLockedCardsPopup(int rowNumCards)
	{
		string lockedPopupMessage = LocalizationManager.GetTermTranslation("mode.unlocked.level");
		string levelNeddedToPlayThisMode = Singleton<InfoController>.Instance.GameInfo.NumCards [rowNumCards].level.ToString ();
		string lockedPopupMessageKo = string.Format(lockedPopupMessage, levelNeddedToPlayThisMode);

		Debug.Log ("OpenLockedCardsPopup " + lockedPopupMessage + " " + levelNeddedToPlayThisMode + " " + lockedPopupMessageKo);

		m_BuyCardsGUI.lockedPopupLevelText.text = lockedPopupMessageKo;

		m_BuyCardsGUI.lockedPopup.SetActive (true);

		m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
		EventSystem.current.SetSelectedGameObject(m_BuyCardsGUI.lockedDefaultSelected);		
	}

	public void CloseLockedCardsPopup()
	{
		m_BuyCardsGUI.lockedPopup.SetActive (false);
		EventSystem.current.SetSelectedGameObject(m_SelectedOnClose);		
	}

	/// <summary>
	/// Collects the reward first, so the level bar shows the new XP. With chests pending,
	/// ResetGameResult waits until OnCloseOpenChests, because the chest popup reads the chest count
	/// from the result.
	/// </summary>
	public void OnGameResultOK()
	{
		// In auto-play PlayerAuto has already collected the game at EndGame.
		if (!Singleton<PlayerController>.Instance.playauto) {
			Singleton<PlayerController>.Instance.CollectGameReward();
		}

		UpdatePlayerLevelXP ();

		m_GameEndGUI.panel.SetActive (false);

		if(Singleton<RoomController>.Instance.GetGameResult().chests > 0){
			OnOpenChestsPopup();
		}else{
			Singleton<RoomController>.Instance.ResetGameResult();
			ShowNextNotification ();
		}

		SoundController.Instance.Play_SoundClick();
	}


	/// <summary>
	/// Rebuilt on each chest popup; it holds one button per chest won.
	/// </summary>
	private List<ChestButtonGUI> chestButtonList;
	/// <summary>
	/// Creates one chest button per chest in the game result. The close button stays hidden until
	/// every chest is open.
	/// </summary>
	public void OnOpenChestsPopup()
	{
		m_GameEndGUI.openChestsCloseButton.SetActive(false);		
		chestButtonList = new List<ChestButtonGUI>();
		int numchests = Singleton<RoomController>.Instance.GetGameResult().chests;
		for(int i = 0; i < numchests; i++){
			GameObject button = GameObject.Instantiate(m_GameEndGUI.chestButtonPrefab);
			button.transform.SetParent(m_GameEndGUI.openChestsParent.transform);
			button.transform.localPosition = m_GameEndGUI.openChestsParent.transform.position;
			button.transform.localScale = new Vector3 (1, 1, 1);
			button.GetComponent<ChestButtonGUI>().Init(m_EconomicGUI, i, numchests);
			chestButtonList.Add(button.GetComponent<ChestButtonGUI>());
		}
		m_GameEndGUI.openChestsPopup.SetActive(true);

		EventSystem.current.SetSelectedGameObject(m_GameEndGUI.openChestsDefaultSelected);
	}


	/// <summary>
	/// Opens every chest still closed and adds up their rewards; a null reward adds nothing. The
	/// totals are then sent to the backend, and negative keys are subtracted as a positive amount.
	/// </summary>
	public void OnOpenAllChests(){

		// Stays true only if no chest was closed when this ran. The first press opens everything
		// and shows the close button; a further press then closes the popup.
		bool chestsAllOpened = true;
		ChestReward chestReward = new ChestReward();


		foreach(ChestButtonGUI button in chestButtonList){
			if(!button.IsOpen()){
				chestsAllOpened = false;

				ChestReward reward = button.OpenChest();
				if (reward != null) {
					chestReward.coins = chestReward.coins + reward.coins;
					chestReward.tickets = chestReward.tickets + reward.tickets;
					chestReward.energy = chestReward.energy + reward.energy;
					chestReward.keys = chestReward.keys + reward.keys;
				}
			}
		}

		BingoAnalytics.TrackEventOpenChest(
			Singleton<RoomController>.Instance.GetRoomProperties().roomName, 
			Singleton<RoomController>.Instance.GetRoomProperties().type.ToString(),
			Singleton<RoomController>.Instance.GetMatchId(),
			chestReward.coins, 
			chestReward.tickets,
			chestReward.item);	

		if (chestReward.coins > 0) {
			BackendController.AddCoins (chestReward.coins, Singleton<PlayerController>.Instance.GetSelectedRoom ());
		}
		if (chestReward.tickets > 0) {
			BackendController.AddTickets (chestReward.tickets);
		}
		if (chestReward.energy > 0) {
			BackendController.AddEnergy (chestReward.energy);
		}
		if (chestReward.keys > 0) {
			BackendController.AddKeys (chestReward.keys);
		}
		if (chestReward.keys < 0) {
			BackendController.SubtractKeys (-chestReward.keys);
		}

		// Checked again after opening; when all are open, the close button appears and takes
		// focus.
		bool allChestsOpen = true;
		foreach(ChestButtonGUI button in chestButtonList){
			if(!button.IsOpen()){
				allChestsOpen = false;
			}
		}
		if(allChestsOpen){
			m_GameEndGUI.openChestsCloseButton.SetActive(true);

			EventSystem.current.SetSelectedGameObject(m_GameEndGUI.openChestsCloseButton);
		}
		
		if(chestsAllOpened){
			OnCloseOpenChests();
		}

	}

	/// <summary>
	/// Removes every chest button, iterating over an array copy of the list, clears the game
	/// result, then continues the notification queue.
	/// </summary>
	public void OnCloseOpenChests(){
		m_GameEndGUI.openChestsPopup.SetActive(false);

		foreach(ChestButtonGUI button in chestButtonList.ToArray()){
			button.Delete();
		}
		Singleton<RoomController>.Instance.ResetGameResult();
		
		ShowNextNotification();

		SoundController.Instance.Play_SoundClick();

		Singleton<PlayerController>.Instance.OpenChestEnd();
	}

	/// <summary>
	/// Closing the chest reward popup moves on to the next queued notification.
	/// </summary>
	public void OnChestRewardOK()
	{
		m_NotificationsGUI.chestsRewardPopup.SetActive(false);

		ShowNextNotification();		
	}

	/// <summary>
	/// Title and message are format strings filled with the level number. The callback disables the
	/// share button, and ShowNextNotification re-enables it for the next level popup.
	/// </summary>
	public void OnNewLevelShare()
	{
		Debug.Log ("OnNewLevelShare");
		string title = string.Format(LocalizationManager.GetTermTranslation ("feedshare.levelname"), m_NotificationsGUI.level);
		string message = LocalizationManager.GetTermTranslation ("feedshare.level");
		message = string.Format(message, m_NotificationsGUI.level);
		string url = Singleton<InfoController>.Instance.GetLevelImageWeb (m_NotificationsGUI.level);

		UtilsBingo.ShareText (title, message, url,
			() => {
				m_NotificationsGUI.unlockLevelShareButton.interactable = false;
			}
		);

		SoundController.Instance.Play_SoundClick();
	}

	/// <summary>
	/// Collects the level reward and recomputes the buy-button padlocks, since the new level may
	/// unlock more card rows, before showing the next notification.
	/// </summary>
	public void OnNewLevelOK()
	{
		Singleton<PlayerController>.Instance.CollectNewLevelReward();

		m_NotificationsGUI.newLevelPopup.SetActive (false);
		EventSystem.current.SetSelectedGameObject(m_SelectedOnClose);		

		CheckForLockedBuyCardButtons ();

		ShowNextNotification ();	

		SoundController.Instance.Play_SoundClick();

		Singleton<RoomController>.Instance.Newlevel();
	}


	/// <summary>
	/// The friend index picks the bot whose name becomes the title and whose image is shared.
	/// </summary>
	public void OnNewFriendShare()
	{
		Debug.Log ("OnNewFriendShare");
		string title = Singleton<InfoController>.Instance.GameInfo.Bots [m_NotificationsGUI.friend].botName;
		string message = LocalizationManager.GetTermTranslation ("feedshare.cat");
		message = string.Format(message, title);
		string url = Singleton<InfoController>.Instance.GameInfo.Bots [m_NotificationsGUI.friend].imageWeb;

		UtilsBingo.ShareText (title, message, url,
			() => {
				m_NotificationsGUI.unlockFriendShareButton.interactable = false;
			}
		);

		SoundController.Instance.Play_SoundClick();
	}

	public void OnNewFriendOK()
	{
		Debug.Log ("OnNewFriendOK");
		m_NotificationsGUI.unlockedFriendPopup.SetActive (false);
		EventSystem.current.SetSelectedGameObject(m_SelectedOnClose);		

		ShowNextNotification ();	

		SoundController.Instance.Play_SoundClick();
	}

	/// <summary>
	/// The room title comes from the term "roomname." plus the room index, for example
	/// "roomname.3".
	/// </summary>
	public void OnNewRoomShare()
	{
		Debug.Log ("OnNewRoomShare");
		string title = LocalizationManager.GetTermTranslation ("roomname." + m_NotificationsGUI.room);
		string message = LocalizationManager.GetTermTranslation ("feedshare.room");
		message = string.Format(message, title);
		string url = Singleton<InfoController>.Instance.GameInfo.Rooms [m_NotificationsGUI.room].imageWeb;

		UtilsBingo.ShareText (title, message, url,
			() => {
				m_NotificationsGUI.unlockRoomShareButton.interactable = false;
			}
		);

		SoundController.Instance.Play_SoundClick();
	}

	public void OnNewRoomClose()
	{
		Debug.Log ("OnNewRoomClose");
		m_NotificationsGUI.unlockedRoomPopup.SetActive (false);

		ShowNextNotification ();	

		SoundController.Instance.Play_SoundClick();

		EventSystem.current.SetSelectedGameObject(m_SelectedOnClose);		
	}


	/// <summary>
	/// Shows one queued notification per call and returns. Each popup's close handler calls this
	/// again, so the queue drains one popup at a time.
	/// </summary>
	public void ShowNextNotification()
	{
		if (Singleton<NotificationsController>.Instance.IsNotification ()) {
			Notification notification = Singleton<NotificationsController>.Instance.GetNotification ();
			switch (notification.notificationType) 
			{
				case NotificationType.ChestRewardItem:
					m_NotificationsGUI.chestsRewardRawImage.texture = Singleton<InfoController>.Instance.getColletionableTexture(notification.num, notification.num2);
					m_NotificationsGUI.chestsRewardResultObject.SetActive(true);
					m_NotificationsGUI.chestsRewardResultCoins.SetActive(false);
					m_NotificationsGUI.chestsRewardPopup.SetActive(true);
				break;
				
				case NotificationType.ChestRewardCoins:
					m_NotificationsGUI.chestsRewardCoinsText.text = notification.num.ToString();
					m_NotificationsGUI.chestsRewardTicketsText.text = notification.num2.ToString();
					m_NotificationsGUI.chestsRewardResultObject.SetActive(false);
					m_NotificationsGUI.chestsRewardResultCoins.SetActive(true);
					m_NotificationsGUI.chestsRewardPopup.SetActive(true);
				break;

				case NotificationType.NewLevel:
					int reward = Singleton<InfoController>.Instance.GetLevelReward(notification.num);
					m_NotificationsGUI.level = notification.num;
					m_NotificationsGUI.newLeveText.text = notification.num.ToString();
					m_NotificationsGUI.newLeveRewardText.text = reward.ToString();
					// On TV the share button is hidden and the OK button is moved to x = 0 to
					// center it. Elsewhere, share is re-enabled after an earlier share disabled
					// it.
					if(UtilsBingo.IsTV()){
						m_NotificationsGUI.unlockLevelShareButton.gameObject.SetActive(false);
						Vector3 buttonPosition = m_NotificationsGUI.unlockLevelOKButton.gameObject.transform.localPosition;
						buttonPosition.x = 0;
						m_NotificationsGUI.unlockLevelOKButton.gameObject.transform.localPosition = buttonPosition;
					}
					else{
						m_NotificationsGUI.unlockLevelShareButton.interactable = true;
					}
					m_NotificationsGUI.newLevelPopup.SetActive (true);
					// The focus from before the popup is saved here and restored by the popup's OK
					// handler.
					m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
					EventSystem.current.SetSelectedGameObject(m_NotificationsGUI.unlockLevelOKButton.gameObject);		
				break;

				case NotificationType.UnlockedFriend:
					Debug.Log ("NotificationType UnlockedFriend");
					Bot friend = Singleton<InfoController>.Instance.GameInfo.Bots [notification.num];
					m_NotificationsGUI.friend = notification.num;
					m_NotificationsGUI.unlockedFriendRawImage.texture = Singleton<InfoController>.Instance.getBotTexture(notification.num);
					m_NotificationsGUI.unlockedFriendNameText.text = friend.botName;
					if(UtilsBingo.IsTV()){
						m_NotificationsGUI.unlockFriendShareButton.gameObject.SetActive(false);
						Vector3 buttonPosition = m_NotificationsGUI.unlockFriendOKButton.gameObject.transform.localPosition;
						buttonPosition.x = 0;
						m_NotificationsGUI.unlockFriendOKButton.gameObject.transform.localPosition = buttonPosition;
					}
					else{
						m_NotificationsGUI.unlockFriendShareButton.interactable = true;
					}
					m_NotificationsGUI.unlockedFriendPopup.SetActive (true);
					m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
					EventSystem.current.SetSelectedGameObject(m_NotificationsGUI.unlockFriendOKButton.gameObject);		
				break;

				case NotificationType.UnlockedRoom:
					RoomProperties room = Singleton<InfoController>.Instance.GameInfo.Rooms [notification.num];
					m_NotificationsGUI.room = notification.num;
					m_NotificationsGUI.unlockedRoomRawImage.texture = Singleton<InfoController>.Instance.getRoomTexture(notification.num, true);
					switch(room.type){
						case BingoType.Bingo75:
							m_NotificationsGUI.unlockedRoomBingoTypeText.text = "Bingo 75";
						break;
						case BingoType.Bingo90:
							m_NotificationsGUI.unlockedRoomBingoTypeText.text = "Bingo 90";
						break;
						case BingoType.BingoFast60:
							m_NotificationsGUI.unlockedRoomBingoTypeText.text = "Fast 60";
						break;
					}
					// Rooms that are offline, or any room during the tutorial, are labeled
					// offline.
					if(!room.online || Singleton<PlayerController>.Instance.Player.tutorial == true){
						m_NotificationsGUI.unlockedRoomOnlineText.text = LocalizationManager.GetTermTranslation("room.onffline");
					}else{
						m_NotificationsGUI.unlockedRoomOnlineText.text = LocalizationManager.GetTermTranslation("room.online");	
					}

					// Kept for PlayNewRoom, which makes this room the selected one.
					m_NotificationsGUI.newRoom = notification.num;
					if(UtilsBingo.IsTV()){
						m_NotificationsGUI.unlockRoomShareButton.gameObject.SetActive(false);
						Vector3 buttonPosition = m_NotificationsGUI.unlockRoomPlayNewRoomButton.gameObject.transform.localPosition;
						buttonPosition.x = 0;
						m_NotificationsGUI.unlockRoomPlayNewRoomButton.gameObject.transform.localPosition = buttonPosition;
					}
					else{
						m_NotificationsGUI.unlockRoomShareButton.interactable = true;
					}
					m_NotificationsGUI.unlockedRoomPopup.SetActive (true);
					m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
					EventSystem.current.SetSelectedGameObject(m_NotificationsGUI.unlockRoomPlayNewRoomButton.gameObject);		
				break;
			}

			return;
		}


		// With the queue empty, a tutorial player finishes the tutorial here: the flag is cleared
		// and the end dialog opens. Otherwise focus returns to the buy button remembered by
		// SelectCards.
		if (Singleton<PlayerController>.Instance.Player.tutorial == true) {
			Singleton<PlayerController>.Instance.Player.tutorial = false;
			m_TutorialEndText.text = LocalizationManager.GetTermTranslation("tutorial.end");			
			m_TutorialEndDialog.SetActive (true);

			EventSystem.current.SetSelectedGameObject(m_TutorialEndDefaultSelected);
		}else{
			EventSystem.current.SetSelectedGameObject(EventSystem.current.firstSelectedGameObject);
		}

	}

	/// <summary>
	/// Leaves the current room, selects the unlocked room, and loads the main menu.
	/// </summary>
	public void PlayNewRoom()
	{
		Singleton<RoomController>.Instance.LeaveRoom();

		m_NotificationsGUI.unlockedRoomPopup.SetActive(false);

		Singleton<PlayerController>.Instance.SetSelectedRoom(m_NotificationsGUI.newRoom);

		StartCoroutine (LoadMainMenuScene ());

		SoundController.Instance.Play_SoundClick();
	}



	public void SelectRowCards(int row)
	{}



	/// <summary>
	/// From the waiting-for-next-game screen, skips straight to the buy step.
	/// </summary>
	public void PlayNow()
	{
		m_RoomCommonGUI.gameInfoWaitingNextGame.SetActive(false);
		OnGameWait();
	}

	#region Report Player

	/// <summary>
	/// The report button starts disabled and is enabled by OnCommentChange once the comment has
	/// text.
	/// </summary>
	public void OpenReportPlayer(string _ReporteeID)
	{
		ReporteeID = _ReporteeID;

		m_ReportPlayerGUI.popup.SetActive (true);
		m_ReportPlayerGUI.popupReported.SetActive (false);
		m_ReportPlayerGUI.player.text = Singleton<InfoController>.Instance.GetPlayerName (_ReporteeID);
		m_ReportPlayerGUI.reportButton.interactable = false;

		SoundController.Instance.Play_SoundClick ();
	}

	public void OnCloseReportPlayer()
	{
		m_ReportPlayerGUI.popup.SetActive (false);
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// Enables the report button as soon as the comment has at least one character; it does not
	/// disable it again here.
	/// </summary>
	public void OnCommentChange()
	{
		if (m_ReportPlayerGUI.comment.text.Length > 0) {
			m_ReportPlayerGUI.reportButton.interactable = true;
		}

		reportPlayerComment = m_ReportPlayerGUI.comment.text;
	}

	/// <summary>
	/// The button is disabled while the backend request runs, so the report cannot be sent twice
	/// from the same popup.
	/// </summary>
	public void OnReportPlayer()
	{
		m_ReportPlayerGUI.reportButton.interactable = false;

		BackendController.ReportPlayer(ReporteeID, reportPlayerComment, OnReportPlayerOK, OnReportPlayerKO);

		SoundController.Instance.Play_SoundClick ();
	}

	private void OnReportPlayerOK()
	{
		m_ReportPlayerGUI.popup.SetActive (false);
		m_ReportPlayerGUI.popupReported.SetActive (true);

		BingoAnalytics.TrackEventReportPlayer();
	}

	/// <summary>
	/// A failed report shows the same confirmation popup as a successful one, but records no
	/// analytics.
	/// </summary>
	private void OnReportPlayerKO()
	{
		m_ReportPlayerGUI.popup.SetActive (false);
		m_ReportPlayerGUI.popupReported.SetActive (true);
	}


	#endregion

	DateTime focusTime = DateTime.Now;

	void OnApplicationFocus(bool _focusStatus) {
		Debug.Log ("OnApplicationFocus " + _focusStatus + " DateNow:" +DateTime.Now +" Focustime:" +focusTime );	
		if(_focusStatus){
			// Coming back after more than an hour in the background reloads the Loading scene; the
			// hour counts from the scene's start until focus is first lost.
			if(focusTime.AddHours(1) < DateTime.Now){
				Application.LoadLevel("Loading");
			}
		}else{
			// Each time focus is lost the clock restarts, so only a single absence longer than an
			// hour triggers the reload.
			focusTime = DateTime.Now;
		}
	}


	#region player level

	/// <summary>
	/// The bar is XP divided by XP needed for the level, using floats so it is not truncated to 0.
	/// For example, 150 of 600 gives 0.25 and the text "150/600".
	/// </summary>
	void UpdatePlayerLevelXP()
	{
		m_PlayerLevelGUI.levelText.text = Singleton<PlayerController>.Instance.GetLevel ().ToString ();
		m_PlayerLevelGUI.xpSlider.value = (float)Singleton<PlayerController>.Instance.GetXP () / (float)Singleton<PlayerController>.Instance.GetLevelXP ();
		m_PlayerLevelGUI.xpText.text = Singleton<PlayerController>.Instance.GetXP () + "/" + Singleton<PlayerController>.Instance.GetLevelXP ();
	}
	#endregion


	#region cards buy buttons methods

	/// <summary>
	/// m_NumCards takes the number of cards RoomController holds. Each card slot up to that count
	/// is initialised with the balls already called, and the rest are hidden; for example, 2 cards
	/// in a 4-slot layout leave slots 2 and 3 hidden.
	/// </summary>
	void InitCardsGUI()
	{
		Card[] cards = Singleton<RoomController>.Instance.GetCards ();

		m_NumCards = cards.Length;

		IList<int> ballsCalled = Singleton<RoomController>.Instance.GetBallsCalled ();

		GameState gameState = Singleton<RoomController>.Instance.GetGameState ();

		for (int i = 0; i < m_NumCards; i++) {
			m_ActiveRoom.cards [i].GetComponent<CardGUI> ().InitCard (cards [i], m_RoomProperties.type, m_NumCards, m_RoomProperties.tickets, ballsCalled, gameState);
			m_ActiveRoom.cards [i].gameObject.SetActive (true);
		}
			
		for (int i = m_NumCards; i < m_ActiveRoom.cards.Length; i++) {
			m_ActiveRoom.cards [i].gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Swaps the room for the buy screen, with the economy bar and level panel shown, and focuses
	/// the default buy button unless something active is already selected.
	/// </summary>
	private void ShowBuyCardsPanel()
	{
		m_RoomCommonGUI.panel.SetActive(false);
		m_ActiveRoom.panel.SetActive(false);

		m_EconomicGUI.gameObject.SetActive(true);
		m_EconomicGUI.Show();

		m_PlayerLevelGUI.panel.SetActive(true);

		UpdateFourthBuyButton ();

		m_BuyCardsGUI.panel.SetActive(true);

		UtilsBingo.SelectIfNotActiveSelected(m_BuyCardsGUI.defaultSelected);
	}

	/// <summary>
	/// The fourth button is disabled only when no-repeat numbers is on and at most three cards with
	/// different numbers can be dealt. In every other case it stays enabled.
	/// </summary>
	void UpdateFourthBuyButton()
	{
		m_BuyCardsGUI.cardsButtons [3].interactable = ! Singleton<PlayerController>.Instance.Player.noRepeatNumbers ||
			Singleton<RoomController>.Instance.GetMaxCarsWithDifferentNumbers() != 3;
	}

	/// <summary>
	/// Loops over cardsCost, so isLocked, padlocks and GameInfo.NumCards must be at least that
	/// long. Each row costs the room ticket price times its cards, and is locked while the player's
	/// level is below the level that row requires.
	/// </summary>
	void CheckForLockedBuyCardButtons()
	{
		for (int i = 0; i < m_BuyCardsGUI.cardsCost.Length; i++) {
			NumCards numCards = Singleton<InfoController>.Instance.GameInfo.NumCards[i];
			m_BuyCardsGUI.cardsCost[i].text = (Singleton<RoomController>.Instance.GetRoomProperties ().tickets * numCards.cards).ToString();
			m_BuyCardsGUI.isLocked [i] = Singleton<PlayerController>.Instance.GetLevel () < numCards.level;
			m_BuyCardsGUI.padlocks [i].SetActive (m_BuyCardsGUI.isLocked [i]);
		}
	}	
	#endregion
	
	/// <summary>
	/// With no line winner, the winners screen is skipped and the result shows at once. Otherwise
	/// the reward texts are filled, so the coin rewards must contain the Jackpot, Bingo, DoubleLine
	/// and Line keys, and the result follows 3 seconds later.
	/// </summary>
	void ShowGameResume()
	{
		m_GameEndGUI.roundOvertext.SetActive (false);

		GameWinners gameWinners = Singleton<RoomController>.Instance.GetGameWinners ();

		if (gameWinners.line == null || gameWinners.line.Length == 0) {
			Debug.Log ("GameWinners null");
			ShowGameResult ();
		} else {
			Debug.Log ("GameWinners OK " + gameWinners.line);

			Dictionary<GameCallType, int> coinsRewards = Singleton<RoomController>.Instance.GetCoinsRewards ();

			m_GameEndGUI.jackpotRewardText.text = coinsRewards[GameCallType.Jackpot].ToString ();
			m_GameEndGUI.jackpotNextRoundText.text = coinsRewards[GameCallType.Jackpot].ToString ();
			m_GameEndGUI.bingoRewardText.text = coinsRewards[GameCallType.Bingo].ToString ();
			m_GameEndGUI.bingoRewardText.text = coinsRewards[GameCallType.Bingo].ToString ();
			m_GameEndGUI.doubleRewardText.text = coinsRewards[GameCallType.DoubleLine].ToString ();
			m_GameEndGUI.lineRewardText.text = coinsRewards[GameCallType.Line].ToString ();

			// The jackpot section appears only when a jackpot is at stake. It shows either the
			// winner, or the amount carried into the next round when nobody won it.
			if (coinsRewards[GameCallType.Jackpot] > 0) {

				m_GameEndGUI.jackpotNextRound.SetActive (gameWinners.jackpot == null || gameWinners.jackpot.Length == 0);
				m_GameEndGUI.jackpotWin.SetActive (gameWinners.jackpot != null && gameWinners.jackpot.Length > 0);


				if(SetTextureName(gameWinners.jackpot, m_GameEndGUI.jackpotPlayerImage, m_GameEndGUI.jackpotPlayerText)){
					string text_line = LocalizationManager.GetTermTranslation("player.wins.jackpot");
					m_GameEndGUI.jackpotPlayerText.text = m_GameEndGUI.jackpotPlayerText.text + text_line;
				}

				
			}

			if(SetTextureName(gameWinners.bingo, m_GameEndGUI.bingoPlayerImage, m_GameEndGUI.bingoPlayerText)){
				string text_line = LocalizationManager.GetTermTranslation("player.calls.bingo");
				m_GameEndGUI.bingoPlayerText.text = m_GameEndGUI.bingoPlayerText.text + text_line;
			}


			if(SetTextureName(gameWinners.doubleline, m_GameEndGUI.doublePlayerImage, m_GameEndGUI.doublePlayerText)){
				string text_line = LocalizationManager.GetTermTranslation("player.calls.doubleline");
				m_GameEndGUI.doublePlayerText.text = m_GameEndGUI.doublePlayerText.text + text_line;
			}

			if(SetTextureName(gameWinners.line, m_GameEndGUI.linePlayerImage, m_GameEndGUI.linePlayerText)){
				string text_line = LocalizationManager.GetTermTranslation("player.calls.line");
				m_GameEndGUI.linePlayerText.text = m_GameEndGUI.linePlayerText.text + text_line;
			}

			m_GameEndGUI.resume.SetActive (true);
			Invoke ("ShowGameResult", 3);
		}
	}

	/// <summary>
	/// Fills a winner slot. An empty or null id hides the picture, writes a row of dashes, and
	/// returns false so the caller does not append the "calls ..." suffix.
	/// </summary>
	bool SetTextureName(string playerId, RawImage image, Text nameText){
		if(playerId == null ||playerId.Length == 0){
			image.gameObject.SetActive(false);
			nameText.text = "- - - - - - - - - - - -";
			return false;
		}else{
			image.gameObject.SetActive(true);
			nameText.gameObject.SetActive(true);
			image.texture = Singleton<InfoController>.Instance.GetPlayerSprite(playerId);
			nameText.text = Singleton<InfoController>.Instance.GetPlayerName(playerId);
			return true;
		}
	}

	/// <summary>
	/// The ticket variant of the result panel is used when tickets were won. Tickets are not part
	/// of the all-zero check below, so a result with zero coins, XP, keys and chests goes straight
	/// to OnGameResultOK.
	/// </summary>
	void ShowGameResult()
	{
		m_GameEndGUI.resume.SetActive (false);

		m_RoomCommonGUI.prizesGUI.Remove ();

		GameResult gameResult = Singleton<RoomController>.Instance.GetGameResult ();

		m_GameEndGUI.resultPanel.SetActive (gameResult.tickets <= 0);
		m_GameEndGUI.resultWTPanel.SetActive (gameResult.tickets > 0);

		m_GameEndGUI.coinsText.text = gameResult.coins.ToString();
		m_GameEndGUI.xpText.text = gameResult.xp.ToString();
		m_GameEndGUI.keysText.text = gameResult.keys.ToString();
		m_GameEndGUI.chestsText.text = gameResult.chests.ToString();

		m_GameEndGUI.coinsWTText.text = gameResult.coins.ToString();
		m_GameEndGUI.xpWTText.text = gameResult.xp.ToString();
		m_GameEndGUI.keysWTText.text = gameResult.keys.ToString();
		m_GameEndGUI.chestsWTText.text = gameResult.chests.ToString();
		m_GameEndGUI.ticketsWTText.text = gameResult.tickets.ToString();


		if (gameResult.coins == 0 && gameResult.xp == 0 && gameResult.keys == 0 && gameResult.chests == 0) {
			OnGameResultOK();
		} else {
			m_GameEndGUI.result.SetActive (true);
			EventSystem.current.SetSelectedGameObject(m_GameEndGUI.resultDefaultSelected);
		}
	}

	/// <summary>
	/// Shows the loading overlay and empties the notification queue before starting the async load
	/// of the main menu.
	/// </summary>
	private IEnumerator LoadMainMenuScene()
	{
		m_Loading.SetActive (true);
		m_Slider.value = 0;
		// The popups this game has not shown yet are dropped, so they do not reach another game.
		while (Singleton<NotificationsController>.Instance.IsNotification ()) {
			Singleton<NotificationsController>.Instance.GetNotification ();
		}
		
		m_Async = Application.LoadLevelAsync("MainMenu");
		
		// don't change the scene until it's ready
		yield return m_Async;		
	}

	/// <summary>
	/// Saves the current focus and clears it, so controller input does not act on the cards while a
	/// call banner is up.
	/// </summary>
	void NavigationSaveSelected()
	{
		m_SelectedOnClose = EventSystem.current.currentSelectedGameObject;
		EventSystem.current.SetSelectedGameObject(null);		
	}

	/// <summary>
	/// Restores the saved focus. If it is missing or no longer active, focus falls back to the
	/// first card's call button.
	/// </summary>
	void NavigationSetLastSelected()
	{
		if (m_SelectedOnClose == null || ! m_SelectedOnClose.activeInHierarchy) {
			m_SelectedOnClose = m_ActiveRoom.cards[0].GetComponent<CardGUI>().GetSelectableCallButton();
		}
		EventSystem.current.SetSelectedGameObject(m_SelectedOnClose);		
	}
}
