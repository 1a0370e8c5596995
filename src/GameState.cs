/// <summary>
/// Room and game states broadcast to the receivers; Empty is the state before any game.
/// </summary>
public enum GameState
{
	Empty,
	JoiningRoom,
	WaitingNextGame,
	Waiting,
	ToLine,
	Line,
	ToDoubleLine,
	DoubleLine,
	ToBingo,
	Bingo,
	EndGame,
	RoomFull,
	ServerError,
	ConnectionLost,
	LeavingRoom,
	ExitRoom
}
