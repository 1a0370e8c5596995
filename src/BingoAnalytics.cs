/*
 * Sends gameplay, social, ad and purchase events to analytics services, gated by the player's
 * analytics consent. Nearly every public method builds a dimensions dictionary and passes it to
 * TrackEvent. TrackEvent sends to Unity Analytics and, once the Facebook SDK is initialized, to
 * Facebook App Events only when consent is given, and it always forwards to
 * BackendController.LogEvent. The purchase methods never reach the backend, because they call the
 * Facebook SDK directly. Every method reads the current Player through
 * Singleton<PlayerController>, so a player must be loaded before any call.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Analytics;

public class BingoAnalytics
{
	public static void Init()
	{
		// Consent only ever switches the tracking limit on here; nothing in this class sets
		// limitUserTracking back to false when consent is present.
		if (!Singleton<PlayerController>.Instance.Player.gdprAnalyticsConsent)
		{
			UnityEngine.Analytics.Analytics.limitUserTracking = true;
		}
		Dictionary<string, object> dimensions = new Dictionary<string, object>();
		// game_start carries a summed value of 1 and no dimensions.
		TrackEvent("game_start", 1f, dimensions);
	}

	/// <summary>
	/// valueToSum reaches Facebook and the backend only; Unity's CustomEvent receives just the name
	/// and dimensions. The same dictionary instance is handed to every sink.
	/// </summary>
	static void TrackEvent(string eventName, float valueToSum, Dictionary<string, object> dimensions)
	{
		if (Singleton<PlayerController>.Instance.Player.gdprAnalyticsConsent)
		{
			UnityEngine.Analytics.Analytics.CustomEvent(eventName, dimensions);
			// Before the Facebook SDK reports itself initialized, consented events go to Unity
			// Analytics alone.
			if (FB.IsInitialized)
			{
				FB.LogAppEvent(eventName, valueToSum, dimensions);
			}
		}
		// Runs outside the consent check, so the backend receives every event, including when
		// analytics consent is off.
		BackendController.LogEvent(eventName, valueToSum, dimensions);
	}

	public static void TrackEventAchievedLevel(int level)
	{
		Dictionary<string, object> dimensions = new Dictionary<string, object>();
		dimensions.Add("fb_level", level);
		// The level doubles as the summed value, so reaching level 7 sends a value of 7 with
		// fb_level=7.
		TrackEvent("fb_mobile_level_achieved", level, dimensions);
	}

	public static void TrackEventCompletedTutorial()
	{
		Dictionary<string, object> dimensions = new Dictionary<string, object>();
		// Sent with a summed value of 0, while most single-occurrence events here use 1.
		TrackEvent("fb_mobile_tutorial_completion", 0, dimensions);
	}

	/// <summary>
	/// Purchases go to FB.LogPurchase, not through TrackEvent, but with its consent and SDK
	/// checks. A null currency code logs nothing.
	/// </summary>
	public static void TrackEventCoinsPurchase(string productid, int coins, string isoCurrencyCode, decimal localizedPrice)
	{
		if (isoCurrencyCode != null && Singleton<PlayerController>.Instance.Player.gdprAnalyticsConsent && FB.IsInitialized)
		{
			// On Android the method returns without logging whenever this AndroidMarket comparison
			// holds.
			if (Application.platform.Equals( RuntimePlatform.Android) )
			{
				if (AndroidMarket.Catappult.Equals(AndroidMarket.AmazonUnderground))
				{
					return;
				}
			}

			// Only productid is attached as a dimension; the coin count does not reach the event.
			Dictionary<string, object> dimensions = new Dictionary<string, object>();
			dimensions.Add("productid", productid);
			// The decimal price is narrowed to float for the SDK call, so a price such as 4.99m
			// arrives as the nearest float value.
			FB.LogPurchase((float)localizedPrice, isoCurrencyCode, dimensions);

			decimal realValue = UtilsBingo.ToLowestDenomination(isoCurrencyCode, localizedPrice);
		}
	}

	public static void TrackEventTicketsPurchase(string productid, int tickets, string isoCurrencyCode, decimal localizedPrice)
	{
		if (isoCurrencyCode != null && Singleton<PlayerController>.Instance.Player.gdprAnalyticsConsent && FB.IsInitialized)
		{
			if (Application.platform.Equals( RuntimePlatform.Android) )
			{
				if (AndroidMarket.Catappult.Equals(AndroidMarket.AmazonUnderground))
				{
					return;
				}
			}

			Dictionary<string, object> dimensions = new Dictionary<string, object>();
			dimensions.Add("productid", productid);
			// Same flow as the coin purchase: only productid is attached, and the price is sent as
			// a float.
			FB.LogPurchase((float)localizedPrice, isoCurrencyCode, dimensions);

			decimal realValue = UtilsBingo.ToLowestDenomination(isoCurrencyCode, localizedPrice);
		}
	}

	public static void TrackEventLimitedTimeDealPurchase(string productid, int coins, int tickets, int energy, int keys, string isoCurrencyCode, decimal localizedPrice)
	{
		if (isoCurrencyCode != null && Singleton<PlayerController>.Instance.Player.gdprAnalyticsConsent && FB.IsInitialized)
		{
			if (Application.platform.Equals( RuntimePlatform.Android) )
			{
				if (AndroidMarket.Catappult.Equals(AndroidMarket.AmazonUnderground))
				{
					return;
				}
			}

			Dictionary<string, object> dimensions = new Dictionary<string, object>();
			dimensions.Add("productid", productid);
			// Coins, tickets, energy and keys are not attached; only productid and the price reach
			// Facebook.
			FB.LogPurchase((float)localizedPrice, isoCurrencyCode, dimensions);

			decimal realValue = UtilsBingo.ToLowestDenomination(isoCurrencyCode, localizedPrice);
		}
	}

	public static void TrackEventEnergyPurchase(string productid, int coins, int energy)
	{
	}

	public static void TrackEventKeysPurchase(string productid, int coins, int keys)
	{
	}

	public static void TrackEventOptionsChangeLocale(string locale)
	{
	}

	public static void TrackEventRated()
	{
		Dictionary<string, object> dimensions = new Dictionary<string, object>();
		// rating is boxed as a float and fb_max_rating_value as an int. The method takes no rating
		// argument, so every call reports 5 out of 5.
		dimensions.Add("rating", 5f);
		dimensions.Add("fb_max_rating_value", 5);
		TrackEvent("fb_mobile_rate", 5, dimensions);
	}

	public static void TrackEventAppRequest(int playersRequested, string[] ids)
	{
		// Zero or negative counts send nothing. A count of 3 sends a value of 3 with
		// players_requested set to the string "3".
		if (playersRequested > 0)
		{
			TrackEvent("facebook_app_request", playersRequested, new Dictionary<string, object>() { { "players_requested", playersRequested.ToString() } });
		}
	}

	public static void TrackEventFeedShare()
	{
		TrackEvent("facebook_feedshare", 1f, new Dictionary<string, object>());
	}

	public static void TrackMessageSent()
	{
	}

	public static void TrackEventEconomicCollections(int selectedRoom)
	{
		// The room index serves both as the summed value and, as a string, as the selected_room
		// dimension, so room 0 sums to 0.
		TrackEvent("economic_collections", selectedRoom, new Dictionary<string, object>() { { "selected_room", selectedRoom.ToString() } });
	}

	public static void TrackEventEconomicObjectives()
	{
		TrackEvent("economic_objectives", 1f, new Dictionary<string, object>());
	}

	public static void TrackEventEconomicFriends(bool IsLoggedIn)
	{
		// IsLoggedIn is stored as a boxed bool, not as a string like the other numeric dimensions.
		TrackEvent("economic_friends", 1f, new Dictionary<string, object>() { { "IsLoggedIn", IsLoggedIn } });
	}

	public static void TrackEventEconomicLeaderboard()
	{
		TrackEvent("economic_leaderboard", 1f, new Dictionary<string, object>());
	}

	public static void TrackEventEconomicSettings()
	{
		TrackEvent("economic_settings", 1f, new Dictionary<string, object>());
	}

	public static void TrackEventOnFacebookPage()
	{
		// The active scene name picks the prefix. In the scene named Loading the event starts with
		// loading_; in any other scene it starts with economic_.
		if (Application.loadedLevelName.Equals("Loading"))
		{
			TrackEvent("loading_on_facebook_page", 1f, new Dictionary<string, object>());
		}
		else
		{
			TrackEvent("economic_on_facebook_page", 1f, new Dictionary<string, object>());
		}
	}

	public static void TrackEventOnTwitterPage()
	{
		// Same scene-based prefix rule as the Facebook page event.
		if (Application.loadedLevelName.Equals("Loading"))
		{
			TrackEvent("loading_on_twitter_page", 1f, new Dictionary<string, object>());
		}
		else
		{
			TrackEvent("economic_on_twitter_page", 1f, new Dictionary<string, object>());
		}
	}

	public static void TrackEventOnGooglePlusPage()
	{
		if (Application.loadedLevelName.Equals("Loading"))
		{
			TrackEvent("loading_on_googleplus_page", 1f, new Dictionary<string, object>());
		}
		else
		{
			TrackEvent("economic_on_googleplus_page", 1f, new Dictionary<string, object>());
		}
	}

	public static void TrackEventOnInstagramPage()
	{
		if (Application.loadedLevelName.Equals("Loading"))
		{
			TrackEvent("loading_on_instagram_page", 1f, new Dictionary<string, object>());
		}
		else
		{
			TrackEvent("economic_on_instagram_page", 1f, new Dictionary<string, object>());
		}
	}

	public static void TrackEventAdsFinished()
	{
		TrackEventAds("showad_finished");
	}

	public static void TrackEventAdsSkipped()
	{
		TrackEventAds("showad_skipped");
	}

	/// <summary>
	/// Both ad outcomes share this helper, and the result string is used directly as the event
	/// name.
	/// </summary>
	private static void TrackEventAds(string result)
	{
		TrackEvent(result, 1f, new Dictionary<string, object>());
	}

	public static void TrackEventJoinRoom(string roomName, string matchType, bool isTutorial)
	{
		// The event carries room_name and is_tutorial as its only dimensions.
		TrackEvent("room_join_room", 1f, new Dictionary<string, object>() { { "room_name", roomName }, { "is_tutorial", isTutorial } });
	}

	public static void TrackEventMatchBuyCards(string groupName, string matchType, string matchID, bool isTutorial, int ncards, int tickets)
	{
		// The number of cards bought is the summed value, so buying 4 cards sends 4.
		TrackEvent("room_match_buy_cards", ncards, new Dictionary<string, object>() { { "room_name", groupName }, { "is_tutorial", isTutorial } });
	}

	public static void TrackEventMatchLine(string groupName, string matchType, string matchID, bool isTutorial)
	{
		TrackEvent("room_match_line", 1f, new Dictionary<string, object>() { { "room_name", groupName }, { "is_tutorial", isTutorial } });
	}

	public static void TrackEventMatchDoubleLine(string groupName, string matchType, string matchID, bool isTutorial)
	{
		TrackEvent("room_match_doubleline", 1f, new Dictionary<string, object>() { { "room_name", groupName }, { "is_tutorial", isTutorial } });
	}

	public static void TrackEventMatchBingo(string groupName, string matchType, string matchID, bool isTutorial)
	{
		TrackEvent("room_match_bingo", 1f, new Dictionary<string, object>() { { "room_name", groupName }, { "is_tutorial", isTutorial } });
	}

	public static void TrackEventEndMatch(string groupName, string matchType, string matchID, bool isTutorial, int coins, int tickets)
	{
		TrackEvent("room_match_end", 1f, new Dictionary<string, object>() { { "room_name", groupName }, { "is_tutorial", isTutorial } });
	}

	public static void TrackEventOpenChest(string groupName, string matchType, string matchID, int coins, int tickets, int collectionable)
	{
		// Chest events carry only the room name, with no is_tutorial flag.
		TrackEvent("room_match_open_chest", 1f, new Dictionary<string, object>() { { "room_name", groupName } });
	}

	public static void TrackEventTutorialSkip(string groupName, string matchType, string matchID)
	{
		TrackEvent("tutorial_skip", 1f, new Dictionary<string, object>() { { "room_name", groupName } });
	}

	public static void TrackEventFriendNotifiqueYes()
	{
		TrackEvent("friend_notifique_yes", 1f, new Dictionary<string, object>());
	}

	public static void TrackEventFriendNotifiqueNo()
	{
		TrackEvent("friend_notifique_no", 1f, new Dictionary<string, object>());
	}

	public static void TrackEventReportPlayer()
	{
		TrackEvent("report_player", 1f, new Dictionary<string, object>());
	}
}
