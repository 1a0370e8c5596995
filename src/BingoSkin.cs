/// <summary>
/// The look a build is made with.
/// </summary>
public enum BingoSkin
{
	LuaBingo,
	ZodiacBingo
}
