/// <summary>
/// Four player currencies, each sold through its own list of shop deals.
/// </summary>
public enum CurrencyType
{
	Coins,
	Tickets,
	Energy,
	Keys
}
