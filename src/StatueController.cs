/*
 * Fills a statue popup from the statue's building and properties. It sets a header (sprite, name,
 * level, description and upgrade flag), a right panel with the resource production boost and its
 * building icon, and a left panel with the unit defence boost. It also sets up three boost
 * options, each with a duration and a gold price. Init must set the statue before the popup opens.
 * SelectBoost spends gold for the chosen option; only when the spend callback runs does it close
 * the popup, start the boost and record the spend.
 */
using UnityEngine;
using IXBERO.Core;
using Engine;

public class StatueController : PopupController
{
    public ResourceBuildingPair[] resourceBuildingSprites;

	private StatueView _view { get { return (StatueView)popupView; } }

    public RWStatue statue { get; set; }

    public void Init(RWStatue statue)
    {
        this.statue = statue;
    }

    protected override void OnPopupOpening(Popup p)
    {
        base.OnPopupOpening(p);

        _view.Init(
            statue.perspectiveSpriteName, 
            Localization.Get(statue.building.name),
            LocalizationFormat.GetDeep("level", statue.building.CurrentLevel), 
            Localization.Get(statue.building.name + ".description"),
            statue.building.CanUpgrade
        );

        // Right panel
        RWStatueProperties props = statue.Props;
        Engine.SpriteLabelManager slm = SingletonMonobehaviour<Engine.SpriteLabelManager>.Instance;

		int actualLevel = statue.building.CurrentLevel;

        string rightResource = props.BoostResource;
        string rightBoost = LocalizationFormat.Get("statue.bonus",
            slm.startSequence + slm.GetSpriteNameForCurrencyString(rightResource) + slm.endSequence,
            Formatter.Instance.Display(props.ResourceProductionBoost(actualLevel), "+#;-#;0"));
        
		string leftBoost = LocalizationFormat.Get("statue.bonus",
            slm.startSequence + "icon defence-1" + slm.endSequence,
            Formatter.Instance.Display(props.UnitDefenseBoost(actualLevel), "+#;-#;0"));


		// Left button panel
        long[] boostTimes = new long[] {
			props.BoostTime(0),
			props.BoostTime(1),
			props.BoostTime(2)
		};

        Engine.Currencies[] boostPrices = new Engine.Currencies[] {
			RWCurrencies.Gold(props.BoostCosts(actualLevel, 0)),
			RWCurrencies.Gold(props.BoostCosts(actualLevel, 1)),
			RWCurrencies.Gold(props.BoostCosts(actualLevel, 2))
		};

        Sprite rightIcon = null;
        // The loop has no break, so if several pairs match the resource, the last match wins; if
        // none match, the icon stays null.
        foreach (ResourceBuildingPair pair in resourceBuildingSprites)
            if (props.BoostResource.Equals(pair.currency))
                rightIcon = pair.buildingSprite;

		_view.SetRightPanel(rightIcon, rightBoost);
        _view.SetLeftPanel(props.BoostUnits, leftBoost);
		_view.SetButtons(boostTimes, boostPrices);
        // Boosts are offered only when the building is not in progress and either has no
        // activation step or is already activated; the button for a boost type is disabled while
        // the statue's current BoostType equals that type.
        if (!statue.building.InProgress && 
			(statue.building.activateBuilding == null || statue.building.activateBuilding.IsActivated))
			_view.SetButtonsEnabled(
				statue.BoostType != RWEnums.StatueBoostType.ResourceProduction, 
				statue.BoostType != RWEnums.StatueBoostType.UnitDefense);
        else
			_view.SetButtonsEnabled(false, false);

    }

    protected override void OnPopupOpened(Popup p)
    {
        base.OnPopupOpened(p);
    }

    public void SelectBoost(RWEnums.StatueBoostType boosttype, int option)
    {
		Engine.Currencies spend = RWCurrencies.Gold(statue.Props.BoostCosts(statue.building.CurrentLevel, option));

		// Closing, starting the boost and logging the gold all happen inside the callback, so none
		// of them happen unless SpendCurrencies invokes it.
		SingletonMonobehaviour<Engine.GameState>.InstanceAs<RWGameState>().SpendCurrencies(spend,
            delegate
            {
                Close();
                statue.StartBoost(boosttype, option);
                SingletonMonobehaviour<Engine.GameStats>.InstanceAs<RWGameStats>().AddGoldSpend("dmnd_statues", spend);
            }, null, true);
    }

    public void UpgradeStatue()
    {
        Close();
        RWCreateBuildingPopup.CreatePopup(statue, true);
    }

    [System.Serializable]
    public class ResourceBuildingPair
    {
        public string currency;
        public Sprite buildingSprite;
    }
}
