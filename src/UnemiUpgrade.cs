using UnityEngine;

/// <summary>
/// The click menu's upgrade option of a building with more levels: asks whether to pay for the
/// next level, or tells why the building cannot be upgraded.
/// </summary>
public class UnemiUpgrade : UnemiBuildingButton {

	public override string image {
		get { return "button upgrade"; }
	}

	public override void OnClick(GameObject clickedObject) {
		RWCreateBuildingPopup.CreatePopup(buildingtypeComponent, true);
		base.OnClick(clickedObject);
	}

	public override bool OptionPossible() {
		return !buildingComponent.InProgress;
	}
}
