using System;
using UnityEngine;
/**
 * A control with a label that says how many there are, plus and minus plus set to arbitrary values.
 */
public class UnitAdder : MonoBehaviour {
	public UILabel _label;
	public long value;
	public RWEnums.UnitType unitType;
	
	public void PlusOne() {
		// Changes are clamped in NewValue, so MinOne at zero stays at 0.
		Change(1);
	}
	
	public void MinOne() {
		Change(-1);
	}
	
	public virtual void Change(long delta) {
		NewValue(value+delta);
	}
	
	public virtual void NewValue(long newval) {
		// Negative values are clamped to 0; there is no upper bound here, UnitSlider adds one.
		value = Math.Max(0, newval);
		UpdateText();
	}
	
	public virtual void UpdateText() {
		_label.text = Engine.Formatter.Instance.DisplayShort(value, 1);
	}
}
