/*
 * Builds the scrolling friends panel. LoadFriendsList asks the backend for the friend list and
 * stores it by id; when a PhotonManager is in the scene it waits for that presence lookup before
 * BuildFriendsList, otherwise it builds at once. Building destroys old rows, sizes the content for
 * friends plus unlocked bots, and adds rows in order: friends Photon reports online, those it
 * reports offline, friends it did not report, then bots. Setting the static refreshList makes the
 * next Update reload the list.
 */
using PlayFab.ClientModels;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FriendsContent : MonoBehaviour 
{
	public GameObject friendsPrefab;
	public GameObject loadingGameObject;

	private float firstpos = -20;
	private float swift = 60;
	private float width = 500;
	/// <summary>
	/// One row per player or bot id; Dictionary.Add throws on a repeated id, so each id can be
	/// added once per build.
	/// </summary>
	private Dictionary<string, FriendItemGUI> rows = new Dictionary<string, FriendItemGUI>();
	private Dictionary<string, PlayFab.ClientModels.FriendInfo> friends = new Dictionary<string, PlayFab.ClientModels.FriendInfo>();
	private FriendDeleteDialogGUI m_FriendDeleteDialogGUI;

	public static bool refreshList = false; // ponerlo en true para que updateforfriends reearge la lista de amigoa

	private void Start()
	{
		if (friendsPrefab == null)
		{
			Debug.LogWarning("Friends prefab not set");
		}


		//Obtenemos la referencia de FriendDeleteDialogGUI
		var EconGui = GameObject.FindObjectOfType<EconomicGUI>();
		if (EconGui == null) {
			Debug.LogWarning ("NO Economic GUI found");
			return;
		}
		// Without an EconomicGUI this stays null, and rows then get a null dialog for their delete
		// button.
		m_FriendDeleteDialogGUI = EconGui.m_FriendsGUI.friendDeleteDialogGUI;

	}

	private void Update() {
		if (refreshList) {
			// The flag is cleared before loading, so each time it is set produces one request.
			refreshList = false;
			LoadFriendsList ();				
		}
	}

	private void Clear()
	{
		foreach (string id in rows.Keys)
		{
			Destroy(rows[id].gameObject);
		}
		rows.Clear();

		// Runs after rows.Clear, so the height here is always 60*2-20 = 100.
		base.gameObject.GetComponent<RectTransform>().SetSize(new Vector2(width, swift * (rows.Count() + 2) + firstpos));
	}
	
	public void LoadFriendsList()
	{
		BackendController.GetFriendsList(GetFriendsListCallback);
	}
	
	private void GetFriendsListCallback(List<PlayFab.ClientModels.FriendInfo> friends)
	{
		this.friends.Clear();

		foreach (PlayFab.ClientModels.FriendInfo friend in friends)
		{
			// Dictionary.Add throws if the backend returns the same FriendPlayFabId twice.
			this.friends.Add(friend.FriendPlayFabId, friend);
		}

		PhotonManager instance = GameObject.FindObjectOfType<PhotonManager>();
		if (instance != null)
		{
			instance.FindFriends(BackendController.GetFriendIds(), FindFriendsCallback); 
			return;
		}

		BuildFriendsList();
	}

	private void FindFriendsCallback()
	{
		BuildFriendsList();
	}

	private void BuildFriendsList()
	{
		loadingGameObject.SetActive(false);

		Clear();

		int numFriends = friends.Values.Count;

		// A bot is unlocked when its level is at most the player's; this counting loop and the
		// adding loop below use the same test so the panel height matches the rows added.
		int level = Singleton<PlayerController>.Instance.GetLevel();

		//Add Cats
		for (int key = 0; key < Singleton<InfoController>.Instance.GameInfo.Bots.Length; key++)
		{
			if (Singleton<InfoController>.Instance.GameInfo.Bots [key].level <= level) {
				numFriends++;
			}
		}


		// e.g. 3 friends and 2 unlocked bots give 60*(5+1) = 360.
		base.gameObject.GetComponent<RectTransform>().SetSize(new Vector2(width, swift * (numFriends + 1))); //Damos el tamaño necesario en la lista de amigos del panel

		// Location labels are only filled on the MainMenu scene; elsewhere rows keep the hidden
		// labels set by Init.
		var isMainMenu = Application.loadedLevelName.Equals("MainMenu");

		foreach (var friend in PhotonManager.friendsOnline)
		{
			if (friends.ContainsKey(friend.UserId))
			{
				AddFriendItem(friends[friend.UserId], isMainMenu, true, friend.IsInRoom, friend.Room);
			}
		}
		
		foreach (var friend in PhotonManager.friendsOffline)
		{
			if (friends.ContainsKey(friend.UserId))
			{
				AddFriendItem(friends[friend.UserId], isMainMenu, false, friend.IsInRoom, friend.Room);
			}
		}
		
		// Friends Photon did not report get a row with no location.
		foreach (var friendInfo in friends.Values)
		{
			if (!rows.ContainsKey(friendInfo.FriendPlayFabId))
			{
				AddFriendItem(friendInfo, false, false, false, "");
			}
		}

		//Add Cats
		for (int key = 0; key < Singleton<InfoController>.Instance.GameInfo.Bots.Length; key++)
		{
			if (Singleton<InfoController>.Instance.GameInfo.Bots [key].level <= level) {
				AddCatItem (Singleton<InfoController>.Instance.GameInfo.Bots [key].botId, Singleton<InfoController>.Instance.GameInfo.Bots [key].botName, Singleton<InfoController>.Instance.GetPlayerSprite (Singleton<InfoController>.Instance.GameInfo.Bots [key].botId));
			}
		}
	}

	/// <summary>
	/// The display name falls back to the Facebook full name when the title name is empty; the
	/// avatar URL stays null without a profile, so Init skips loading a texture.
	/// </summary>
	private void AddFriendItem(PlayFab.ClientModels.FriendInfo friend, bool SetLocation, bool IsOnline, bool IsInRoom, string roomName)
	{
		string name = friend.TitleDisplayName;
		if (string.IsNullOrEmpty(name) && friend.FacebookInfo != null && !string.IsNullOrEmpty(friend.FacebookInfo.FullName))
		{
			name = friend.FacebookInfo.FullName;
		}

		string AvatarUrl = null;
		if (friend.Profile != null)
		{
			AvatarUrl = friend.Profile.AvatarUrl;
		}

		AddFriendItem(friend.FriendPlayFabId, AvatarUrl, name, SetLocation, IsOnline, IsInRoom, roomName);
	}
		
	private void AddFriendItem(string playerId, string avatarUrl, string friendName, bool SetLocation, bool IsOnline, bool IsInRoom, string roomName)
	{
		GameObject row = Instantiate(friendsPrefab);
		row.transform.SetParent(base.gameObject.transform, true);

		// Each row sits one step below the last: y = -count*60 - 20, so row 0 is at -20 and row 1
		// at -80.
		row.GetComponent<RectTransform> ().SetPositionOfPivot (new Vector2 (0, -rows.Count () * swift + firstpos));
		row.GetComponent<RectTransform> ().SetDefaultScale (); // para que se ajuste el tamaño del objeto
		FriendItemGUI friendItemGUI = row.GetComponent<FriendItemGUI>();
		friendItemGUI.Init(playerId, avatarUrl, friendName, m_FriendDeleteDialogGUI);
		
		if (SetLocation)
		{
			// The room name is localized before it is displayed.
			friendItemGUI.SetLocation(IsOnline, IsInRoom, Singleton<InfoController>.Instance.GetLocalizedRoomName(roomName));
		}
		
		rows.Add(playerId, friendItemGUI);
	}

	private void AddCatItem(string catId, string catName, Texture cattexture)
	{
		GameObject row = Instantiate (friendsPrefab);
		row.transform.SetParent (base.gameObject.transform, true);

		row.GetComponent<RectTransform> ().SetPositionOfPivot (new Vector2 (0, -rows.Count () * swift + firstpos));
		row.GetComponent<RectTransform> ().SetDefaultScale (); 
		FriendItemGUI friendItemGUI = row.GetComponent<FriendItemGUI> ();
		friendItemGUI.InitBot (catName, cattexture);

		rows.Add(catId, friendItemGUI);
	}
}
