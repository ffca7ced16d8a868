namespace Engine
{
	/// <summary>
	/// One key of a MapVector (a unit, defence or statue type) with its amount.
	/// </summary>
	public class MapVectorEntry<T>
	{
		public MapVectorEntry(T currency, long value)
		{
			Currency = currency;
			Value = value;
		}

		public T Currency { get; private set; }

		public long Value { get; private set; }
	}
}
