using UnityEngine;

/// <summary>
/// The own city's menu button that opens the military, where units are recruited.
/// </summary>
public class UnemiMilitary : UnemiButton
{
	public override string image
	{
		get { return "button military"; }
	}

	public override bool OptionPossible()
	{
		return true;
	}

	public override void OnClick(GameObject clickedObject)
	{
		base.OnClick(clickedObject);
		PopupManager.Instance.CreatePopup<MilitaryView>().Show();
	}
}
