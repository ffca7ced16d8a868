using System.Collections.Generic;
using IXBERO.Core;

namespace Engine
{
	/// <summary>
	/// Currency amounts as label text in which a sprite stands between startSequence and
	/// endSequence: "&lt;icon wood&gt;10 &lt;icon gold&gt;5".
	/// </summary>
	public class SpriteLabelManager : SingletonMonobehaviour<SpriteLabelManager>
	{
		public string startSequence = "<";
		public string endSequence = ">";

		/// <summary>
		/// "Gold" is drawn by the sprite "icon gold".
		/// </summary>
		public string GetSpriteNameForCurrencyString(string currency)
		{
			return "icon " + currency.ToLowerInvariant();
		}

		public string FormatCurrencies(Currencies currencies)
		{
			return FormatCurrencies(currencies, SpriteLabelFormatOptions.None);
		}

		/// <summary>
		/// Amounts of 0 are left out unless WithZeroes. Additive puts "+" before positive amounts,
		/// NewLines puts each currency on a line of its own, NoIcons and NoValues leave out the
		/// sprites or the numbers. The other options do not change the text.
		/// </summary>
		public string FormatCurrencies(Currencies currencies, SpriteLabelFormatOptions options)
		{
			var parts = new List<string>();
			foreach (string name in Currencies.Names)
			{
				long value = currencies.GetValue(name);
				if (value == 0 && !Has(options, SpriteLabelFormatOptions.WithZeroes))
				{
					continue;
				}
				string text = Has(options, SpriteLabelFormatOptions.NoIcons) ? string.Empty : startSequence + GetSpriteNameForCurrencyString(name) + endSequence;
				if (!Has(options, SpriteLabelFormatOptions.NoValues))
				{
					text += (value > 0 && Has(options, SpriteLabelFormatOptions.Additive) ? "+" : string.Empty) + Formatter.Instance.Display(value, "N0");
				}
				parts.Add(text);
			}
			return string.Join(Has(options, SpriteLabelFormatOptions.NewLines) ? "\n" : " ", parts);
		}

		private static bool Has(SpriteLabelFormatOptions options, SpriteLabelFormatOptions option)
		{
			return (options & option) != 0;
		}
	}
}
