using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start-up screen: loads the config, asks for the consents on the first run, logs in to the
/// backend (Facebook or device id), makes the chosen player sane and then opens the main menu.
/// </summary>
public class Loading : MonoBehaviour
{
	public Slider m_Slider;

	public GameObject m_ConsentPopup;
	public Toggle m_AdsConsentToggle;
	public Toggle m_AnalyticsConsentToggle;

	public GameObject m_LoginPopup;
	public GameObject m_BannedPopup;

	/// <summary>
	/// Set by InfoController when each config download ends, failed or not.
	/// </summary>
	static public bool gameInfoLoaded = false;
	static public bool economyInfoLoaded = false;

	bool wait2loadInfo = false;
	bool wait2login = false;
	bool loginDone = false;

	void Awake()
	{
		// PlayFab settings must be in place before any backend call, and the Facebook SDK is
		// started first so it is ready when the login needs it.
		BackendController.Awake ();
		BackendController.Init ();
		FacebookController.Awake ();
	}

	void Start()
	{
		m_ConsentPopup.SetActive (false);
		m_LoginPopup.SetActive (false);
		m_BannedPopup.SetActive (false);
		m_Slider.value = 0;

		gameInfoLoaded = false;
		economyInfoLoaded = false;
		Debug.Log ("[Loading 1] Load Game Info " + Singleton<InfoController>.Instance.LoadFromWeb ());
		wait2loadInfo = true;
	}

	void Update()
	{
		if (wait2loadInfo && gameInfoLoaded && economyInfoLoaded) {
			wait2loadInfo = false;
			OnInfoLoaded ();
		}

		if (wait2login) {
			int steps = (BackendController.loginBE_Step1 ? 1 : 0) + (BackendController.loginBE_Step2 ? 1 : 0) + (BackendController.loginBE_Step3 ? 1 : 0);
			m_Slider.value = steps / 3f;

			if (loginDone) {
				wait2login = false;
				m_Slider.value = 1;
				Singleton<PlayerController>.Instance.SanePlayer ();
				Singleton<PlayerController>.Instance.SetLocale (UtilsBingo.GetLocaleInt ());	// saves the sane player
				Application.LoadLevel ("MainMenu");
			}
		}
	}

	/// <summary>
	/// The loaded config may carry a new online version.
	/// </summary>
	void OnInfoLoaded()
	{
		Debug.Log ("[Loading 3] Info loaded");
		PhotonManager photonManager = FindObjectOfType<PhotonManager> ();
		if (photonManager != null) {
			photonManager.ReconnectOnGameVersionChange ();
		}

		PlayerController.online = !Singleton<PlayerController>.Instance.Player.offlineOnly;

		if (Singleton<PlayerController>.Instance.AskForGDPRConsents ()) {
			m_AdsConsentToggle.isOn = Singleton<PlayerController>.Instance.Player.gdprAdsConsent;
			m_AnalyticsConsentToggle.isOn = Singleton<PlayerController>.Instance.Player.gdprAnalyticsConsent;
			m_ConsentPopup.SetActive (true);
			return;
		}

		Login ();
	}

	public void OnConsentOK()
	{
		Singleton<PlayerController>.Instance.SetGDPRConsents (m_AdsConsentToggle.isOn, m_AnalyticsConsentToggle.isOn);
		m_ConsentPopup.SetActive (false);
		Login ();
	}

	/// <summary>
	/// Analytics start once the consents are known. A player linked to Facebook logs in with it, a
	/// new player chooses on its first start (SanePlayer counts the starts), and so does a guest sent
	/// back here from the game (the Facebook objective's button); anyone else logs in with the device id.
	/// </summary>
	void Login()
	{
		BingoAnalytics.Init ();
		BingoNotifications.ScheduleRepeatingNotification ();

		Debug.Log ("[Loading 4] Login");
		if (!string.IsNullOrEmpty (Singleton<PlayerController>.Instance.Player.fbId)) {
			OnFacebookLogin ();
		} else if ((Singleton<PlayerController>.Instance.IsNewPlayer () && Singleton<PlayerController>.Instance.Player.timesPlayed < 1) || BackendController.IsLoggedIn ()) {
			m_LoginPopup.SetActive (true);
		} else {
			OnGuestLogin ();
		}
	}

	public void OnFacebookLogin()
	{
		m_LoginPopup.SetActive (false);
		Debug.Log ("[Loading 5] Facebook login");
		FacebookController.LogIn (OnFacebookLoggedIn, OnFacebookCancel);
	}

	public void OnGuestLogin()
	{
		m_LoginPopup.SetActive (false);
		Debug.Log ("[Loading 5] Login with custom id");
		wait2login = true;
		BackendController.LoginWithCustomID (OnLogin, OnLoginError);
	}

	void OnFacebookLoggedIn()
	{
		Debug.Log ("[Loading 7] Backend login with Facebook");
		wait2login = true;
		if (BackendController.IsLoggedIn ()) {
			BackendController.LinkFacebookAccount (FacebookController.GetCurrentAccessToken (), () => BackendController.UpdateUserDisplayName (OnLogin));
		} else {
			BackendController.LoginWithFacebook (FacebookController.GetCurrentAccessToken (), OnLogin, OnLoginError);
		}
	}

	void OnFacebookCancel()
	{
		m_LoginPopup.SetActive (true);
	}

	void OnLogin()
	{
		Debug.Log ("[Loading 8] Logged in");
		loginDone = true;
	}

	/// <summary>
	/// A banned account stops here. Any other error goes on to the menu, playing offline.
	/// </summary>
	void OnLoginError(int error)
	{
		Debug.Log ("[Loading 8] Login error " + error);
		if (error == BackendController.BACKEND_ACCOUNT_BANNED) {
			wait2login = false;
			m_BannedPopup.SetActive (true);
			return;
		}

		PlayerController.online = false;
		loginDone = true;
	}
}
