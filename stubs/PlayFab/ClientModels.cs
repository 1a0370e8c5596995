// Stand-in for the PlayFab client SDK's request and result models (PlayFab.ClientModels); only the fields the game uses.
using System;
using System.Collections.Generic;

namespace PlayFab.ClientModels
{
	/// <summary>
	/// Unlike the SDK, where requests derive from PlayFabRequestCommon and results from
	/// PlayFabResultCommon, these classes have no base class.
	/// </summary>
	public class LoginWithCustomIDRequest { public bool? CreateAccount; public string CustomId; public string TitleId; }
	public class LoginWithFacebookRequest { public bool? CreateAccount; public string AccessToken; }
	/// <summary>
	/// The SDK's LoginResult also carries a SessionTicket and more; here only the id and the
	/// new-account flag come back.
	/// </summary>
	public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
	public class LinkFacebookAccountRequest { public string AccessToken; public bool? ForceLink; }
	public class LinkFacebookAccountResult { }

	public class GetTimeRequest { }
	public class GetTimeResult { public DateTime Time; }

	public class AndroidDevicePushNotificationRegistrationRequest { public string DeviceToken; public bool? SendPushNotificationConfirmation; public string ConfirmationMessage; }
	public class AndroidDevicePushNotificationRegistrationResult { }

	public class UserDataRecord { public string Value; public DateTime LastUpdated; }
	public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
	public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
	public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
	public class UpdateUserDataResult { }

	public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
	public class UpdateAvatarUrlRequest { public string ImageUrl; }
	public class EmptyResponse { }

	public class StatisticUpdate { public string StatisticName; public int Value; }
	public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
	public class UpdatePlayerStatisticsResult { }

	public class PlayerProfileViewConstraints { public bool ShowDisplayName; public bool ShowAvatarUrl; }
	public class PlayerProfileModel { public string PlayerId; public string DisplayName; public string AvatarUrl; }
	public class PlayerLeaderboardEntry { public string PlayFabId; public string DisplayName; public int Position; public int StatValue; public PlayerProfileModel Profile; }
	public class GetLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; }
	public class GetFriendLeaderboardRequest { public string StatisticName; public int? MaxResultsCount; public PlayerProfileViewConstraints ProfileConstraints; public bool? IncludeFacebookFriends; }
	public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
	public class GetLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; }
	public class GetLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }
	public class GetFriendLeaderboardAroundPlayerRequest { public string StatisticName; public int? MaxResultsCount; public bool? IncludeFacebookFriends; }
	public class GetFriendLeaderboardAroundPlayerResult { public List<PlayerLeaderboardEntry> Leaderboard; }

	public class UserFacebookInfo { public string FullName; }
	public class FriendInfo { public string FriendPlayFabId; public string TitleDisplayName; public UserFacebookInfo FacebookInfo; public PlayerProfileModel Profile; }
	public class GetFriendsListRequest { public bool? IncludeSteamFriends; public bool? IncludeFacebookFriends; public PlayerProfileViewConstraints ProfileConstraints; }
	public class GetFriendsListResult { public List<FriendInfo> Friends; }
	public class AddFriendRequest { public string FriendPlayFabId; }
	public class AddFriendResult { public bool Created; }
	public class RemoveFriendRequest { public string FriendPlayFabId; }
	public class RemoveFriendResult { }

	public class ReportPlayerClientRequest { public string ReporteeId; public string Comment; }
	public class ReportPlayerClientResult { }
	public class WriteClientPlayerEventRequest { public string EventName; public Dictionary<string, object> Body; }
	public class WriteEventResponse { }
}
