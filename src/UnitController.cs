/*
 * Drives a unit info popup. Init reads the chosen unit from the military state, fills the view
 * with its stats, costs and next-level gains, and subscribes to research start and finish events
 * so the upgrade controls refresh; OnPopupClosed removes those subscriptions. UpgradeUnit, OnFixit
 * and SpeedUpUnitUpgrade work on the armor factory returned by the buildings manager, by spending
 * currencies, opening shop or armory popups, or requesting speedups. Every method after Init reads
 * the _unit field that Init sets, so Init has to run first.
 */
using UnityEngine;
using Engine;
using IXBERO.Core;

public class UnitController : PopupController
{
	/// <summary>
	/// Set by Init and read by every other method.
	/// </summary>
	private RWMilitaryUnit _unit;

	/// <summary>
	/// The cast fails if the popup was created with a different view type.
	/// </summary>
	public UnitView unitview { get { return (UnitView)popupView; } }

	/// <summary>
	/// upgradeInfo is passed to the view to choose which pane is shown first.
	/// </summary>
	public void Init(RWEnums.UnitType unit, bool upgradeInfo=false)
	{
		unitview.ChoosePane(upgradeInfo);

		_unit = SingletonMonobehaviour<RWMilitaryState>.Instance.GetUnit(unit);

		// At maximum level there is nothing left to research, so the upgrade cost text is cleared.
		if (_unit.Level < _unit.Props.MaximumLevel)
		{
			unitview.upgradeCosts.text = SingletonMonobehaviour<SpriteLabelManager>.Instance.FormatCurrencies(_unit.ResearchCost, SpriteLabelFormatOptions.None);
		}
		else
		{
			unitview.upgradeCosts.text = string.Empty;
		}

		unitview.description.text = Localization.Get(_unit.name + ".description");
		unitview.unitNameLabel.text = Localization.Get(_unit.name);
		unitview.unitLevelLabel.text = LocalizationFormat.GetDeep("level", _unit.Level);

		unitview.SetImage(_unit.name);

		// attackValue, defenseValue and marchingTimeSeconds are kept for the next-level
		// differences computed further down.
		long attackValue = (_unit.Props.AttackValue( _unit.Level));
		// The same text goes into both the info pane and the upgrade pane.
		unitview.attackValue.text = unitview.upgrade_attackValue.text = Formatter.Instance.Display(attackValue, "N0");

		long defenseValue = (_unit.Props.DefenseValue( _unit.Level));
		unitview.defenseValue.text = unitview.upgrade_defenseValue.text = Formatter.Instance.Display(defenseValue, "N0");

		// bonus acts as a percentage where 100 means no change, and the label shows only above
		// 100. Example: defense 200 with bonus 150 gives 200*150/100 = 300, so the label shows the
		// difference, +100. Integer division drops any fraction.
		long bonus = SingletonMonobehaviour<RWStatueState>.Instance.DefenseBonus(_unit.name);
		if (bonus > 100)
		{
			long defense = _unit.Props.DefenseValue(_unit.Level);
			long defenseBonusValue = defense*bonus/100;

			unitview.defenseValueBonus.text = Formatter.Instance.Display(defenseBonusValue-defense, "+#;-#;0");
			unitview.defenseValueBonus.color = new Color(1.0f, 0.5f, 0.0f);
			unitview.defenseValueBonus.gameObject.SetActive(true);
		}
		else
		{
			unitview.defenseValueBonus.gameObject.SetActive(false);
		}

		long marchingTimeSeconds = (_unit.Props.SpeedValue( _unit.Level) );
		unitview.marchingTimeValue.text = unitview.upgrade_marchingTimeValue.text = Formatter.Instance.FormatTime(marchingTimeSeconds);

		long trainingTimeSeconds = (_unit.Props.TrainingTime(_unit.Level));
		unitview.trainingTimeValue.text = Formatter.Instance.FormatTime(trainingTimeSeconds);

		Currencies trainingCosts = _unit.Props.TrainingCost(_unit.Level);
		unitview.trainingCostsValue.text = SingletonMonobehaviour<SpriteLabelManager>.Instance.FormatCurrencies(trainingCosts, SpriteLabelFormatOptions.None);

		if (_unit.Level < _unit.Props.MaximumLevel)
		{
			// Each gain is the next level's value minus the current one, cast to int. A gain of
			// zero or less leaves the label text empty, but the label object is still activated
			// below.
			int addAttackValue = (int)(_unit.Props.AttackValue( _unit.Level+1) - attackValue);
			unitview.attackValuePlus.text = (addAttackValue > 0) ? LocalizationFormat.GetDeep("plus", addAttackValue) : string.Empty;

			int addDefenseValue = (int)(_unit.Props.DefenseValue(_unit.Level+1) - defenseValue);
			unitview.defenseValuePlus.text = (addDefenseValue > 0) ? LocalizationFormat.GetDeep("plus", addDefenseValue) : string.Empty;

			int addMarchingTime = (int)(_unit.Props.SpeedValue(_unit.Level+1) - marchingTimeSeconds);
			unitview.marchingTimeValuePlus.text = (addMarchingTime > 0) ? LocalizationFormat.GetDeep("plus", addMarchingTime) : string.Empty;

			unitview.attackValuePlus.gameObject.SetActive(true);
			unitview.defenseValuePlus.gameObject.SetActive(true);
			unitview.marchingTimeValuePlus.gameObject.SetActive(true);
		}
		else
		{
			unitview.attackValuePlus.gameObject.SetActive(false);
			unitview.defenseValuePlus.gameObject.SetActive(false);
			unitview.marchingTimeValuePlus.gameObject.SetActive(false);
		}

		// Recruit costs show only when the unit is unlocked and its military building is
		// constructed. Otherwise the reason label takes their place.
		bool unlocked = _unit.Unlocked && _unit.RequisiteMilitaryBuildingConstructed;

		unitview.costsRoot.SetActive(unlocked);
		unitview.cantRecruitLabel.gameObject.SetActive(!unlocked);

		if (!unlocked)
		{
			unitview.cantRecruitLabel.text = _unit.ReasonCannotRecruit(false);
		}

		SingletonMonobehaviour<RWMilitaryState>.Instance.ResearchStartedEvent += UpdateUnitProperties;
		SingletonMonobehaviour<RWMilitaryState>.Instance.ResearchFinishedEvent += UpdateUnitProperties;

		// Called once directly, so the upgrade controls are correct before any research event
		// fires.
		UpdateUnitProperties(_unit);
	}

