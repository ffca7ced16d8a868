/*
 * Accepts game events for tracking, one IGameEvent per call.
 */
namespace LanvoRix.Tracking
{
    public interface ITracker
    {
        void Track(IGameEvent gameEvent);
    }
}
