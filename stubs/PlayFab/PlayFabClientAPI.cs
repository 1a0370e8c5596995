// Stand-in for the PlayFab client SDK's PlayFabClientAPI: each call is answered by the in-process title
// (PlayFabTitle) and its callback arrives on the next frame.
using System;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabClientAPI
	{
		// Runs the call against the title now and hands its result or refusal to the callbacks on the next frame.
		static void Call<TResult>(Func<TResult> call, Action<TResult> resultCallback, Action<PlayFabError> errorCallback)
		{
			TResult result = default(TResult);
			PlayFabError error = null;
			try
			{
				result = call();
			}
			catch (PlayFabTitle.Refused refused)
			{
				error = new PlayFabError { Error = refused.Code, ErrorMessage = refused.Message };
			}
			PlayFabCallbacks.Post(() =>
			{
				if (error == null)
					resultCallback?.Invoke(result);
				else
					errorCallback?.Invoke(error);
			});
		}

		/// <summary>
		/// The title id in the request or in PlayFabSettings is never read here, where the real
		/// service answers only for the title it names.
		/// </summary>
		public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => PlayFabTitle.LoginWithCustomId(request.CustomId, request.CreateAccount), resultCallback, errorCallback);

		/// <summary>
		/// The access token itself is the account key, so a new token for the same Facebook user
		/// finds no account; the real service checks the token with Facebook and keys on that user.
		/// </summary>
		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => PlayFabTitle.LoginWithFacebook(request.AccessToken, request.CreateAccount), resultCallback, errorCallback);

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.LinkFacebook(request.AccessToken, request.ForceLink == true); return new LinkFacebookAccountResult(); }, resultCallback, errorCallback);

		/// <summary>
		/// The time is this machine's UTC clock, not the server's.
		/// </summary>
		public static void GetTime(GetTimeRequest request, Action<GetTimeResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { _ = PlayFabTitle.Current; return new GetTimeResult { Time = DateTime.UtcNow }; }, resultCallback, errorCallback);

		/// <summary>
		/// Only the token is checked; no confirmation push is sent, whatever
		/// SendPushNotificationConfirmation asks.
		/// </summary>
		public static void AndroidDevicePushNotificationRegistration(AndroidDevicePushNotificationRegistrationRequest request, Action<AndroidDevicePushNotificationRegistrationResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.Accept(!string.IsNullOrEmpty(request.DeviceToken), "missing device token"); return new AndroidDevicePushNotificationRegistrationResult(); }, resultCallback, errorCallback);

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => new GetUserDataResult { Data = PlayFabTitle.GetData(request.PlayFabId, request.Keys) }, resultCallback, errorCallback);

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.UpdateData(request.Data); return new UpdateUserDataResult(); }, resultCallback, errorCallback);

		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => new UpdateUserTitleDisplayNameResult { DisplayName = PlayFabTitle.SetDisplayName(request.DisplayName) }, resultCallback, errorCallback);

		public static void UpdateAvatarUrl(UpdateAvatarUrlRequest request, Action<EmptyResponse> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.SetAvatarUrl(request.ImageUrl); return new EmptyResponse(); }, resultCallback, errorCallback);

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.UpdateStatistics(request.Statistics); return new UpdatePlayerStatisticsResult(); }, resultCallback, errorCallback);

		public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => new GetLeaderboardResult { Leaderboard = PlayFabTitle.Leaderboard(request.StatisticName, false, request.MaxResultsCount, request.ProfileConstraints, false) }, resultCallback, errorCallback);

		public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => new GetLeaderboardResult { Leaderboard = PlayFabTitle.Leaderboard(request.StatisticName, true, request.MaxResultsCount, request.ProfileConstraints, false) }, resultCallback, errorCallback);

		public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => new GetLeaderboardAroundPlayerResult { Leaderboard = PlayFabTitle.Leaderboard(request.StatisticName, false, request.MaxResultsCount, null, true) }, resultCallback, errorCallback);

		public static void GetFriendLeaderboardAroundPlayer(GetFriendLeaderboardAroundPlayerRequest request, Action<GetFriendLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => new GetFriendLeaderboardAroundPlayerResult { Leaderboard = PlayFabTitle.Leaderboard(request.StatisticName, true, request.MaxResultsCount, null, true) }, resultCallback, errorCallback);

		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => new GetFriendsListResult { Friends = PlayFabTitle.Friends(request.ProfileConstraints) }, resultCallback, errorCallback);

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.AddFriend(request.FriendPlayFabId); return new AddFriendResult { Created = true }; }, resultCallback, errorCallback);

		public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.RemoveFriend(request.FriendPlayFabId); return new RemoveFriendResult(); }, resultCallback, errorCallback);

		/// <summary>
		/// The comment is ignored.
		/// </summary>
		public static void ReportPlayer(ReportPlayerClientRequest request, Action<ReportPlayerClientResult> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.Report(request.ReporteeId); return new ReportPlayerClientResult(); }, resultCallback, errorCallback);

		/// <summary>
		/// The event is not stored anywhere.
		/// </summary>
		public static void WritePlayerEvent(WriteClientPlayerEventRequest request, Action<WriteEventResponse> resultCallback, Action<PlayFabError> errorCallback) =>
			Call(() => { PlayFabTitle.Accept(!string.IsNullOrEmpty(request.EventName), "missing event name"); return new WriteEventResponse(); }, resultCallback, errorCallback);
	}
}
