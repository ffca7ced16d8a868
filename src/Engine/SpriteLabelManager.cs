using System.Linq;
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

		/// <summary>
		/// The amounts other than 0, each after its sprite. No caller sets an option, so they change
		/// nothing.
		/// </summary>
		public string FormatCurrencies(Currencies currencies, SpriteLabelFormatOptions options = SpriteLabelFormatOptions.None)
		{
			return string.Join(" ", Currencies.Names.Where(name => currencies.GetValue(name) != 0).Select(name =>
				startSequence + GetSpriteNameForCurrencyString(name) + endSequence + Formatter.Instance.Display(currencies.GetValue(name), "N0")));
		}
	}
}
