/*
 * Offers two casing helpers, one that capitalizes only the first character and one that uses the
 * current culture's title casing, plus static lists of web requests and translation jobs.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Globalization;

namespace I2.Loc
{
	public static class GoogleTranslation
	{
		#region Case

		public static string UppercaseFirst(string s)
		{
			if (string.IsNullOrEmpty(s)) {
				return string.Empty;
			}
			// Lowercasing first turns "hELLO" into "Hello"; the empty check above prevents b[0]
			// from throwing.
			char[] b = s.ToLower().ToCharArray();
			b[0] = char.ToUpper(b[0]);
			return new string (b);
		}

		public static string TitleCase(string s)
		{
			if (string.IsNullOrEmpty(s)) {
				return string.Empty;
			}
			return System.Globalization.CultureInfo.CurrentCulture. TextInfo.ToTitleCase (s);
		}

		#endregion

		static System.Collections.Generic.List<UnityWebRequest> mCurrentTranslations = new System.Collections.Generic.List<UnityWebRequest> ();
		static System.Collections.Generic.List<TranslationJob> mTranslationJobs = new System.Collections.Generic.List<TranslationJob> ();
	}
}
