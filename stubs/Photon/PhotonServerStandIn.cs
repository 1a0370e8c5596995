// Stand-in for the Photon server: the rooms of the in-process server, and the tests' hooks to fill a room or drop the connection.
using System.Collections.Generic;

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
