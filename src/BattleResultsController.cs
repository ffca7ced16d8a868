using Engine;

/// <summary>
/// Shows a battle log: won or lost for this player, the other side, the loot and the attacker's losses.
/// </summary>
public class BattleResultsController : PopupController
{
	public void Init(BattleLog log)
	{
		BattleResultsView view = (BattleResultsView)popupView;
		view.titleLabel.text = Localization.Get(log.ViewingPlayerWon ? "battle.won" : "battle.lost");
		view.opponentLabel.text = log.IsAttackAction ? log.Defender.Name : log.Attacker.Name;
		view.lootLabel.text = SpriteLabelManager.Instance.FormatCurrencies(log.Loot);
		view.lossesLabel.text = new RWArmy((log.AttackingArmy - log.SurvivingArmy).Entries.FindAll(e => e.Value > 0)).ToString();
	}
}
