// Stand-in for the NGUI UI kit's UIButton (not the real kit): runs its click delegates when clicked while enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public static UIButton current;

	public string normalSprite;
	public bool isEnabled = true;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>
	/// The click message NGUI's camera sends to the touched object.
	/// </summary>
	protected virtual void OnClick()
	{
		if (!isEnabled || !enabled) return;
		UIButton previous = current;
		current = this;
		EventDelegate.Execute(onClick);
		current = previous;
	}
}
