/// <summary>
/// Progress of an objective. Todo and NotDone name the same state: a new objective is stored as
/// Todo and the checks advance it as NotDone.
/// </summary>
public enum ActionState
{
	Todo,
	NotDone = Todo,
	Done,
	Collected
}
