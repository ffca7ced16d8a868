/*
 * Button that asks the player to confirm, then buys off the container's current opponent; it is
 * offered only while that opponent's scout hangs around and no army is underway.
 */
using UnityEngine;

public class UnemiBribeOpponent : UnemiButton {

	[Engine.SelfReference]
	public OpponentContainer item;
	
	public override string image {
		get {
			return "button cancel";
		}
	}
	public override void OnClick(GameObject clickedObject) {
		GenericPopup
			.OKCancelPopup(Localization.Get("replace_opponent.title"),
			               LocalizationFormat.Get("replace_opponent.body", item.CurrentOpponent.Name),
			               () => item.BuyOff (),
			               null)
			.Show();
	}

	public override bool OptionPossible() {
		if (item.HasOpponent && item.CurrentOpponent.ScoutHangingAround && !item.CurrentOpponent.ArmyIsUnderway) {
			return true;
		}
		return false;
	}
}
