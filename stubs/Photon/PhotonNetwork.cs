// Stand-in for Photon PUN classic's PhotonNetwork: one client talking to an in-process server; no address is ever contacted.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon;
using UnityEngine;

public static class PhotonNetwork
{
	enum ClientState { Disconnected, Connecting, OnMaster, Joining, Joined, Leaving, Disconnecting }

	static ClientState state;
	static bool lobby;
	static Room currentRoom;
	static PhotonPlayer master;
	static PhotonPlayer localPlayer = new PhotonPlayer();
	static PhotonHandler host;
	static readonly List<(int frame, Action action)> pending = new List<(int, Action)>();

	public static ServerSettings PhotonServerSettings = new ServerSettings();
	public static AuthenticationValues AuthValues;
	public static List<FriendInfo> Friends { get; private set; }

	public static bool connected { get { return state != ClientState.Disconnected && state != ClientState.Connecting && state != ClientState.Disconnecting; } }
	public static bool connectedAndReady { get { return state == ClientState.OnMaster || state == ClientState.Joined; } }
	public static bool insideLobby { get { return lobby; } }
	public static Room room { get { return currentRoom; } }
	public static PhotonPlayer player { get { return localPlayer; } }
	public static PhotonPlayer masterClient { get { return currentRoom != null ? master : null; } }
	public static bool isMasterClient { get { return currentRoom != null && master == localPlayer; } }

	public static PhotonPlayer[] otherPlayers
	{
		get { return currentRoom == null ? new PhotonPlayer[0] : currentRoom.players.FindAll(p => p != localPlayer).ToArray(); }
	}

	// Everyone on the server: the players in rooms plus this client while it is outside a room.
	public static int countOfPlayers
	{
		get
		{
			int count = connected && currentRoom == null ? 1 : 0;
			foreach (Room r in PhotonServerStandIn.rooms) count += r.PlayerCount;
			return count;
		}
	}

	// A request is answered on the next frame, so the round trip is one frame.
	public static int GetPing()
	{
		return (int)(EngineHost.FrameStep * 1000f);
	}

