using Engine;

/// <summary>
/// Shows the scouted opponent: level, defence with statues, army and defences, and the loot a win
/// would take.
/// </summary>
public class ScoutController : PopupController
{
	public Opponent _opponent;

	public void Init(Opponent opponent)
	{
		_opponent = opponent;
		ScoutView view = (ScoutView)popupView;
		view.nameLabel.text = opponent.Name;
		view.levelLabel.text = Formatter.Instance.Display(opponent.Level, "N0");
		view.defenseLabel.text = Formatter.Instance.Display(opponent.DefenseInclStatues, "N0");
		view.armyLabel.text = opponent.ArmyToString() + opponent.DefenseToString();
		view.lootLabel.text = SpriteLabelManager.Instance.FormatCurrencies(opponent.Possessions * RWBattleProperties.Instance.LootGainPercentages / 100L);
	}

	/// <summary>
	/// Goes on to choosing the units that attack, opened over the scout.
	/// </summary>
	public void Attack()
	{
		Popup popup = PopupManager.Instance.CreatePopup<SelectUnitsView>();
		popup.GetControllerAs<SelectUnitsController>().Init(_opponent);
		popup.Show();
	}
}
