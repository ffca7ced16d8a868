// Stand-in for the social platform's message client (not the real SDK): sends, lists, reads and updates the player's messages, each call with a player access token.
using System;
using System.Collections.Generic;
using IXBERO.Cloud;
using IXBERO.Scheduling;

public class MessageController : IMessageController
{
	private readonly IPlayernameController playernames;
	private readonly IScheduler scheduler;

	public MessageController(IPlayernameController playernames, IScheduler scheduler, string gameId, int buildNumber)
	{
		this.playernames = playernames;
		this.scheduler = scheduler;
	}

	public ICoroutineTask<List<IReceivedMessage>, MessageErrors?> Inbox()
	{
		return Inbox(null);
	}

	/// <summary>
	/// The unread messages, oldest first.
	/// </summary>
	public ICoroutineTask<List<IReceivedMessage>, MessageErrors?> Inbox(string messageType)
	{
		return SocialPlatform.Answer<List<IReceivedMessage>, MessageErrors?>(scheduler, (out List<IReceivedMessage> result) =>
		{
			List<IReceivedMessage> messages = null;
			MessageErrors? error = WithToken(token => SocialPlatform.Inbox(token, messageType, out messages));
			result = messages;
			return error;
		});
	}

	/// <summary>
	/// A read message leaves the inbox.
	/// </summary>
	public ICoroutineTask<MessageErrors?> MarkAsRead(IReceivedMessage message)
	{
		return SocialPlatform.Answer<MessageErrors?>(scheduler, () => WithToken(token => SocialPlatform.Update(token, message, null, true)));
	}

	public ICoroutineTask<MessageErrors?> UpdateMessage(IReceivedMessage message, IDictionary<string, object> UpdatedData)
	{
		return SocialPlatform.Answer<MessageErrors?>(scheduler, () => WithToken(token => SocialPlatform.Update(token, message, UpdatedData, false)));
	}

	public ICoroutineTask<IReceivedMessage, MessageErrors?> GetMessage(IReceivedMessage message)
	{
		return SocialPlatform.Answer<IReceivedMessage, MessageErrors?>(scheduler, (out IReceivedMessage result) =>
		{
			IReceivedMessage current = null;
			MessageErrors? error = WithToken(token => SocialPlatform.Get(token, message, out current));
			result = current;
			return error;
		});
	}

	public ICoroutineTask<MessageErrors?> SendMessage(Message message)
	{
		return SocialPlatform.Answer<MessageErrors?>(scheduler, () => WithToken(token => SocialPlatform.Send(token, message)));
	}

	private MessageErrors? WithToken(Func<string, MessageErrors?> call)
	{
		return SocialPlatform.WithToken(playernames.RequestPlayerAccessToken("messages"),
			MessageErrors.NoInternet, MessageErrors.PlayernamesNotLoggedIn, MessageErrors.GeneralError, call);
	}
}
