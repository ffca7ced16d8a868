using System;
using Engine;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Chooses the units that attack an opponent and sends them.
/// </summary>
public class SelectUnitsController : PopupController
{
	/// <summary>
	/// After each change of the choice, with the choice before it.
	/// </summary>
	public event Action<SelectUnitsController, RWArmy> SelectionChangedEvent;

	public Opponent Opponent { get; private set; }

	public RWArmy chosenUnits = RWArmy.Zero;

	private SelectUnitsView View
	{
		get { return (SelectUnitsView)popupView; }
	}

	/// <summary>
	/// A slider for every unit type at home, up to its count.
	/// </summary>
	public void Init(Opponent opponent)
	{
		Opponent = opponent;
		View.defenseStrengthLabel.text = Formatter.Instance.Display(opponent.DefenseInclStatues, "N0");
		SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>().Army.ForAll((type, count) =>
		{
			if (count > 0)
			{
				GameObject row = Instantiate(View.sliderTemplate.gameObject, View.unitGrid.transform);
				row.name = type.ToString();
				row.SetActive(true);
				UnitSlider slider = row.GetComponent<UnitSlider>();
				slider.ReplaceWithUnit(type);
				slider.maxVal = count;
				slider.UpdateText();
			}
		});
		View.unitGrid.Reposition();
		OnSelectionChanged();
	}

	/// <summary>
	/// Takes the choice from the sliders and shows its attack strength.
	/// </summary>
	public void OnSelectionChanged()
	{
		RWArmy old = chosenUnits;
		chosenUnits = RWArmy.Zero;
		long strength = 0;
		RWMilitaryState military = SingletonMonobehaviour<RWMilitaryState>.Instance;
		foreach (UnitSlider slider in View.unitGrid.GetComponentsInChildren<UnitSlider>())
		{
			if (slider.value > 0)
			{
				RWMilitaryUnit unit = military.GetUnit(slider.unitType);
				chosenUnits += new RWArmy(slider.unitType, slider.value);
				strength += unit.Props.AttackValue(unit.Level) * slider.value;
			}
		}
		View.attackStrengthLabel.text = Formatter.Instance.Display(strength, "N0");
		View.launchAttackButton.isEnabled = !chosenUnits.IsEmpty();
		if (SelectionChangedEvent != null)
		{
			SelectionChangedEvent(this, old);
		}
	}

	/// <summary>
	/// Sends the chosen units at the opponent and closes the scout under this popup too.
	/// </summary>
	public void LaunchAttack()
	{
		if (!chosenUnits.IsEmpty())
		{
			RWBattleManager.Instance.SendArmy(Opponent, chosenUnits);
			PopupManager.Instance.FindOpenPopup<ScoutController>()?.Close();
			Close();
		}
	}
}
