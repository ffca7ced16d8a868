using IXBERO.Storage;

/// <summary>
/// The tutorial's manager. So far only what the battles ask (the tutorial's own issue writes the rest).
/// </summary>
public class RWTutorialManager
{
	private const string FinishedKey = "TutorialFinished";

	/// <summary>
	/// Whether the tutorial is over, kept in Game storage; true until the tutorial sets it.
	/// </summary>
	public static bool TutorialFinished
	{
		get { return (bool)Storage.Get(StorageLifecycle.Game).Root.Get(FinishedKey, (object)true); }
		set { Storage.Get(StorageLifecycle.Game).Root[FinishedKey] = value; }
	}
}
