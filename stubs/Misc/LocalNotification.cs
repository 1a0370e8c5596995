// Stand-in for the LocalNotification plug-in (device notifications): they are kept in memory and logged.
using System.Collections.Generic;
using UnityEngine;

public static class LocalNotification
{
	public class Scheduled
	{
		public int Id;
		public long DelayMs;
		public long RepeatMs;
		public string Title;
		public string Message;
	}

	// Scheduled notifications by id; a new one with the same id replaces the old one, as on the device.
	public static readonly Dictionary<int, Scheduled> Pending = new Dictionary<int, Scheduled>();

	public static void SendNotification(int id, long delayMs, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel)
	{
		Schedule(id, delayMs, 0, title, message);
	}

	public static void SendRepeatingNotification(int id, long delayMs, long timeoutMs, string title, string message, Color32 bgColor, bool sound, bool vibrate, bool lights, string bigIcon, string soundName, string channel)
	{
		Schedule(id, delayMs, timeoutMs, title, message);
	}

	static void Schedule(int id, long delayMs, long repeatMs, string title, string message)
	{
		Pending[id] = new Scheduled { Id = id, DelayMs = delayMs, RepeatMs = repeatMs, Title = title, Message = message };
		Debug.Log("LocalNotification " + id + " in " + delayMs + " ms" + (repeatMs > 0 ? ", every " + repeatMs + " ms" : "") + ": " + title + " - " + message);
	}
}
