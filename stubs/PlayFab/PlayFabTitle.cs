// Stand-in for the PlayFab title (the server side): accounts, user data, names, statistics and friends,
// kept in memory and mirrored to a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
	public static class PlayFabTitle
	{
		internal class Account
		{
			public string PlayFabId, CustomId, FacebookToken, DisplayName, AvatarUrl;
			public Dictionary<string, UserDataRecord> Data = new Dictionary<string, UserDataRecord>();
			public Dictionary<string, int> Stats = new Dictionary<string, int>();
			public List<string> Friends = new List<string>();
		}

		// A refused call: the API turns it into the PlayFabError its error callback gets.
		internal class Refused : Exception
		{
			public readonly PlayFabErrorCode Code;
			public Refused(PlayFabErrorCode code, string message) : base(message) { Code = code; }
		}

		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
		static List<Account> accounts;
		static string loadedFrom;
		static Account current;
		static readonly Dictionary<string, PlayFabErrorCode> refusedLogins = new Dictionary<string, PlayFabErrorCode>();

		/// <summary>Test hook: until Reset, the login with that custom id is refused with that code
		/// (AccountBanned: a banned account).</summary>
		public static void RefuseLogin(string customId, PlayFabErrorCode code)
		{
			refusedLogins[customId] = code;
		}

		/// <summary>Test hook: forgets the title and the session, as a new start of the program does; the next
		/// call reloads the title from the file under the current persistentDataPath (none there: an empty title).</summary>
		public static void Reset()
		{
			accounts = null;
			loadedFrom = null;
			current = null;
			refusedLogins.Clear();
			PlayFabCallbacks.DropPending();
		}

		static string FilePath(string dir) => Path.Combine(dir, "playfab-title.json");

		// Loads the title when none is loaded or the data folder changed (a new world starts logged out).
		static List<Account> Accounts
		{
			get
			{
				string dir = UnityEngine.Application.persistentDataPath ?? "";
				if (accounts == null || dir != loadedFrom)
				{
					loadedFrom = dir;
					current = null;
					accounts = dir != "" && File.Exists(FilePath(dir))
						? JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(FilePath(dir)), json)
						: new List<Account>();
				}
				return accounts;
			}
		}

		static void Save()
		{
			if (loadedFrom == "")
				return;
			Directory.CreateDirectory(loadedFrom);
			File.WriteAllText(FilePath(loadedFrom), JsonSerializer.Serialize(accounts, json));
		}

		internal static Account Current
		{
			get
			{
				_ = Accounts;
				if (current == null)
					throw new Refused(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method");
				return current;
			}
		}

		static Account Find(string playFabId)
		{
			Account a = Accounts.FirstOrDefault(x => x.PlayFabId == playFabId);
			if (a == null)
				throw new Refused(PlayFabErrorCode.AccountNotFound, "User not found");
			return a;
		}

		static void Require(bool ok, string what)
		{
			if (!ok)
				throw new Refused(PlayFabErrorCode.InvalidParams, "Invalid input parameters: " + what);
		}

		// Logs in the account that key picks out; a new key makes a new account when create allows it.
		internal static LoginResult Login(Func<Account, string> keyOf, Action<Account> setKey, string key, bool? create)
		{
			Require(!string.IsNullOrEmpty(key), "missing login id");
			Account a = Accounts.FirstOrDefault(x => keyOf(x) == key);
			bool created = a == null;
			if (created)
			{
				if (create != true)
					throw new Refused(PlayFabErrorCode.AccountNotFound, "User not found");
				a = new Account { PlayFabId = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() };
				setKey(a);
				accounts.Add(a);
				Save();
			}
			current = a;
			return new LoginResult { PlayFabId = a.PlayFabId, NewlyCreated = created };
		}

		internal static LoginResult LoginWithCustomId(string id, bool? create)
		{
			if (id != null && refusedLogins.TryGetValue(id, out PlayFabErrorCode code))
				throw new Refused(code, "Login refused: " + code);
			return Login(a => a.CustomId, a => a.CustomId = id, id, create);
		}

		internal static LoginResult LoginWithFacebook(string token, bool? create) =>
			Login(a => a.FacebookToken, a => a.FacebookToken = token, token, create);

		internal static void LinkFacebook(string token, bool force)
		{
			Account me = Current;
			Require(!string.IsNullOrEmpty(token), "missing access token");
			Account holder = accounts.FirstOrDefault(x => x.FacebookToken == token);
			if (holder != null && holder != me)
			{
				if (!force)
					throw new Refused(PlayFabErrorCode.LinkedAccountAlreadyClaimed, "That Facebook account is linked to another player");
				holder.FacebookToken = null;
			}
			me.FacebookToken = token;
			Save();
		}

		internal static Dictionary<string, UserDataRecord> GetData(string playFabId, List<string> keys)
		{
			Account a = string.IsNullOrEmpty(playFabId) ? Current : Find(playFabId);
			return a.Data.Where(kv => keys == null || keys.Contains(kv.Key))
				.ToDictionary(kv => kv.Key, kv => new UserDataRecord { Value = kv.Value.Value, LastUpdated = kv.Value.LastUpdated });
		}

		// A null value removes the key.
		internal static void UpdateData(Dictionary<string, string> data)
		{
			Account me = Current;
			foreach (KeyValuePair<string, string> kv in data ?? new Dictionary<string, string>())
			{
				if (kv.Value == null)
					me.Data.Remove(kv.Key);
				else
					me.Data[kv.Key] = new UserDataRecord { Value = kv.Value, LastUpdated = DateTime.UtcNow };
			}
			Save();
		}

		internal static string SetDisplayName(string name)
		{
			Account me = Current;
			Require(!string.IsNullOrEmpty(name), "missing display name");
			if (accounts.Any(x => x != me && string.Equals(x.DisplayName, name, StringComparison.OrdinalIgnoreCase)))
				throw new Refused(PlayFabErrorCode.NameNotAvailable, "Name not available");
			me.DisplayName = name;
			Save();
			return name;
		}

		internal static void SetAvatarUrl(string url)
		{
			Account me = Current;
			Require(!string.IsNullOrEmpty(url), "missing image url");
			me.AvatarUrl = url;
			Save();
		}

		internal static void UpdateStatistics(List<StatisticUpdate> updates)
		{
			Account me = Current;
			Require(updates != null && updates.All(u => !string.IsNullOrEmpty(u.StatisticName)), "statistic name");
			foreach (StatisticUpdate u in updates)
				me.Stats[u.StatisticName] = u.Value;
			Save();
		}

		static PlayerProfileModel Profile(Account a, PlayerProfileViewConstraints show) => new PlayerProfileModel
		{
			PlayerId = a.PlayFabId,
			DisplayName = show != null && show.ShowDisplayName ? a.DisplayName : null,
			AvatarUrl = show != null && show.ShowAvatarUrl ? a.AvatarUrl : null
		};

		static IEnumerable<Account> MeAndFriends()
		{
			Account me = Current;
			return new[] { me }.Concat(me.Friends.Select(id => accounts.FirstOrDefault(x => x.PlayFabId == id)).Where(x => x != null));
		}

		// The accounts of pool that hold the statistic (and the player with 0 when withMe), highest first, then
		// maxCount rows from the top or, aroundMe, centred on the player as far as the ends allow.
		internal static List<PlayerLeaderboardEntry> Leaderboard(string stat, bool friendsOnly, int? maxCount, PlayerProfileViewConstraints show, bool aroundMe)
		{
			Require(!string.IsNullOrEmpty(stat), "statistic name");
			Account me = Current;
			IEnumerable<Account> pool = friendsOnly ? MeAndFriends() : accounts;
			List<Account> rows = pool.Where(a => a.Stats.ContainsKey(stat) || (aroundMe && a == me))
				.OrderByDescending(a => a.Stats.TryGetValue(stat, out int v) ? v : 0).ToList();
			int count = Math.Max(1, maxCount ?? 100);
			int start = 0;
			if (aroundMe)
				start = Math.Max(0, Math.Min(rows.IndexOf(me) - (count - 1) / 2, rows.Count - count));
			List<PlayerLeaderboardEntry> board = new List<PlayerLeaderboardEntry>();
			for (int i = start; i < rows.Count && i < start + count; i++)
			{
				board.Add(new PlayerLeaderboardEntry
				{
					PlayFabId = rows[i].PlayFabId,
					DisplayName = rows[i].DisplayName,
					Position = i,
					StatValue = rows[i].Stats.TryGetValue(stat, out int v) ? v : 0,
					Profile = Profile(rows[i], show)
				});
			}
			return board;
		}

		internal static List<FriendInfo> Friends(PlayerProfileViewConstraints show) =>
			MeAndFriends().Skip(1).Select(a => new FriendInfo { FriendPlayFabId = a.PlayFabId, TitleDisplayName = a.DisplayName, Profile = Profile(a, show) }).ToList();

		internal static void AddFriend(string playFabId)
		{
			Account me = Current;
			Require(!string.IsNullOrEmpty(playFabId), "missing friend id");
			Require(playFabId != me.PlayFabId, "a player cannot befriend themselves");
			Find(playFabId);
			if (me.Friends.Contains(playFabId))
				throw new Refused(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
			me.Friends.Add(playFabId);
			Save();
		}

		internal static void RemoveFriend(string playFabId)
		{
			Current.Friends.Remove(playFabId);
			Save();
		}

		// Calls that leave no trace (push registration, events): logged in and well formed is all they need.
		internal static void Accept(bool wellFormed, string what)
		{
			_ = Current;
			Require(wellFormed, what);
		}

		// Reports are checked for a real reportee and otherwise only accepted.
		internal static void Report(string reporteeId)
		{
			_ = Current;
			Find(reporteeId);
		}
	}
}
