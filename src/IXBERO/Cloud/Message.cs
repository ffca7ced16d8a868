/*
 * Declares the message inbox contract: fetching received messages, all or by type, and marking,
 * updating, re-fetching and sending them. Each call is a coroutine task whose error is a nullable
 * MessageErrors.
 */
using System;
using System.Collections.Generic;
using IXBERO.Scheduling;
using IXBERO.Storage;

namespace IXBERO.Cloud
{
    public interface IMessageController
    {
        ICoroutineTask<List<IReceivedMessage>, MessageErrors?> Inbox(string messageType);
        ICoroutineTask<List<IReceivedMessage>, MessageErrors?> Inbox();

        ICoroutineTask<MessageErrors?> MarkAsRead(IReceivedMessage message);
        ICoroutineTask<MessageErrors?> UpdateMessage(IReceivedMessage message, IDictionary<string, System.Object> UpdatedData);
        ICoroutineTask<IReceivedMessage, MessageErrors?> GetMessage(IReceivedMessage message);

        ICoroutineTask<MessageErrors?> SendMessage(Message message);
    }


    public interface IReceivedMessage
    {
        string MessageUuid { get; }

        string FromInstallUuid { get; }
        string FromAccountUuid { get; }

        int Version { get; }

        IDictionary<string, System.Object> Data { get; }

        string MessageType { get; }

        DateTime CreatedAt { get; }
    }

    /// <summary>
    /// Numbered implicitly 0 to 2, so PlayernamesNotLoggedIn is 2 here but 3 in MessageErrors;
    /// converting between the two enums by number mismatches that member.
    /// </summary>
    public enum InboxErrors
    {
        NoInternet,
        GeneralError,
        PlayernamesNotLoggedIn
    }

    public enum MessageErrors
    {
        NoInternet = 0,
        GeneralError = 1,
        PlayernamesNotLoggedIn = 3,
        ConcurrencyError = 4
    }
}
