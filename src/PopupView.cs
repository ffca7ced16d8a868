using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A popup's widgets, on its root. The static helpers are for the views' BuildPrefab(GameObject root)
/// (see PopupManager).
/// </summary>
public class PopupView : MonoBehaviour
{
	/// <summary>
	/// This popup's controller.
	/// </summary>
	public PopupController popupController;

	/// <summary>
	/// Adds a T to the root and links it with the root's view (popupView and popupController).
	/// </summary>
	public static T AddController<T>(GameObject root) where T : PopupController
	{
		T controller = root.AddComponent<T>();
		PopupView view = root.GetComponent<PopupView>();
		controller.popupView = view;
		view.popupController = controller;
		return controller;
	}

	/// <summary>
	/// A new child of parent of that name, holding a new T.
	/// </summary>
	public static T AddChild<T>(GameObject parent, string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return typeof(T) == typeof(Transform) ? child.transform as T : child.AddComponent<T>();
	}

	/// <summary>
	/// A child button whose click calls target's method (wiring that follows Instantiate).
	/// </summary>
	public static UIButton AddButton(GameObject parent, string name, MonoBehaviour target, string method)
	{
		UIButton button = AddChild<UIButton>(parent, name);
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	/// <summary>
	/// Fills each still empty serialized GameObject or component field of owner with a child of
	/// parent named after the field (holding a component of the field's type).
	/// </summary>
	public static void AddFieldChildren(GameObject parent, MonoBehaviour owner)
	{
		for (Type t = owner.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				Type type = f.FieldType;
				bool part = type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract
					&& !typeof(Popup).IsAssignableFrom(type) && !typeof(PopupView).IsAssignableFrom(type) && !typeof(PopupController).IsAssignableFrom(type));
				bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false);
				if (!part || !serialized || (UnityEngine.Object)f.GetValue(owner) != null)
				{
					continue;
				}
				Transform child = AddChild<Transform>(parent, f.Name);
				f.SetValue(owner, type == typeof(GameObject) ? child.gameObject : type == typeof(Transform) ? child : (object)child.gameObject.AddComponent(type));
			}
		}
	}
}
