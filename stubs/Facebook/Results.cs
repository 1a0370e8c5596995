// Stand-in for the Facebook SDK for Unity's result types, delegates and access token (the SDK is not available here).
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		IDictionary<string, object> ResultDictionary { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult
	{
		Texture2D Texture { get; }
	}

	public interface ILoginResult : IResult { }
	public interface IAppRequestResult : IResult { }
	public interface IShareResult : IResult { }

	// One result class answers every kind of call; RawResult is the JSON text of ResultDictionary.
	internal sealed class Result : IGraphResult, ILoginResult, IAppRequestResult, IShareResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; private set; }
		public string RawResult { get; private set; }
		public bool Cancelled { get; set; }
		public Texture2D Texture { get; set; }

		public Result(Dictionary<string, object> data)
		{
			ResultDictionary = data;
			RawResult = data == null ? null : System.Text.Json.JsonSerializer.Serialize<object>(data);
		}
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
		public string UserId { get; private set; }
		public IEnumerable<string> Permissions { get; private set; }

		internal AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			Permissions = permissions;
		}
	}
}
