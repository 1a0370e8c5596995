using System.Collections.Generic;

/// <summary>
/// Queue of the notifications the room screen shows one by one after a game.
/// </summary>
public class NotificationsController : Singleton<NotificationsController>
{
	private Queue<Notification> notifications = new Queue<Notification>();

	protected NotificationsController()
	{
	}

	/// <summary>
	/// Queues the new level, then each bot and each room unlocked at exactly that level, by index.
	/// </summary>
	public void NotifiqueNewLevel(int level)
	{
		Enqueue(NotificationType.NewLevel, level, 0);

		Bot[] bots = InfoController.Instance.GameInfo.Bots;
		for (int i = 0; i < bots.Length; i++)
		{
			if (bots[i].level == level)
			{
				Enqueue(NotificationType.UnlockedFriend, i, 0);
			}
		}

		RoomProperties[] rooms = InfoController.Instance.GameInfo.Rooms;
		for (int i = 0; i < rooms.Length; i++)
		{
			if (rooms[i].level == level)
			{
				Enqueue(NotificationType.UnlockedRoom, i, 0);
			}
		}
	}

	/// <summary>
	/// A chest gave the item of the room's collection.
	/// </summary>
	public void NotifiqueChestRewardItem(int room, int item)
	{
		Enqueue(NotificationType.ChestRewardItem, room, item);
	}

	public void NotifiqueChestRewardCoins(int coins, int tickets)
	{
		Enqueue(NotificationType.ChestRewardCoins, coins, tickets);
	}

	public bool IsNotification()
	{
		return notifications.Count > 0;
	}

	public Notification GetNotification()
	{
		return notifications.Dequeue();
	}

	private void Enqueue(NotificationType type, int num, int num2)
	{
		Notification notification = new Notification();
		notification.notificationType = type;
		notification.num = num;
		notification.num2 = num2;
		notifications.Enqueue(notification);
	}
}
