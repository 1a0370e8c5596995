/// <summary>
/// The Android store a build is made for.
/// </summary>
public enum AndroidMarket
{
	Catappult,
	Amazon,
	AmazonUnderground,
	SamsungApps
}
