using System;
using System.Collections.Generic;
using LanvoRix.CrossSelling;

/// <summary>
/// The cross-sell games whose icons have loaded.
/// </summary>
public class CrossSellLoadingEventArgs : EventArgs
{
	public List<CrossSellItem> Items { get; private set; }

	public CrossSellLoadingEventArgs(List<CrossSellItem> items)
	{
		Items = items;
	}
}
