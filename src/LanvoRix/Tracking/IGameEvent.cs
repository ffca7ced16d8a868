/*
 * Converts a game event into one or many tracking events.
 */
using System.Collections.Generic;

namespace LanvoRix.Tracking
{
    public interface IGameEvent
    {
        ITrackingEvent Convert(ITrackingEvent type);
        List<ITrackingEvent> ConvertToMany(ITrackingEvent type);
    }
}
