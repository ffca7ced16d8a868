using System;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// The click menu ("unemi") shared by the city and the world map: one OverlayUnemi below this object
/// ("Unemi", its buttons at Unemi/menuContainer/buttonContainer/button0..4), open on one overlay at a
/// time. A menu button's click runs the UnemiButton it shows.
/// </summary>
public class UnusEtSemiClickManager : SingletonMonobehaviour<UnusEtSemiClickManager>
{
	private const int ButtonCount = 5;
	private readonly List<UnemiButton> _options = new List<UnemiButton>();

	public event Action UnemiOpenedEvent;

	public OverlayUnemi UnemiUIElement { get; private set; }

	/// <summary>
	/// The overlay the menu is open on; null while closed.
	/// </summary>
	public OverlayController OpenOn { get; private set; }

	protected override void Awake()
	{
		base.Awake();
		UnemiUIElement = OverlayUI.Build<OverlayUnemi>(transform, "Unemi");
		UnemiUIElement.buttons = new GameObject[ButtonCount];
		for (int i = 0; i < ButtonCount; i++)
		{
			UIButton button = PopupView.AddButton(UnemiUIElement.buttonContainer, "button" + i, this, "OnUnemiButton");
			button.gameObject.AddComponent<UISprite>();
			button.transform.localPosition = new Vector3(i * 110, 0, 0);
			UnemiUIElement.buttons[i] = button.gameObject;
		}
		Close();
	}

	/// <summary>
	/// Opens the menu on overlay; a click on the overlay it is open on closes it.
	/// </summary>
	public void OnClick(OverlayController overlay)
	{
		bool openHere = OpenOn != null && OpenOn == overlay && Clickable.Clicking;
		Close();
		if (openHere)
		{
			return;
		}
		OpenOn = overlay;
		_options.AddRange(overlay.FillUnemi(UnemiUIElement));
		UnemiUIElement.gameObject.SetActive(true);
		overlay.RepositionUnemi();
		if (UnemiOpenedEvent != null)
		{
			UnemiOpenedEvent();
		}
	}

	/// <summary>
	/// Closes the menu if it is open on overlay; with reopen it opens again at once, with the options
	/// possible now.
	/// </summary>
	public void CloseIfOpenOn(OverlayController overlay, bool reopen)
	{
		if (overlay != null && OpenOn == overlay)
		{
			Close();
			if (reopen)
			{
				OnClick(overlay);
			}
		}
	}

	private void Close()
	{
		OpenOn = null;
		_options.Clear();
		UnemiUIElement.ClearOverlay();
		UnemiUIElement.gameObject.SetActive(false);
	}

	private void OnUnemiButton()
	{
		GameObject button = UIButton.current.gameObject;
		_options[Array.IndexOf(UnemiUIElement.buttons, button)].OnClick(button);
	}
}
