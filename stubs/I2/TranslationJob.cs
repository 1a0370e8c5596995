// Stand-in for I2 Localization's TranslationJob (the plug-in is not available here); only named by I2/Loc/GoogleTranslation.cs.
namespace I2.Loc
{
	public class TranslationJob
	{
	}
}
