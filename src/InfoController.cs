/*
 * Holds the game and economy configuration and a per-player cache of names, levels and textures,
 * exposed as a singleton. Awake loads the bundled GameInfo and EconomyInfo JSON, builds the
 * booster lookup, registers every bot as a player, picks a room group from the current language
 * and region, and loads the avatar textures and sprites. LoadFromWeb can then replace both configs
 * from the server; each coroutine sets its loaded flags on Loading and AdminGUI whether or not the
 * download succeeded. Pictures are cached by URL, so players sharing a picture URL, including the
 * bundled avatar URLs, reuse one texture.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

using UnityEngine.Networking;
using UnityEngine;
using I2.Loc;
using System;

public class InfoController : Singleton<InfoController>
{

	public GameInfo GameInfo;
	public EconomyInfo EconomyInfo;

	/// <summary>
	/// Rebuilt from GameInfo.Boosters whenever GameInfo is loaded; getBoosterByType indexes it
	/// directly, so an unknown type throws KeyNotFoundException.
	/// </summary>
	private Dictionary<BoosterType, Booster> boostersByType = new Dictionary<BoosterType, Booster>();

	/// <summary>
	/// Index into GameInfo.RoomGroups set by SelectRoomGroupByLocaleAndCountry or SetRoomGroup; it
	/// starts at 0 and keeps its value when no group matches.
	/// </summary>
	private int RoomGroup;

	/// <summary>
	/// The per-player maps are keyed by player id and filled together by RegisterPlayer; the Change
	/// methods update one map each and add the id if it is missing.
	/// </summary>
	private Dictionary<string, string> playerNames = new Dictionary<string, string>();
	private Dictionary<string, int> playerLevels = new Dictionary<string, int>();
	/// <summary>
	/// Indexed by avatar number 0 to 32 and filled once in Awake.
	/// </summary>
	private Texture2D[] avatarTextures = new Texture2D[33];
	private Sprite[] avatarSprites = new Sprite[33];
	private Dictionary<string, Texture> playerTextures = new Dictionary<string, Texture>();
	/// <summary>
	/// Maps a picture URL to its texture; seeded in Awake with the bundled avatars under their web
	/// URLs and extended by each successful download.
	/// </summary>
	private Dictionary<string, Texture> playerTexturesByURL = new Dictionary<string, Texture>();
	/// <summary>
	/// True while LoadPlayerPicture downloads for that player id; IsLoadingTexture reads it.
	/// </summary>
	private Dictionary<string, bool> loadingTextures = new Dictionary<string, bool>();


    protected InfoController() {}

    // Use this for initialization
    void Awake () {
		string gameInfoJson = readFromResouces("Info/GameInfo_v00002");
		GameInfo = Info<GameInfo>.LoadFromJson(gameInfoJson);

		// Runs on the loaded object before anything reads its boosters, bots or room groups, here
		// and again after a web load.
		GameInfo.CompleteGameInfo(GameInfo);

		string economyInfoJson = readFromResouces("Info/EconomyInfo_v00002");
		EconomyInfo = Info<EconomyInfo>.LoadFromJson(economyInfoJson);

		foreach (Booster booster in GameInfo.Boosters) {
			// Dictionary.Add throws if two boosters share a type; the map is still empty here,
			// whereas LoadGameInfo clears it first.
			boostersByType.Add(booster.type, booster);
		}

		foreach (Bot bot in GameInfo.Bots) {
			// Bots become ordinary registered players with level -1, so name, level and texture
			// lookups treat them like real players.
			RegisterPlayerResources(bot.botId, bot.botName, -1, bot.texture);
		}

		SelectRoomGroupByLocaleAndCountry ();

		// Builds a two-digit index: 7 gives Avatars/avatar07 and 12 gives Avatars/avatar12; the
		// web URL uses the same digits plus .png and maps to the same texture, so a picture URL
		// equal to a bundled avatar's needs no download.
		for (int nav = 0; nav < 33; nav++)
		{
			string path = "Avatars/avatar";
			if (nav < 10)
			{
				path += "0" + nav;
			} else
			{
				path += nav;
			}
			avatarTextures[nav] = Resources.Load<Texture2D>(path);
			avatarSprites[nav] = Resources.Load<Sprite>(path);

			string url = "https://www.bingo-content.example/luabingo/img/avatars/avatar";
			if (nav < 10)
			{
				url += "0" + nav + ".png";
			}
			else
			{
				url += nav + ".png";
			}

			playerTexturesByURL[url] = avatarTextures[nav];
		}
	}

	/// <summary>
	/// Load GameInfo and EconomyInfo from web
	/// Returns:
	/// - *NameOfLoadOrigin*
	/// </summary>
	public string LoadFromWeb()
	{
		// Both downloads run in parallel and this returns before either finishes; callers wait on
		// the loaded flags instead.
		StartCoroutine("LoadGameInfo");
		StartCoroutine("LoadEconomyInfo");

		return "LoadFromWeb";
	}

	IEnumerator LoadGameInfo()
	{
		string serverUrl = "https://www.bingo-content.example/luabingo/INFO/GameInfo_v125.json?d=true";
		// The random reload value, 0 to 999998, makes the URL differ between most requests.
		UnityWebRequest www = UnityWebRequest.Get(serverUrl + "&reload=" + UnityEngine.Random.Range(0, 999999));
		yield return www.Send();

		if (www.isNetworkError || www.isHttpError)
		{
			Debug.Log(www.error);
			// Network and HTTP errors keep the bundled config.
			yield return true;
		}
		else
		{
			GameInfo = Info<GameInfo>.LoadFromJson(www.downloadHandler.text);

			GameInfo.CompleteGameInfo(GameInfo);

			// Clearing first lets the downloaded booster list fully replace the bundled one; bots
			// are registered again on top, overwriting entries with the same id and keeping all
			// others.
			boostersByType.Clear();
			foreach (Booster booster in GameInfo.Boosters)
			{
				boostersByType.Add(booster.type, booster);
			}

			foreach (Bot bot in GameInfo.Bots)
			{
				RegisterPlayerResources(bot.botId, bot.botName, -1, bot.texture);
			}

			// Run again because the downloaded config may carry different room groups.
			SelectRoomGroupByLocaleAndCountry();
		}

		// Reached after both branches; on failure the yield above only delays this by a frame, so
		// Loading and AdminGUI are told the load finished even when the bundled config stayed in
		// use.
		Loading.gameInfoLoaded = true;
		AdminGUI.gameInfoLoaded = true;
	}

	IEnumerator LoadEconomyInfo()
	{
		string serverUrl = "https://www.bingo-content.example/luabingo/INFO/EconomyInfo_v125.json?d=true";
		UnityWebRequest www = UnityWebRequest.Get(serverUrl + "&reload=" + UnityEngine.Random.Range(0, 999999));
		yield return www.Send();

		if (www.isNetworkError || www.isHttpError)
		{
			Debug.Log(www.error);
			yield return true;
		}
		else
		{
			// The new object replaces the old one, so prices written earlier by UpdateInappDeal or
			// UpdateOnetimeDeal are not carried over.
			EconomyInfo = Info<EconomyInfo>.LoadFromJson(www.downloadHandler.text);
		}

		Loading.economyInfoLoaded = true;
		AdminGUI.economyInfoLoaded = true;
	}

	private string readFromResouces(string file_path)
	{
		// The asset must exist as a TextAsset; otherwise the as cast gives null and reading text
		// throws.
		return (Resources.Load(file_path) as TextAsset).text;
	}

	/// <summary>
	/// Public and private rooms use separate arrays, GameInfo.Rooms and GameInfo.PrivateRooms, and
	/// the image is loaded from Resources on every call.
	/// </summary>
	public Texture getRoomTexture(int room, bool isPublic)
	{
		if (isPublic)
		{
			return Resources.Load<Texture>(GameInfo.Rooms[room].imagePath);
		} else
		{
			return Resources.Load<Texture>(GameInfo.PrivateRooms[room].imagePath);
		}
	}

	public Sprite getRoomSprite(int room, bool isPublic)
	{
		if (isPublic)
		{
			return Resources.Load<Sprite>(GameInfo.Rooms[room].imagePath);
		}
		else
		{
			return Resources.Load<Sprite>(GameInfo.PrivateRooms[room].imagePath);
		}
	}

	public Texture getColletionableTexture(int room, int item)
	{
		return Resources.Load<Texture>(GameInfo.Rooms[room].collection[item].path);
	}

	public Booster getBoosterByType(BoosterType type)
	{
		return boostersByType[type];
	}

	public Texture getBotTexture(int bot)
	{
		return Resources.Load<Texture>(GameInfo.Bots[bot].texture);
	}
	
	public Texture2D getAvatarTexture(int avatar)
	{
		return avatarTextures[avatar];
	}

	public Sprite getAvatarSprite(int avatar)
    {
		return avatarSprites[avatar];
    }


	public bool isPlayerRegistered(string playerId)
	{
		return playerNames.ContainsKey(playerId);
	}

	public void RegisterPlayer(string playerId, string playerName, int playerLevel, int avatar)
	{
		// Resolves the avatar number to its bundled texture, then stores it like any other
		// texture.
		RegisterPlayer(playerId, playerName, playerLevel, Singleton<InfoController>.Instance.getAvatarTexture(avatar));
	}

	public void RegisterPlayer(string playerId, string playerName, int playerLevel, Texture texture)
	{
		playerNames[playerId] = playerName;
		playerTextures[playerId] = texture;
		playerLevels[playerId] = playerLevel;
	}

	public void ChangePlayerName(string playerId, string playerName)
    {
		playerNames[playerId] = playerName;
	}

	public void ChangePlayerLevel(string playerId, int playerLevel)
	{
		playerLevels[playerId] = playerLevel;
	}

	public void ChangePlayerAvatar(string playerId, int avatar, string fbPicture)
	{
		// A zero avatar with a cached picture URL uses that picture; anything else, including a
		// zero avatar whose picture is not cached yet, falls back to the numbered avatar texture,
		// and no download is started here.
		if (avatar == 0 && !string.IsNullOrEmpty(fbPicture) && playerTexturesByURL.ContainsKey(fbPicture))
		{
			playerTextures[playerId] = playerTexturesByURL[fbPicture];
		} else
		{
			playerTextures[playerId] = Singleton<InfoController>.Instance.getAvatarTexture(avatar);
		}
	}

	public void RegisterPlayerResources(string playerId, string playerName, int playerLevel, string texture)
	{
		RegisterPlayer(playerId, playerName, playerLevel, Resources.Load<Texture2D>(texture));
	}


	public void SetPlayerTextureByURL(string url, RawImage image)
	{
		// Empty URLs leave the image unchanged; cached URLs are applied at once, others after a
		// download that also caches the texture.
		if (string.IsNullOrEmpty(url)) {
			return;
		}

		if (playerTexturesByURL.ContainsKey(url))
		{
			image.texture = playerTexturesByURL[url];
		} else
        {
			StartCoroutine(LoadAndSetPlayerTexture(url, image));
		}
	}

	IEnumerator LoadAndSetPlayerTexture(string url, RawImage image)
    {
		UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			Debug.Log(www.error);
		}
		else
		{
			Texture texture = ((DownloadHandlerTexture)www.downloadHandler).texture;
			if (texture != null)
			{
				playerTexturesByURL[url] = texture;

				// The image can be destroyed while the download runs; Unity's null check then
				// returns false and only the cache is updated.
				if (image != null)
				{
					image.texture = texture;
				}
			}
		}
		www.Dispose();
	}

	public void RegisterPlayerURL(string playerId, string playerName, int playerLevel, int avatar, string url)
    {
		// Avatar 0 means the player uses the picture at url; an uncached url registers avatar 0's
		// texture as a placeholder, and LoadPlayerPicture swaps in the download when it finishes.
		if (avatar == 0)
        {
			if (playerTexturesByURL.ContainsKey(url))
			{
				RegisterPlayer(playerId, playerName, playerLevel, playerTexturesByURL[url]);
			}
			else
			{
				RegisterPlayer(playerId, playerName, playerLevel, avatar);
				StartCoroutine(LoadPlayerPicture(playerId, playerName, playerLevel, url));
			}
        }
        else
        {
			RegisterPlayer(playerId, playerName, playerLevel, avatar);
		}
    }

	IEnumerator LoadPlayerPicture(string playerId, string playerName, int playerLevel, string url)
	{
		// Set before the request so IsLoadingTexture reports true for the whole download; it is
		// cleared on success and failure alike.
		loadingTextures[playerId] = true;
		UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
		yield return www.SendWebRequest();

		if (www.isNetworkError || www.isHttpError)
		{
			Debug.Log(www.error);
		}
		else
		{
			Texture texture = ((DownloadHandlerTexture)www.downloadHandler).texture;
			if (texture != null)
			{
				playerTexturesByURL[url] = texture;
				playerTextures[playerId] = texture;
			}
		}
		loadingTextures[playerId] = false;
		www.Dispose();
	}

	public string GetPlayerName(string playerId)
	{
		// Unknown or null ids fall back to the id itself here, to level -1 and to no texture in
		// the lookups below.
		return playerId != null && playerNames.ContainsKey(playerId) ? playerNames[playerId] : playerId;
	}

	public int GetPlayerLevel(string playerId)
	{
		return playerId != null && playerLevels.ContainsKey(playerId) ? playerLevels[playerId] : -1;
	}

	public Texture GetPlayerSprite(string playerId)
	{
		return playerId != null && playerTextures.ContainsKey(playerId) ? playerTextures[playerId] : null;
	}


	public bool IsLoadingTexture(string playerId)
    {
		return loadingTextures.ContainsKey(playerId) && loadingTextures[playerId];
    }


	public void PutPlayerTexture(string playerId, RawImage image)
	{
		Texture texture = GetPlayerSprite(playerId);
		// Without a registered texture the image is left as it was, neither changed nor activated.
		if (texture != null)
		{
			PutPlayerTexture(playerId, image, texture);
		}
	}

	public void PutPlayerTexture(string playerId, RawImage image, Texture playerTexture)
	{
		image.texture = playerTexture;

		// Show
		image.gameObject.SetActive(true);
	}


	public void UpdateInappDeal(string productId, string price)
	{
		// Updates the first deal with this product id, searching coin, ticket, then time deals,
		// and stops there; an unmatched id changes nothing.
		foreach (Deal d in this.EconomyInfo.coinDeals)
		{
			if (d.productid.Equals(productId))
			{
				d.price = price;
				return;
			}
		}
		foreach (Deal d in this.EconomyInfo.ticketDeals)
		{
			if (d.productid.Equals(productId))
			{
				d.price = price;
				return;
			}
		}
		foreach (TimeDeal d in this.EconomyInfo.TimeDeals)
		{
			if (d.productid.Equals(productId))
			{
				d.price = price;
				return;
			}
		}
	}

	public void UpdateOnetimeDeal(string productId, string price)
	{
		// Same search for the one-time price, over coin and ticket deals only.
		foreach (Deal d in this.EconomyInfo.coinDeals)
		{
			if (d.productid.Equals(productId))
			{
				d.onetimeprice = price;
				return;
			}
		}
		foreach (Deal d in this.EconomyInfo.ticketDeals)
		{
			if (d.productid.Equals(productId))
			{
				d.onetimeprice = price;
				return;
			}
		}
	}

	public string GetFacebookFromDealId(string productId, bool oneTime)
	{
		// oneTime matters only for ticket deals, which pick onetimefacebook over facebook; no
		// match gives an empty string.
		for (int i = 0; i < this.EconomyInfo.coinDeals.Length; i++)
        {
			if (this.EconomyInfo.coinDeals[i].productid.Equals(productId))
			{
				return "https://www.bingo-content.example/luabingo/opengraph/" + this.EconomyInfo.coinDeals[i].facebook;
			}
		}
		for (int i = 0; i < this.EconomyInfo.ticketDeals.Length; i++)
        {
			if (this.EconomyInfo.ticketDeals[i].productid.Equals(productId))
			{
                if (!oneTime)
                {
					return "https://www.bingo-content.example/luabingo/opengraph/" + this.EconomyInfo.ticketDeals[i].facebook;
				}
                else
                {
					return "https://www.bingo-content.example/luabingo/opengraph/" + this.EconomyInfo.ticketDeals[i].onetimefacebook;
				}
			}
		}
		for (int i = 0; i < this.EconomyInfo.TimeDeals.Length; i++)
		{
			if (this.EconomyInfo.TimeDeals[i].productid.Equals(productId))
			{
				return "https://www.bingo-content.example/luabingo/opengraph/" + this.EconomyInfo.TimeDeals[i].facebook;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Get a room group based on locale and country to set the spection of available rooms
	/// </summary>
	public void SelectRoomGroupByLocaleAndCountry()
	{
		if (this.GameInfo.RoomGroups == null) {
			return;
		}

		// default to english
		string locale = "en";
		string country = "";

		// If reading the codes throws, locale keeps en or whatever was read before the failure,
		// and country stays empty.
		try
		{
			locale = LocalizationManager.CurrentLanguageCode;
			country = LocalizationManager.CurrentRegionCode;
		} catch (Exception e)
		{
			Debug.Log("[Loading 2] Error: " + e.Message);
		}

		Debug.Log("[Room Groups] locale:" + locale + " country:" + country);

		// The first group whose locales contain the language code or equal * and whose countries
		// contain the region or equal * wins, so more specific groups must come before wildcard
		// ones; for locale es and country MX, a group with locales es and countries * matches.
		for (int n = 0; n < this.GameInfo.RoomGroups.Length; n++)
		{
			RoomGroup rg = this.GameInfo.RoomGroups[n];
			if (rg.locales.Contains(locale) || rg.locales.Equals("*"))
			{
				if (rg.countries.Contains(country) || rg.countries.Equals("*"))
				{
					this.RoomGroup = n;
					Debug.Log("[Room Group] Selected Room Group: " + RoomGroup);
					break;
				}
			}
		}
	}

	public RoomGroup GetRoomGroup()
	{
		// Expects RoomGroups to be non-null and the stored index to be in range.
		return this.GameInfo.RoomGroups[this.RoomGroup];
	}

	public void SetRoomGroup(int group)
    {
		this.RoomGroup = group;
    }

	public string GetLocalizedRoomName(string roomId)
	{
		string result = roomId;
		// Public rooms match the name exactly and use their index in the term, so the third room
		// gives roomname.2; private rooms match by prefix, so any id starting with a private
		// room's name gets roomname.private plus that index, and unmatched ids are returned
		// unchanged.
		for (int i = 0; i < Singleton<InfoController>.Instance.GameInfo.Rooms.Length; i++)
		{
			if (Singleton<InfoController>.Instance.GameInfo.Rooms[i].roomName.Equals(roomId))
			{
				return LocalizationManager.GetTermTranslation("roomname." + i);
			}
		}
		if (Singleton<InfoController>.Instance.GameInfo.PrivateRooms != null)
		{
			for (int i = 0; i < Singleton<InfoController>.Instance.GameInfo.PrivateRooms.Length; i++)
			{
				if (roomId.StartsWith(Singleton<InfoController>.Instance.GameInfo.PrivateRooms[i].roomName))
				{
					return LocalizationManager.GetTermTranslation("roomname.private." + i);
				}
			}
		}
		return result;
	}

    public int GetLevelReward(int level)
    {
        // Levels past the table reuse the last entry: with 50 levels, level 60 reads Levels[49].
        if (level < Singleton<InfoController>.Instance.GameInfo.Levels.Length)
        {
			return this.GameInfo.Levels[level].ticketsReward;
		} else
        {
			return this.GameInfo.Levels[this.GameInfo.Levels.Length - 1].ticketsReward;
		}
    }

    public string GetLevelImageWeb(int level)
    {
        if (level < Singleton<InfoController>.Instance.GameInfo.Levels.Length)
        {
			return this.GameInfo.Levels[level].imageWeb;
		} else
        {
			return this.GameInfo.Levels[this.GameInfo.Levels.Length - 1].imageWeb;
		}
    }

	public int GetLeaderboardReward(int position)
    {
		if (EconomyInfo.LeaderboardRewards == null || EconomyInfo.LeaderboardRewards.Length == 0)
        {
			return 0;
		}

		int lastPosition = EconomyInfo.LeaderboardRewards[EconomyInfo.LeaderboardRewards.Length - 1].position;
		if (position < 1 || position > lastPosition)
        {
			return 0;
		}

		// Starts from the first reward and takes each entry until one lies past position, so
		// entries must be in ascending position order; with positions 1, 2 and 4 paying 100, 50
		// and 20, position 3 pays 50, position 4 pays 20, and positions 0 or 5 pay 0.
		int lastReward = EconomyInfo.LeaderboardRewards[0].tickets;
		foreach (LeaderboardReward lr in EconomyInfo.LeaderboardRewards)
        {
			if (lr.position > position)
            {
				break;
            }

			lastReward = lr.tickets;
        }

		return lastReward;
	}

	public RoomProperties GetRoomProperties(int nroom, bool isPublic)
    {
		if (isPublic)
        {
			return GameInfo.Rooms[nroom];
        }
        else
        {
			return GameInfo.PrivateRooms[nroom];
        }
    }
}
