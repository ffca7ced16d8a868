using UnityEngine;

/// <summary>
/// Makes an object clickable; the click message reaches everyone listening on OnClickEvent.
/// </summary>
public class Clickable : MonoBehaviour
{
	public delegate void ClickHandler(GameObject target);

	public event ClickHandler OnClickEvent;

	/// <summary>
	/// The Clickable of the component's object, added when missing.
	/// </summary>
	public static Clickable Instance(Component component)
	{
		Clickable clickable = component.GetComponent<Clickable>();
		if (clickable == null)
		{
			clickable = component.gameObject.AddComponent<Clickable>();
		}
		return clickable;
	}

	private void OnClick()
	{
		if (OnClickEvent != null)
		{
			OnClickEvent(gameObject);
		}
	}
}
