// Stand-in for the PlayFab SDK's response delivery: a kept-alive object whose Update hands each
// answer to its callback on the frame after the call, never during the call itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PlayFab
{
	internal class PlayFabCallbacks : MonoBehaviour
	{
		static PlayFabCallbacks host;
		readonly List<(int frame, Action deliver)> pending = new List<(int, Action)>();

		internal static void Post(Action deliver)
		{
			if (host == null)
			{
				GameObject go = new GameObject("PlayFabCallbacks");
				DontDestroyOnLoad(go);
				host = go.AddComponent<PlayFabCallbacks>();
			}
			host.pending.Add((Time.frameCount, deliver));
		}

		internal static void DropPending()
		{
			if (host != null)
				host.pending.Clear();
		}

		void Update()
		{
			List<(int frame, Action deliver)> due = pending.FindAll(p => p.frame < Time.frameCount);
			pending.RemoveAll(p => p.frame < Time.frameCount);
			foreach ((int frame, Action deliver) p in due)
			{
				try
				{
					p.deliver();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}
	}
}
