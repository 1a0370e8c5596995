/// <summary>
/// Booster kinds; the config stores them as numbers in this order, 0 XPBoost to 7 BingoBoost.
/// </summary>
public enum BoosterType
{
	XPBoost,
	CoinsBoost,
	TicketsBoost,
	ChestsBoost,
	EnergyBoost,
	KeysBoost,
	MarkCellsBoost,
	BingoBoost
}
