using System;
using System.Collections.Generic;
using System.Linq;
using IXBERO.Storage;

namespace Engine
{
	/// <summary>
	/// Amounts by enum key (units, defences, statues) in an order of their own. Sums keep every key
	/// of both sides, with 0 too; only Sort changes a vector in place.
	/// </summary>
	public class MapVector<TSelf, TKey> : IStorable where TSelf : MapVector<TSelf, TKey>, new() where TKey : struct, Enum
	{
		private List<MapVectorEntry<TKey>> entries = new List<MapVectorEntry<TKey>>();

		public MapVector()
		{
		}

		/// <summary>
		/// Entries of the same key are added up.
		/// </summary>
		public MapVector(List<MapVectorEntry<TKey>> entrylist)
		{
			foreach (MapVectorEntry<TKey> e in entrylist)
			{
				Add(e.Currency, e.Value);
			}
		}

		/// <summary>
		/// From key, amount, key, amount...; the amounts may be any integer type.
		/// </summary>
		public MapVector(params object[] entries)
		{
			for (int i = 0; i < entries.Length; i += 2)
			{
				Add((TKey)entries[i], Convert.ToInt64(entries[i + 1]));
			}
		}

		public static TSelf Zero
		{
			get { return new TSelf(); }
		}

		/// <summary>
		/// A copy of the entries, so changing it leaves the vector as it is.
		/// </summary>
		public List<MapVectorEntry<TKey>> Entries
		{
			get { return new List<MapVectorEntry<TKey>>(entries); }
		}

		public long GetValue(TKey key)
		{
			MapVectorEntry<TKey> e = entries.Find(x => x.Currency.Equals(key));
			return e == null ? 0 : e.Value;
		}

		public void ForAll(Action<TKey, long> action)
		{
			foreach (MapVectorEntry<TKey> e in Entries)
			{
				action(e.Currency, e.Value);
			}
		}

		/// <summary>
		/// True when every amount is 0.
		/// </summary>
		public bool IsEmpty()
		{
			return entries.All(e => e.Value == 0);
		}

		public void Sort(Comparison<TKey> comparison)
		{
			entries.Sort((a, b) => comparison(a.Currency, b.Currency));
		}

		public static TSelf operator +(MapVector<TSelf, TKey> a, MapVector<TSelf, TKey> b)
		{
			return Combine(a, b, 1);
		}

		public static TSelf operator -(MapVector<TSelf, TKey> a, MapVector<TSelf, TKey> b)
		{
			return Combine(a, b, -1);
		}

		public IDictionary<string, object> ToStorage()
		{
			var dict = new Dictionary<string, object>();
			foreach (MapVectorEntry<TKey> e in entries)
			{
				dict[e.Currency.ToString()] = e.Value;
			}
			return dict;
		}

		public void FromStorage(IDictionary<string, object> dict)
		{
			entries = new List<MapVectorEntry<TKey>>();
			foreach (KeyValuePair<string, object> pair in dict)
			{
				Add(Enum.Parse<TKey>(pair.Key), (long)pair.Value);
			}
		}

		private static TSelf Combine(MapVector<TSelf, TKey> a, MapVector<TSelf, TKey> b, long sign)
		{
			TSelf result = new TSelf();
			foreach (MapVectorEntry<TKey> e in a.entries)
			{
				result.Add(e.Currency, e.Value);
			}
			foreach (MapVectorEntry<TKey> e in b.entries)
			{
				result.Add(e.Currency, sign * e.Value);
			}
			return result;
		}

		private void Add(TKey key, long value)
		{
			int i = entries.FindIndex(x => x.Currency.Equals(key));
			if (i < 0)
			{
				entries.Add(new MapVectorEntry<TKey>(key, value));
			}
			else
			{
				entries[i] = new MapVectorEntry<TKey>(key, entries[i].Value + value);
			}
		}
	}
}
