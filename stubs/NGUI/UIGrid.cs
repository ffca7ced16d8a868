// Stand-in for the NGUI UI kit's UIGrid (not the real kit): lays its active children out in a row of cells, in the order its Sort gives.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	const float CellWidth = 200f;

	public virtual void Reposition()
	{
		BetterList<Transform> list = ActiveChildren(transform);
		Sort(list);
		int x = 0;
		foreach (Transform t in list)
		{
			t.localPosition = new Vector3(CellWidth * x++, 0f, t.localPosition.z);
		}
	}

	internal static BetterList<Transform> ActiveChildren(Transform parent)
	{
		var list = new BetterList<Transform>();
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.gameObject.activeSelf) list.Add(child);
		}
		return list;
	}

	/// <summary>
	/// Keeps the children's order; subclasses reorder the list.
	/// </summary>
	protected virtual void Sort(BetterList<Transform> list)
	{
	}
}
