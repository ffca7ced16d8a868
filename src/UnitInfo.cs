/*
 * Fills a unit info panel from a RWMilitaryUnit at its current level and wires up the recruit
 * button.
 */
using UnityEngine;
using System;


public class UnitInfo : MonoBehaviour {
	public UIButton sprite;
	public UILabel unitNameLabel;
	public UILabel unitLevelLabel;
	public UILabel attackValue;
	public UILabel defenseValue;
	public UILabel marchingTimeValue;
	public UILabel trainingTimeValue;
	public UILabel costsValue;
	public UIButton recruitButton;
	
	public void Init(RWMilitaryUnit unit, UIEventListener.VoidDelegate buttonClickedAction){
		unitNameLabel.text = Localization.Get(unit.name);
		unitLevelLabel.text = unit.Level+"";
		attackValue.text = unit.Props.AttackValue(unit.Level)+"";
		defenseValue.text = unit.Props.DefenseValue(unit.Level)+"";
		marchingTimeValue.text = unit.Props.SpeedValue (unit.Level)+"";
		// Training time goes through the time formatter and cost through the currency formatter;
		// the other stats are plain numbers.
		trainingTimeValue.text = Engine.Formatter.Instance.FormatTime(unit.Props.TrainingTime(unit.Level));
		costsValue.text = IXBERO.Core.SingletonMonobehaviour<Engine.SpriteLabelManager>.Instance.FormatCurrencies(unit.Props.TrainingCost(unit.Level), Engine.SpriteLabelFormatOptions.None);
		// The button sprite name is the unit's ToString in lower case.
		sprite.normalSprite = unit.ToString().ToLower();
		// Assignment replaces any earlier click handler, so repeated Init calls do not stack
		// actions.
		UIEventListener.Get(recruitButton.gameObject).onClick = buttonClickedAction;
	}
}
