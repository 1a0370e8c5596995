/*
 * Unity-serializable record holding a notification type, its text, and two integer values.
 */
using System;
using UnityEngine;

[Serializable]
public class Notification
{

	[SerializeField]
	public NotificationType notificationType;

	[SerializeField]
	public string text;

	[SerializeField]
	public int num;

	[SerializeField]
	public int num2;
}
