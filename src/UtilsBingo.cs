using System;
using System.Globalization;
using System.Text.RegularExpressions;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Helpers shared by the screens and controllers: number and date formats, JSON, currencies, chat
/// moderation, the TV remote and sharing.
/// </summary>
public static class UtilsBingo
{
	/// <summary>
	/// Culture for every number and date written to or read from saved data.
	/// </summary>
	public static readonly CultureInfo ci = CultureInfo.InvariantCulture;

	public delegate void ShareTextCallback();

	/// <summary>
	/// The JSON serializer of the saved player.
	/// </summary>
	public class Serializer
	{
		public string SerializeObject(object obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		public T DeserializeObject<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}

	private static readonly Serializer serializer = new Serializer();

	private static readonly string[] bannedWords = { "fuck", "shit", "bitch", "asshole", "cunt", "puta", "mierda", "joder", "cabron", "gilipollas" };

	// Currencies whose smallest unit is the unit itself, or a thousandth of it; all others use cents.
	private static readonly string[] currenciesWithoutDecimals = { "BIF", "CLP", "DJF", "GNF", "ISK", "JPY", "KMF", "KRW", "PYG", "RWF", "UGX", "VND", "VUV", "XAF", "XOF", "XPF" };
	private static readonly string[] currenciesWithThreeDecimals = { "BHD", "IQD", "JOD", "KWD", "LYD", "OMR", "TND" };

	// First day of each sign from January, with the sign index (0 Aries .. 11 Pisces) it starts.
	private static readonly int[] signStartDay = { 20, 19, 21, 20, 21, 21, 23, 23, 23, 23, 22, 22 };
	private static readonly int[] signStartingInMonth = { 10, 11, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };

	public static Serializer GetSerializer()
	{
		return serializer;
	}

	public static DateTime Parse2DataTime(string value)
	{
		return DateTime.Parse(value, ci);
	}

	public static float Parse2Float(string value)
	{
		return float.Parse(value, ci);
	}

	/// <summary>
	/// The price in the currency's smallest unit, e.g. 4.99 USD gives 499 and 500 JPY gives 500.
	/// </summary>
	public static int ToLowestDenomination(string isoCurrencyCode, decimal price)
	{
		decimal units = 100m;
		if (Array.IndexOf(currenciesWithoutDecimals, isoCurrencyCode) >= 0)
		{
			units = 1m;
		}
		else if (Array.IndexOf(currenciesWithThreeDecimals, isoCurrencyCode) >= 0)
		{
			units = 1000m;
		}
		return (int)Math.Round(price * units);
	}

	/// <summary>
	/// Masks the banned words with asterisks, whatever their case.
	/// </summary>
	public static string ModerateString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		foreach (string word in bannedWords)
		{
			text = Regex.Replace(text, Regex.Escape(word), m => new string('*', m.Length), RegexOptions.IgnoreCase);
		}
		return text;
	}

	/// <summary>
	/// Index of the audio localization for the current language, 0 (the first entry) when the
	/// language has none.
	/// </summary>
	public static int GetLocaleInt()
	{
		AudioLocalization[] locales = InfoController.Instance.GameInfo.AudioLocalizations;
		for (int i = 0; i < locales.Length; i++)
		{
			if (locales[i].locale.Equals(LocalizationManager.CurrentLanguageCode))
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Zodiac sign of a birthday, 0 Aries to 11 Pisces; e.g. 25 July gives 4, Leo.
	/// </summary>
	public static int GetSignByDate(int day, int month)
	{
		int sign = signStartingInMonth[month - 1];
		if (day < signStartDay[month - 1])
		{
			sign = (sign + 11) % 12;
		}
		return sign;
	}

	/// <summary>
	/// A colour given by name, such as "white", or in hex as RRGGBB or RRGGBBAA, with or without
	/// a leading #.
	/// </summary>
	public static Color HexToColor(string hex)
	{
		System.Drawing.Color named = System.Drawing.Color.FromName(hex);
		if (named.IsKnownColor)
		{
			return new Color32(named.R, named.G, named.B, named.A);
		}
		hex = hex.TrimStart('#');
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
		return new Color32(r, g, b, a);
	}

	public static bool IsTV()
	{
		return Application.platform == RuntimePlatform.tvOS;
	}

	public static bool IsKeyEscape()
	{
		return Input.GetKeyDown(KeyCode.Escape);
	}

	public static bool IsKeyDownLeft()
	{
		return Input.GetKeyDown(KeyCode.LeftArrow);
	}

	public static bool IsKeyDownRight()
	{
		return Input.GetKeyDown(KeyCode.RightArrow);
	}

	/// <summary>
	/// Gives the focus to the object unless an active object already has it.
	/// </summary>
	public static void SelectIfNotActiveSelected(GameObject selectable)
	{
		GameObject selected = EventSystem.current.currentSelectedGameObject;
		if (selected == null || !selected.activeInHierarchy)
		{
			EventSystem.current.SetSelectedGameObject(selectable);
		}
	}

	/// <summary>
	/// Shares on the player's Facebook feed, logging in first if needed, with the image at url and
	/// a link to the game's page; callback runs when the share is done.
	/// </summary>
	public static void ShareText(string title, string message, string url, ShareTextCallback callback)
	{
		FacebookController.FeedShareOrLogin(title, message, url, "https://www.facebook.com/examplegamepage/", callback);
	}

	public static void OpenURL(string url)
	{
		Application.OpenURL(url);
	}
}