	protected override void OnPopupClosed(Popup p)
	{
		SingletonMonobehaviour<RWMilitaryState>.Instance.ResearchStartedEvent -= UpdateUnitProperties;
		SingletonMonobehaviour<RWMilitaryState>.Instance.ResearchFinishedEvent -= UpdateUnitProperties;
	}

	/// <summary>
	/// With no armor factory, it opens the Army tab of the shop, reusing an open shop popup and
	/// closing any open armory popup, then closes this popup. Otherwise the next step depends on
	/// whether the unit's building exists, whether the factory is busy, and whether the factory is
	/// high enough for the upgrade.
	/// </summary>
	public void OnFixit()
	{
		RWArmorFactory armorFactory = SingletonMonobehaviour<RWBuildingsManager>.Instance.GetArmorFactory();

		if (armorFactory == null) //If this isn't your city...
		{
			ArmorFactoryController armorController = SingletonMonobehaviour<PopupManager>.Instance.FindOpenPopup<ArmorFactoryController>();
			if (armorController != null)
			{
				armorController.Close();
			}

			ShopController shopController = SingletonMonobehaviour<PopupManager>.Instance.FindOpenPopup<ShopController>();
			if(shopController == null)
			{
				Popup shopPopup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ShopView>() ;
				shopController = shopPopup.GetControllerAs<ShopController>();
			}

			shopController.OpenBuildingShop(RWEnums.ShopType.Army);
			Close();
			return;
		}

		// Closing all popups first leaves the popup opened below as the only one showing.
		SingletonMonobehaviour<PopupManager>.Instance.CloseAllPopups();

		if (!_unit.RequisiteMilitaryBuildingConstructed) //Assume this means that we don't have a Training Ground in this city.
		{
			Popup shopPopup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ShopView>();
			shopPopup.GetControllerAs<ShopController>().OpenBuildingShop(RWEnums.ShopType.Army);
		}
		else if (armorFactory.IsBusy) //See if it's busy.
		{
			//If busy, go to the Armory popup, and open it to the unit upgrade section.
			Popup popup = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ArmorFactoryView>();
			ArmorFactoryController armorFactoryController = popup.GetControllerAs<ArmorFactoryController>();
			armorFactory.InitPopup(armorFactoryController);
			armorFactoryController.OnDisplayUnitUpgrade();
			SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(popup);
		}
		else if (!_unit.ArmorFactoryEnoughForUpgrade) //If not, go to its upgrade
		{
			RWCreateBuildingPopup.CreatePopup(armorFactory, true);
		}
	}

