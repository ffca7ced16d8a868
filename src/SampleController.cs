/*
 * Runs a two-step buy flow with popups: a details popup whose buy action opens an "are you sure"
 * popup. Each open popup is held in a field, and null means none is open. This blocks duplicates
 * and lets each closer run harmlessly when nothing is shown.
 */
using UnityEngine;
using System;

public class SampleController : PopupController
{
	private GenericPopup detailsPopup = null;
	private GenericPopup areYouSurePopup = null;

	public void ShowDetailsOf(string item)
	{
		// Do not show twice
		if (detailsPopup != null) {
			return;
		}

		// The lambda captures item so the buy action passes the name on to BuyItem.
		detailsPopup = GenericPopup.CustomPopup("Details of " + item, 
												"The " + item + " is badass." + Environment.NewLine +
												"Attack = 100" + Environment.NewLine +
												"Defense = 60" + Environment.NewLine +
												"Health = 200" + Environment.NewLine +
												"Price = 10 gold",
												true, true, () => { BuyItem(item); }, CancelDetails, item, true, true, 100);
		detailsPopup.Show();
	}

	private void BuyItem(string item)
	{
		if (areYouSurePopup != null) {
			return;
		}

		areYouSurePopup = GenericPopup.OKCancelPopup("Are you sure?", 
													 "Are you 18+ and allowed to buy " + item + "?",
													 () => { DoBuyitem(item); },
													 CancelAreYouSure, true);
		areYouSurePopup.Show();
		
		// The details popup closes only after the confirmation is shown. If the confirmation is
		// cancelled, neither popup remains, and ShowDetailsOf must be called again.
		CancelDetails();
	}
	
	private void DoBuyitem(string item)
	{
		CancelAreYouSure();
		CancelDetails();
	}

	/// <summary>
	/// Closing and clearing the field does nothing when no popup is open, which lets DoBuyitem call
	/// both closers without checks.
	/// </summary>
	private void CancelAreYouSure()
	{
		if (areYouSurePopup != null) {
			areYouSurePopup.Close();
			areYouSurePopup = null;
		}
	}

	private void CancelDetails()
	{
		if (detailsPopup != null) {
			detailsPopup.Close();
			detailsPopup = null;
		}
	}
}
