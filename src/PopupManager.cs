using System;
using System.Collections.Generic;
using System.Reflection;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Creates, opens and closes popups. Each view type has one prefab, built in code on first use and
/// kept under an inactive "Prefabs" object below the manager, so its components never wake:
/// the root, named after TView, gets TView and a Popup (TView's [RequireComponent] may name a Popup
/// subclass, as GenericPopupView does); then `public static void BuildPrefab(GameObject root)` is
/// called, found on TView itself or, for views that cannot carry it, on a class named TView's full
/// name plus "Prefab" (e.g. BrareVo.InboxViewPrefab). BuildPrefab adds the controller, the children
/// the view and controller reference and the links popupView/popupController (PopupView's helpers do the common parts),
/// wiring buttons with `new EventDelegate(controller, "Method")` so the wiring follows Instantiate.
/// CreatePopup copies the prefab below the manager; ShowPopup opens the copy; closing destroys it.
/// </summary>
public class PopupManager : SingletonMonobehaviour<PopupManager>
{
	public event Action<Popup> PopupOpenedEvent;
	public event Action<Popup> PopupClosedEvent;
	public event Action AllPopupsClosedEvent;

	private readonly List<Popup> showing = new List<Popup>();
	private readonly Dictionary<Type, GameObject> prefabs = new Dictionary<Type, GameObject>();
	private GameObject prefabContainer;

	public bool ShowingPopups
	{
		get
		{
			showing.RemoveAll(p => p == null);
			return showing.Count > 0;
		}
	}

	public GameObject GetPopupPrefab<TView>() where TView : PopupView
	{
		GameObject prefab;
		if (prefabs.TryGetValue(typeof(TView), out prefab))
		{
			return prefab;
		}
		if (prefabContainer == null)
		{
			prefabContainer = new GameObject("Prefabs");
			prefabContainer.SetActive(false);
			prefabContainer.transform.parent = transform;
		}
		prefab = new GameObject(typeof(TView).Name);
		prefab.transform.parent = prefabContainer.transform;
		prefab.AddComponent<TView>();
		if (prefab.GetComponent<Popup>() == null)
		{
			prefab.AddComponent<Popup>();
		}
		Type[] args = { typeof(GameObject) };
		Type prefabClass = typeof(TView).Assembly.GetType(typeof(TView).FullName + "Prefab");
		MethodInfo build = typeof(TView).GetMethod("BuildPrefab", BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly, null, args, null)
			?? prefabClass.GetMethod("BuildPrefab", BindingFlags.Public | BindingFlags.Static, null, args, null);
		build.Invoke(null, new object[] { prefab });
		prefabs[typeof(TView)] = prefab;
		return prefab;
	}

	/// <summary>
	/// A new, not yet shown copy of TView's prefab.
	/// </summary>
	public Popup CreatePopup<TView>() where TView : PopupView
	{
		GameObject copy = Instantiate(GetPopupPrefab<TView>(), transform);
		return copy.GetComponent<Popup>();
	}

	public void ShowPopup(Popup popup)
	{
		if (showing.Contains(popup))
		{
			return;
		}
		showing.Add(popup);
		popup.GetControllerAs<PopupController>()?.RunOpenHooks(popup);
		PopupOpenedEvent?.Invoke(popup);
	}

	/// <summary>
	/// The controller of the topmost open popup that has a TController, or null.
	/// </summary>
	public TController FindOpenPopup<TController>() where TController : PopupController
	{
		for (int i = showing.Count - 1; i >= 0; i--)
		{
			TController controller = showing[i] == null ? null : showing[i].GetControllerAs<TController>();
			if (controller != null)
			{
				return controller;
			}
		}
		return null;
	}

	/// <summary>
	/// Closes an open popup (OnPopupClosing, OnPopupClosed, the events) and destroys it; closing it
	/// again does nothing.
	/// </summary>
	public void ClosePopup(Popup popup)
	{
		if (popup == null)
		{
			return;
		}
		if (showing.Remove(popup))
		{
			popup.GetControllerAs<PopupController>()?.RunCloseHooks(popup);
			PopupClosedEvent?.Invoke(popup);
			if (!ShowingPopups)
			{
				AllPopupsClosedEvent?.Invoke();
			}
		}
		Destroy(popup.gameObject);
	}

	public void CloseAllPopups()
	{
		while (ShowingPopups)
		{
			ClosePopup(showing[showing.Count - 1]);
		}
	}
}
