/*
 * Fills the statue popup and builds its prefab, with six boost buttons. BuildPrefab makes the
 * first three buttons resource-production boosts and the last three unit-defence boosts, each with
 * option 0, 1 or 2. The controller fills the view through Init, SetRightPanel, SetLeftPanel,
 * SetButtons and SetButtonsEnabled. A button's click goes back to the StatueController through
 * Select.
 */
using System.Linq;
using Engine;
using UnityEngine;

/// <summary>
/// The statue popup: the statue, its resource bonus with the resource's building (right), its
/// defence bonus with the units it guards (left), three boost options for each and the upgrade.
/// </summary>
public class StatueView : PopupView
{
	/// <summary>
	/// A button choosing boost option of boostType.
	/// </summary>
	public class BoostButton : MonoBehaviour
	{
		public RWEnums.StatueBoostType boostType;
		public int option;
		public UILabel label;

		public void Select()
		{
			// The controller is found up the hierarchy, so the button must stay under the popup's
			// root, where BuildPrefab places it.
			GetComponentInParent<StatueController>().SelectBoost(boostType, option);
		}
	}

	public UISprite image;
	public UILabel titleLabel;
	public UILabel levelLabel;
	public UILabel descriptionLabel;
	public UI2DSprite resourceIcon;
	public UILabel resourceBonus;
	public UILabel unitsLabel;
	public UILabel defenseBonus;
	public UIButton upgradeButton;
	public BoostButton[] boostButtons;

	public void Init(string spriteName, string title, string level, string description, bool canUpgrade)
	{
		image.spriteName = spriteName;
		titleLabel.text = title;
		levelLabel.text = level;
		descriptionLabel.text = description;
		upgradeButton.gameObject.SetActive(canUpgrade);
	}

	public void SetRightPanel(Sprite icon, string bonus)
	{
		resourceIcon.sprite2D = icon;
		resourceBonus.text = bonus;
	}

	public void SetLeftPanel(string[] units, string bonus)
	{
		unitsLabel.text = string.Join(", ", units.Select(unit => Localization.Get(unit)));
		defenseBonus.text = bonus;
	}

	public void SetButtons(long[] times, Currencies[] prices)
	{
		foreach (BoostButton button in boostButtons)
		{
			// Times and prices are indexed by option, so each array needs at least three entries;
			// both buttons with the same option show the same values, e.g. resourceBoost1 and
			// defenseBoost1 both show times[1] and prices[1].
			button.label.text = Formatter.Instance.FormatTime(times[button.option]) + "\n" + SpriteLabelManager.Instance.FormatCurrencies(prices[button.option]);
		}
	}

	public void SetButtonsEnabled(bool resource, bool defense)
	{
		foreach (BoostButton button in boostButtons)
		{
			// Any type other than ResourceProduction follows the defence flag.
			button.GetComponent<UIButton>().isEnabled = button.boostType == RWEnums.StatueBoostType.ResourceProduction ? resource : defense;
		}
	}

	public static void BuildPrefab(GameObject root)
	{
		StatueController controller = AddController<StatueController>(root);
		StatueView view = root.GetComponent<StatueView>();
		view.boostButtons = new BoostButton[6];
		for (int i = 0; i < 6; i++)
		{
			// For example, i = 4 gives "defenseBoost1", a UnitDefense button with option 1.
			UIButton button = AddChild<UIButton>(root, (i < 3 ? "resourceBoost" : "defenseBoost") + i % 3);
			BoostButton boost = view.boostButtons[i] = button.gameObject.AddComponent<BoostButton>();
			boost.boostType = i < 3 ? RWEnums.StatueBoostType.ResourceProduction : RWEnums.StatueBoostType.UnitDefense;
			boost.option = i % 3;
			boost.label = AddChild<UILabel>(button.gameObject, "label");
			button.onClick.Add(new EventDelegate(boost, "Select"));
		}
		view.upgradeButton = AddButton(root, "upgradeButton", controller, "UpgradeStatue");
		AddButton(root, "closeButton", controller, "Close");
		// One pair per currency name, each with a 64 by 64 sprite pivoted at its bottom centre.
		controller.resourceBuildingSprites = Currencies.Names.Select(currency => new StatueController.ResourceBuildingPair
			{ currency = currency, buildingSprite = Sprite.Create(new Rect(0, 0, 64, 64), new Vector2(0.5f, 0f), 32) }).ToArray();
		AddFieldChildren(root, view);
	}
}
