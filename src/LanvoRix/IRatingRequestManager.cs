/*
 * Receives argument-free notices through NotifyInterestingEvent.
 */
namespace LanvoRix
{
    public interface IRatingRequestManager
    {
        void NotifyInterestingEvent();
    }
}
