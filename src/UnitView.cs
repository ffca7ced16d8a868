using UnityEngine;

/// <summary>
/// The unit popup: the unit's name, level, image and description over two panes, the info pane
/// (its values and what recruiting costs, or why it cannot be recruited) and the upgrade pane (the
/// next level's gains, the research cost and button, or what blocks it with a link to fix it).
/// </summary>
public class UnitView : PopupView
{
	public GameObject infoPane;
	public GameObject upgradePane;
	public UISprite image;
	public UILabel unitNameLabel;
	public UILabel unitLevelLabel;
	public UILabel description;
	public UILabel attackValue;
	public UILabel defenseValue;
	public UILabel defenseValueBonus;
	public UILabel marchingTimeValue;
	public GameObject costsRoot;
	public UILabel trainingTimeValue;
	public UILabel trainingCostsValue;
	public UILabel cantRecruitLabel;
	public UILabel upgrade_attackValue;
	public UILabel upgrade_defenseValue;
	public UILabel upgrade_marchingTimeValue;
	public UILabel attackValuePlus;
	public UILabel defenseValuePlus;
	public UILabel marchingTimeValuePlus;
	public UILabel upgradeCosts;
	public UIButton startUpgradeButton;
	public GameObject blocker;
	public UILabel blockerLabel;
	public UIButton fixitButton;

	public void ChoosePane(bool upgradeInfo)
	{
		infoPane.SetActive(!upgradeInfo);
		upgradePane.SetActive(upgradeInfo);
	}

	public void SetImage(string unitName)
	{
		image.spriteName = unitName;
	}

	public void SetBlocker(bool blocked, string reason)
	{
		blocker.SetActive(blocked);
		blockerLabel.text = reason;
	}

	public void SetFixitLink(bool show)
	{
		fixitButton.gameObject.SetActive(show);
	}

	public static void BuildPrefab(GameObject root)
	{
		UnitController controller = AddController<UnitController>(root);
		UnitView view = root.GetComponent<UnitView>();
		view.startUpgradeButton = AddButton(root, "startUpgradeButton", controller, "UpgradeUnit");
		view.fixitButton = AddButton(root, "fixitButton", controller, "OnFixit");
		AddButton(root, "closeButton", controller, "Close");
		AddFieldChildren(root, view);
		Move(view.costsRoot, view.trainingTimeValue, view.trainingCostsValue);
		Move(view.infoPane, view.attackValue, view.defenseValue, view.defenseValueBonus, view.marchingTimeValue, view.costsRoot.transform, view.cantRecruitLabel);
		Move(view.blocker, view.blockerLabel);
		Move(view.upgradePane, view.upgrade_attackValue, view.upgrade_defenseValue, view.upgrade_marchingTimeValue, view.attackValuePlus,
			view.defenseValuePlus, view.marchingTimeValuePlus, view.upgradeCosts, view.startUpgradeButton, view.blocker.transform, view.fixitButton);
	}

	private static void Move(GameObject pane, params Component[] parts)
	{
		foreach (Component part in parts)
		{
			part.transform.parent = pane.transform;
		}
	}
}
