using System.Collections.Generic;
using LanvoRix;
using LanvoRix.Tracking;

/// <summary>
/// The game's tracking calls, handed to the Trackers.
/// </summary>
public static class TrackingManager
{
	/// <summary>
	/// A rewarded video was watched to the end; its own tracking event, as ScreenView is.
	/// </summary>
	public class VideoWatchedEvent : IGameEvent, ITrackingEvent
	{
		public readonly string Provider;

		public VideoWatchedEvent(string provider)
		{
			Provider = provider;
		}

		public ITrackingEvent Convert(ITrackingEvent type)
		{
			return type == null || type is VideoWatchedEvent ? this : null;
		}

		public List<ITrackingEvent> ConvertToMany(ITrackingEvent type)
		{
			return Convert(type) == null ? new List<ITrackingEvent>() : new List<ITrackingEvent> { this };
		}

		public override string ToString()
		{
			return "VideoWatched " + Provider;
		}
	}

	public static void VideoWatched(string provider)
	{
		Singleton<Trackers>.Instance.Track(new VideoWatchedEvent(provider));
	}
}
