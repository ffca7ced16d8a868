using System.Linq;
using IXBERO.Core;

/// <summary>
/// The in-game "more games" list: a popup naming the cross-sell games loaded.
/// </summary>
public class IngameCrossSellingPopup : SingletonMonobehaviour<IngameCrossSellingPopup>
{
	public void OpenCrossSelling()
	{
		CrossSellLoader loader = CrossSellInstance.Get();
		string games = loader.HasLoadedIconsAndSettingsAtleastOnce ? string.Join("\n", loader.Items.Select(i => i.Name)) : string.Empty;
		GenericPopup.OKPopup(Localization.Get("quanotro.ss"), games).Show();
	}
}
