/*
 * Drives the menu's top bar and the panels opened from it. Start builds one shop entry per
 * configured deal, checks for a new limited-time deal and draws the bar. Update then redraws the
 * currency counts every frame, and UpdateTimes runs once a second for the countdowns and for the
 * daily reward and time-deal panels while they are open. Each OpenPanel method that shows
 * something first calls ClosePanels, so a newly opened panel replaces the previous one, and it
 * fills the panel from PlayerController and InfoController before activating it. Store products go
 * through PurchaseController, while energy and keys are bought with coins through
 * PlayerController.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Advertisements;
using I2.Loc;

/// <summary>
/// The top bar with the player's coins, tickets, energy, keys, level and XP, and the panels opened
/// from it: shop, limited-time deal, daily reward, settings, profile, objectives, leaderboards,
/// friends and collections.
/// </summary>
public class EconomicGUI : MonoBehaviour
{
	/// <summary>
	/// Scene references for the bar: UpdateTopBar writes the counts and XP row, and UpdateTimes
	/// writes the countdowns and the visibility of the buttons.
	/// </summary>
	[System.Serializable]
	public class TopBarGUI {
		public GameObject panel;
		public GameObject topElements;
		public Text coinsText;
		public Text ticketsText;
		public Text energyText;
		public Text keysText;
		public Text levelText;
		public Slider xpSlider;
		public Text xpText;
		/// <summary>
		/// Active when GetRewardTimeLeft returns null, which means the daily reward is due.
		/// </summary>
		public GameObject dailyRewardReady;
		public Text dailyRewardTimeText;
		public GameObject timeDealButton;
		public Text timeDealTimeText;
		/// <summary>
		/// Visible while PlayerController.ShowAds returns true; UpdateTimes checks this again every
		/// second.
		/// </summary>
		public GameObject rewardedVideoButton;
	}
	public TopBarGUI m_TopBarGUI;

	/// <summary>
	/// One shop panel holding four currency sub-panels, of which OpenShop leaves exactly one
	/// active; each Content object is the parent that AddDeals fills with dealPrefab copies.
	/// </summary>
	[System.Serializable]
	public class ShopGUI {
		public GameObject panel;
		public GameObject dealPrefab;
		public GameObject coinsPanel;
		public GameObject coinsContent;
		public GameObject ticketsPanel;
		public GameObject ticketsContent;
		public GameObject energyPanel;
		public GameObject energyContent;
		public GameObject keysPanel;
		public GameObject keysContent;
		/// <summary>
		/// The video button inside the tickets panel, set by ShowAdsOnTicketsPopup when that panel
		/// opens and again after a finished video.
		/// </summary>
		public GameObject rewardedVideoButton;
	}
	public ShopGUI m_ShopGUI;

	/// <summary>
	/// Filled by OpenPanelTimeDeal from the current TimeDeal; while the panel is active,
	/// UpdateTimes also refreshes timeLeftText every second.
	/// </summary>
	[System.Serializable]
	public class TimeDealGUI {
		public GameObject panel;
		public Text descText;
		public Text discountText;
		public Text coinsText;
		public Text ticketsText;
		public Text energyText;
		public Text keysText;
		public Text valueText;
		public Text priceText;
		public Text timeLeftText;
	}
	public TimeDealGUI m_TimeDealGUI;

	/// <summary>
	/// Refilled by UpdateDailyReward on opening and every second while open; collectButton is
	/// interactable only while the reward is due.
	/// </summary>
	[System.Serializable]
	public class DailyRewardGUI {
		public GameObject panel;
		public Text coinsText;
		public Text ticketsText;
		public Text collectionsCoinsText;
		public Text collectionsTicketsText;
		public Text leaderboardTicketsText;
		public Text timeLeftText;
		public Text resetTimeLeftText;
		public Button collectButton;
	}
	public DailyRewardGUI m_DailyRewardGUI;

	/// <summary>
	/// Loaded from the current settings when the panel opens; each control's change handler below
	/// writes its value straight back.
	/// </summary>
	[System.Serializable]
	public class SettingsGUI {
		public GameObject panel;
		public Slider musicSlider;
		public Slider soundSlider;
		public Toggle offlineOnlyToggle;
		public Dropdown languageDropdown;
		public Toggle adsConsentToggle;
		public Toggle analyticsConsentToggle;
	}
	public SettingsGUI m_SettingsGUI;

	/// <summary>
	/// ClosePanels closes its panel and its resetDialog, and SetProfileInfo is called at Start and
	/// again after Facebook linking.
	/// </summary>
	public ProfileGUI m_ProfileGUI;

	[System.Serializable]
	public class ObjectivesGUI {
		public GameObject panel;
		public ObjectiveContent objectiveContent;
	}
	public ObjectivesGUI m_ObjectivesGUI;

	/// <summary>
	/// One tab per board, in this order: global, friends (isFriends) and room (isRoom).
	/// </summary>
	[System.Serializable]
	public class LeaderboardsGUI {
		public GameObject panel;
		public GameObject[] tabs;
		public LeaderboardContent[] contents;
		public LeaderboardPositionGUI[] positions;
		public Text roomNameText;
		public Text resetTimeLeftText;
	}
	public LeaderboardsGUI m_LeaderboardsGUI;

	/// <summary>
	/// Only one of the login and invite buttons is shown, chosen from
	/// FacebookController.IsLoggedIn.
	/// </summary>
	[System.Serializable]
	public class FriendsGUI {
		public GameObject panel;
		public FriendsContent friendsContent;
		public FriendDeleteDialogGUI friendDeleteDialogGUI;
		public Text resetTimeLeftText;
		public GameObject facebookLoginButton;
		public GameObject facebookInviteButton;
	}
	public FriendsGUI m_FriendsGUI;

	/// <summary>
	/// itemImages is indexed by item number within the room, and an image is active only when that
	/// item has been collected.
	/// </summary>
	[System.Serializable]
	public class CollectionsGUI {
		public GameObject panel;
		public Text roomNameText;
		public RawImage[] itemImages;
		public GameObject completed;
		public Text bonusCoinsText;
		public Text bonusTicketsText;
	}
	public CollectionsGUI m_CollectionsGUI;

	/// <summary>
	/// Cache of the level and XP last drawn; starting both at -1 makes the first UpdateTopBar draw
	/// the XP row unless both values are -1.
	/// </summary>
	private int lastLevel = -1;
	private int lastXP = -1;

	/// <summary>
	/// The shop entries are built only here, so their counts come from EconomyInfo as it is loaded
	/// at this moment.
	/// </summary>
	void Start()
	{
		// One DealUI per deal of each currency, created in array order.
		AddDeals (CurrencyType.Coins, Singleton<InfoController>.Instance.EconomyInfo.coinDeals.Length, m_ShopGUI.coinsContent);
		AddDeals (CurrencyType.Tickets, Singleton<InfoController>.Instance.EconomyInfo.ticketDeals.Length, m_ShopGUI.ticketsContent);
		AddDeals (CurrencyType.Energy, Singleton<InfoController>.Instance.EconomyInfo.energyDeals.Length, m_ShopGUI.energyContent);
		AddDeals (CurrencyType.Keys, Singleton<InfoController>.Instance.EconomyInfo.keyDeals.Length, m_ShopGUI.keysContent);

		// This runs before UpdateTimes first fires, so the time-deal button is set from the deal
		// state as it stands after this check.
		Singleton<PlayerController>.Instance.CheckForNewTimeDeal ();
		m_ProfileGUI.SetProfileInfo ();
		UpdateTopBar ();

		// The times left change by the second.
		InvokeRepeating ("UpdateTimes", 0f, 1f);
	}

	/// <summary>
	/// Counts are written every frame, while the XP row is redrawn only when the level or XP has
	/// changed.
	/// </summary>
	void Update()
	{
		UpdateTopBar ();
	}

	#region top bar

	/// <summary>
	/// Also reactivates topElements, undoing HideTopElements, and redraws at once.
	/// </summary>
	public void Show()
	{
		m_TopBarGUI.panel.SetActive (true);
		m_TopBarGUI.topElements.SetActive (true);
		UpdateTopBar ();
	}

	public void Hide()
	{
		m_TopBarGUI.panel.SetActive (false);
	}

	/// <summary>
	/// Hides only the inner elements; the bar panel itself stays active.
	/// </summary>
	public void HideTopElements()
	{
		m_TopBarGUI.topElements.SetActive (false);
	}

	void UpdateTopBar()
	{
		PlayerController playerController = Singleton<PlayerController>.Instance;

		m_TopBarGUI.coinsText.text = playerController.GetCoins ().ToString ();
		m_TopBarGUI.ticketsText.text = playerController.GetTickets ().ToString ();
		m_TopBarGUI.energyText.text = playerController.GetEnergy ().ToString ();
		m_TopBarGUI.keysText.text = playerController.GetKeys ().ToString ();

		// The XP of the level is only read again when the level or the XP change.
		if (playerController.GetLevel () != lastLevel || playerController.GetXP () != lastXP) {
			lastLevel = playerController.GetLevel ();
			lastXP = playerController.GetXP ();
			int levelXP = playerController.GetLevelXP ();
			m_TopBarGUI.levelText.text = lastLevel.ToString ();
			// Fill fraction of the level: for example, 150 XP of a 600 XP level gives 0.25.
			// Because this is float division, a levelXP of 0 gives Infinity, or NaN when the XP is
			// also 0.
			m_TopBarGUI.xpSlider.value = (float)lastXP / (float)levelXP;
			// Reads, for example, "150/600".
			m_TopBarGUI.xpText.text = lastXP + "/" + levelXP;
		}
	}

	/// <summary>
	/// Called every second by InvokeRepeating from Start, and called directly after a reward is
	/// collected or a video is finished.
	/// </summary>
	void UpdateTimes()
	{
		PlayerController playerController = Singleton<PlayerController>.Instance;

		// A null value means the reward is due: the ready marker shows and the countdown text is
		// left empty.
		string rewardTimeLeft = playerController.GetRewardTimeLeft ();
		m_TopBarGUI.dailyRewardReady.SetActive (rewardTimeLeft == null);
		m_TopBarGUI.dailyRewardTimeText.text = rewardTimeLeft ?? "";

		m_TopBarGUI.timeDealButton.SetActive (playerController.GetCurrentTimeDeal () != null);
		m_TopBarGUI.timeDealTimeText.text = playerController.GetLimitedDealTimeLeft () ?? "";

		m_TopBarGUI.rewardedVideoButton.SetActive (playerController.ShowAds ());

		// Open panels are refreshed here so their countdowns keep running; closed panels are
		// refreshed when they are opened.
		if (m_DailyRewardGUI.panel.activeSelf) {
			UpdateDailyReward ();
		}
		if (m_TimeDealGUI.panel.activeSelf) {
			m_TimeDealGUI.timeLeftText.text = playerController.GetLimitedDealTimeLeft ();
		}
	}

	#endregion

	/// <summary>
	/// Deactivates every panel this component opens, plus the profile's reset dialog, so that only
	/// the panel opened next is left showing.
	/// </summary>
	public void ClosePanels()
	{
		m_ShopGUI.panel.SetActive (false);
		m_TimeDealGUI.panel.SetActive (false);
		m_DailyRewardGUI.panel.SetActive (false);
		m_SettingsGUI.panel.SetActive (false);
		m_ProfileGUI.panel.SetActive (false);
		m_ProfileGUI.resetDialog.SetActive (false);
		m_ObjectivesGUI.panel.SetActive (false);
		m_LeaderboardsGUI.panel.SetActive (false);
		m_FriendsGUI.panel.SetActive (false);
		m_CollectionsGUI.panel.SetActive (false);
	}

	#region shop

	/// <summary>
	/// Instantiates count copies of dealPrefab under content. The prefab must carry a DealUI,
	/// because otherwise GetComponent returns null and the next assignment throws.
	/// </summary>
	void AddDeals(CurrencyType currencyType, int count, GameObject content)
	{
		for (int i = 0; i < count; i++) {
			GameObject deal = Instantiate (m_ShopGUI.dealPrefab);
			// Names look like "CoinsDeal0": the enum name followed by the index.
			deal.name = currencyType + "Deal" + i;
			DealUI dealUI = deal.GetComponent<DealUI> ();
			dealUI.m_CurrencyType = currencyType;
			// The index into the matching EconomyInfo deal array for this currency.
			dealUI.m_Deal = i;
			// Passing false keeps the prefab's local position and scale under the new parent
			// instead of its world position.
			deal.transform.SetParent (content.transform, false);
		}
	}

	public void OpenPanelCoins()
	{
		OpenShop (m_ShopGUI.coinsPanel);
	}

	public void OpenPanelTickets()
	{
		OpenShop (m_ShopGUI.ticketsPanel);
		// Whether the video offer appears in the tickets panel is decided each time this panel
		// opens.
		m_ShopGUI.rewardedVideoButton.SetActive (Singleton<PlayerController>.Instance.ShowAdsOnTicketsPopup ());
	}

	public void OpenPanelEnergy()
	{
		OpenShop (m_ShopGUI.energyPanel);
	}

	public void OpenPanelKeys()
	{
		OpenShop (m_ShopGUI.keysPanel);
	}

	/// <summary>
	/// Exactly one of the four sub-panels ends up active; passing any other object leaves all four
	/// off.
	/// </summary>
	void OpenShop(GameObject shopPanel)
	{
		ClosePanels ();
		m_ShopGUI.coinsPanel.SetActive (shopPanel == m_ShopGUI.coinsPanel);
		m_ShopGUI.ticketsPanel.SetActive (shopPanel == m_ShopGUI.ticketsPanel);
		m_ShopGUI.energyPanel.SetActive (shopPanel == m_ShopGUI.energyPanel);
		m_ShopGUI.keysPanel.SetActive (shopPanel == m_ShopGUI.keysPanel);
		m_ShopGUI.panel.SetActive (true);
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// Coins, tickets and the limited-time deal are paid through the store; PurchaseController
	/// grants them only when the store reports the purchase.
	/// </summary>
	public void OnBuyCoins(int deal)
	{
		// Passes false, where OnBuyOneTimeTickets passes true; a deal index past the end of
		// coinDeals throws IndexOutOfRangeException.
		Singleton<PurchaseController>.Instance.BuyConsumable (Singleton<InfoController>.Instance.EconomyInfo.coinDeals[deal].productid, false);
	}

	public void OnBuyTickets(int deal)
	{
		Singleton<PurchaseController>.Instance.BuyConsumable (Singleton<InfoController>.Instance.EconomyInfo.ticketDeals[deal].productid, false);
	}

	/// <summary>
	/// The one-time price of a ticket deal, offered until the player has bought one.
	/// </summary>
	public void OnBuyOneTimeTickets(int deal)
	{
		Deal ticketDeal = Singleton<InfoController>.Instance.EconomyInfo.ticketDeals[deal];
		// Does nothing unless the deal is flagged onetime and the player's oneTimeDeal flag is
		// still false.
		if (ticketDeal.onetime && !Singleton<PlayerController>.Instance.Player.oneTimeDeal) {
			Singleton<PurchaseController>.Instance.BuyConsumable (ticketDeal.productid, true);
		}
	}

	/// <summary>
	/// Energy and keys are paid in coins; with too few coins nothing is bought and the coins shop
	/// opens.
	/// </summary>
	public void OnBuyEnergy(int deal)
	{
		if (Singleton<PlayerController>.Instance.BuyEnergy (deal)) {
			SoundController.Instance.Play_Coins ();
			// Redrawn now so the spent coins and the new amount show at once.
			UpdateTopBar ();
		} else {
			OpenPanelCoins ();
		}
	}

	public void OnBuyKeys(int deal)
	{
		if (Singleton<PlayerController>.Instance.BuyKeys (deal)) {
			SoundController.Instance.Play_Coins ();
			UpdateTopBar ();
		} else {
			OpenPanelCoins ();
		}
	}

	/// <summary>
	/// Returns before ClosePanels when no deal is current, so whatever panel was open stays open.
	/// </summary>
	public void OpenPanelTimeDeal()
	{
		TimeDeal timeDeal = Singleton<PlayerController>.Instance.GetCurrentTimeDeal ();
		if (timeDeal == null) {
			return;
		}

		ClosePanels ();
		m_TimeDealGUI.descText.text = timeDeal.desc;
		m_TimeDealGUI.discountText.text = timeDeal.discount;
		m_TimeDealGUI.coinsText.text = timeDeal.coins.ToString ();
		m_TimeDealGUI.ticketsText.text = timeDeal.tickets.ToString ();
		m_TimeDealGUI.energyText.text = timeDeal.energy.ToString ();
		m_TimeDealGUI.keysText.text = timeDeal.keys.ToString ();
		m_TimeDealGUI.valueText.text = timeDeal.value;
		m_TimeDealGUI.priceText.text = timeDeal.price;
		m_TimeDealGUI.timeLeftText.text = Singleton<PlayerController>.Instance.GetLimitedDealTimeLeft ();
		m_TimeDealGUI.panel.SetActive (true);
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// The deal is read again at buy time; if no deal is current any more, nothing is bought.
	/// </summary>
	public void OnBuyTimeDeal()
	{
		TimeDeal timeDeal = Singleton<PlayerController>.Instance.GetCurrentTimeDeal ();
		if (timeDeal != null) {
			Singleton<PurchaseController>.Instance.BuyConsumable (timeDeal.productid, false);
		}
	}

	/// <summary>
	/// The video of the tickets panel pays EconomyInfo.ShowAds.rewardTickets, the one of the top bar
	/// pays ShowAds.reward; only a video watched to the end pays.
	/// </summary>
	public void ShowRewardedVideo(bool isRewardOnTicketsPopup)
	{
		ShowOptions options = new ShowOptions ();
		// Runs when the ad closes. Only Finished pays the player, refreshes the tickets-panel
		// button and redraws the bar and countdowns.
		options.resultCallback = (ShowResult result) => {
			switch (result) {
			case ShowResult.Finished:
				// The ad time is recorded before the reward is paid.
				Singleton<PlayerController>.Instance.UpdateLastShowAdTime ();
				Singleton<PlayerController>.Instance.PayRewardedVideo (isRewardOnTicketsPopup);
				BingoAnalytics.TrackEventAdsFinished ();
				// The tickets-panel button is checked again here, and the UpdateTimes call below
				// checks the top-bar button again.
				m_ShopGUI.rewardedVideoButton.SetActive (Singleton<PlayerController>.Instance.ShowAdsOnTicketsPopup ());
				UpdateTopBar ();
				UpdateTimes ();
				break;
			case ShowResult.Skipped:
				BingoAnalytics.TrackEventAdsSkipped ();
				break;
			case ShowResult.Failed:
				Debug.Log ("Rewarded video failed");
				break;
			}
		};
		// Shows the "rewardedVideo" placement through Unity Ads, with the callback above attached.
		Advertisement.Show ("rewardedVideo", options);
	}

	#endregion

	#region daily reward

	public void OpenPanelDailyReward()
	{
		ClosePanels ();
		// The panel is filled first and then shown.
		UpdateDailyReward ();
		m_DailyRewardGUI.panel.SetActive (true);
		// The leaderboard bonus follows the player's place, asked anew; UpdateTimes shows it.
		BackendController.GetLeaderboardPosition (null);
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// Collected only when due; otherwise the panel keeps showing the time left.
	/// </summary>
	public void OnCollectDailyReward()
	{
		if (Singleton<PlayerController>.Instance.GetRewardTimeLeft () != null) {
			return;
		}

		Singleton<PlayerController>.Instance.GetDailyReward ();
		SoundController.Instance.Play_Coins ();
		// Both are redrawn at once, so the ready marker and the collect button change without
		// waiting for the next second.
		UpdateTopBar ();
		UpdateTimes ();
	}

	void UpdateDailyReward()
	{
		PlayerController playerController = Singleton<PlayerController>.Instance;
		// rewardDaysCollected indexes DailyRewards directly, so it must stay below
		// DailyRewards.Length; for example, 2 days collected shows DailyRewards[2], the third
		// entry.
		DailyReward dailyReward = Singleton<InfoController>.Instance.EconomyInfo.DailyRewards[playerController.Player.rewardDaysCollected];
		string timeLeft = playerController.GetRewardTimeLeft ();

		m_DailyRewardGUI.coinsText.text = dailyReward.coins.ToString ();
		m_DailyRewardGUI.ticketsText.text = dailyReward.tickets.ToString ();
		m_DailyRewardGUI.collectionsCoinsText.text = playerController.GetCoinsCollectionsBonus ().ToString ();
		m_DailyRewardGUI.collectionsTicketsText.text = playerController.GetTicketsCollectionsBonus ().ToString ();
		// Reads the position cached in BackendController; until the request made on opening
		// answers, the previously cached position is shown.
		m_DailyRewardGUI.leaderboardTicketsText.text = Singleton<InfoController>.Instance.GetLeaderboardReward (BackendController.leaderboardPosition).ToString ();
		m_DailyRewardGUI.timeLeftText.text = timeLeft ?? "";
		m_DailyRewardGUI.resetTimeLeftText.text = playerController.GetResetTimeLeft ();
		// The button follows the same null check that OnCollectDailyReward applies.
		m_DailyRewardGUI.collectButton.interactable = (timeLeft == null);
	}

	#endregion

	#region settings

	public void OpenPanelSettings()
	{
		ClosePanels ();
		// If the handlers below are bound to these controls' change events, these assignments call
		// them and write back the values just read.
		m_SettingsGUI.musicSlider.value = SoundController.Instance.m_MusicVolume;
		m_SettingsGUI.soundSlider.value = SoundController.Instance.m_SoundVolume;
		m_SettingsGUI.offlineOnlyToggle.isOn = Singleton<PlayerController>.Instance.Player.offlineOnly;
		// GetLocaleInt must give an index in the AudioLocalizations order for OnLanguageChange to
		// map it back to a locale.
		m_SettingsGUI.languageDropdown.value = UtilsBingo.GetLocaleInt ();
		m_SettingsGUI.adsConsentToggle.isOn = Singleton<PlayerController>.Instance.Player.gdprAdsConsent;
		m_SettingsGUI.analyticsConsentToggle.isOn = Singleton<PlayerController>.Instance.Player.gdprAnalyticsConsent;
		m_SettingsGUI.panel.SetActive (true);

		BingoAnalytics.TrackEventEconomicSettings ();
		SoundController.Instance.Play_SoundClick ();
	}

	public void OnMusicVolumeChange()
	{
		SoundController.Instance.SetMusicVolume (m_SettingsGUI.musicSlider.value);
	}

	public void OnSoundVolumeChange()
	{
		SoundController.Instance.SetSoundVolume (m_SettingsGUI.soundSlider.value);
	}

	public void OnOfflineOnlyChange()
	{
		Singleton<PlayerController>.Instance.SetOfflineOnly (m_SettingsGUI.offlineOnlyToggle.isOn);
	}

	public void OnConsentsChange()
	{
		// Both consents are written together from the current state of the two toggles.
		Singleton<PlayerController>.Instance.SetGDPRConsents (m_SettingsGUI.adsConsentToggle.isOn, m_SettingsGUI.analyticsConsentToggle.isOn);
	}

	/// <summary>
	/// The dropdown lists the languages of GameInfo.AudioLocalizations in their order. The sounds
	/// of the new language are looked for at once.
	/// </summary>
	public void OnLanguageChange()
	{
		// The dropdown value indexes AudioLocalizations directly, so a value past its end throws.
		string locale = Singleton<InfoController>.Instance.GameInfo.AudioLocalizations[m_SettingsGUI.languageDropdown.value].locale;

		// The I2 Localization language is set before SetLocale, which stores the value
		// GetLocaleInt reads afterwards.
		LocalizationManager.CurrentLanguageCode = locale;
		Singleton<PlayerController>.Instance.SetLocale (UtilsBingo.GetLocaleInt ());
		BingoAnalytics.TrackEventOptionsChangeLocale (locale);

		SoundController.Instance.CheckLocalization (true);
	}

	public void OnFacebookPage()
	{
		BingoAnalytics.TrackEventOnFacebookPage ();
		UtilsBingo.OpenURL ("https://www.facebook.com/examplegamepage/");
	}

	public void OnTwitterPage()
	{
		BingoAnalytics.TrackEventOnTwitterPage ();
		UtilsBingo.OpenURL ("https://twitter.com/examplegame");
	}

	public void OnGooglePlusPage()
	{
		BingoAnalytics.TrackEventOnGooglePlusPage ();
		UtilsBingo.OpenURL ("https://plus.google.com/+examplegame");
	}

	public void OnInstagramPage()
	{
		BingoAnalytics.TrackEventOnInstagramPage ();
		UtilsBingo.OpenURL ("https://www.instagram.com/examplegame/");
	}

	#endregion

	#region profile

	public void OpenPanelProfile()
	{
		ClosePanels ();
		m_ProfileGUI.OpenPanel ();
		SoundController.Instance.Play_SoundClick ();
	}

	public void OpenResetDialog()
	{
		m_ProfileGUI.resetDialog.SetActive (true);
		// Moves UI selection into the dialog, so keyboard or controller input starts on its
		// default control.
		EventSystem.current.SetSelectedGameObject (m_ProfileGUI.resetDefaultSelected);
		SoundController.Instance.Play_SoundClick ();
	}

	public void OnResetCancel()
	{
		m_ProfileGUI.resetDialog.SetActive (false);
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// The reset player starts again from the Loading scene, which logs it in anew.
	/// </summary>
	public void OnResetConfirm()
	{
		Singleton<PlayerController>.Instance.ResetPlayer ();
		m_ProfileGUI.resetDialog.SetActive (false);
		SoundController.Instance.Play_SoundClick ();
		// LoadLevel replaces the whole scene, so this component and its panels are destroyed after
		// this call.
		Application.LoadLevel ("Loading");
	}

	#endregion

	#region objectives, leaderboards, friends and collections

	public void OpenPanelObjectives()
	{
		ClosePanels ();
		m_ObjectivesGUI.panel.SetActive (true);
		// Filled after the panel is activated.
		m_ObjectivesGUI.objectiveContent.AddObjectives2Show ();

		BingoAnalytics.TrackEventEconomicObjectives ();
		SoundController.Instance.Play_SoundClick ();
	}

	public void OpenPanelLeaderboards()
	{
		ClosePanels ();
		m_LeaderboardsGUI.panel.SetActive (true);
		// Always opens on tab 0, the global board; the click sound is played inside
		// OnLeaderboardTab.
		OnLeaderboardTab (0);

		BingoAnalytics.TrackEventEconomicLeaderboard ();
	}

	/// <summary>
	/// The room board is the one of the selected room.
	/// </summary>
	public void OnLeaderboardTab(int tab)
	{
		// A selected room below 0, for example -1, falls back to room 0, and every tab loads that
		// room.
		int room = Mathf.Max (Singleton<PlayerController>.Instance.GetSelectedRoom (), 0);

		for (int i = 0; i < m_LeaderboardsGUI.tabs.Length; i++) {
			// Only the chosen tab's object stays active.
			m_LeaderboardsGUI.tabs[i].SetActive (i == tab);
		}
		m_LeaderboardsGUI.contents[tab].LoadLeaderboard (room);
		m_LeaderboardsGUI.positions[tab].LoadLeaderboardPosition (room);

		// The term key looks like "roomname.3".
		m_LeaderboardsGUI.roomNameText.text = LocalizationManager.GetTermTranslation ("roomname." + room);
		m_LeaderboardsGUI.resetTimeLeftText.text = Singleton<PlayerController>.Instance.GetLeaderboardResetTimeLeft ();
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// The list is asked through FriendsContent.refreshList, so it loads once FriendsContent has
	/// started and holds the delete dialog.
	/// </summary>
	public void OpenPanelFriends()
	{
		ClosePanels ();
		Singleton<PlayerController>.Instance.CheckResetFriendsIfTime ();
		m_FriendsGUI.resetTimeLeftText.text = Singleton<PlayerController>.Instance.GetFriendsResetTimeLeft ();
		// Login shows when the player is not logged in to Facebook, and invite shows when the
		// player is.
		m_FriendsGUI.facebookLoginButton.SetActive (!FacebookController.IsLoggedIn ());
		m_FriendsGUI.facebookInviteButton.SetActive (FacebookController.IsLoggedIn ());
		m_FriendsGUI.panel.SetActive (true);
		FriendsContent.refreshList = true;

		BingoAnalytics.TrackEventEconomicFriends (FacebookController.IsLoggedIn ());
		SoundController.Instance.Play_SoundClick ();
	}

	/// <summary>
	/// Logs in to Facebook and links the account on the backend.
	/// </summary>
	public void OnFacebookLogin()
	{
		FacebookController.LogIn (OnFacebookLoggedIn, OnFacebookLoginCancel);
		SoundController.Instance.Play_SoundClick ();
	}

	void OnFacebookLoggedIn()
	{
		// The Facebook access token is passed to the backend to link, with OnFacebookLinked as the
		// callback.
		BackendController.LinkFacebookAccount (FacebookController.GetCurrentAccessToken (), OnFacebookLinked);
	}

	void OnFacebookLoginCancel()
	{
		Debug.Log ("Facebook login cancelled");
	}

	void OnFacebookLinked()
	{
		Singleton<PlayerController>.Instance.RegisterPlayerInfo ();
		BackendController.UpdateUserDisplayName (null);
		BackendController.UpdateAvatarUrl (Singleton<PlayerController>.Instance.Player.fbPicture, Singleton<PlayerController>.Instance.Player.avatar);
		Singleton<RewardedActionsController>.Instance.CheckRewardedActions ();
		m_ProfileGUI.SetProfileInfo ();

		// The buttons are swapped directly without querying IsLoggedIn again, and the static flag
		// asks FriendsContent to reload its list.
		m_FriendsGUI.facebookLoginButton.SetActive (false);
		m_FriendsGUI.facebookInviteButton.SetActive (true);
		FriendsContent.refreshList = true;
	}

	public void OnFacebookInvite()
	{
		// CheckRewardedActions is passed as the callback of the app request.
		FacebookController.FriendsAppRequest (Singleton<RewardedActionsController>.Instance.CheckRewardedActions);
		SoundController.Instance.Play_SoundClick ();
	}

	public void OpenPanelCollections()
	{
		ClosePanels ();
		int room = Mathf.Max (Singleton<PlayerController>.Instance.GetSelectedRoom (), 0);
		m_CollectionsGUI.panel.SetActive (true);
		// OnCollectionRoom plays the click sound for this panel.
		OnCollectionRoom (room);

		BingoAnalytics.TrackEventEconomicCollections (room);
	}

	/// <summary>
	/// A room's eight items, each shown once found in a chest, and the daily bonus of the completed
	/// collection.
	/// </summary>
	public void OnCollectionRoom(int room)
	{
		m_CollectionsGUI.roomNameText.text = LocalizationManager.GetTermTranslation ("roomname." + room);
		// Each image gets its item's texture even while hidden; collection state alone decides
		// whether it is visible.
		for (int i = 0; i < m_CollectionsGUI.itemImages.Length; i++) {
			m_CollectionsGUI.itemImages[i].texture = Singleton<InfoController>.Instance.getColletionableTexture (room, i);
			m_CollectionsGUI.itemImages[i].gameObject.SetActive (Singleton<PlayerController>.Instance.IsCollectedItem (room, i));
		}
		m_CollectionsGUI.completed.SetActive (Singleton<PlayerController>.Instance.IsCollectionCompleted (room));
		// Rooms is indexed by room directly, so room must be below Rooms.Length.
		m_CollectionsGUI.bonusCoinsText.text = Singleton<InfoController>.Instance.GameInfo.Rooms[room].dailyRewardCoins.ToString ();
		m_CollectionsGUI.bonusTicketsText.text = Singleton<InfoController>.Instance.GameInfo.Rooms[room].dailyRewardTickets.ToString ();
		SoundController.Instance.Play_SoundClick ();
	}

	#endregion
}
