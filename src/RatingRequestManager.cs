using System.Collections;
using System.Collections.Generic;
using IXBERO.Storage;
using LanvoRix;
using UnityEngine;

/// <summary>
/// Counts the interesting events of play and, once Threshold of them have happened, asks once for
/// a rating through the native bindings, a second later, publishing a RatingScreenEvent. The count
/// and whether it asked are kept in Forever storage.
/// </summary>
public abstract class RatingRequestManager : IRatingRequestManager
{
	/// <summary>
	/// Published on the Messenger when the rating screen shows.
	/// </summary>
	public class RatingScreenEvent
	{
		public readonly string ScreenName;

		public RatingScreenEvent(string screenName)
		{
			ScreenName = screenName;
		}
	}

	public const string StorageKey = "RatingRequest";
	public const string ScreenName = "RatingRequest";
	private const string EventsKey = "events";
	private const string AskedKey = "asked";

	private readonly MonoBehaviour owner;
	private readonly INativeBindings nativeBindings;
	private readonly string appId;
	private readonly Messenger messenger;
	private bool pending;

	protected RatingRequestManager(MonoBehaviour owner, INativeBindings nativeBindings, string appId, Messenger messenger)
	{
		this.owner = owner;
		this.nativeBindings = nativeBindings;
		this.appId = appId;
		this.messenger = messenger;
	}

	protected abstract int Threshold { get; }
	protected abstract string Title { get; }
	protected abstract string Body { get; }

	private static Dictionary<string, object> State
	{
		get { return Storage.Get(StorageLifecycle.Forever).GetDictionary(StorageKey); }
	}

	public void NotifyInterestingEvent()
	{
		Dictionary<string, object> state = State;
		if (pending || (bool)state.Get(AskedKey, false))
		{
			return;
		}
		int events = (int)state.Get(EventsKey, 0) + 1;
		state[EventsKey] = events;
		if (events >= Threshold)
		{
			pending = true;
			owner.StartCoroutine(AskSoon());
		}
	}

	/// <summary>
	/// Waits a second, so the interesting moment's own screens come first.
	/// </summary>
	private IEnumerator AskSoon()
	{
		yield return new WaitForSeconds(1f);
		State[AskedKey] = true;
		nativeBindings.RateThisApp(appId, Title, Body);
		messenger.Publish(new RatingScreenEvent(ScreenName));
	}
}