	/// <summary>
	/// Research starts only when the factory is idle. The start, the refresh and the popup handling
	/// run inside the callback passed to SpendCurrencies. A busy factory instead gets an OK/Cancel
	/// popup offering a speedup of its current research or building work.
	/// </summary>
	public void UpgradeUnit()
	{
		RWArmorFactory armorFactory = SingletonMonobehaviour<RWBuildingsManager>.Instance.GetArmorFactory();

		if (armorFactory == null)
		{
			Debug.LogWarning("Tried to upgrade without armor_factory");
			return;
		}

		if (!armorFactory.IsBusy)
		{
			Currencies cost = _unit.ResearchCost;

			RWGameState state = SingletonMonobehaviour<GameState>.InstanceAs<RWGameState>();

			state.SpendCurrencies(cost, delegate()
			                      {
				armorFactory.StartResearching( _unit);
				UpdateUnitProperties(_unit);

				Close();

				ArmorFactoryController armorController = SingletonMonobehaviour<PopupManager>.Instance.FindOpenPopup<ArmorFactoryController>();
				// armorview stays null when an armory popup is already open, so ShowPopup runs
				// only for a newly created one.
				Popup armorview = null;
				if (armorController == null) //Will be null if coming from the Training Grounds.
				{
					armorview = SingletonMonobehaviour<PopupManager>.Instance.CreatePopup<ArmorFactoryView>();
					armorController = armorview.GetControllerAs<ArmorFactoryController>();
				}
				armorFactory.InitPopup(armorController);
				armorController.OnDisplayUnitUpgrade();
				if (armorview != null) {
					SingletonMonobehaviour<PopupManager>.Instance.ShowPopup(armorview);
				}
			});
		}
		else
		{
			if (armorFactory.IsResearching)
			{
				// The speedup cost is derived from the research time remaining and is put into the
				// message.
				Currencies researchSpeedupCost = RWCurrencies.UnitResearchSpeedupCosts(armorFactory.ResearchTimeRemaining);

				GenericPopup.OKCancelPopup(
					Localization.Get("unit.armorfactory_busy.title"),
					LocalizationFormat.GetDeep("unit.armorfactory_busy.research", armorFactory.ResearchingUnit.name, researchSpeedupCost),
					() => {
						armorFactory.RequestSpeedup();
					}
				).Show();
			}
			else
			{
				Currencies buildingSpeedupCost;

				// Construction time takes precedence over upgrade time; when neither applies,
				// Currencies.Zero is shown.
				if(!armorFactory.building.IsConstructed)
					buildingSpeedupCost = RWCurrencies.BuildingSpeedupCosts(armorFactory.building.ConstructionTimeLeft);
				else if(armorFactory.building.IsUpgrading)
					buildingSpeedupCost = RWCurrencies.BuildingSpeedupCosts(armorFactory.building.UpgradeTimeLeft);
				else
					buildingSpeedupCost = Currencies.Zero;

				GenericPopup.OKCancelPopup(
					Localization.Get("unit.armorfactory_busy.title"),
					LocalizationFormat.GetDeep("unit.armorfactory_busy.building", buildingSpeedupCost),
					() => {
						armorFactory.building.RequestSpeedup();
					}
				).Show();
			}
		}
	}

	/// <summary>
	/// Requests the speedup with no confirmation, then refreshes the upgrade controls.
	/// </summary>
	public void SpeedUpUnitUpgrade()
	{
		RWArmorFactory armorFactory = SingletonMonobehaviour<RWBuildingsManager>.Instance.GetArmorFactory();
		armorFactory.RequestSpeedup();

		UpdateUnitProperties(_unit);
	}

	/// <summary>
	/// Event handler that ignores events for other unit types, so research on one unit leaves
	/// another unit's popup unchanged.
	/// </summary>
	private void UpdateUnitProperties(RWMilitaryUnit unit)
	{
		if (unit.unitType == _unit.unitType)
		{
			if (_unit.CanUpgrade)
			{
				SetUpgradeElements(true, string.Empty);
			}
			else
			{
				SetUpgradeElements(false, _unit.ReasonCannotUpgrade(false));
			}
		}
	}

	/// <summary>
	/// The costs and start button show only when an upgrade is possible; otherwise the blocker
	/// shows the reason. The fix-it link appears only below maximum level, because a unit at
	/// maximum level has no upgrade to unblock.
	/// </summary>
	private void SetUpgradeElements(bool canUpgrade, string reasonWhyCantUpgrade)
	{
		unitview.upgradeCosts.gameObject.SetActive(canUpgrade);
		unitview.startUpgradeButton.gameObject.SetActive(canUpgrade);

		unitview.SetBlocker(!canUpgrade, reasonWhyCantUpgrade);
		unitview.SetFixitLink(!canUpgrade && _unit.Level < _unit.Props.MaximumLevel);
	}
}
