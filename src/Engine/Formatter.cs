using System;
using System.Globalization;
using LanvoRix;

namespace Engine
{
	/// <summary>
	/// Numbers and durations as text, in the culture of the player's language (set by Reset).
	/// </summary>
	public class Formatter : Singleton<Formatter>
	{
		private static readonly string[] ShortSuffixes = { "", "K", "M", "B", "T" };

		public CultureInfo Culture { get; private set; } = CultureInfo.GetCultureInfo("en-US");

		/// <summary>
		/// Switches the culture, e.g. "de-DE".
		/// </summary>
		public void Reset(string localeIdentifier)
		{
			Culture = CultureInfo.GetCultureInfo(localeIdentifier);
		}

		public string Display(long value, string format)
		{
			return value.ToString(format, Culture);
		}

		/// <summary>
		/// Thousands as K, M, B, T with up to the given decimals, cut not rounded: 1290 is "1.2K", 999 is "999".
		/// </summary>
		public string DisplayShort(long value, int decimals = 1)
		{
			decimal scaled = value;
			int i = 0;
			while (Math.Abs(scaled) >= 1000 && i < ShortSuffixes.Length - 1)
			{
				scaled /= 1000;
				i++;
			}
			decimal factor = (decimal)Math.Pow(10, decimals);
			scaled = Math.Truncate(scaled * factor) / factor;
			return scaled.ToString(decimals > 0 ? "0." + new string('#', decimals) : "0", Culture) + ShortSuffixes[i];
		}

		/// <summary>
		/// A duration in seconds as its two largest units: "1d 2h", "3h 5m", "4m", "45s".
		/// </summary>
		public string FormatTime(long seconds)
		{
			long[] parts = { seconds / 86400, seconds / 3600 % 24, seconds / 60 % 60, seconds % 60 };
			string[] units = { "d", "h", "m", "s" };
			int first = 0;
			while (first < 3 && parts[first] <= 0)
			{
				first++;
			}
			string text = Math.Max(0, parts[first]) + units[first];
			if (first < 3 && parts[first + 1] > 0)
			{
				text += " " + parts[first + 1] + units[first + 1];
			}
			return text;
		}
	}
}
