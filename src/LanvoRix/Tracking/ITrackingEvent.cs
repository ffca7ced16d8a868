namespace LanvoRix.Tracking
{
	/// <summary>
	/// An event in the form a tracker sends on; game events convert to it.
	/// </summary>
	public interface ITrackingEvent
	{
	}
}
