/*
 * Holds a player's profile, currencies, statistics, social lists and consent flags, and converts
 * it to and from the string-keyed UserDataRecord maps PlayFab uses. ToDictionaryJSON writes coins,
 * tickets, totalGames, friendsRequested, collectedItems, rewardedActions and updated under keys of
 * their own, and serializes everything else as one blob under the player key. ToObjectJSON
 * reverses this: it deserializes the blob, then overlays the separate keys. It hands records
 * without a player key to ToObject, which reads one key per field. Both readers rebuild
 * collectedItems with one row per room in InfoController's game info and eight columns, so that
 * info must be loaded before a player is read.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Player
{
	public string playerId = "";
	public string playerName = "";
	public string locale = "0";

	public string fbId = "";
	public string fbName = "";
	public string fullName = "";
	public string email = "";
	public string gender = "";
	public string fbLocale = "";
	public string fbPicture = "";
	public string[] friendsRequested;
	public int tFriendReq;
	public DateTime friendsNextResetTime;
	public string[] friendsFollowing;
	public string[] friendsBloqued;

	public int birthDay;
	public int birthMonth;
	public int birthYear;
	public int avatar;
	public int coins;
	public int tickets;
	public int energy;
	public int keys;
	public int xp;
	public int level;
	public int totalGames;
	public int totalLines;
	public int totalDoubleLines;
	public int totalBingos;
	public int periodLines;
	public int periodDoubleLines;
	public int periodBingos;
	public int periodCoins;
	public DateTime periodNextResetTime;
	public int totalChatMessages;
	public int totalPrivateChatMessages;
	public int limitedDeal;
	public DateTime limitedDealExpireTime;
	public DateTime rewardLeftTime;
	public int rewardDaysCollected;
	public DateTime rewardLastCollectedTime;
	public int selectedRoom=-1;
	/// <summary>
	/// Indexed as [room, item]. The readers size it as rooms × 8 and fill it from a pipe-separated
	/// list of True/False strings.
	/// </summary>
	public bool[,] collectedItems;
	public Dictionary<string, ActionState> rewardedActions = new Dictionary<string, ActionState>();
	public int rewardedVideos;
	public int timesPlayed;
	public bool tutorial=true;
	public AppRated appRated;
	public DateTime appRateLastAskedTime;
	public int rate;
	public DateTime adsLastShowTime;
	public bool isPayer;
	public string currency="";
	public float amount;
	public int offlineVelocity=2;
	public bool offlineOnly;
	public bool oneTimeDeal;
	public bool chatBanned;
	public int[] roomLeaderboards;
	public bool noRepeatNumbers;

	public DateTime tomZodi=DateTime.MinValue;
	/// <summary>
	/// Both consents default to true, so a player read without these keys counts as consenting.
	/// BingoAnalytics checks gdprAnalyticsConsent before sending events to third parties.
	/// </summary>
	public bool gdprAdsConsent=true;
	public bool gdprAnalyticsConsent=true;
	public DateTime gdprAdsConsentUpdated=DateTime.MinValue;
	public DateTime gdprAnalyticsConsentUpdated=DateTime.MinValue;
	
	public DateTime created;
	public DateTime updated;

	public Player()
	{
		// Recreates rewardedActions so that ToObject can add parsed entries to it directly.
		rewardedActions = new Dictionary<string, ActionState>();
	}

	/// <summary>
	/// Each field that gets its own key is written out, saved in a local and reset to its default
	/// before serialization, so the player blob carries only defaults for it and the separate key
	/// holds the real value. collectedItems and rewardedActions must be non-null when this is
	/// called.
	/// </summary>
	public Dictionary<string,string> ToDictionaryJSON()
	{
		Dictionary<string,string> data = new Dictionary<string,string>();
		data["coins"] = coins.ToString();
		int savedCoins = coins;
		coins = 0;
		data["tickets"] = tickets.ToString();
		int savedTickets = tickets;
		tickets = 0;
		data["totalGames"] = totalGames.ToString();
		int savedTotalGames = totalGames;
		totalGames = 0;
		data["friendsRequested"] = Array2String(friendsRequested);
		string[] savedFriendsRequested = friendsRequested;
		friendsRequested = null;
		string collectedStr = "";
		for (int i = 0; i < collectedItems.GetLength(0); i++)
		{
			for (int j = 0; j < collectedItems.GetLength(1); j++)
			{
				// Row-major order with a trailing separator. For 2 rooms × 8 items this gives 16
				// entries such as True|False|...|, and splitting yields an empty 17th piece.
				collectedStr += collectedItems[i,j] + "|";
			}
		}
		data["collectedItems"] = collectedStr;
		bool[,] savedCollectedItems = collectedItems;
		collectedItems = null;
		string rewardedStr = "";
		foreach (string key in rewardedActions.Keys)
		{
			// Each entry is key:State| using the enum name, for example a:Done|.
			rewardedStr += key + ":" + rewardedActions[key] + "|";
		}
		data["rewardedActions"] = rewardedStr;
		Dictionary<string, ActionState> savedRewardedActions = rewardedActions;
		rewardedActions = null;
		// Formatted with the culture UtilsBingo.ci instead of the device culture.
		data["updated"] = updated.ToString(UtilsBingo.ci);
		DateTime savedUpdated = updated;
		updated = DateTime.MinValue;

		// Serializes this instance while the fields above hold their defaults.
		data["player"] = UtilsBingo.GetSerializer().SerializeObject(this);

		// Restores every cleared field, so the caller sees the instance unchanged after the call.
		coins = savedCoins;
		tickets = savedTickets;
		totalGames = savedTotalGames;
		friendsRequested = savedFriendsRequested;
		collectedItems = savedCollectedItems;
		rewardedActions = savedRewardedActions;
		updated = savedUpdated;

		return data;
	}

	/// <summary>
	/// The separately stored keys override what the blob holds. If coins appear both inside the
	/// blob and under the coins key, the coins key wins.
	/// </summary>
	public static Player ToObjectJSON(Dictionary<string,UserDataRecord> playerDictionary)
	{
		if (playerDictionary == null || playerDictionary.Count == 0)
		{
			return null;
		}
		Player player = new Player();

		// Old document ? Deserialize object !
		if (!playerDictionary.ContainsKey("player"))
		{
			// Records without a player blob are read one field per key instead.
			return ToObject(playerDictionary);
		}

		// The deserialized object replaces the Player created just above.
		player = UtilsBingo.GetSerializer().DeserializeObject<Player>(playerDictionary["player"].Value);

		if (playerDictionary.ContainsKey("coins"))
		{
			// int.Parse throws on non-numeric text, and the exception propagates to the caller.
			player.coins = int.Parse(playerDictionary["coins"].Value);
		}
		if (playerDictionary.ContainsKey("tickets"))
		{
			player.tickets = int.Parse(playerDictionary["tickets"].Value);
		}
		if (playerDictionary.ContainsKey("totalGames"))
		{
			player.totalGames = int.Parse(playerDictionary["totalGames"].Value);
		}
		if (playerDictionary.ContainsKey("friendsRequested") && playerDictionary["friendsRequested"].Value != null)
		{
			// An empty stored string splits into one empty element, not into an empty array.
			player.friendsRequested = playerDictionary["friendsRequested"].Value.Split(',');
		}
		// Sized from the current room count, not from the stored data. A string saved when there
		// were fewer rooms leaves the extra rows false, and one saved with more rooms is cut to
		// fit.
		player.collectedItems = new bool[Singleton<InfoController>.Instance.GameInfo.Rooms.Length, 8];
		for (int i = 0; i < player.collectedItems.GetLength(0); i++)
		{
			for (int j = 0; j < player.collectedItems.GetLength(1); j++)
			{
				player.collectedItems[i,j] = false;
			}
		}
		if (playerDictionary.ContainsKey("collectedItems"))
		{
			string[] split = playerDictionary["collectedItems"].Value.Split('|');
			for (int i = 0; i < player.collectedItems.GetLength(0); i++)
			{
				for (int j = 0; j < player.collectedItems.GetLength(1); j++)
				{
					// Entry i*8+j belongs to room i, item j; for room 1, item 2 that is index 10.
					// Only the exact text True sets a flag, and positions past the end of the list
					// stay false.
					if (((i * 8) + j) < split.Length && split[(i * 8) + j].Equals(bool.TrueString))
					{
						player.collectedItems[i,j] = true;
					}
				}
			}
		}
		if (playerDictionary.ContainsKey("rewardedActions"))
		{
			// A fresh dictionary replaces whatever the blob held, so the separate key alone
			// decides the rewarded actions.
			player.rewardedActions = new Dictionary<string, ActionState>();
			foreach (string action in playerDictionary["rewardedActions"].Value.Split('|'))
			{
				string[] nameAndState = action.Split(':');
				// Requiring exactly two parts drops the empty piece after the trailing separator,
				// as well as any entry whose name contains a colon.
				if (nameAndState.Length == 2)
				{
					if (nameAndState[1].Equals(ActionState.Collected.ToString()))
					{
						player.rewardedActions[nameAndState[0]] = ActionState.Collected;
					}
					else if (nameAndState[1].Equals(ActionState.Done.ToString()))
					{
						player.rewardedActions[nameAndState[0]] = ActionState.Done;
					}
					else
					{
						player.rewardedActions[nameAndState[0]] = ActionState.Todo;
					}
				}
			}
		}
		if (playerDictionary.ContainsKey("updated"))
		{
			// Parsed with UtilsBingo.Parse2DataTime from the string that ToDictionaryJSON wrote.
			player.updated = UtilsBingo.Parse2DataTime(playerDictionary["updated"].Value);
		}

		return player;
	}

	/// <summary>
	/// Every key is optional, and a missing key leaves the field at its initializer default.
	/// Numbers and booleans go through int.Parse and bool.Parse, so malformed text throws.
	/// </summary>
	public static Player ToObject(Dictionary<string,UserDataRecord> playerDictionary)
	{
		if (playerDictionary == null || playerDictionary.Count == 0)
		{
			return null;
		}
		Player player = new Player();
		// When PlayerController.IAmAnAdmin is set, the stored playerId is not copied and the field
		// stays empty.
		if (!PlayerController.IAmAnAdmin && playerDictionary.ContainsKey("playerId"))
		{
			player.playerId = playerDictionary["playerId"].Value;
		}
		if (playerDictionary.ContainsKey("playerName"))
		{
			player.playerName = playerDictionary["playerName"].Value;
		}
		if (playerDictionary.ContainsKey("locale"))
		{
			player.locale = playerDictionary["locale"].Value;
		}
		if (playerDictionary.ContainsKey("fbId"))
		{
			player.fbId = playerDictionary["fbId"].Value;
		}
		if (playerDictionary.ContainsKey("fbName"))
		{
			// The fbName key fills fullName, not fbName. A fullName key, read next, overwrites it
			// when both exist.
			player.fullName = playerDictionary["fbName"].Value;
		}
		if (playerDictionary.ContainsKey("fullName"))
		{
			player.fullName = playerDictionary["fullName"].Value;
		}
		if (playerDictionary.ContainsKey("fbLocale"))
		{
			player.fbLocale = playerDictionary["fbLocale"].Value;
		}
		if (playerDictionary.ContainsKey("fbPicture"))
		{
			player.fbPicture = playerDictionary["fbPicture"].Value;
		}
		if (playerDictionary.ContainsKey("friendsRequested") && playerDictionary["friendsRequested"].Value != null)
		{
			player.friendsRequested = playerDictionary["friendsRequested"].Value.Split(',');
		}
		if (playerDictionary.ContainsKey("tFriendReq"))
		{
			player.tFriendReq = int.Parse(playerDictionary["tFriendReq"].Value);
		}
		if (playerDictionary.ContainsKey("friendsNextResetTime"))
		{
			player.friendsNextResetTime = UtilsBingo.Parse2DataTime(playerDictionary["friendsNextResetTime"].Value);
		}
		if (playerDictionary.ContainsKey("friendsFollowing") && playerDictionary["friendsFollowing"].Value != null)
		{
			player.friendsFollowing = playerDictionary["friendsFollowing"].Value.Split(',');
		}
		if (playerDictionary.ContainsKey("friendsBloqued") && playerDictionary["friendsBloqued"].Value != null)
		{
			player.friendsBloqued = playerDictionary["friendsBloqued"].Value.Split(',');
		}

		if (playerDictionary.ContainsKey("birthDay"))
		{
			player.birthDay = int.Parse(playerDictionary["birthDay"].Value);
		}
		if (playerDictionary.ContainsKey("birthMonth"))
		{
			player.birthMonth = int.Parse(playerDictionary["birthMonth"].Value);
		}
		if (playerDictionary.ContainsKey("birthYear"))
		{
			player.birthYear = int.Parse(playerDictionary["birthYear"].Value);
		}
		if (playerDictionary.ContainsKey("avatar"))
		{
			player.avatar = int.Parse(playerDictionary["avatar"].Value);
		}
		if (playerDictionary.ContainsKey("coins"))
		{
			player.coins = int.Parse(playerDictionary["coins"].Value);
		}
		if (playerDictionary.ContainsKey("tickets"))
		{
			player.tickets = int.Parse(playerDictionary["tickets"].Value);
		}
		if (playerDictionary.ContainsKey("energy"))
		{
			player.energy = int.Parse(playerDictionary["energy"].Value);
		}
		if (playerDictionary.ContainsKey("keys"))
		{
			player.keys = int.Parse(playerDictionary["keys"].Value);
		}
		if (playerDictionary.ContainsKey("xp"))
		{
			player.xp = int.Parse(playerDictionary["xp"].Value);
		}
		if (playerDictionary.ContainsKey("level"))
		{
			player.level = int.Parse(playerDictionary["level"].Value);
		}
		if (playerDictionary.ContainsKey("totalGames"))
		{
			player.totalGames = int.Parse(playerDictionary["totalGames"].Value);
		}
		if (playerDictionary.ContainsKey("totalLines"))
		{
			player.totalLines = int.Parse(playerDictionary["totalLines"].Value);
		}
		if (playerDictionary.ContainsKey("totalDoubleLines"))
		{
			player.totalDoubleLines = int.Parse(playerDictionary["totalDoubleLines"].Value);
		}
		if (playerDictionary.ContainsKey("totalBingos"))
		{
			player.totalBingos = int.Parse(playerDictionary["totalBingos"].Value);
		}
		if (playerDictionary.ContainsKey("periodLines"))
		{
			player.periodLines = int.Parse(playerDictionary["periodLines"].Value);
		}
		if (playerDictionary.ContainsKey("periodDoubleLines"))
		{
			player.periodDoubleLines = int.Parse(playerDictionary["periodDoubleLines"].Value);
		}
		if (playerDictionary.ContainsKey("periodBingos"))
		{
			player.periodBingos = int.Parse(playerDictionary["periodBingos"].Value);
		}
		if (playerDictionary.ContainsKey("periodCoins"))
		{
			player.periodCoins = int.Parse(playerDictionary["periodCoins"].Value);
		}
		if (playerDictionary.ContainsKey("periodNextResetTime"))
		{
			player.periodNextResetTime = UtilsBingo.Parse2DataTime(playerDictionary["periodNextResetTime"].Value);
		}

		if (playerDictionary.ContainsKey("totalChatMessages"))
		{
			player.totalChatMessages = int.Parse(playerDictionary["totalChatMessages"].Value);
		}
		if (playerDictionary.ContainsKey("totalPrivateChatMessages"))
		{
			player.totalPrivateChatMessages = int.Parse(playerDictionary["totalPrivateChatMessages"].Value);
		}
		if (playerDictionary.ContainsKey("limitedDeal"))
		{
			player.limitedDeal = int.Parse(playerDictionary["limitedDeal"].Value);
		}
		if (playerDictionary.ContainsKey("limitedDealExpireTime"))
		{
			player.limitedDealExpireTime = UtilsBingo.Parse2DataTime(playerDictionary["limitedDealExpireTime"].Value);
		}
		if (playerDictionary.ContainsKey("rewardLeftTime"))
		{
			player.rewardLeftTime = UtilsBingo.Parse2DataTime(playerDictionary["rewardLeftTime"].Value);
		}
		if (playerDictionary.ContainsKey("rewardDaysCollected"))
		{
			player.rewardDaysCollected = int.Parse(playerDictionary["rewardDaysCollected"].Value);
		}
		if (playerDictionary.ContainsKey("rewardLastCollectedTime"))
		{
			player.rewardLastCollectedTime = UtilsBingo.Parse2DataTime(playerDictionary["rewardLastCollectedTime"].Value);
		}
		if (playerDictionary.ContainsKey("selectedRoom"))
		{
			player.selectedRoom = int.Parse(playerDictionary["selectedRoom"].Value);
		}
		// Same rooms × 8 reconstruction as in ToObjectJSON.
		player.collectedItems = new bool[Singleton<InfoController>.Instance.GameInfo.Rooms.Length, 8];
		for (int i = 0; i < player.collectedItems.GetLength(0); i++)
		{
			for (int j = 0; j < player.collectedItems.GetLength(1); j++)
			{
				player.collectedItems[i,j] = false;
			}
		}
		if (playerDictionary.ContainsKey("collectedItems"))
		{
			string[] split = playerDictionary["collectedItems"].Value.Split('|');
			for (int i = 0; i < player.collectedItems.GetLength(0); i++)
			{
				for (int j = 0; j < player.collectedItems.GetLength(1); j++)
				{
					if (((i * 8) + j) < split.Length && split[(i * 8) + j].Equals(bool.TrueString))
					{
						player.collectedItems[i,j] = true;
					}
				}
			}
		}
		if (playerDictionary.ContainsKey("rewardedActions"))
		{
			// Adds to the dictionary made by the constructor; a repeated name keeps its last
			// state.
			foreach (string action in playerDictionary["rewardedActions"].Value.Split('|'))
			{
				string[] nameAndState = action.Split(':');
				if (nameAndState.Length == 2)
				{
					if (nameAndState[1].Equals(ActionState.Collected.ToString()))
					{
						player.rewardedActions[nameAndState[0]] = ActionState.Collected;
					}
					else if (nameAndState[1].Equals(ActionState.Done.ToString()))
					{
						player.rewardedActions[nameAndState[0]] = ActionState.Done;
					}
					else
					{
						player.rewardedActions[nameAndState[0]] = ActionState.Todo;
					}
				}
			}
		}
		if (playerDictionary.ContainsKey("rewardedVideos"))
		{
			player.rewardedVideos = int.Parse(playerDictionary["rewardedVideos"].Value);
		}
		if (playerDictionary.ContainsKey("timesPlayed"))
		{
			player.timesPlayed = int.Parse(playerDictionary["timesPlayed"].Value);
		}
		if (playerDictionary.ContainsKey("tutorial"))
		{
			player.tutorial = bool.Parse(playerDictionary["tutorial"].Value);
		}
		if (playerDictionary.ContainsKey("appRated"))
		{
			string appRated = playerDictionary["appRated"].Value;
			// Any text other than Contact, Done or DontAskMore becomes NotYet.
			if (appRated.Equals(AppRated.Contact.ToString()))
			{
				player.appRated = AppRated.Contact;
			}
			else if (appRated.Equals(AppRated.Done.ToString()))
			{
				player.appRated = AppRated.Done;
			}
			else if (appRated.Equals(AppRated.DontAskMore.ToString()))
			{
				player.appRated = AppRated.DontAskMore;
			}
			else
			{
				player.appRated = AppRated.NotYet;
			}
		}
		if (playerDictionary.ContainsKey("appRateLastAskedTime"))
		{
			player.appRateLastAskedTime = UtilsBingo.Parse2DataTime(playerDictionary["appRateLastAskedTime"].Value);
		}
		if (playerDictionary.ContainsKey("rate"))
		{
			player.rate = int.Parse(playerDictionary["rate"].Value);
		}
		if (playerDictionary.ContainsKey("adsLastShowTime"))
		{
			player.adsLastShowTime = UtilsBingo.Parse2DataTime(playerDictionary["adsLastShowTime"].Value);
		}
		if (playerDictionary.ContainsKey("isPayer"))
		{
			player.isPayer = bool.Parse(playerDictionary["isPayer"].Value);
		}
		if (playerDictionary.ContainsKey("currency"))
		{
			player.currency = playerDictionary["currency"].Value;
		}
		if (playerDictionary.ContainsKey("amount"))
		{
			// amount is parsed by UtilsBingo.Parse2Float rather than float.Parse.
			player.amount = UtilsBingo.Parse2Float(playerDictionary["amount"].Value);
		}
		if (playerDictionary.ContainsKey("offlineVelocity"))
		{
			player.offlineVelocity = int.Parse(playerDictionary["offlineVelocity"].Value);
		}
		if (playerDictionary.ContainsKey("offlineOnly"))
		{
			player.offlineOnly = bool.Parse(playerDictionary["offlineOnly"].Value);
		}
		if (playerDictionary.ContainsKey("oneTimeDeal"))
		{
			player.oneTimeDeal = bool.Parse(playerDictionary["oneTimeDeal"].Value);
		}
		if (playerDictionary.ContainsKey("chatBanned"))
		{
			player.chatBanned = bool.Parse(playerDictionary["chatBanned"].Value);
		}
		if (playerDictionary.ContainsKey("roomLeaderboards"))
		{
			// Parsed by String2IntArray, so entries that are not numbers become 0 instead of
			// stopping the load.
			player.roomLeaderboards = Player.String2IntArray(playerDictionary["roomLeaderboards"].Value);
		}
		if (playerDictionary.ContainsKey("tomZodi"))
		{
			player.tomZodi = UtilsBingo.Parse2DataTime(playerDictionary["tomZodi"].Value);
		}
		if (playerDictionary.ContainsKey("gdprAdsConsent"))
		{
			// The stored consent replaces the default of true only when the key exists.
			player.gdprAdsConsent = bool.Parse(playerDictionary["gdprAdsConsent"].Value);
		}
		if (playerDictionary.ContainsKey("gdprAdsConsentUpdated"))
		{
			player.gdprAdsConsentUpdated = UtilsBingo.Parse2DataTime(playerDictionary["gdprAdsConsentUpdated"].Value);
		}
		if (playerDictionary.ContainsKey("gdprAnalyticsConsent"))
		{
			player.gdprAnalyticsConsent = bool.Parse(playerDictionary["gdprAnalyticsConsent"].Value);
		}
		if (playerDictionary.ContainsKey("gdprAnalyticsConsentUpdated"))
		{
			player.gdprAnalyticsConsentUpdated = UtilsBingo.Parse2DataTime(playerDictionary["gdprAnalyticsConsentUpdated"].Value);
		}

		if (playerDictionary.ContainsKey("noRepeatNumbers"))
		{
			player.noRepeatNumbers = bool.Parse(playerDictionary["noRepeatNumbers"].Value);
		}

		if (playerDictionary.ContainsKey("created"))
		{
			player.created = UtilsBingo.Parse2DataTime(playerDictionary["created"].Value);
		}
		if (playerDictionary.ContainsKey("updated"))
		{
			player.updated = UtilsBingo.Parse2DataTime(playerDictionary["updated"].Value);
		}

		return player;
	}

	/// <summary>
	/// Joins with commas and no trailing separator: ["a","b"] gives "a,b", while null or an empty
	/// array gives an empty string.
	/// </summary>
	public static string Array2String(string[] array)
	{
		string result = "";
		if (array != null)
		{
			for (int i = 0; i < array.Length; i++)
			{
				if (i == 0)
				{
					result += array[i];
				}
				else
				{
					result += "," + array[i];
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Reads a comma list: "3,x,5" gives [3,0,5], and null or empty input gives an empty array.
	/// </summary>
	public static int[] String2IntArray(string array)
	{
		if (string.IsNullOrEmpty(array)) return new int[0];
		string[] split = array.Split(',');
		int[] result = new int[split.Length];
		for (int i = 0; i < split.Length; i++)
		{
			try 
			{
				result[i] = int.Parse(split[i]);
			}
			catch (FormatException)
			{
				result[i] = 0;
			}
		}
		return result;
	}
}
