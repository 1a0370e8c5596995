// Stand-in for the Facebook SDK for Unity's FB class: no Facebook is reached; login signs in the stand-in user of Facebook/fb_user.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
	public static class FB
	{
		static SdkObject sdk;
		static int nextId;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

		public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity, string authResponse)
		{
			if (!sdk)
			{
				// Like the SDK, the plug-in lives on its own object that survives scene loads; a new world drops it.
				sdk = new GameObject("UnityFacebookSDKPlugin").AddComponent<SdkObject>();
				UnityEngine.Object.DontDestroyOnLoad(sdk.gameObject);
			}
			NextFrame(() =>
			{
				IsInitialized = true;
				if (onInitComplete != null) onInitComplete();
			});
		}

		public static void ActivateApp()
		{
			// This only writes to the Unity log, whereas the real SDK records an app activation
			// event with Facebook.
			Debug.Log("FB: app activated");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			List<string> granted = permissions == null ? new List<string>() : permissions.ToList();
			NextFrame(() =>
			{
				Result result;
				if (!IsInitialized)
				{
					result = new Result(null) { Error = "FB.Init() has not been called" };
				}
				else
				{
					string id = User().GetProperty("id").GetString();
					AccessToken.CurrentAccessToken = new AccessToken("stand-in-token-" + id, id, granted);
					result = new Result(new Dictionary<string, object> { { "user_id", id }, { "granted_permissions", string.Join(",", granted) } });
				}
				if (callback != null) callback(result);
			});
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		// Answers "/me?fields=..." with the requested fields of the stand-in user and "/me/picture" with a blank texture.
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
		{
			string path = query;
			string[] fields = { "id", "name" };
			int q = query.IndexOf('?');
			if (q >= 0)
			{
				path = query.Substring(0, q);
				foreach (string arg in query.Substring(q + 1).Split('&'))
					if (arg.StartsWith("fields=")) fields = arg.Substring(7).Split(',');
			}
			NextFrame(() =>
			{
				Result result;
				if (!IsLoggedIn) result = new Result(null) { Error = "An active access token must be used to query information about the current user." };
				else if (path == "/me") result = new Result(UserFields(fields));
				else if (path == "/me/picture") result = new Result(null) { Texture = new Texture2D(50, 50) };
				else result = new Result(null) { Error = "Unsupported path: " + path };
				if (callback != null) callback(result);
			});
		}

		// The stand-in user picks every one of their friends in the request dialog; "to" lists their ids, comma-separated.
		public static void AppRequest(string message, FacebookDelegate<IAppRequestResult> callback)
		{
			NextFrame(() =>
			{
				string[] to = User().GetProperty("friends").EnumerateArray().Select(f => f.GetProperty("id").GetString()).ToArray();
				Result result = to.Length == 0 ? new Result(null) { Cancelled = true }
					: new Result(new Dictionary<string, object> { { "request", (++nextId).ToString() }, { "to", string.Join(",", to) } });
				Debug.Log("FB: app request \"" + message + "\" to " + to.Length + " friends");
				if (callback != null) callback(result);
			});
		}

		public static void FeedShare(string toId, Uri link, string linkName, string linkCaption, string linkDescription, Uri picture, string mediaSource, FacebookDelegate<IShareResult> callback)
		{
			NextFrame(() =>
			{
				Debug.Log("FB: shared \"" + linkName + "\" - " + linkDescription + " (" + link + ")");
				string postId = (AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.UserId : "0") + "_" + (++nextId);
				if (callback != null) callback(new Result(new Dictionary<string, object> { { "postId", postId } }));
			});
		}

		public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
		{
			// This event is only logged here, whereas the real SDK sends it to Facebook's app
			// events.
			Debug.Log("FB: app event " + logEvent + " " + valueToSum + " " + Describe(parameters));
		}

		public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
		{
			Debug.Log("FB: purchase " + logPurchase + " " + currency + " " + Describe(parameters));
		}

		static string Describe(Dictionary<string, object> parameters)
		{
			return parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
		}

		static JsonElement User()
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Facebook", "fb_user.json");
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
				return doc.RootElement.Clone();
		}

		// The Graph API's shapes: picture as {data:{url}}, friends as {data:[{id,name}...]}, the rest as text.
		static Dictionary<string, object> UserFields(string[] fields)
		{
			JsonElement user = User();
			var data = new Dictionary<string, object>();
			foreach (string field in fields)
			{
				if (!user.TryGetProperty(field, out JsonElement value)) continue;
				if (field == "picture")
					data[field] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", value.GetString() } } } };
				else if (field == "friends")
					data[field] = new Dictionary<string, object> { { "data", value.EnumerateArray().Select(f => (object)new Dictionary<string, object> { { "id", f.GetProperty("id").GetString() }, { "name", f.GetProperty("name").GetString() } }).ToList() } };
				else
					data[field] = value.GetString();
			}
			return data;
		}

		static void NextFrame(Action action)
		{
			if (!sdk)
			{
				Debug.LogError("FB: the SDK was not initialized (call FB.Init first)");
				return;
			}
			sdk.queue.Add(action);
		}

		// A new world (EngineHost.Reset) destroys the plug-in object: the SDK starts uninitialized and logged out again.
		internal static void Dropped(SdkObject dropped)
		{
			if (sdk != (object)dropped) return;
			sdk = null;
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}
	}

	// The SDK's plug-in object: runs the queued answers on the next frame.
	internal sealed class SdkObject : MonoBehaviour
	{
		internal readonly List<Action> queue = new List<Action>();

		void Update()
		{
			Action[] due = queue.ToArray();
			queue.Clear();
			foreach (Action a in due) a();
		}

		void OnDestroy()
		{
			FB.Dropped(this);
		}
	}
}
