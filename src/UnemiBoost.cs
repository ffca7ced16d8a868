/*
 * Building button that opens the building popup for its type, showing an info icon until the
 * building is activated and a boost icon otherwise.
 */
using UnityEngine;

public class UnemiBoost : UnemiBuildingButton {

	public override string image {
		get {
			if (buildingComponent.activateBuilding != null && !buildingComponent.activateBuilding.IsActivated) {
				return "button info";
			} else {
				return "button boost";				
			}
		}
	}
	
	public override void OnClick(GameObject clickedObject) {
		RWCreateBuildingPopup.CreatePopup(buildingtypeComponent, false);
		base.OnClick(clickedObject);
	}

    public override bool OptionPossible() {

        // Unavailable while the building is in progress or repairing.
        return !buildingComponent.InProgress && !buildingComponent.IsRepairing;
    }

}
