/// <summary>
/// Objective kinds; the config stores them as numbers in this order, 0 PlayGames to 10
/// ShareGameFacebook.
/// </summary>
public enum ActionType
{
	PlayGames,
	CallLines,
	CallDoubleLines,
	CallBingos,
	ChatMessages,
	PrivateChatMessages,
	CompleteCollections,
	LoginFacebook,
	LikeFacebookPage,
	InviteFacebookFriends,
	ShareGameFacebook
}
