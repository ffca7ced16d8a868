using System;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Storage;

namespace Engine
{
	/// <summary>
	/// Amounts of the five named currencies. A value never changes; the operators give new ones.
	/// </summary>
	public class Currencies : IStorable
	{
		public static readonly string[] Names = { "Wood", "Stone", "Iron", "Coins", "Gold" };

		private long[] amounts = new long[Names.Length];

		public Currencies()
		{
		}

		public Currencies(string currency, long value)
		{
			amounts[IndexOf(currency)] = value;
		}

		/// <summary>
		/// From name/amount pairs, e.g. a cost in the data file; an unknown name throws.
		/// </summary>
		public Currencies(IDictionary<string, long> values)
		{
			foreach (KeyValuePair<string, long> pair in values)
			{
				amounts[IndexOf(pair.Key)] += pair.Value;
			}
		}

		public static Currencies Zero
		{
			get { return new Currencies(); }
		}

		public bool IsZero
		{
			get { return amounts.All(a => a == 0); }
		}

		public long GetValue(string currency)
		{
			return amounts[IndexOf(currency)];
		}

		/// <summary>
		/// Negative amounts become 0.
		/// </summary>
		public Currencies ClampZero()
		{
			return Combine(this, this, (x, y) => Math.Max(0, x));
		}

		public static Currencies operator +(Currencies a, Currencies b)
		{
			return Combine(a, b, (x, y) => x + y);
		}

		public static Currencies operator -(Currencies a, Currencies b)
		{
			return Combine(a, b, (x, y) => x - y);
		}

		public static Currencies operator *(Currencies a, long factor)
		{
			return Combine(a, a, (x, y) => x * factor);
		}

		/// <summary>
		/// Whole division, cut towards zero: 25 Gold / 2 is 12 Gold.
		/// </summary>
		public static Currencies operator /(Currencies a, long divisor)
		{
			return Combine(a, a, (x, y) => x / divisor);
		}

		/// <summary>
		/// The amounts other than 0, e.g. "10 Wood, 5 Gold"; "0" when all are 0.
		/// </summary>
		public override string ToString()
		{
			var parts = Names.Where(n => GetValue(n) != 0).Select(n => GetValue(n) + " " + n).ToList();
			return parts.Count == 0 ? "0" : string.Join(", ", parts);
		}

		public IDictionary<string, object> ToStorage()
		{
			var dict = new Dictionary<string, object>();
			for (int i = 0; i < Names.Length; i++)
			{
				dict[Names[i]] = amounts[i];
			}
			return dict;
		}

		public void FromStorage(IDictionary<string, object> dict)
		{
			for (int i = 0; i < Names.Length; i++)
			{
				amounts[i] = (long)dict[Names[i]];
			}
		}

		private static int IndexOf(string currency)
		{
			int i = Array.IndexOf(Names, currency);
			if (i < 0)
			{
				throw new ArgumentException("Unknown currency " + currency);
			}
			return i;
		}

		private static Currencies Combine(Currencies a, Currencies b, Func<long, long, long> f)
		{
			var result = new Currencies();
			for (int i = 0; i < Names.Length; i++)
			{
				result.amounts[i] = f(a.amounts[i], b.amounts[i]);
			}
			return result;
		}
	}
}
