/// <summary>
/// Holds six public integer counts and three boolean flags, defaulting to zero and false.
/// </summary>
public class GameResult
{
    public int xp;
    public int coins;
    public int tickets;
    public int chests;
    public int energy;
    public int keys;
    public bool line;
    public bool doubleline;
    public bool bingo;
}
