/// <summary>
/// The game's cross-sell loader.
/// </summary>
public static class CrossSellInstance
{
	public static CrossSellLoader Get()
	{
		return CrossSellLoader.Instance;
	}
}
