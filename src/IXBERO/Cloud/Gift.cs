/*
 * Gifts are IStorable, so Storage can save them; GiftErrors numbers match MessageErrors for 0, 1,
 * 3 and 4.
 */
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    public interface IGift : IStorable
    {
        string GiftId { get; }
        string SenderName { get; }
        string Type { get; }
        long Amount { get; }
    }

    public enum GiftErrors
    {
        NoInternet = 0,
        GeneralError = 1,
        PlayernamesNotLoggedIn = 3,
        ConcurrencyError = 4,
        AlreadyClaimed = 5,
        MaxReached = 6
    }
}
