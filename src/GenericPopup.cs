using System;

/// <summary>
/// A message popup with a title, a body and OK/Cancel buttons; the factories return it unshown.
/// </summary>
public class GenericPopup : Popup
{
	/// <summary>
	/// A message with an OK button that runs onOK and closes it.
	/// </summary>
	public static GenericPopup Notification(string title, string body = "", Action onOK = null)
	{
		return CustomPopup(title, body, true, false, onOK, null, null, true, true, 0);
	}

	public static GenericPopup OKPopup(string title, string body)
	{
		return CustomPopup(title, body, true, false, null, null, null, true, true, 0);
	}

	/// <summary>
	/// OK runs onOK and, if closeOnOK, closes it; Cancel runs onCancel and closes it.
	/// </summary>
	public static GenericPopup OKCancelPopup(string title, string body, Action onOK, Action onCancel = null, bool closeOnOK = true)
	{
		return CustomPopup(title, body, true, true, onOK, onCancel, null, closeOnOK, true, 0);
	}

	/// <summary>
	/// showOK/showCancel show the buttons, whose clicks run onOK/onCancel and then close the popup
	/// if closeOnOK/closeOnCancel; icon names the sprite shown beside the body (none when empty),
	/// iconSize its width and height (unchanged when 0).
	/// </summary>
	public static GenericPopup CustomPopup(string title, string body, bool showOK, bool showCancel, Action onOK, Action onCancel,
		string icon, bool closeOnOK, bool closeOnCancel, int iconSize)
	{
		GenericPopup popup = (GenericPopup)PopupManager.Instance.CreatePopup<GenericPopupView>();
		GenericPopupView view = popup.GetViewAs<GenericPopupView>();
		view.title.text = title;
		view.body.text = body;
		view.okButton.gameObject.SetActive(showOK);
		view.cancelButton.gameObject.SetActive(showCancel);
		view.icon.spriteName = icon;
		view.icon.gameObject.SetActive(!string.IsNullOrEmpty(icon));
		if (iconSize > 0)
		{
			view.icon.SetDimensions(iconSize, iconSize);
		}
		GenericPopupController controller = popup.GetControllerAs<GenericPopupController>();
		controller.onOK = onOK;
		controller.onCancel = onCancel;
		controller.closeOnOK = closeOnOK;
		controller.closeOnCancel = closeOnCancel;
		return popup;
	}
}
