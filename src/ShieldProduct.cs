using Engine;
using IXBERO.Core;

/// <summary>
/// A shield sold in the store: while it lasts the empire is not attacked.
/// </summary>
public class ShieldProduct : StoreProduct
{
	public readonly long seconds;

	public ShieldProduct(string id, int index, decimal euroPrice, long seconds) : base(id, index, euroPrice, null, false)
	{
		this.seconds = seconds;
	}

	public void Activate()
	{
		SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().AddShield(seconds);
	}
}
