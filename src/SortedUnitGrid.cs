/*
 * Grid that orders its children by ascending unitType of their UnitSlider; every child must carry
 * a UnitSlider, and equal types compare as 0.
 */
using System;

public class SortedUnitGrid : UIGrid {
	protected override void Sort(BetterList<UnityEngine.Transform> list)
	{
		list.Sort(delegate(UnityEngine.Transform left, UnityEngine.Transform right)
		          {
			UnitSlider leftSlider = left.GetComponent<UnitSlider>();
			UnitSlider rightSlider = right.GetComponent<UnitSlider>();
			if (leftSlider.unitType < rightSlider.unitType) return -1;
			if (leftSlider.unitType > rightSlider.unitType) return 1;
			return 0;
		});
	}

}
