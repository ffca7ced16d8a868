/// <summary>
/// The game's interstitial manager, registered as the DefaultInterstitialManager.
/// </summary>
public class RWInterstitialManager : DefaultInterstitialManager
{
	public static RWInterstitialManager Instance
	{
		get { return LanvoRix.Singleton<RWInterstitialManager>.Instance; }
	}
}
