/*
 * Keeps the news list, which each fetch or logout replaces whole, and a list of read message ids
 * taken from a persistent storage dictionary. The unread count is the number of messages whose id
 * is not in that list. Login and inbox events start a coroutine that asks the service for the
 * inbox, keeps only news, and swaps the list in. Each swap, and each newly read message, raises
 * NewsInboxChangedEvent.
 */
using System.Collections.Generic;
using System.Linq;
using IXBERO.Cloud;
using IXBERO.Scheduling;
using IXBERO.Storage;

/// <summary>
/// The news of the social inbox: the player's messages of type "news", fetched on login and after
/// each inbox refresh, dropped on logout. Which were read is kept in Forever storage.
/// </summary>
public class RWNews : INewsController
{
	private class News : INewsMessage
	{
		public string Uuid;
		public string Header { get; set; }
		public string Message { get; set; }
	}

	private readonly RWQuanotroServices quanotro;
	private readonly List<string> read;

	public event NewsInboxChangedEventHandler NewsInboxChangedEvent;

	public RWNews(RWQuanotroServices quanotro)
	{
		this.quanotro = quanotro;
		NewsInbox = new List<INewsMessage>();
		Dictionary<string, object> store = Storage.Get(StorageLifecycle.Forever).GetDictionary("RWNews");
		if (!store.ContainsKey("read"))
		{
			store["read"] = new List<string>();
		}
		// The cast keeps the storage dictionary's own list, so ids added by MarkAsRead land in
		// that dictionary.
		read = (List<string>)store["read"];
		quanotro.InboxRefreshedEvent += inbox => Fetch();
		quanotro.LoggedInEvent += Fetch;
		quanotro.LoggedOutEvent += () => SetNews(new List<INewsMessage>());
	}

	public IList<INewsMessage> NewsInbox { get; private set; }

	public int UnreadNewsMessagesCount
	{
		get { return NewsInbox.Count(m => !read.Contains(((News)m).Uuid)); }
	}

	public void MarkAsRead(INewsMessage message)
	{
		if (!read.Contains(((News)message).Uuid))
		{
			read.Add(((News)message).Uuid);
			// Sets the same list again only to raise NewsInboxChangedEvent, since the unread count
			// has dropped.
			SetNews(NewsInbox);
		}
	}

	private void Fetch()
	{
		ServiceLocator.Find<IScheduler>().StartCoroutine(DoFetch());
	}

	private IEnumerator<IYieldStatement> DoFetch()
	{
		ICoroutineTask<List<IReceivedMessage>, MessageErrors?> inbox = quanotro.CoInbox();
		yield return inbox;
		// On an error the current news list stays as it was.
		if (inbox.Error == null)
		{
			SetNews(inbox.Result.Where(m => m.MessageType == "news")
				.Select(m => (INewsMessage)new News { Uuid = m.MessageUuid, Header = (string)m.Data["header"], Message = (string)m.Data["message"] }).ToList());
		}
	}

	private void SetNews(IList<INewsMessage> news)
	{
		NewsInbox = news;
		if (NewsInboxChangedEvent != null)
		{
			NewsInboxChangedEvent();
		}
	}
}
