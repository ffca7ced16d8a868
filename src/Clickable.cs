using UnityEngine;

/// <summary>
/// Makes an object clickable; the click message reaches everyone listening on OnClickEvent.
/// </summary>
public class Clickable : MonoBehaviour
{
	public delegate void ClickHandler(GameObject target);

	public event ClickHandler OnClickEvent;

	/// <summary>
	/// The Clickable of the component's (or the) object, added when missing.
	/// </summary>
	public static Clickable Instance(Component component)
	{
		return Instance(component.gameObject);
	}

	public static Clickable Instance(GameObject go)
	{
		Clickable clickable = go.GetComponent<Clickable>();
		if (clickable == null)
		{
			clickable = go.AddComponent<Clickable>();
		}
		return clickable;
	}

	/// <summary>
	/// True while a click is handed to the listeners.
	/// </summary>
	public static bool Clicking { get; private set; }

	private void OnClick()
	{
		Clicking = true;
		OnClickEvent?.Invoke(gameObject);
		Clicking = false;
	}
}
