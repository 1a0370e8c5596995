/// <summary>
/// Kind of a queued notification; each kind fills num and num2 differently.
/// </summary>
public enum NotificationType
{
	NewLevel,
	UnlockedFriend,
	UnlockedRoom,
	ChestRewardItem,
	ChestRewardCoins
}
