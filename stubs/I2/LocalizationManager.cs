// Stand-in for I2 Localization's LocalizationManager: terms read from Resources/I2/Terms.json ({ "term": { "en": "text", "es": "texto" } }),
// in the current language (English where a term has no text in it).
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
	public static class LocalizationManager
	{
		static Dictionary<string, Dictionary<string, string>> terms;

		// The chosen language is kept in PlayerPrefs, so it stays across starts (English until one is chosen).
		public static string CurrentLanguageCode
		{
			get { return PlayerPrefs.HasKey("I2 Language") ? PlayerPrefs.GetString("I2 Language") : "en"; }
			set { PlayerPrefs.SetString("I2 Language", value); }
		}
		public static string CurrentRegionCode { get; set; } = "";

		// A term missing from the file comes back as the term itself, so the gap shows on screen and in the log.
		public static string GetTermTranslation(string Term)
		{
			if (terms == null)
			{
				TextAsset file = Resources.Load<TextAsset>("I2/Terms");
				terms = file == null ? new Dictionary<string, Dictionary<string, string>>() : JsonSerializer.Deserialize<Dictionary<string, Dictionary<string, string>>>(file.text);
			}
			if (Term != null && terms.TryGetValue(Term, out Dictionary<string, string> texts))
				return texts.TryGetValue(CurrentLanguageCode, out string text) && !string.IsNullOrEmpty(text) ? text : texts.GetValueOrDefault("en", Term);
			Debug.LogWarning("Localization: missing term '" + Term + "'");
			return Term;
		}
	}
}
