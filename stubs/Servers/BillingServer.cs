// Stand-in for the platform's in-app billing (not the real store): each purchase is answered unpaid ("cancelled") on the next frame, unless a test called PayNextPurchase.
using UnityEngine;

public static class BillingServer
{
	/// <summary>
	/// A purchase asked for in one frame and answered from the next.
	/// </summary>
	public class Purchase
	{
		public readonly bool Paid;
		public readonly string Error;
		private readonly int frame = Time.frameCount;

		public Purchase(bool paid)
		{
			Paid = paid;
			Error = paid ? null : "cancelled";
		}

		public bool Answered
		{
			get { return Time.frameCount > frame; }
		}
	}

	private static bool payNext;

	/// <summary>
	/// Test hook: the next purchase is paid.
	/// </summary>
	public static void PayNextPurchase()
	{
		payNext = true;
	}

	public static Purchase Buy(string productId)
	{
		Purchase purchase = new Purchase(payNext);
		payNext = false;
		Debug.Log(string.Format("[Billing] {0}: {1}", productId, purchase.Paid ? "paid" : purchase.Error));
		return purchase;
	}
}
