// Stand-in for the Photon server: the rooms of the in-process server, and the tests' hooks to fill a room, drop the connection
// or play another client's player in this client's room.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class PhotonServerStandIn
{
	internal static readonly List<Room> rooms = new List<Room>();

	// Opens (or refills) a room held by players of other, absent clients; playerCount == maxPlayers makes the next join to it fail as full.
	public static void AddRoom(string name, int playerCount, int maxPlayers)
	{
		PhotonNetwork.EnsureHost();
		Room room = Find(name) ?? Open(name, maxPlayers);
		room.MaxPlayers = maxPlayers;
		room.absentPlayers = playerCount;
		if (room.lastActor < playerCount) room.lastActor = playerCount;
		if (PhotonNetwork.insideLobby) PhotonNetwork.Later(() => PhotonNetwork.Send("OnReceivedRoomListUpdate"));
	}

	// The connection is lost: OnConnectionFail(cause) and OnDisconnectedFromPhoton follow on the next frame.
	public static void DropConnection(DisconnectCause cause)
	{
		PhotonNetwork.Lose(cause);
	}

	// A player of another client enters this client's room with the properties its game sets (id "pi", name "pn", avatar "pa",
	// level "ple"); OnPhotonPlayerConnected follows on the next frame.
	public static PhotonPlayer AddRemotePlayer(string playerId, string playerName, int avatar, int level)
	{
		Room room = PhotonNetwork.room;
		if (room == null) throw new InvalidOperationException("this client is in no room");
		PhotonPlayer player = new PhotonPlayer { ID = ++room.lastActor };
		player.CustomProperties["pi"] = playerId;
		player.CustomProperties["pn"] = playerName;
		player.CustomProperties["pa"] = avatar;
		player.CustomProperties["ple"] = level;
		room.players.Add(player);
		PhotonNetwork.Later(() => { if (PhotonNetwork.room == room) PhotonNetwork.Send("OnPhotonPlayerConnected", player); });
		return player;
	}

	// That remote player's client calls an RPC that reaches this client on the next frame: its own id first, as the game's RPCs
	// carry it, then arg (unless null) converted to the method's second parameter.
	public static void RemoteRPC(string playerId, string methodName, string arg)
	{
		PhotonPlayer sender = Remote(playerId);
		Room room = PhotonNetwork.room;
		PhotonNetwork.Later(() =>
		{
			if (PhotonNetwork.room != room || !room.players.Contains(sender)) return;
			foreach (PhotonView view in UnityEngine.Object.FindObjectsOfType<PhotonView>())
			{
				object[] args = { playerId };
				foreach (UnityEngine.MonoBehaviour mb in view.GetComponents<UnityEngine.MonoBehaviour>())
				{
					MethodInfo m = arg == null ? null : Messages.Find(mb.GetType(), methodName, 2);
					if (m != null) args = new object[] { playerId, Convert.ChangeType(arg, m.GetParameters()[1].ParameterType) };
				}
				view.Execute(methodName, args);
			}
		});
	}

	// The RPCs that reached that remote player's client, each as "Method arg1 arg2".
	public static List<string> Received(string playerId)
	{
		return Remote(playerId).received;
	}

	static PhotonPlayer Remote(string playerId)
	{
		PhotonPlayer p = Array.Find(PhotonNetwork.otherPlayers, o => playerId.Equals(o.CustomProperties["pi"]));
		if (p == null) throw new ArgumentException("no remote player " + playerId + " in this client's room");
		return p;
	}

	internal static Room Find(string name)
	{
		return rooms.Find(r => r.name == name);
	}

	internal static Room Open(string name, int maxPlayers)
	{
		Room room = new Room(name, maxPlayers);
		rooms.Add(room);
		return room;
	}
}
