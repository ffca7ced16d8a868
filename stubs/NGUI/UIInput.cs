// Stand-in for the NGUI UI kit's UIInput (not the real kit): a text field whose changes run its delegates with UIInput.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public static UIInput current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] string mValue = string.Empty;

	public string value
	{
		get { return mValue; }
		set
		{
			if (value == null) value = string.Empty;
			if (mValue == value) return;
			mValue = value;
			UIInput previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}
}
