// Stand-in for the PlayFab client SDK's PlayFabSettings, PlayFabError and PlayFabErrorCode.
using System.Collections.Generic;

namespace PlayFab
{
	public static class PlayFabSettings
	{
		public static string TitleId;
		public static bool CompressApiData;
	}

	/// <summary>
	/// Numbered from zero, unlike the SDK's fixed code numbers.
	/// </summary>
	public enum PlayFabErrorCode
	{
		InvalidParams,
		AccountNotFound,
		AccountBanned,
		NotAuthenticated,
		NameNotAvailable,
		LinkedAccountAlreadyClaimed,
		UsersAlreadyFriends
	}

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
		public Dictionary<string, List<string>> ErrorDetails;
	}
}
