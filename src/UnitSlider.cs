using System;
using UnityEngine;

/**
 * A slider that changes it's corresponding value and max.
 * Also used during combat review to control how many units are in each attacking squad.
 * i.e. Marines in forward squad, maks between 0 and number of marines you have.
 */
public class UnitSlider : UnitAdder {
	public UISlider slider;
	public long maxVal;
	public SelectUnitsView view;
	public UILabel namelabel;
	public UISprite unitIcon;
	public UIButton unitButton;
	
	public override void NewValue(long newval) {
		// Clamped to 0..maxVal; if maxVal is negative the result is 0.
		value = Math.Max(0, Math.Min(maxVal, newval));
		UpdateText();
		// Every change notifies the view, including changes made from the slider.
		view.selectionChanged();
	}

	// Respond to slider value change and update current value
	public void SliderChanged() {
		// Ensure discrete values only
		NewValue((long)GetClosestDiscreteFraction(slider.value));
	}
	
	// Used by unemi to setup the UnitsSelectedSummary view and display the npc's defenders.
	public void ReplaceWithUnit(RWEnums.UnitType unitType){
		this.unitType = unitType;
		RWMilitaryUnit model = IXBERO.Core.SingletonMonobehaviour<RWMilitaryState>.Instance.GetUnit(unitType);
		unitIcon.spriteName = model.name;
		namelabel.text = model.LocalName;
		unitButton.normalSprite = model.name;
		// Setting the field directly skips clamping, text update and view notification.
		value = 0L;
	}
	
	/// <summary>
	/// Rounds maxVal * sliderVal to the nearest whole number, with halves rounding down. For maxVal
	/// 10 and slider 0.46, 4.6 becomes 5; for 0.45, 4.5 becomes 4.
	/// </summary>
	private int GetClosestDiscreteFraction(float sliderVal){
		float expValue = maxVal * sliderVal;
		int floorVal = (int)expValue;
		int ceilVal = floorVal + 1;
		if (ceilVal - expValue < expValue - floorVal) {
			return ceilVal;
		} else {
			return floorVal;
		}
	}
	
	public void UpdateSliderMax() {
	}
}
