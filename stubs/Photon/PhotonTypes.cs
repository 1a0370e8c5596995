// Stand-in for Photon PUN classic's plain types: players, rooms, options, settings and enums (the Photon library is not available here).
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, AllViaServer }

public enum DisconnectCause { DisconnectByServerTimeout, DisconnectByClientTimeout }

public enum CloudRegionCode { eu, us }

public enum CustomAuthenticationType : byte { Custom = 0, None = byte.MaxValue }

public class AuthenticationValues
{
	public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
	public string UserId;
}

// The connection settings asset; here the values are only kept, no address is ever contacted.
public class ServerSettings
{
	public enum HostingOption { NotSet, PhotonCloud, SelfHosted, BestRegion }

	public HostingOption HostType = HostingOption.NotSet;
	public CloudRegionCode PreferredRegion;
	public string AppID = "";
	public string ServerAddress = "";
	public int ServerPort;

	public void UseCloudBestRegion(string cloudAppid)
	{
		HostType = HostingOption.BestRegion;
		AppID = cloudAppid;
	}
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	public byte MaxPlayers;
}

public class PhotonPlayer
{
	readonly Hashtable properties = new Hashtable();
	internal readonly List<string> received = new List<string>();	// a remote player's RPCs (PhotonServerStandIn's test hook)

	public int ID { get; internal set; } = -1;
	public Hashtable CustomProperties { get { return properties; } }
	public Hashtable customProperties { get { return properties; } }

	// Merges the values in (a null value removes the key); the room hears of it on the next frame.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Hashtable changed = PhotonNetwork.Merge(properties, propertiesToSet);
		Room room = PhotonNetwork.room;
		if (room == null || !room.players.Contains(this)) return;
		PhotonNetwork.Later(() =>
		{
			if (PhotonNetwork.room == room) PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { new object[] { this, changed } });
		});
	}
}

// A room as the lobby lists it.
public class RoomInfo
{
	protected readonly Hashtable properties = new Hashtable();
	protected int maxPlayers;
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();	// this client's player, once joined
	internal int absentPlayers;													// players of other clients (only counted here)

	internal RoomInfo(string roomName, int max)
	{
		name = roomName;
		maxPlayers = max;
	}

	public string name { get; private set; }
	public int PlayerCount { get { return absentPlayers + players.Count; } }
	public int playerCount { get { return PlayerCount; } }
	public int MaxPlayers { get { return maxPlayers; } }
	public Hashtable CustomProperties { get { return properties; } }
}

// A room of the in-process server; the client holds the same object while it is inside.
public class Room : RoomInfo
{
	internal int lastActor;

	internal Room(string roomName, int max) : base(roomName, max) { }

	public new int MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }

	// Merges the values in (a null value removes the key); OnPhotonCustomRoomPropertiesChanged follows on the next frame.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		if (propertiesToSet == null) return;
		Hashtable changed = PhotonNetwork.Merge(properties, propertiesToSet);
		PhotonNetwork.Later(() =>
		{
			if (PhotonNetwork.room == this) PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed);
		});
	}
}

namespace Photon
{
	// Photon's friend entry (kept out of the global namespace so it does not meet PlayFab's FriendInfo).
	public class FriendInfo
	{
		public string UserId { get; internal set; }
		public string Name { get { return UserId; } }
		public bool IsOnline { get; internal set; }
		public string Room { get; internal set; }
		public bool IsInRoom { get { return IsOnline && !string.IsNullOrEmpty(Room); } }
	}
}
