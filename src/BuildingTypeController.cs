using System;

/// <summary>
/// The popup of one building: the building and its type component (handed over by the type's
/// InitPopup), shown by name and level as it opens.
/// </summary>
public class BuildingTypeController : PopupController
{
	public UILabel title;
	public UILabel subtitle;
	[NonSerialized] public RWBuilding building;
	[NonSerialized] public RWBuildingType specificBuilding;

	protected override void OnPopupOpening(Popup p)
	{
		base.OnPopupOpening(p);
		title.text = Localization.Get(building.name);
		subtitle.text = LocalizationFormat.GetDeep("level", building.CurrentLevel);
	}
}
