/*
 * Grid that orders its children by their UnitInfoBarDisplay's bar value, largest first.
 */
using UnityEngine;
using System;

public class UnitDisplayTable : UIGrid {
	protected override void Sort(BetterList<Transform> list)
	{
		// Sorted in decreasing order of bar value
		BetterList<Transform>.CompareFunc sortBar = delegate(Transform x, Transform y) { 
			return CompareBarValues(getBarValueFromTransform(x), getBarValueFromTransform(y)); };
		
		list.Sort(sortBar);
	}
	
	protected float getBarValueFromTransform(Transform t) {
		return t.gameObject.GetComponent<UnitInfoBarDisplay>().displayBar.value;
	}
	
	/// <summary>
	/// The comparison is reversed: 0.8 against 0.3 returns -1, so 0.8 sorts first; equal values
	/// return 0.
	/// </summary>
	protected int CompareBarValues(float x, float y) {
		if (x < y) return 1;
		if (x == y) return 0;
		return -1;
	}
}
