/// <summary>
/// The prizes a player can call, and the jackpot paid with a bingo called within the room's
/// calloutsjackpot balls.
/// </summary>
public enum GameCallType
{
	Line,
	DoubleLine,
	Bingo,
	InstantBingo,
	Jackpot
}
