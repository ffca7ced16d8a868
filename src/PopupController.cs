using UnityEngine;

/// <summary>
/// A popup's logic, on its root; the PopupManager calls the OnPopup hooks as it opens and closes.
/// </summary>
public class PopupController : MonoBehaviour
{
	/// <summary>
	/// This popup's view.
	/// </summary>
	public PopupView popupView;

	protected virtual void OnPopupOpening(Popup p)
	{
	}

	protected virtual void OnPopupOpened(Popup p)
	{
	}

	protected virtual void OnPopupClosing(Popup p)
	{
	}

	protected virtual void OnPopupClosed(Popup p)
	{
	}

	public void Close()
	{
		GetComponent<Popup>().Close();
	}

	internal void RunOpenHooks(Popup p)
	{
		OnPopupOpening(p);
		OnPopupOpened(p);
	}

	internal void RunCloseHooks(Popup p)
	{
		OnPopupClosing(p);
		OnPopupClosed(p);
	}
}
