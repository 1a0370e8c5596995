/// <summary>
/// Which figure a CurrentGameInfo update carries; GameInfoGUI switches on it.
/// </summary>
public enum CurrentGameInfoType
{
	PlayersCards,
	SecondsLeft,
	BallsLeft,
	BallsLeftJackpot
}
