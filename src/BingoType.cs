/// <summary>
/// Game of a room; the config stores it as a number: 0 Bingo75, 1 Bingo90, 2 BingoFast60.
/// </summary>
public enum BingoType
{
	Bingo75,
	Bingo90,
	BingoFast60
}
