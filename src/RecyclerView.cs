using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of columns: Initialize shows count columns (each a ShopItems with rows empty slots and a
/// UIWidget), reusing those made before, has bind fill each and lays them out itemSpacing apart.
/// </summary>
public class RecyclerView : MonoBehaviour
{
	public int itemSpacing = 10;
	public int rows = 2;
	private readonly List<GameObject> columns = new List<GameObject>();

	public void Initialize(int count, Action<GameObject, int> bind)
	{
		for (int i = 0; i < Math.Max(count, columns.Count); i++)
		{
			if (i == columns.Count)
			{
				GameObject column = new GameObject("column" + i);
				column.transform.parent = transform;
				column.AddComponent<ShopItems>().items = new ShopItem[rows];
				column.AddComponent<UIWidget>();
				columns.Add(column);
			}
			columns[i].SetActive(i < count);
			if (i < count)
			{
				bind(columns[i], i);
				columns[i].transform.localPosition = new Vector3(i * (columns[i].GetComponent<UIWidget>().width + itemSpacing), 0, 0);
			}
		}
	}
}
