using System;
using System.Collections;

/// <summary>
/// A step of the tutorial, run by RWTutorialManager: entered, checked, shown, and left once completed.
/// </summary>
public class TutorialState
{
	public bool completed;
	protected RWTutorialManager _tutorialManager;
	private IEnumerator hideRoutine;

	public TutorialState(RWTutorialManager tutorialMgr)
	{
		_tutorialManager = tutorialMgr;
	}

	public virtual void EnterState()
	{
	}

	public virtual void LeaveState()
	{
	}

	public virtual void ShowInstructions()
	{
	}

	public virtual void CheckDone()
	{
	}

	/// <summary>
	/// Covers the screen with an invisible overlay; a click on it, once delay seconds have passed,
	/// hides the character and the overlay, then runs action.
	/// </summary>
	protected void HideOnClickInvisibleOverlay(Action action, double delay)
	{
		double clickableAt = Timing.time + delay;
		_tutorialManager.UIController.ShowOverlay(true, 0f);
		_tutorialManager.UIController.SetOverlayClickAction(() =>
		{
			if (Timing.time >= clickableAt)
			{
				Hide(action);
			}
		});
	}

	/// <summary>
	/// After seconds (unless stopped) hides the character and the overlay, then runs action.
	/// </summary>
	protected void HideAfterSeconds(float seconds, Action action)
	{
		StopHideRoutine();
		hideRoutine = HideAt(Timing.time + seconds, action);
		Scheduler.Instance.StartRoutine(hideRoutine);
	}

	protected void StopHideRoutine()
	{
		if (hideRoutine != null)
		{
			Scheduler.Instance.StopRoutine(hideRoutine);
			hideRoutine = null;
		}
	}

	/// <summary>
	/// Drops what a click or the timer would run next, and the overlay.
	/// </summary>
	protected void ClearOverlayClickAction()
	{
		StopHideRoutine();
		_tutorialManager.UIController.SetOverlayClickAction(null);
		_tutorialManager.UIController.HideOverlay();
	}

	private IEnumerator HideAt(double time, Action action)
	{
		yield return time;
		hideRoutine = null;
		Hide(action);
	}

	private void Hide(Action action)
	{
		_tutorialManager.UIController.HideCharacter();
		_tutorialManager.UIController.HideOverlay();
		if (action != null)
		{
			action();
		}
	}
}
