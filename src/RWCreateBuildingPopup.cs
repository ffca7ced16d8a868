using Engine;

/// <summary>
/// Opens a building's popup: for an upgrade, a question naming its cost (or why it cannot be
/// upgraded now) whose OK pays and starts the upgrade; else the statue, storage, armor factory or
/// barracks popup.
/// </summary>
public static class RWCreateBuildingPopup
{
	public static void CreatePopup(RWBuildingType type, bool upgrade)
	{
		if (upgrade)
		{
			Upgrade(type.building);
			return;
		}
		PopupManager popups = PopupManager.Instance;
		Popup popup = type is RWStatue ? popups.CreatePopup<StatueView>() : type is RWStorage ? popups.CreatePopup<StorageView>()
			: type is RWArmorFactory ? popups.CreatePopup<ArmorFactoryView>() : popups.CreatePopup<BarracksView>();
		if (type is RWStatue)
		{
			popup.GetControllerAs<StatueController>().Init((RWStatue)type);
		}
		else
		{
			type.InitPopup(popup.GetControllerAs<PopupController>());
		}
		popup.Show();
	}

	private static void Upgrade(RWBuilding building)
	{
		string reason = building.InProgress ? Localization.Get("building.busy") : building.ReasonWhyCantUpgrade();
		if (reason != null)
		{
			GenericPopup.OKPopup(Localization.Get(building.name), reason).Show();
			return;
		}
		Currencies cost = building.UpgradeCost;
		GenericPopup.OKCancelPopup(Localization.Get(building.name), LocalizationFormat.Get("building.upgrade", SpriteLabelManager.Instance.FormatCurrencies(cost)),
			() => GameState.InstanceAs<RWGameState>().SpendCurrencies(cost, () => building.StartUpgrade(), null, true)).Show();
	}
}