	public static RoomInfo[] GetRoomList()
	{
		return connected ? PhotonServerStandIn.rooms.ToArray() : new RoomInfo[0];
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != ClientState.Disconnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state);
			return false;
		}
		state = ClientState.Connecting;
		Later(ReachMaster);
		return true;
	}

	// On the master server: OnConnectedToMaster, then the default lobby is joined a frame later.
	static void ReachMaster()
	{
		state = ClientState.OnMaster;
		Send("OnConnectedToMaster");
		Later(() =>
		{
			if (state != ClientState.OnMaster || lobby) return;
			lobby = true;
			Send("OnJoinedLobby");
			Send("OnReceivedRoomListUpdate");
		});
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (state != ClientState.OnMaster)
		{
			Debug.LogError("JoinOrCreateRoom failed. Client is not on Master Server or not yet ready to call operations. State: " + state);
			return false;
		}
		state = ClientState.Joining;
		Later(() =>
		{
			Room r = PhotonServerStandIn.Find(roomName);
			if (r != null && r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers)
			{
				state = ClientState.OnMaster;
				Send("OnPhotonJoinRoomFailed", new object[] { new object[] { (short)32765, "Game full" } });
				return;
			}
			bool created = r == null;
			if (created) r = PhotonServerStandIn.Open(roomName, roomOptions != null ? roomOptions.MaxPlayers : 0);
			localPlayer.ID = ++r.lastActor;
			r.players.Add(localPlayer);
			currentRoom = r;
			master = localPlayer;
			lobby = false;
			state = ClientState.Joined;
			if (created) Send("OnCreatedRoom");
			Send("OnJoinedRoom");
		});
		return true;
	}

	public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
	{
		Room r = currentRoom;
		if (r == null || masterClientPlayer == null || !r.players.Contains(masterClientPlayer)) return false;
		Later(() =>
		{
			if (currentRoom != r || master == masterClientPlayer || !r.players.Contains(masterClientPlayer)) return;
			master = masterClientPlayer;
			Send("OnMasterClientSwitched", masterClientPlayer);
		});
		return true;
	}

	// Back on the master server after OnLeftRoom, and in the lobby again a frame later.
	public static bool LeaveRoom(bool becomeInactive = true)
	{
		if (state != ClientState.Joined)
		{
			Debug.LogWarning("PhotonNetwork.LeaveRoom() failed: not in a room. State: " + state);
			return false;
		}
		state = ClientState.Leaving;
		Later(() =>
		{
			ExitRoom();
			Send("OnLeftRoom");
			ReachMaster();
		});
		return true;
	}

	public static void Disconnect()
	{
		if (state == ClientState.Disconnected || state == ClientState.Disconnecting) return;
		pending.Clear();
		state = ClientState.Disconnecting;
		Later(() =>
		{
			bool wasInRoom = currentRoom != null;
			ExitRoom();
			lobby = false;
			state = ClientState.Disconnected;
			if (wasInRoom) Send("OnLeftRoom");
			Send("OnDisconnectedFromPhoton");
		});
	}

	// The friends are online (and in a room) only when they are this client's own user: no other client exists.
	public static bool FindFriends(string[] friendsToFind)
	{
		if (state != ClientState.OnMaster || friendsToFind == null)
		{
			Debug.LogError("FindFriends failed. Client is not on Master Server or not yet ready to call operations. State: " + state);
			return false;
		}
		string[] ids = (string[])friendsToFind.Clone();
		Later(() =>
		{
			string me = AuthValues != null ? AuthValues.UserId : null;
			List<FriendInfo> found = new List<FriendInfo>();
			foreach (string id in ids)
			{
				bool self = connected && me != null && id == me;
				found.Add(new FriendInfo { UserId = id, IsOnline = self, Room = self && currentRoom != null ? currentRoom.name : "" });
			}
			Friends = found;
			Send("OnUpdatedFriendList");
		});
		return true;
	}

	internal static void Lose(DisconnectCause cause)
	{
		if (state == ClientState.Disconnected) return;
		pending.Clear();
		ExitRoom();
		lobby = false;
		state = ClientState.Disconnected;
		Later(() =>
		{
			Send("OnConnectionFail", cause);
			Send("OnDisconnectedFromPhoton");
		});
	}

	static void ExitRoom()
	{
		if (currentRoom == null) return;
		currentRoom.players.Remove(localPlayer);
		if (currentRoom.PlayerCount == 0) PhotonServerStandIn.rooms.Remove(currentRoom);
		currentRoom = null;
		master = null;
		localPlayer.ID = -1;
	}

	// Sets the changes into target (a null value removes the key) and returns them as a table of their own.
	internal static Hashtable Merge(Hashtable target, Hashtable changes)
	{
		Hashtable changed = new Hashtable();
		foreach (KeyValuePair<object, object> entry in changes)
		{
			changed[entry.Key] = entry.Value;
			if (entry.Value == null) target.Remove(entry.Key);
			else target[entry.Key] = entry.Value;
		}
		return changed;
	}

	// A callback reaches every active script that has a method of that name.
	internal static void Send(string callback, params object[] args)
	{
		foreach (UnityEngine.MonoBehaviour mb in UnityEngine.Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
			if (mb) Messages.Send(mb, callback, args);
	}

	// Runs the action on the next frame (the server's answer).
	internal static void Later(Action action)
	{
		EnsureHost();
		pending.Add((Time.frameCount, action));
	}

	internal static void EnsureHost()
	{
		if (host != null) return;
		GameObject go = new GameObject("PhotonMono");
		UnityEngine.Object.DontDestroyOnLoad(go);
		host = go.AddComponent<PhotonHandler>();
	}

	// The host object delivers the answers each frame; when a new world destroys it, client and server start over.
	sealed class PhotonHandler : UnityEngine.MonoBehaviour
	{
		void Update()
		{
			while (pending.Count > 0 && pending[0].frame < Time.frameCount)
			{
				Action action = pending[0].action;
				pending.RemoveAt(0);
				action();
			}
		}

		void OnDestroy()
		{
			if (host != this) return;
			host = null;
			pending.Clear();
			PhotonServerStandIn.rooms.Clear();
			state = ClientState.Disconnected;
			lobby = false;
			currentRoom = null;
			master = null;
			localPlayer = new PhotonPlayer();
			AuthValues = null;
			Friends = null;
		}
	}
}
