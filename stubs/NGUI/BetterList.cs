// Stand-in for the NGUI UI kit's BetterList<T> (not the real kit): a growable list with a sort delegate.
using System.Collections;
using System.Collections.Generic;

public class BetterList<T> : IEnumerable<T>
{
	public delegate int CompareFunc(T left, T right);

	readonly List<T> items = new List<T>();

	public void Add(T item)
	{
		items.Add(item);
	}

	/// <summary>
	/// A stable sort, so rows that compare equal keep their order.
	/// </summary>
	public void Sort(CompareFunc comparer)
	{
		var indexed = new List<KeyValuePair<int, T>>();
		for (int i = 0; i < items.Count; i++)
		{
			indexed.Add(new KeyValuePair<int, T>(i, items[i]));
		}
		indexed.Sort((a, b) =>
		{
			int c = comparer(a.Value, b.Value);
			return c != 0 ? c : a.Key.CompareTo(b.Key);
		});
		items.Clear();
		foreach (var pair in indexed)
		{
			items.Add(pair.Value);
		}
	}

	public IEnumerator<T> GetEnumerator()
	{
		return items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}
}
