using IXBERO.Core;

/// <summary>
/// Shows the units at home and those in training.
/// </summary>
public class MilitaryController : PopupController
{
	protected override void OnPopupOpening(Popup p)
	{
		RWGameState state = SingletonMonobehaviour<Engine.GameState>.InstanceAs<RWGameState>();
		MilitaryView view = (MilitaryView)bar;
		view.armyLabel.text = state.Army.ToString();
		view.trainingLabel.text = state.ArmyTraining.ToString();
	}
}
