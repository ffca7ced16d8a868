/*
 * The change event carries no arguments, so handlers must read NewsInbox and
 * UnreadNewsMessagesCount again.
 */
using IXBERO.Scheduling;
using System.Collections.Generic;

namespace IXBERO.Cloud
{
    public interface INewsController
    {
        event NewsInboxChangedEventHandler NewsInboxChangedEvent;
        IList<INewsMessage> NewsInbox { get; }
        int UnreadNewsMessagesCount { get; }
        void MarkAsRead(INewsMessage message);
    }

    public delegate void NewsInboxChangedEventHandler();
}
