/// <summary>
/// What one opened chest gives: a collection item of the room (item, -1 when none) or coins with
/// maybe tickets, energy and keys.
/// </summary>
public class ChestReward
{
	public int coins;
	public int tickets;
	public int energy;
	public int keys;
	public int item = -1;
}
