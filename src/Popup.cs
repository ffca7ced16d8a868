using System;
using UnityEngine;

/// <summary>
/// Sits on a popup's root beside its view and controller; the PopupManager opens and closes it.
/// </summary>
public class Popup : MonoBehaviour
{
	public T GetControllerAs<T>() where T : class
	{
		return GetComponent<PopupController>() as T;
	}

	public T GetViewAs<T>() where T : class
	{
		return GetComponent<PopupView>() as T;
	}

	public bool HasControllerOfType(Type type)
	{
		return type.IsInstanceOfType(GetComponent<PopupController>());
	}

	public void Show()
	{
		PopupManager.Instance.ShowPopup(this);
	}

	public void Close()
	{
		PopupManager.Instance.ClosePopup(this);
	}
}
