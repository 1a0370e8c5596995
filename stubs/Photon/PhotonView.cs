// Stand-in for Photon PUN classic's PhotonView and Photon.MonoBehaviour (the Photon library is not available here).
using System.Reflection;
using UnityEngine;

public class PhotonView : UnityEngine.MonoBehaviour
{
	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	// An RPC for everyone (or the master, when that is this client) runs here; the room's remote players (test hook) only note it.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!InRoom(methodName)) return;
		foreach (PhotonPlayer other in PhotonNetwork.otherPlayers)
			if (target != PhotonTargets.MasterClient || other == PhotonNetwork.masterClient) Note(other, methodName, parameters);
		switch (target)
		{
			case PhotonTargets.Others:
				return;
			case PhotonTargets.MasterClient:
				if (!PhotonNetwork.isMasterClient) return;
				break;
			case PhotonTargets.AllViaServer:
				PhotonNetwork.Later(() => Execute(methodName, parameters));
				return;
		}
		Execute(methodName, parameters);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (!InRoom(methodName)) return;
		if (targetPlayer == PhotonNetwork.player) Execute(methodName, parameters);
		else if (PhotonNetwork.room.players.Contains(targetPlayer)) Note(targetPlayer, methodName, parameters);
	}

	static void Note(PhotonPlayer remote, string methodName, object[] parameters)
	{
		remote.received.Add(methodName + " " + string.Join(" ", parameters ?? new object[0]));
	}

	static bool InRoom(string methodName)
	{
		if (PhotonNetwork.room != null) return true;
		Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" is dropped.");
		return false;
	}

	// Calls the [PunRPC] method of that name on every script of this object, private ones included.
	internal void Execute(string methodName, object[] parameters)
	{
		if (this == null) return;
		parameters = parameters ?? new object[0];
		bool found = false;
		foreach (UnityEngine.MonoBehaviour mb in GetComponents<UnityEngine.MonoBehaviour>())
		{
			MethodInfo method = Messages.Find(mb.GetType(), methodName, parameters.Length);
			if (method == null || !method.IsDefined(typeof(PunRPC), false)) continue;
			found = true;
			Messages.Send(mb, methodName, parameters);
		}
		if (!found) Debug.LogError("PhotonView on " + name + " has no method \"" + methodName + "\" marked with [PunRPC] taking " + parameters.Length + " argument(s).");
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return PhotonView.Get(this); } }
	}
}
