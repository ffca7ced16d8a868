using System;

/// <summary>
/// GenericPopup's buttons: each runs its action, then closes the popup if told to.
/// </summary>
public class GenericPopupController : PopupController
{
	[NonSerialized] public Action onOK;
	[NonSerialized] public Action onCancel;
	[NonSerialized] public bool closeOnOK = true;
	[NonSerialized] public bool closeOnCancel = true;

	public void OK()
	{
		Clicked(onOK, closeOnOK);
	}

	public void Cancel()
	{
		Clicked(onCancel, closeOnCancel);
	}

	private void Clicked(Action action, bool close)
	{
		action?.Invoke();
		if (close)
		{
			Close();
		}
	}
}
