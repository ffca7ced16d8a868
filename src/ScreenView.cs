using System.Collections.Generic;
using LanvoRix.Tracking;

/// <summary>
/// A screen was shown. It is its own tracking event: it converts to itself when asked for a screen
/// view (or for no type in particular), else to nothing.
/// </summary>
public class ScreenView : IGameEvent, ITrackingEvent
{
	public readonly string ScreenName;

	public ScreenView(string screenName)
	{
		ScreenName = screenName;
	}

	public ITrackingEvent Convert(ITrackingEvent type)
	{
		return type == null || type is ScreenView ? this : null;
	}

	public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
	{
		return Convert(type) == null ? new List<ITrackingEvent>() : new List<ITrackingEvent> { this };
	}

	public override string ToString()
	{
		return "ScreenView " + ScreenName;
	}
}
