/// <summary>
/// The player's answer to the rate prompt. NO and NotYet name the same state, the one in which the
/// prompt may be asked again.
/// </summary>
public enum AppRated
{
	NO,
	NotYet = NO,
	Contact,
	Done,
	DontAskMore
}
