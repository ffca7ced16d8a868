// Stand-in for the NGUI UI kit's UIProgressBar (not the real kit): a value from 0 to 1 with change delegates.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			mValue = val;
			EventDelegate.Execute(onChange);
		}
	}
}
