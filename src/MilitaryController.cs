using System;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Recruits units: a row with its values and recruit button for every unit type, and the army at
/// home and in training, shown anew after each recruit and while open.
/// </summary>
public class MilitaryController : PopupController
{
	protected override void OnPopupOpening(Popup p)
	{
		MilitaryView view = (MilitaryView)popupView;
		foreach (RWEnums.UnitType type in Enum.GetValues(typeof(RWEnums.UnitType)))
		{
			GameObject row = Instantiate(view.unitTemplate.gameObject, view.unitGrid.transform);
			row.name = type.ToString();
			row.SetActive(true);
			row.GetComponent<UnitInfo>().Init(SingletonMonobehaviour<RWMilitaryState>.Instance.GetUnit(type), go => RWArmyTraining.Instance.Recruit(type));
		}
		view.unitGrid.Reposition();
		Update();
	}

	private void Update()
	{
		RWGameState state = SingletonMonobehaviour<Engine.GameState>.InstanceAs<RWGameState>();
		MilitaryView view = (MilitaryView)popupView;
		view.armyLabel.text = state.Army.ToString();
		view.trainingLabel.text = state.ArmyTraining.ToString();
	}
}
