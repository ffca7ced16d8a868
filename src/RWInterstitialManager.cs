/// <summary>
/// The game's interstitial manager, registered as the DefaultInterstitialManager.
/// </summary>
public class RWInterstitialManager : DefaultInterstitialManager
{
	private static RWInterstitialManager instance;

	public static RWInterstitialManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new RWInterstitialManager();
			}
			return instance;
		}
	}
}
