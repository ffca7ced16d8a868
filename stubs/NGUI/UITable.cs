// Stand-in for the NGUI UI kit's UITable (not the real kit): lays its active children out in a row sized by their widgets.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public virtual void Reposition()
	{
		BetterList<Transform> list = UIGrid.ActiveChildren(transform);
		Sort(list);
		float x = 0f;
		foreach (Transform t in list)
		{
			t.localPosition = new Vector3(x, 0f, t.localPosition.z);
			UIWidget w = t.GetComponent<UIWidget>();
			if (w != null) x += w.width;
		}
	}

	protected virtual void Sort(BetterList<Transform> list)
	{
	}
}
