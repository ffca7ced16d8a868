using IXBERO.Core;

/// <summary>
/// The sales running now, as the web service's settings give them ("sale.gold" = "true").
/// </summary>
public class RWSaleManager : SingletonMonobehaviour<RWSaleManager>
{
	public class Sale
	{
		public bool Gold;
	}

	public Sale CurrentSale
	{
		get { return new Sale { Gold = RWWebService.Instance.GetApiProperty("sale.gold") == "true" }; }
	}
}
