using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Core;
using LanvoRix.CrossSelling;

/// <summary>
/// Loads the cross-sell catalogue without the game's own apps, then its icons a frame later, and
/// tells IconsLoaded.
/// </summary>
public class CrossSellLoader : SingletonMonobehaviour<CrossSellLoader>
{
	public event EventHandler<CrossSellLoadingEventArgs> IconsLoaded;

	public bool HasLoadedIconsAndSettingsAtleastOnce { get; private set; }
	public List<CrossSellItem> Items { get; private set; }

	private IEnumerator Start()
	{
		ICrossSellService service = ServiceLocator.Find<ICrossSellService>();
		List<CrossSellItem> items = SocialPlatform.Games.Where(g => !service.IsOwnApplicationId(g.AppId)).ToList();
		yield return null;
		Items = items;
		HasLoadedIconsAndSettingsAtleastOnce = true;
		if (IconsLoaded != null)
		{
			IconsLoaded(this, new CrossSellLoadingEventArgs(items));
		}
	}
}
