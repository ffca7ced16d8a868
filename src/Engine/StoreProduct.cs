using System.Globalization;

namespace Engine
{
	/// <summary>
	/// A product sold for money through the platform's billing: its id, its place in its group of the
	/// data file, its euro price and, for a gold pack, the currencies it gives.
	/// </summary>
	public class StoreProduct
	{
		public readonly string id;
		public readonly int index;
		private readonly Currencies currencies;
		private readonly bool sale;

		/// <summary>
		/// Percent saved against the smallest pack's price, set by the gold store.
		/// </summary>
		public long quantumDiscount;

		public StoreProduct(string id, int index, decimal euroPrice, Currencies currencies, bool sale)
		{
			this.id = id;
			this.index = index;
			EuroPrice = euroPrice;
			this.currencies = currencies;
			this.sale = sale;
		}

		public decimal EuroPrice { get; private set; }

		public string FormattedPrice
		{
			get { return EuroPrice.ToString("0.00", CultureInfo.InvariantCulture) + " €"; }
		}

		/// <summary>
		/// What a pack gives; null for a product that gives no currencies.
		/// </summary>
		public Currencies GetCurrencies()
		{
			return currencies;
		}

		public bool IsSale()
		{
			return sale;
		}
	}
}
