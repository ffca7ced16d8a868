// Stand-in for the NGUI UI kit's UIGrid (not the real kit): lays its children out in cells, in the order its Sort gives.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal, Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive = true;

	/// <summary>
	/// Places the children row by row (or column by column), skipping inactive ones.
	/// </summary>
	public virtual void Reposition()
	{
		var list = new BetterList<Transform>();
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (!hideInactive || child.gameObject.activeSelf) list.Add(child);
		}
		Sort(list);
		int x = 0;
		int y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, depth)
				: new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}

	/// <summary>
	/// Keeps the children's order; subclasses reorder the list.
	/// </summary>
	protected virtual void Sort(BetterList<Transform> list)
	{
	}
}
