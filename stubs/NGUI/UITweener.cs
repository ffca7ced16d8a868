// Stand-in for the NGUI UI kit's UITweener (not the real kit): the easing methods tweens name.
using UnityEngine;

public class UITweener : MonoBehaviour
{
	public enum Method
	{
		EaseOut,
	}
}
