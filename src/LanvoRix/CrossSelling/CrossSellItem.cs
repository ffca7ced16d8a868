namespace LanvoRix.CrossSelling
{
	/// <summary>
	/// A game of the cross-sell catalogue: its id on the social platform, its name and its store
	/// application id.
	/// </summary>
	public class CrossSellItem
	{
		public string GameUuid { get; private set; }
		public string Name { get; private set; }
		public string AppId { get; private set; }

		public CrossSellItem(string gameUuid, string name, string appId)
		{
			GameUuid = gameUuid;
			Name = name;
			AppId = appId;
		}
	}
}
