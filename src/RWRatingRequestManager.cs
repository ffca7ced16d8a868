/*
 * Gives the base rating request manager a threshold of 5 and localized title and body texts,
 * passing the owner, native bindings, app id and messenger straight to the base constructor.
 */
using LanvoRix;
using UnityEngine;

/// <summary>
/// The game's rating request: after five interesting events.
/// </summary>
public class RWRatingRequestManager : RatingRequestManager
{
	public RWRatingRequestManager(MonoBehaviour owner, INativeBindings nativeBindings, string appId, Messenger messenger)
		: base(owner, nativeBindings, appId, messenger)
	{
	}

	protected override int Threshold { get { return 5; } }
	protected override string Title { get { return Localization.Get("rate_app.title"); } }
	protected override string Body { get { return Localization.Get("rate_app.body"); } }
}
