using LanvoRix;

/// <summary>
/// Rewarded videos, played by the AdManager.
/// </summary>
public class DefaultVideoManager : Singleton<DefaultVideoManager>
{
	public bool VideoAvailable
	{
		get { return AdManager.Instance.IsVideoAvailable; }
	}

	public void ShowVideo()
	{
		AdManager.Instance.PlayVideo();
	}
}
