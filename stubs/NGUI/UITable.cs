// Stand-in for the NGUI UI kit's UITable (not the real kit): lays its active children out in columns sized by their widgets.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public int columns = 0;
	public Vector2 padding = Vector2.zero;

	/// <summary>
	/// Places the active children left to right, starting a new row after each `columns` children.
	/// </summary>
	public virtual void Reposition()
	{
		var list = new BetterList<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child.gameObject.activeSelf) list.Add(child);
		}
		Sort(list);
		float x = 0f;
		float y = 0f;
		float rowHeight = 0f;
		int column = 0;
		foreach (Transform t in list)
		{
			UIWidget w = t.GetComponent<UIWidget>();
			float width = w != null ? w.width : 0f;
			float height = w != null ? w.height : 0f;
			t.localPosition = new Vector3(x + padding.x, y - padding.y, t.localPosition.z);
			x += width + 2f * padding.x;
			rowHeight = Mathf.Max(rowHeight, height + 2f * padding.y);
			if (columns > 0 && ++column >= columns)
			{
				column = 0;
				x = 0f;
				y -= rowHeight;
				rowHeight = 0f;
			}
		}
	}

	protected virtual void Sort(BetterList<Transform> list)
	{
	}
}
