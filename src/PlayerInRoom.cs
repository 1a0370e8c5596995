/*
 * Holds one player's claim counts in a room and a sort order over them, plus the winner names for
 * each claim category.
 */
using UnityEngine;

public class PlayerInRoom : System.IComparable
{

    public string playerId;
    public int bingos;
    public int doubles;
    public int lines;

    /// <summary>
    /// Sorting puts more bingos first, then more doubles, then more lines. obj must be a
    /// PlayerInRoom, since the as cast yields null otherwise and the field access then throws.
    /// </summary>
    public int CompareTo(object obj)
    {
        PlayerInRoom other = obj as PlayerInRoom;
        if (other.bingos < this.bingos) { return -1; }
        else if (other.bingos > this.bingos) { return 1; }

        if (other.bingos < this.bingos) { return -1; }
        else if (other.doubles > this.doubles) { return 1; }

        if (other.doubles < this.doubles) { return -1; }
        else if (other.lines > this.lines) { return 1; }

        if (other.lines < this.lines) { return -1; }

        return 0;

    }
}

public class GameWinners
{

    /// <summary>
    /// Each category starts empty until a winner is recorded.
    /// </summary>
    public string line = string.Empty;
    public string doubleline = string.Empty;
    public string bingo = string.Empty;
    public string jackpot = string.Empty;
}
