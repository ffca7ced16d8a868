using System;
using System.Collections.Generic;
using Engine;
using UnityEngine;

/// <summary>
/// The overlay of a clickable object: while InProgress an OverlayUI below the click manager shows its
/// titles, progress, time left and speed-up; the click menu opened on it offers its UnemiButtons.
/// This base has nothing in progress.
/// </summary>
public class OverlayController : MonoBehaviour
{
	private OverlayUI _overlay;

	public virtual double TimeLeft { get { return 0; } }

	public virtual float Progress { get { return 0; } }

	/// <summary>
	/// Seconds the progress bar takes from empty to full; 0 leaves it still.
	/// </summary>
	public virtual float TweenDuration { get { return 0; } }

	public virtual bool InProgress { get { return false; } }

	/// <summary>
	/// The object the overlay and the menu stand over.
	/// </summary>
	protected virtual GameObject TrackingObject { get { return gameObject; } }

	public virtual bool HasSpeedup { get { return false; } }

	/// <summary>
	/// Gold the speed-up costs.
	/// </summary>
	public virtual long SpeedupCosts { get { return 0; } }

	/// <summary>
	/// Height of the menu's title above its buttons.
	/// </summary>
	public virtual int TitleOffsetFromMenu { get { return 80; } }

	protected virtual void SpeedupAction()
	{
	}

	protected virtual void SetText(OverlayUI UI_element)
	{
	}

	/// <summary>
	/// Shows the overlay, filled anew, while InProgress; hides it otherwise.
	/// </summary>
	public void UpdateOverlay()
	{
		if (!InProgress)
		{
			HideUIOverlay();
			return;
		}
		if (_overlay == null)
		{
			_overlay = OverlayUI.Build<OverlayUI>(UnusEtSemiClickManager.Instance.transform, name + "Overlay");
			_overlay.speedupButton.onClick.Add(new EventDelegate(this, "SpeedupAction"));
		}
		_overlay.gameObject.SetActive(true);
		SetText(_overlay);
		_overlay.ShowProgress(Progress, HasSpeedup);
		ShowTimeAndCosts();
		RepositionOverlay();
	}

	public void HideUIOverlay()
	{
		if (_overlay != null)
		{
			_overlay.ClearOverlay();
			_overlay.gameObject.SetActive(false);
		}
	}

	public void RepositionOverlay()
	{
		if (_overlay != null)
		{
			_overlay.Place(TrackingObject.transform.position);
		}
	}

	public void RepositionUnemi()
	{
		UnusEtSemiClickManager manager = UnusEtSemiClickManager.InstanceIfAvailable;
		if (manager != null && manager.OpenOn == this)
		{
			manager.UnemiUIElement.Place(TrackingObject.transform.position);
		}
	}

	/// <summary>
	/// Fills the menu with this object's UnemiButtons whose option is possible, one button each
	/// showing its image, centred, and its title; returns them in button order.
	/// </summary>
	public List<UnemiButton> FillUnemi(OverlayUnemi unemi)
	{
		unemi.ClearOverlay();
		SetText(unemi);
		unemi.title.transform.localPosition = new Vector3(0, TitleOffsetFromMenu, 0);
		unemi.subtitle.transform.localPosition = new Vector3(0, TitleOffsetFromMenu - 30, 0);
		List<UnemiButton> options = new List<UnemiButton>();
		foreach (UnemiButton option in GetComponents<UnemiButton>())
		{
			GameObject button = option.OptionPossible() ? unemi.GetNextUnusedButton() : null;
			if (button != null)
			{
				button.GetComponent<UISprite>().spriteName = option.image;
				options.Add(option);
			}
		}
		unemi.SetButtonsVisible(options.Count);
		unemi.CenterButtons();
		return options;
	}

	/// <summary>
	/// While shown: hides the overlay once nothing is in progress, else moves the bar on and the time.
	/// </summary>
	protected virtual void Update()
	{
		if (_overlay == null || !_overlay.gameObject.activeSelf)
		{
			return;
		}
		if (!InProgress)
		{
			HideUIOverlay();
			return;
		}
		if (TweenDuration > 0)
		{
			_overlay.progressBar.value += Time.deltaTime / TweenDuration;
		}
		ShowTimeAndCosts();
	}

	private void ShowTimeAndCosts()
	{
		_overlay.timeLabel.text = Formatter.Instance.FormatTime((long)Math.Ceiling(TimeLeft));
		_overlay.speedupLabel.text = SpriteLabelManager.Instance.FormatCurrencies(RWCurrencies.Gold(SpeedupCosts));
	}

	protected virtual void OnDestroy()
	{
		if (_overlay != null)
		{
			Destroy(_overlay.gameObject);
		}
	}
}
