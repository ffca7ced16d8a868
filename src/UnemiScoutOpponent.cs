using UnityEngine;

/// <summary>
/// The slot menu's scout button: sends a scout to the opponent (once) and shows what it found.
/// </summary>
public class UnemiScoutOpponent : UnemiButton
{
	[Engine.SelfReference]
	public OpponentContainer item;

	public override string image
	{
		get { return "button scout"; }
	}

	public override bool OptionPossible()
	{
		return item.HasOpponent;
	}

	public override void OnClick(GameObject clickedObject)
	{
		base.OnClick(clickedObject);
		Opponent op = item.CurrentOpponent;
		if (!op.ScoutHangingAround)
		{
			op.SendScout();
		}
		Popup popup = PopupManager.Instance.CreatePopup<ScoutView>();
		popup.GetControllerAs<ScoutController>().Init(op);
		popup.Show();
	}
}
