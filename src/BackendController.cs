/*
 * Wraps the PlayFab client API for a game: logins, the server clock, player data sync, statistics,
 * leaderboards, friends and reports, all held in static state shared by every caller. A login runs
 * as a chain. OnLoginSucces stores the id, configures Photon and calls SetServerTime. Whatever the
 * time call's outcome, SetServerTime then calls SetUserData for a new account or GetUserData for
 * an existing one. Those run the caller's callback through UpdateUserDisplayName on success, or
 * directly when a request fails. Player data goes up as a full dictionary once and afterwards only
 * as differences against the last snapshot, while leaderboard and friend reads pass the previous
 * response on at once and the fresh one when it arrives.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

using PlayFab;
using PlayFab.ClientModels;
using Facebook.Unity;
using UnityEngine.Advertisements;

using Part.GameManagement;
using Part.Unity3DAdapter;
using Random=UnityEngine.Random;

public class BackendController  {
	static string GCMSenderID="YOUR_GCM_SENDER_ID";

	/// <summary>
	/// Set by a successful login; IsLoggedIn and every gated request depend on it being non-null.
	/// </summary>
	public static string PlayFabId = null;

	/// <summary>
	/// Read by PushNotificationRegistration; while it is null or empty no registration request is
	/// sent.
	/// </summary>
	private static string pushToken = null; 

	/// <summary>
	/// One-based ranks from the last around-player responses, computed as the zero-based Position
	/// plus one; they stay 0 until a response with an entry arrives.
	/// </summary>
	public static int leaderboardPosition =0 ;	
	public static int friendLeaderboardPosition =0 ;	

	/// <summary>
	/// Rank in the room board last fetched by GetRoomLeaderboardPosition, whichever room that was.
	/// </summary>
	public static int leaderboardRoomPosition =0 ;	
	
	/// <summary>
	/// Codes handed to BackendErrorCallBack by OnLoginError: a banned account gets
	/// BACKEND_ACCOUNT_BANNED and any other login failure gets BACKEND_ERROR.
	/// </summary>
	public static int BACKEND_ERROR = 1;
	public static int BACKEND_ACCOUNT_BANNED = 2;
	
	/// <summary>
	/// Progress of the login chain: Step1 is set on login success, Step2 when GetTime succeeds, and
	/// Step3 when SetUserData's full upload succeeds; Init clears all three.
	/// </summary>
	public static bool loginBE_Step1 = false;
	public static bool loginBE_Step2 = false;	
	public static bool loginBE_Step3 = false;	
		
	public delegate void BackendCallBack();
	public delegate void BackendErrorCallBack(int error);
	
	public delegate void GetLeaderboardCoinsCallBack(List<PlayerLeaderboardEntry> players);
	public delegate void GetFriendLeaderboardPositionCallBack(PlayerLeaderboardEntry player);
	public delegate void GetLeaderboardPositionCallBack(PlayerLeaderboardEntry player);
	
	public delegate void GetLeaderboardRoomCallBack(List<PlayerLeaderboardEntry> players);	
	
	public delegate void GetFriendsCallBack(List<FriendInfo> players);
	public delegate void AddFriendCallBack();
	public delegate void ReportPlayerCallBack();
	public delegate void ReportPlayerErrorCallBack();
	
	/// <summary>
	/// Anchors for GetServerTime: the server time from the last sync and the local UTC time when it
	/// arrived. Both start as local time, so the result is local time until a sync.
	/// </summary>
	private static DateTime serverTimeOnStart = DateTime.Now.ToUniversalTime();
	private static DateTime localTimeOnStart = DateTime.Now.ToUniversalTime();        
	private static bool serverTimeInit = false;
	
	/// <summary>
	/// Player dictionary last sent to or read from the server. UpdatePlayerIfNedeed diffs against
	/// it, and null means a full upload is needed.
	/// </summary>
	private static Dictionary<string, string> lastSendPlayer = null;

	/// <summary>
	/// Last leaderboard lists received; the getters pass these to the callback immediately while a
	/// fresh request is in flight.
	/// </summary>
	private static  List<PlayerLeaderboardEntry> leaderboardCoins = null;
	private static  List<PlayerLeaderboardEntry> friendsLeaderboardCoins = null;
	public static PlayerLeaderboardEntry _PlayerLeaderboardEntry = null;
	public static PlayerLeaderboardEntry _PlayerFriendLeaderboardEntry = null;

	/// <summary>
	/// Room leaderboard lists cached per room number; GetLeaderboardRoom fills and reads them.
	/// </summary>
	private static Dictionary<int, List<PlayerLeaderboardEntry>> leaderboardRoom =  new Dictionary<int, List<PlayerLeaderboardEntry>>();

	/// <summary>
	/// The player's own entry per room number, filled by GetRoomLeaderboardPosition.
	/// </summary>
	public static Dictionary<int,PlayerLeaderboardEntry> _PlayerRoomLeaderboardEntry =  new Dictionary<int, PlayerLeaderboardEntry>();
	
	/// <summary>
	/// Ids of known friends. GetFriendsList rebuilds it, AddFriend and RemoveFriend edit it, and
	/// IsFriend and GetFriendIds read it.
	/// </summary>
	private static List<string> friends = new List<string>();	
	private static List<FriendInfo> friendList = null;
	
	/// <summary>
	/// Avatar number last pushed by UpdateAvatarUrl; -1 lets the first call with any non-negative
	/// avatar through.
	/// </summary>
	private static int lastSendAvatar = -1;
	
	
	public static void Awake()
	{
		Debug.Log ("[PLAYFAB] Awake");
		PlayFabSettings.TitleId = "YOUR_PLAYFAB_TITLE_ID";
        PlayFabSettings.CompressApiData = true;
	}
	
	//called when the plugin is loaded in game
	public static void Init()
	{		
		// Clears the login progress flags so a new login chain can be tracked from the start.
		loginBE_Step1 = false;
		loginBE_Step2 = false;	
		loginBE_Step3 = false;
	
		// Resets the anchors only before a sync. A server time already synced keeps both, so
		// GetServerTime keeps giving server time across a re-init.
		
		if (!serverTimeInit) {
			localTimeOnStart = DateTime.Now.ToUniversalTime();        
			serverTimeOnStart = DateTime.Now.ToUniversalTime();
		}
	}
	
	public static bool IsLoggedIn()
	{		
		// Logged in only means a login response stored an id; nothing in this class sets it back
		// to null.
		return PlayFabId != null;
	}
	
	public static bool IsMe(string id)
	{		
		// A null or empty own id matches nothing, so before login no id is taken as the player's
		// own.
		if (string.IsNullOrEmpty (PlayFabId))
			return false;
		else
			return PlayFabId.Equals (id);
	}
	
	public static void LoginWithCustomID(BackendCallBack callback,BackendErrorCallBack callbackError)
	{		
		// The device identifier is the account key, so the same device logs back into the same
		// account.
		string customID = SystemInfo.deviceUniqueIdentifier;
		// If Length of customid > 64
		if (!string.IsNullOrEmpty (customID) && (customID.Length>64)) {
			Debug.Log ("[LoginWithCustomID] too long " + customID);
			customID = customID.Substring (0, 64);
			Debug.Log ("[LoginWithCustomID] short id " + customID);
		}
		
		// check empty id
		if (string.IsNullOrEmpty(customID) || customID.Equals("n/a")) {
			Debug.Log ("[LoginWithCustomID] is null or empty or n/a ");
			
			if (PlayerPrefs.HasKey("CUSTOM_ID"))
				customID  = PlayerPrefs.GetString("CUSTOM_ID");
			else {
				using (RandomNumberGenerator randomObj = RandomNumberGenerator.Create()) {
					// The generated id is CID followed by two nine-digit numbers from
					// NextSecureInt, joined by a hyphen.
					customID = "CID" + NextSecureInt(randomObj, 100000000,999999999) + "-" + NextSecureInt(randomObj, 100000000,999999999);
				}
				
				PlayerPrefs.SetString("CUSTOM_ID", customID);
			}
		}
		
		Debug.Log ("[LoginWithCustomID] " + customID);
		
		// CreateAccount makes the first login with a new id create the account; the result's
		// NewlyCreated flag then makes SetServerTime upload instead of download.
		var request = new LoginWithCustomIDRequest
		{
			CreateAccount = true,
			CustomId =  customID,
		    TitleId = "YOUR_PLAYFAB_TITLE_ID"
		};
		
		PlayFabClientAPI.LoginWithCustomID(request, result => {
			OnLoginSucces(result, callback);			
		}, error => {
		    OnLoginError(error, callbackError);
		});
	}

	/// <summary>
	/// Returns a value in [minValue, maxValue). It reads four random bytes as an unsigned int,
	/// reduces it modulo the range width and adds minValue. With 100000000 and 999999999 the width
	/// is 899999999, so a raw value of 1000000000 leaves 100000001 and gives 200000001. maxValue
	/// itself is never returned.
	/// </summary>
	private static int NextSecureInt(RandomNumberGenerator rng, int minValue, int maxValue)
	{
		byte[] bytes = new byte[4];
		rng.GetBytes(bytes);
		uint value = BitConverter.ToUInt32(bytes, 0);
		return minValue + (int)(value % (uint)(maxValue - minValue));
	}

    private static void OnLoginSucces(LoginResult result, BackendCallBack callback)
	{
		// The id is stored before push registration and SetServerTime because both check for it
		// before doing any request.
		loginBE_Step1 = true;
		
		PlayFabId = result.PlayFabId;
		Debug.Log ("Got PlayFabID: " + PlayFabId);
		
		PushNotificationRegistration();
		
		// Admin sessions keep their local player id instead of taking the logged-in account's id.
		if (!PlayerController.IAmAnAdmin) {
			Singleton<PlayerController>.Instance.Player.playerId = PlayFabId;
		}
		
		// Applies the room group's Photon hosting settings on every login.
		GetPhotonToken();
		
		// Continues the login chain; the caller's callback runs only at the end of that chain.
		SetServerTime(result.NewlyCreated,callback);
	}
	
	private static void OnLoginError(PlayFabError error, BackendErrorCallBack callbackError)
	{
		Debug.Log ("Error logging in player with custom ID:");
		Debug.Log (error.ErrorMessage);
		
		
		// Only a ban gets its own code; every other failure is reported with the generic error
		// code.
		if ( error.Error ==  PlayFabErrorCode.AccountBanned )
			callbackError ( BACKEND_ACCOUNT_BANNED );	
		else
			callbackError ( BACKEND_ERROR );	
	}
	
	/// <summary>
	/// Uses the same success and error handlers as the custom-id login, so both logins continue
	/// through the same chain.
	/// </summary>
	public static void LoginWithFacebook(string token, BackendCallBack callback, BackendErrorCallBack callbackError)
	{		
		Debug.Log ("[PLAYFAB-->LoginWithFacebook");
		var request = new LoginWithFacebookRequest
		{
			CreateAccount = true,
			AccessToken = token
		};
		
		PlayFabClientAPI.LoginWithFacebook(request, result => {
			OnLoginSucces(result, callback);			
		}, error => {
		    OnLoginError(error, callbackError);
		});
	}
	
	/// <summary>
	/// The callback runs whether linking succeeds or fails, so the caller always continues; a
	/// failure is only logged.
	/// </summary>
	public static void LinkFacebookAccount(string token, BackendCallBack callback)
	{		
		Debug.Log ("[PLAYFAB-->LoginWithFacebook");
		var request = new LinkFacebookAccountRequest
		{
	
			AccessToken = token,
			ForceLink=true
		};
		
		PlayFabClientAPI.LinkFacebookAccount(request, result => {
			Debug.Log ("[PLAYFAB LinkFacebookAccount OK");
									
			callback();
		}, error => {
									
			Debug.Log ("[PLAYFAB LinkFacebookAccount KO");
			Debug.Log(error.ErrorMessage);
		    callback();
		});
	}
	
	
	/// <summary>
	/// Syncs the clock and then picks the data direction: a new account uploads the local player,
	/// and an existing one downloads and merges. A failed time call or a missing login still goes
	/// on to the data step, so only the clock anchors and Step2 depend on GetTime.
	/// </summary>
	public static void SetServerTime(bool NewlyCreated, BackendCallBack callback)
	{		
		Debug.Log ("[*******PLAYFAB SetServerTime2] ");
		
		if (IsLoggedIn()) {
            PlayFabClientAPI.GetTime(new GetTimeRequest(),
			result => {
				Debug.Log ("[PLAYFAB GetTime] " + result.Time.ToString() );
				loginBE_Step2 = true;
					// The server time and the local time of its arrival are stored together so
					// GetServerTime can add the local time that has passed since.
					serverTimeOnStart = result.Time;                        
					localTimeOnStart = DateTime.Now.ToUniversalTime();
					serverTimeInit = true;
				
				if (NewlyCreated) {
					Debug.Log ("(new account)");
					SetUserData(callback);
				} else {
					Debug.Log ("(existing account)");
					GetUserData(callback);
				}
				
			}, (_error) => {
				Debug.Log("[PLAYFAB] GetServerTime ExecuteCloudScript error: " + _error.Error + " " + _error.ErrorMessage);
									
				if (NewlyCreated) {
					Debug.Log ("(new account)");
					SetUserData(callback);
				} else {
					Debug.Log ("(existing account)");
					GetUserData(callback);
				}
			});
		}
		else {
			if (NewlyCreated) {
				Debug.Log ("(new account)");
				SetUserData(callback);
			} else {
				Debug.Log ("(existing account)");
				GetUserData(callback);
			}
		}
	}
	
	public static bool IsServerTimeInit() {
		return serverTimeInit;
	}

	/// <summary>
	/// Server time equals the synced server time plus the local time elapsed since the sync. Example:
	/// synced at 12:00:00 server time while local UTC was 11:58:30. At local 11:59:30 one minute
	/// has passed, so the result is 12:01:00. Before a sync, both anchors hold local time and the
	/// result is plain local UTC.
	/// </summary>
	public static DateTime GetServerTime(){	
		
		// The warning fires only in online sessions; offline, an unsynced clock gives no warning.
		if (PlayerController.online && !serverTimeInit) {
			Debug.LogWarning ("Server Time not initializated");			
		} 
				
		DateTime localNow = DateTime.Now.ToUniversalTime();
				
		TimeSpan timeDiff = localNow.Subtract(localTimeOnStart);
		
		return serverTimeOnStart.Add(timeDiff);		
	}						
	
	public static void GetPhotonToken()
	{	
		// For a cloud-hosted group it picks region eu when the group says eu and us for any other
		// value. When the group says best, the best-region lookup runs after the us default has
		// been set. A self-hosted group uses the group's server address and port instead.
		if (Singleton<InfoController>.Instance.GetRoomGroup ().selfHosted == false) {
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.PhotonCloud;
			
			
			if (Singleton<InfoController>.Instance.GetRoomGroup().region.Equals("eu"))
				PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.eu;
			else
				PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.us;
			
			PhotonNetwork.PhotonServerSettings.AppID = "YOUR_PHOTON_APP_ID";
			
			if (Singleton<InfoController>.Instance.GetRoomGroup().region.Equals("best"))
				 PhotonNetwork.PhotonServerSettings.UseCloudBestRegion(PhotonNetwork.PhotonServerSettings.AppID);
		}
		else {
			PhotonNetwork.PhotonServerSettings.HostType = ServerSettings.HostingOption.SelfHosted;
			PhotonNetwork.PhotonServerSettings.ServerAddress = Singleton<InfoController>.Instance.GetRoomGroup().serverAddress;			
			PhotonNetwork.PhotonServerSettings. ServerPort = Singleton<InfoController>.Instance.GetRoomGroup().serverPort;
		}
	}
	
	/// <summary>
	/// The display name is the player name, then ||, then the first four characters of the player
	/// id: name Ana and id 1A2B3C4D give Ana||1A2B. If that update fails it retries once with six
	/// characters, giving Ana||1A2B3C. The id needs at least four characters, and six for the
	/// retry, or Substring throws. The callback runs once on every path.
	/// </summary>
	public static void UpdateUserDisplayName(BackendCallBack callback)
	{		
		if (IsLoggedIn()) {
			Debug.Log ("[**** UpdateUserDisplayName ****] " + Singleton<PlayerController>.Instance.GetPlayerName());
			UpdateUserTitleDisplayNameRequest displayNameRequest = new UpdateUserTitleDisplayNameRequest();
			string DisplayName = Singleton<PlayerController>.Instance.GetPlayerName();
			displayNameRequest.DisplayName = DisplayName + "||" + Singleton<PlayerController>.Instance.GetPlayerId().Substring(0,4);
			
			PlayFabClientAPI.UpdateUserTitleDisplayName(displayNameRequest, result => {
				Debug.Log("PlayerDisplayName updated: " + result.DisplayName);	
				if (callback != null)
					callback();			
			}, error => {
				Debug.Log("PlayerDisplayName update Error");
				Debug.Log(error.ErrorMessage);
				displayNameRequest.DisplayName = DisplayName + "||" + Singleton<PlayerController>.Instance.GetPlayerId().Substring(0,6);
				PlayFabClientAPI.UpdateUserTitleDisplayName(displayNameRequest, 
				result2 => {
				   Debug.Log("PlayerDisplayName updated: " + result2.DisplayName);
				   if (callback != null)
					callback();					
				},error2 => {
				   Debug.Log("PlayerDisplayName update Error");
				   Debug.Log(error2.ErrorMessage);
				   if (callback != null)
					callback();					
				});
			});
		} else {
			
			if (callback != null)
				callback();	
		}
	}
	
	/// <summary>
	/// Registers the Android push token with PlayFab and logs the result; it returns without a
	/// request unless both the token and the PlayFab id are present.
	/// </summary>
	private static void PushNotificationRegistration() {
		
		Debug.Log ("PushNotificationRegistration");
		
		if (string.IsNullOrEmpty(pushToken) || string.IsNullOrEmpty(PlayFabId))
			return;
			
		
		PlayFabClientAPI.AndroidDevicePushNotificationRegistration(new AndroidDevicePushNotificationRegistrationRequest {
			DeviceToken = pushToken,
			SendPushNotificationConfirmation = true,
			ConfirmationMessage = "Push notifications registered successfully"
		}, result => {
			Debug.Log("AndroidDevicePushNotificationRegistration result: " + result.ToString());
		}, error => {
			Debug.Log("AndroidDevicePushNotificationRegistration Error");
			Debug.Log(error.ErrorMessage);
		});
	}
	
	/// <summary>
	/// Full upload: the whole player dictionary becomes the new diff baseline and goes up with the
	/// version fields. On success it sets Step3, sends the display name (which runs the callback)
	/// and pushes the coin, ticket, locale and avatar data. Player.locale must parse as an int, or
	/// the success handler throws.
	/// </summary>
	private static void SetUserData(BackendCallBack callback)
	{			
		if (IsLoggedIn()) {
			// The baseline is stored before the request, so later diffs compare against this
			// snapshot whether or not the upload succeeds.
			lastSendPlayer = Singleton<PlayerController>.Instance.Player.ToDictionaryJSON();
			AddVersionFields(lastSendPlayer);
			AtributeInstall(lastSendPlayer);
			
			var request2 = new UpdateUserDataRequest {
				Data = lastSendPlayer
			};
			Debug.Log("[Backend SetUserData] fields: " + lastSendPlayer.Count);
			PlayFabClientAPI.UpdateUserData(request2, result => {
				loginBE_Step3 = true;
				Debug.Log("[Backend SetUserData] Successfully updated user data");
				UpdateUserDisplayName(callback);
				
				AddCoins(Singleton<PlayerController>.Instance.GetCoins());
				AddTickets(Singleton<PlayerController>.Instance.GetTickets());
				AddEnergy(Singleton<PlayerController>.Instance.GetEnergy());
				AddKeys(Singleton<PlayerController>.Instance.GetKeys());
				UpdateUserStatisticsLocale(int.Parse(Singleton<PlayerController>.Instance.Player.locale));				
				UpdateAvatarUrl(Singleton<PlayerController>.Instance.Player.fbPicture, Singleton<PlayerController>.Instance.Player.avatar);
			}, error => {
				Debug.Log("[Backend SetUserData] Got error setting user data Ancestor to Arthur");
				Debug.Log(error.ErrorDetails);
				if (callback != null)
					callback();
			
			});
		} else {			
			if (callback != null)
					callback();
		}
	}

    /// <summary>
    /// Sends only what changed since lastSendPlayer; with no baseline yet it falls back to a full
    /// upload without a callback. The avatar check runs on every call while logged in.
    /// </summary>
    public static void UpdatePlayerIfNedeed() {
		if (IsLoggedIn()) {
            
			if (lastSendPlayer == null) {
				SetUserData(null);
			} else {
				
				Dictionary<string, string> playerData2Send = new Dictionary<string, string>();
				
				Dictionary<string, string> newPlayer = Singleton<PlayerController>.Instance.Player.ToDictionaryJSON();	
				AddVersionFields(newPlayer);
				
				// A key is sent when it is new, when it has turned null (sent as null), or when
				// its value differs. For example, a baseline of {coins:10, name:Ana} and a new
				// snapshot of {coins:12, name:Ana, level:3} send coins and level. Keys missing
				// from the new snapshot are not sent.
				foreach (string k in newPlayer.Keys) {	
					if (!lastSendPlayer.ContainsKey(k)) {
						playerData2Send[k] = newPlayer[k]; 
						Debug.Log ("Update value: " +  k);
						continue;
					}
						
					if (newPlayer[k] == null ) {
						if (lastSendPlayer[k] != null) {							
							playerData2Send[k] = null;							
						} 
						continue;
					}
					
					if (!newPlayer[k].Equals(lastSendPlayer[k])) {
						playerData2Send[k] = newPlayer[k];
						Debug.Log ("Update value: " +  k);
						continue;
					}
				}
				
					// The baseline moves forward before the response arrives, so the next call
					// diffs against this snapshot.
					lastSendPlayer = newPlayer;
					var request2 = new UpdateUserDataRequest {
						Data = playerData2Send
					};
					
					PlayFabClientAPI.UpdateUserData(request2, result => {					
					Debug.Log("Successfully partial updated user data " + playerData2Send.Count);
		
					}, error => {
					Debug.Log("Got error setting user data Ancestor to Arthur");
					Debug.Log(error.ErrorDetails);
					});
					
					// platformVersion is in the diff only when it is new or changed relative to
					// the baseline, and only then is the Platform statistic refreshed.
					if (playerData2Send.ContainsKey("platformVersion") && !string.IsNullOrEmpty(playerData2Send["platformVersion"])) {		
						UpdateUserStatisticsPlatform ();	
					}
				
			}						
		
			UpdateAvatarUrl(Singleton<PlayerController>.Instance.Player.fbPicture, Singleton<PlayerController>.Instance.Player.avatar);
			
		}				
	}
	
	private static void AddVersionFields(Dictionary<string, string> player) {	
		player["platformVersion"] = Application.platform + "|" + 1.25f.ToString(UtilsBingo.ci) + "." + 2;
        // The stored value joins the platform, the Android market value and a fixed version string
        // with | separators.
        player["platformVersion"] = Application.platform + "|" + AndroidMarket.Catappult + "|" + 1.25f.ToString(UtilsBingo.ci) + "." + 2;
    }
	
	private static void AtributeInstall(Dictionary<string, string> player) {		
	}
	
	/// <summary>
	/// Downloads all user data keys for the logged-in player. With no data it uploads the local
	/// player instead. Otherwise it parses the server player, lets PlayerController choose local or
	/// remote, then sends the differences, the display name (which runs the callback) and the
	/// statistics. When not logged in, no request is made and the callback does not run.
	/// </summary>
	private static void GetUserData(BackendCallBack callback)
	{			
		if (IsLoggedIn()) {
			PlayFabClientAPI.GetUserData(new GetUserDataRequest(){PlayFabId = PlayFabId, Keys = null}, result => {
				Debug.Log("Got user data:");
			
				if (result.Data == null || result.Data.Count == 0){
					Debug.Log("No user data available Local:" + Singleton<PlayerController>.Instance.GetPlayerName());
					SetUserData(callback);
				} else {
					
					Player serverPlayer = null;
					try	{
					Debug.Log("Got user data 2:");
					// When Player.ToObjectJSON throws FormatException, serverPlayer stays null and
					// lastSendPlayer keeps its old value. SelectLocalOrRemotePlayer then receives
					// null, and UpdatePlayerIfNedeed diffs against the old baseline, or does a
					// full upload if there was none.
					serverPlayer = Player.ToObjectJSON (result.Data);
					
					// The server's values become the baseline, so the diff that follows sends only
					// where the chosen player differs from the server copy.
					lastSendPlayer = serverPlayer.ToDictionaryJSON();
					if (!PlayerController.IAmAnAdmin) {
						serverPlayer.playerId = PlayFabId;
					}
					
					} catch (FormatException e) {
						Debug.LogError("Got user data FormatException: " + e);
					}
					
					// The choice is made before UpdatePlayerIfNedeed so that the diff reads the
					// player PlayerController settled on.
					Singleton<PlayerController>.Instance.SelectLocalOrRemotePlayer(serverPlayer);					
					
					
					UpdatePlayerIfNedeed();	
					UpdateUserDisplayName(callback);
					
					UpdateUserStatisticsCoins(Singleton<PlayerController>.Instance.GetCoins(), Singleton<PlayerController>.Instance.GetPeriodCoins(),0 ,-1);
					UpdateUserStatisticsLocale (int.Parse(Singleton<PlayerController>.Instance.Player.locale));	
					
					Debug.Log("BEFORE SendPushNote2Followers ");
					SendPushNote2Followers();
				}
				
			}, error => {
				Debug.Log("Got error retrieving user data:");
				Debug.Log(error.ErrorMessage);
				
				if (callback != null)
					callback();

			});
		}		
	}
	
	
	/// <summary>
	/// Writes a player event with the dimensions as its body. valueToSum is not sent, and nothing
	/// is sent while logged out.
	/// </summary>
	public static void LogEvent(string eventName, float valueToSum, Dictionary<string,object> dimensions)
	{
		if (IsLoggedIn()) {
			PlayFabClientAPI.WritePlayerEvent(new WriteClientPlayerEventRequest(){EventName=eventName,Body=dimensions}, result => {
			}, error => {
				Debug.Log("Got error WritePlayerEvent");
				Debug.Log(error.ErrorDetails);
			});
		}
	}
	
	
	public static void AddCoins(int num) 
	{
		AddCoins(num,-1);
	}
	
	
	/// <summary>
	/// num is not read: the statistics carry PlayerController's current totals. Room -1 leaves out
	/// the room statistic.
	/// </summary>
	public static void AddCoins(int num, int room) 
	{
		UpdateUserStatisticsCoins(Singleton<PlayerController>.Instance.GetCoins(), Singleton<PlayerController>.Instance.GetPeriodCoins(), Singleton<PlayerController>.Instance.GetPeriodCoinsRoom(room), room);
	}
	
	
	/// <summary>
	/// Sends the same totals as AddCoins with no room statistic; num is not read.
	/// </summary>
	public static void SubtractCoins(int num) 
	{
		UpdateUserStatisticsCoins(Singleton<PlayerController>.Instance.GetCoins(), Singleton<PlayerController>.Instance.GetPeriodCoins(),0 ,-1);
	}
	
	/// <summary>
	/// Like the coin methods, it sends the current ticket total from PlayerController and does not
	/// read num.
	/// </summary>
	public static void AddTickets(int num) 
	{		
		UpdateUserStatisticsTickets(Singleton<PlayerController>.Instance.GetTickets());
	}
	
	public static void SubtractTickets(int num) 
	{
		UpdateUserStatisticsTickets(Singleton<PlayerController>.Instance.GetTickets());
	}
	
	public static void AddEnergy(int num) 
	{		
	}
	
	public static void SubtractEnergy(int num) 
	{
	}
	
	public static void AddKeys(int num) 
	{		
	}
	
	public static void SubtractKeys(int num) 
	{
	}
	
	
	/// <summary>
	/// Sends the period coin statistic and, for room 0 or above, the room statistic too, both named
	/// with the room group suffix: room 3 with suffix _a writes Room3_a. The update needs both a
	/// login and a synced server clock. SendScore runs in every case, logged in or not.
	/// </summary>
	public static void UpdateUserStatisticsCoins(int coins, int periodCoins, int periodCoinsRoom, int room)
	{
		if (IsLoggedIn() && IsServerTimeInit()) {
			UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();

			List<StatisticUpdate> stats = new List<StatisticUpdate>();
			
			StatisticUpdate r2 = new StatisticUpdate();
			r2.StatisticName = "PeriodCoins" + Singleton<InfoController>.Instance.GetRoomGroup ().sufix;
			r2.Value =  periodCoins;
			stats.Add(r2);
			
			request.Statistics = stats;
			
			if (room >= 0) {
				StatisticUpdate r3 = new StatisticUpdate();

				r3.StatisticName = "Room" + room + Singleton<InfoController>.Instance.GetRoomGroup ().sufix;
				r3.Value =  periodCoinsRoom;
				stats.Add(r3);
				
				request.Statistics = stats;
			}
			

			PlayFabClientAPI.UpdatePlayerStatistics(request, result => {
				Debug.Log("[PLAYFAB UpdateUserStatistics Coins] " + result.ToString() );
			}, _error=> {
                Debug.Log("[PLAYFAB] UpdateUserStatistics Coins error: " + _error.Error + " " + _error.ErrorMessage);
				
			});
		}
		
		SocialController.SendScore(periodCoins);
	}
	
	
	/// <summary>
	/// Tickets is a single statistic with no room group suffix, unlike the coin statistics.
	/// </summary>
	public static void UpdateUserStatisticsTickets(int tickets)
	{
		if (IsLoggedIn())
		{
			
			UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
			
			List<StatisticUpdate> stats = new List<StatisticUpdate>();
			
			StatisticUpdate r1 = new StatisticUpdate();
			r1.StatisticName = "Tickets";
			r1.Value =  tickets;
			stats.Add(r1);
			
			request.Statistics = stats;

			PlayFabClientAPI.UpdatePlayerStatistics(request, result => {
				Debug.Log("[PLAYFAB UpdateUserStatistics Tickets] " + result.ToString() );
			}, _error=> {
                Debug.Log("[PLAYFAB] UpdateUserStatistics Tickets error: " + _error.Error + " " + _error.ErrorMessage);
				
			});
		}		
	}
	
	public static void UpdateUserStatisticsPagadors(int amount)
	{
		if (IsLoggedIn())
		{
            AndroidMarket market = AndroidMarket.Catappult;
            if (market.Equals(AndroidMarket.Amazon) || market.Equals(AndroidMarket.SamsungApps)) {
            	UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
				
            	List<StatisticUpdate> stats = new List<StatisticUpdate>();
				
            	StatisticUpdate r1 = new StatisticUpdate();
            	r1.StatisticName = "Pagadors";
            	r1.Value =  amount;
            	stats.Add(r1);
				
            	request.Statistics = stats;

            	PlayFabClientAPI.UpdatePlayerStatistics(request, result => {
            		Debug.Log("[PLAYFAB UpdateUserStatistics Pagadors] " + result.ToString() );
            	}, _error=> {
                    Debug.Log("[PLAYFAB] UpdateUserStatistics Pagadors error: " + _error.Error + " " + _error.ErrorMessage);

            	});

            }
        }		
	}
	
	/// <summary>
	/// Locale is sent as a plain int statistic; its callers parse Player.locale to get it.
	/// </summary>
	public static void UpdateUserStatisticsLocale(int locale)
	{
		if (IsLoggedIn())
		{
            Debug.Log("[PLAYFAB UpdateUserStatistics Locale]");
            UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
				
            List<StatisticUpdate> stats = new List<StatisticUpdate>();
				
            StatisticUpdate r1 = new StatisticUpdate();
            r1.StatisticName = "Locale";
            r1.Value =  locale;
            stats.Add(r1);
				
            request.Statistics = stats;

            PlayFabClientAPI.UpdatePlayerStatistics(request, result => {
                Debug.Log("[PLAYFAB UpdateUserStatistics Locale] " + result.ToString() );
            }, _error=> {
                Debug.Log("[PLAYFAB] UpdateUserStatistics Locale error: " + _error.Error + " " + _error.ErrorMessage);

            });
        }		
	}
	
	/// <summary>
	/// Stores the numeric value of Unity's RuntimePlatform enum as the Platform statistic.
	/// </summary>
	public static void UpdateUserStatisticsPlatform()
	{
		if (IsLoggedIn())
		{
            UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
				
            List<StatisticUpdate> stats = new List<StatisticUpdate>();

            int platformID = (int)Application.platform;
            Debug.Log("[PLAYFAB UpdateUserStatistics Platform]");			
            StatisticUpdate r1 = new StatisticUpdate();
            r1.StatisticName = "Platform";
            r1.Value =  platformID;
            stats.Add(r1);
				
            request.Statistics = stats;

            PlayFabClientAPI.UpdatePlayerStatistics(request, result => {
                Debug.Log("[PLAYFAB UpdateUserStatistics Platform] " + result.ToString() );
            }, _error=> {
                Debug.Log("[PLAYFAB] UpdateUserStatistics Platform error: " + _error.Error + " " + _error.ErrorMessage);

            });
        }		
	}
	
	/// <summary>
	/// Requests the top 50 of the room group's period coin leaderboard, with names and avatars. The
	/// callback can run twice: at once with the list from the previous response, if any, and again
	/// when the new response arrives. On the first call only the response triggers it, and errors
	/// are only logged.
	/// </summary>
	public static void GetLeaderboardCoins(GetLeaderboardCoinsCallBack callback)
	{
		if (IsLoggedIn())
		{
            GetLeaderboardRequest getLeaderBoardRequest = new GetLeaderboardRequest {
                StatisticName = "PeriodCoins" + Singleton<InfoController>.Instance.GetRoomGroup ().sufix,
                MaxResultsCount = 50,
                ProfileConstraints = new PlayerProfileViewConstraints {
                    ShowDisplayName = true,
                    ShowAvatarUrl = true                    
                }
                
            };
            
            PlayFabClientAPI.GetLeaderboard(getLeaderBoardRequest, result => {
                Debug.Log("[PLAYFAB GetLeaderboardCoins] " + result.ToString() );
                leaderboardCoins = result.Leaderboard;
                if (leaderboardCoins != null && callback != null)
                callback(result.Leaderboard);
            }, _error=> {
                Debug.Log("[PLAYFAB] GetLeaderboardCoins error: " + _error.Error + "\n" + _error.ErrorMessage);
                Debug.Log("[PLAYFAB] GetLeaderboardCoins error: " + _error.ErrorDetails);
			});
			
             
            if (leaderboardCoins != null && callback != null)
                callback(leaderboardCoins);			
		}
	}
	
	
	/// <summary>
	/// Same pattern as GetLeaderboardCoins over friends only, including Facebook friends only while
	/// FacebookController reports a login. Here the response reaches the callback even when its
	/// list is null.
	/// </summary>
	public static void GetFriendLeaderboardCoins(GetLeaderboardCoinsCallBack callback)
	{
		if (IsLoggedIn())
		{
            GetFriendLeaderboardRequest getLeaderBoardRequest = new GetFriendLeaderboardRequest {
                StatisticName = "PeriodCoins" + Singleton<InfoController>.Instance.GetRoomGroup ().sufix,
                MaxResultsCount = 50,
                ProfileConstraints = new PlayerProfileViewConstraints {
                    ShowDisplayName = true,
                    ShowAvatarUrl = true                    
                },
				IncludeFacebookFriends = FacebookController.IsLoggedIn()
				
            };
            
            PlayFabClientAPI.GetFriendLeaderboard(getLeaderBoardRequest, result => {
                Debug.Log("[PLAYFAB GetFriendLeaderboard] " + result.ToString() );
                friendsLeaderboardCoins = result.Leaderboard;
				if (callback != null)
					callback(result.Leaderboard);
				
            }, _error=> {
                Debug.Log("[PLAYFAB] GetFriendLeaderboard error: " + _error.Error + " " + _error.ErrorMessage);
			});
			
             
            if (friendsLeaderboardCoins != null && callback != null)
                callback(friendsLeaderboardCoins);			
		}
	}
	
	
	/// <summary>
	/// Fetches the single entry around the player; Position is zero-based, so Position 0 is stored
	/// as rank 1. An empty result changes nothing and calls nothing, but any cached entry is still
	/// passed on at once.
	/// </summary>
	public static void GetLeaderboardPosition(GetLeaderboardPositionCallBack callback)
	{
		if (IsLoggedIn())
		{
            GetLeaderboardAroundPlayerRequest getLeaderBoardRequest = new GetLeaderboardAroundPlayerRequest {
                StatisticName = "PeriodCoins" + Singleton<InfoController>.Instance.GetRoomGroup ().sufix,
                MaxResultsCount = 1
            };
            
            PlayFabClientAPI.GetLeaderboardAroundPlayer(getLeaderBoardRequest, result => {
                Debug.Log("[PLAYFAB GetLeaderboard] " + result.ToString() );
                
				if (result.Leaderboard.Count > 0 ) {
					leaderboardPosition = result.Leaderboard[0].Position + 1 ;	
					_PlayerLeaderboardEntry = result.Leaderboard[0];
					
					if (callback != null)
						callback(result.Leaderboard[0]);
				}
				
            }, _error=> {
                Debug.Log("[PLAYFAB] GetLeaderboard error: " + _error.Error + " " + _error.ErrorMessage);
			});
            
            if (_PlayerLeaderboardEntry != null && callback != null)
                callback(_PlayerLeaderboardEntry);			
		}
	}
	
	/// <summary>
	/// Friend-only version of GetLeaderboardPosition, with its own cached entry and rank field.
	/// </summary>
	public static void GetFriendLeaderboardPosition(GetFriendLeaderboardPositionCallBack callback)
	{
		if (IsLoggedIn())
		{
            GetFriendLeaderboardAroundPlayerRequest getLeaderBoardRequest = new GetFriendLeaderboardAroundPlayerRequest {
                StatisticName = "PeriodCoins" + Singleton<InfoController>.Instance.GetRoomGroup ().sufix,
                MaxResultsCount = 1,
				IncludeFacebookFriends = FacebookController.IsLoggedIn()
            };
            
            PlayFabClientAPI.GetFriendLeaderboardAroundPlayer(getLeaderBoardRequest, result => {
                Debug.Log("[PLAYFAB GetFriendLeaderboardPosition] " + result.ToString() );
                
				if (result.Leaderboard.Count > 0 ) {
					friendLeaderboardPosition = result.Leaderboard[0].Position + 1 ;	
					_PlayerFriendLeaderboardEntry = result.Leaderboard[0];
					
					if (callback != null)
						callback(result.Leaderboard[0]);
				}
				
            }, _error=> {
                Debug.Log("[PLAYFAB] GetFriendLeaderboardPosition error: " + _error.Error + " " + _error.ErrorMessage);
			});
			
             
            if (_PlayerFriendLeaderboardEntry != null && callback != null)
                callback(_PlayerFriendLeaderboardEntry);			
		}
	}
	
	
	
	/// <summary>
	/// Room lists are cached per room, so asking for room 2 never hands back room 5's list. The
	/// callback can still fire twice, first with the cache and then with the response.
	/// </summary>
	public static void GetLeaderboardRoom(int room, GetLeaderboardRoomCallBack callback)
	{
		if (IsLoggedIn())
		{
            GetLeaderboardRequest getLeaderBoardRequest = new GetLeaderboardRequest {
                StatisticName = "Room" + room  + Singleton<InfoController>.Instance.GetRoomGroup ().sufix,
                MaxResultsCount = 50,
                ProfileConstraints = new PlayerProfileViewConstraints {
                    ShowDisplayName = true,
                    ShowAvatarUrl = true                    
                }
                
            };
            
            PlayFabClientAPI.GetLeaderboard(getLeaderBoardRequest, result => {
                Debug.Log("[PLAYFAB GetLeaderboard Room] " + result.ToString() );
                leaderboardRoom[room] = result.Leaderboard;
                
                
                if (leaderboardRoom[room] != null && callback != null)
                callback(result.Leaderboard);
                          
                
            }, _error=> {
                Debug.Log("[PLAYFAB] GetLeaderboard Room error: " + _error.Error + " " + _error.ErrorMessage);
			});
			
             
            if (leaderboardRoom.ContainsKey(room) && leaderboardRoom[room] != null && callback != null)
                callback(leaderboardRoom[room]);			
		}
	}
	
	/// <summary>
	/// Per-room version of GetLeaderboardPosition; the cached entry is kept per room, but
	/// leaderboardRoomPosition holds only the latest rank fetched for any room.
	/// </summary>
	public static void GetRoomLeaderboardPosition(int room,GetLeaderboardPositionCallBack callback)
	{
		if (IsLoggedIn())
		{
            GetLeaderboardAroundPlayerRequest getLeaderBoardRequest = new GetLeaderboardAroundPlayerRequest {
                StatisticName = "Room" + room + Singleton<InfoController>.Instance.GetRoomGroup ().sufix,
                MaxResultsCount = 1
            };
            
            PlayFabClientAPI.GetLeaderboardAroundPlayer(getLeaderBoardRequest, result => {
                Debug.Log("[PLAYFAB GetRoomLeaderboardPosition] " + result.ToString() );
                
				if (result.Leaderboard.Count > 0 ) {
					leaderboardRoomPosition = result.Leaderboard[0].Position + 1 ;	
					_PlayerRoomLeaderboardEntry[room] = result.Leaderboard[0];
					
					if (callback != null)
						callback(result.Leaderboard[0]);
				}
				
            }, _error=> {
                Debug.Log("[PLAYFAB] GetRoomLeaderboardPosition error: " + _error.Error + " " + _error.ErrorMessage);
			});
			
            if (_PlayerRoomLeaderboardEntry.ContainsKey(room) && _PlayerRoomLeaderboardEntry[room] != null && callback != null)
                callback(_PlayerRoomLeaderboardEntry[room]);			
		}
	}
	
	
	/// <summary>
	/// Rebuilds the friend id list from the response, replacing the old one, and caches the full
	/// FriendInfo list. As with the leaderboards, a cached list goes to the callback at once and
	/// the new one on response.
	/// </summary>
	public static void GetFriendsList(GetFriendsCallBack callback)
	{
		if (IsLoggedIn())
		{
            GetFriendsListRequest getFriendsRequest = new GetFriendsListRequest {
                IncludeSteamFriends = false,
                IncludeFacebookFriends = FacebookController.IsLoggedIn(),
                ProfileConstraints = new PlayerProfileViewConstraints {
                    ShowAvatarUrl = true,
					ShowDisplayName = true					
                }
            };
            PlayFabClientAPI.GetFriendsList(getFriendsRequest, result => {
                Debug.Log("[PLAYFAB GetFriendsList] " + result.ToString() );
                friends = new List<string>();
				
				foreach (FriendInfo friend in result.Friends) {
					Debug.Log("[PLAYFAB Friend] " + friend.TitleDisplayName );
					
					if (friend.FacebookInfo != null) {
						Debug.Log("[PLAYFAB Friend] " +  friend.FacebookInfo.FullName);
					}
					
					friends.Add(friend.FriendPlayFabId);
				}
				
                friendList = result.Friends;
				
				
				
                if (callback != null)
					callback(result.Friends);
          
                
            }, _error=> {
                Debug.Log("[PLAYFAB] GetFriendsList error: " + _error.Error + " " + _error.ErrorMessage);
			});
			
            if (friendList != null && callback != null)
                callback(friendList);			
		}
	}
	
	
	
	/// <summary>
	/// On success it flags the friends list for refresh, appends the id locally and runs the
	/// callback; a failure is only logged and the callback does not run.
	/// </summary>
	public static void AddFriend(string playerId, AddFriendCallBack callback)
	{
		if (IsLoggedIn())
		{
			Debug.Log("[PLAYFAB AddFriend] " + playerId);
			
			
			
			PlayFabClientAPI.AddFriend(new AddFriendRequest() {FriendPlayFabId = playerId} , result => {
				Debug.Log("[PLAYFAB AddFriend] " +  result.ToString());					
				FriendsContent.refreshList = true;
				friends.Add(playerId);  
				if (callback != null)
					callback();				
			}, _error=> {
				Debug.Log("[PLAYFAB] AddFriend error: " + _error.Error + " " + _error.ErrorMessage);
			});				
		}
	}
	
	
	/// <summary>
	/// On success it drops the id from the local list if present, flags the list for refresh and
	/// calls UnfollowFriend; failures are only logged.
	/// </summary>
	public static void RemoveFriend(string playerId)
	{
		if (IsLoggedIn())
		{
			Debug.Log("[PLAYFAB RemoveFriend] " + playerId);
			
			PlayFabClientAPI.RemoveFriend(new RemoveFriendRequest() {FriendPlayFabId = playerId} , result => {
				
				Debug.Log("[PLAYFAB RemoveFriend] " +  playerId + "-" + result.ToString());
				
				if (friends.Contains(playerId)) {
					Debug.Log("[PLAYFAB RemoveFriend Contains]");
					friends.Remove(playerId);
				}	
				
				FriendsContent.refreshList = true;
				
				UnfollowFriend(playerId);
				
			}, _error=> {
				Debug.Log("[PLAYFAB] RemoveFriend error: " + _error.Error + " " + _error.ErrorMessage);
			});				
		}
	}
	
	/// <summary>
	/// The player's own id counts as a friend. playerId must not be null, since Equals is called on
	/// it.
	/// </summary>
	public static bool IsFriend(string playerId)
	{
		if (playerId.Equals(PlayFabId))
			return true;
		
		return friends.Contains(playerId);
	}
	
	
	public static string[] GetFriendIds()
	{
		return friends.ToArray();
	}	
	
	
	
	//Follow
	
	public static void FollowFriend(string _friendId)
	{
	}
	
	public static void UnfollowFriend(string _friendId)
	{		
	}
	
	
	public static void SendPushNote2Followers()
	{		
	}
	
	/// <summary>
	/// Unlike the other calls it is not gated on a login; each outcome runs its own optional
	/// callback.
	/// </summary>
	public static void ReportPlayer(string ReporteeId, string Comment,ReportPlayerCallBack callback, ReportPlayerErrorCallBack errorCallback )
	{		
		PlayFabClientAPI.ReportPlayer(new ReportPlayerClientRequest() {ReporteeId = ReporteeId, Comment = Comment}, result => {
				Debug.Log("[PLAYFAB ReportPlayer] " +  result.ToString());
				if (callback != null)
					callback();
			}, _error=> {
				Debug.Log("[PLAYFAB] ReportPlayer error: " + _error.Error + " " + _error.ErrorMessage);
				if (errorCallback != null)
					errorCallback();
			});	
	}
	
	/// <summary>
	/// Skips the request when the avatar equals the last one sent. Otherwise it builds a file name
	/// padded to two digits, so 7 gives avatar07.png and 12 gives avatar12.png. Avatar 0 with a
	/// Facebook picture URL uses that URL instead.
	/// </summary>
	public static void UpdateAvatarUrl(string fbImageUrl, int avatar)
	{
		
		if (avatar == lastSendAvatar)
			return;
		
			// Records the player's current avatar before the request is sent; both callers in this
			// class pass that same value as avatar.
			lastSendAvatar = Singleton<PlayerController>.Instance.Player.avatar;
			
			string urlImg = "https://assets.example/game/img/avatars/avatar";
			if (avatar < 10)
				urlImg = urlImg +  "0"  + avatar + ".png";
			else
				urlImg = urlImg + avatar + ".png";
			
			if (avatar == 0 && !string.IsNullOrEmpty(fbImageUrl))
				urlImg = fbImageUrl;	
			
			Debug.Log("[PLAYFAB UpdateAvatarUrl] " + urlImg);
			
			PlayFabClientAPI.UpdateAvatarUrl(new UpdateAvatarUrlRequest() {ImageUrl = urlImg} , result => {
				Debug.Log("[PLAYFAB UpdateAvatarUrl] " +  result.ToString());
					
			}, _error=> {
				Debug.Log("[PLAYFAB] UpdateAvatarUrl error: " + _error.Error + " " + _error.ErrorMessage);
			});		
	}
			
}
