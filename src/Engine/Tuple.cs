/*
 * Provides read-only tuples of one to four items, each arity deriving from the one below, so a
 * Tuple<int, string> can be passed where a Tuple<int> is expected.
 */
namespace Engine
{
public class Tuple<T1>
{
	public Tuple(T1 item1)
	{
		this.Item1 = item1;
	}
	public T1 Item1
	{
		// Set only by the constructor; the private setter keeps items read-only to callers.
		get; private set;
	}
}

/// <summary>
/// Equals is not overridden, so two tuples with equal items are still different objects for == and
/// Equals.
/// </summary>
public class Tuple<T1, T2> : Tuple<T1>
{
	public Tuple(T1 item1, T2 item2)
		: base(item1)
	{
		this.Item2 = item2;
	}
	public T2 Item2
	{
		get; private set;
	}
}

public class Tuple<T1, T2, T3> : Tuple<T1, T2>
{
	public Tuple(T1 item1, T2 item2, T3 item3)
		: base(item1, item2)
	{
		this.Item3 = item3;
	}
	public T3 Item3
	{
		get; private set;
	}
}

public class Tuple<T1, T2, T3, T4> : Tuple<T1, T2, T3>
{
	public Tuple(T1 item1, T2 item2, T3 item3, T4 item4)
		: base(item1, item2, item3)
	{
		this.Item4 = item4;
	}
	public T4 Item4
	{
		get; private set;
	}
}

public static class Tuple
{
	/// <summary>
	/// Lets the compiler infer the type arguments, e.g. Tuple.Create(1, "a") returns a
	/// Tuple&lt;int, string&gt;.
	/// </summary>
	public static Tuple<T1> Create<T1>(T1 item1)
	{
		return new Tuple<T1>(item1);
	}

	public static Tuple<T1, T2> Create<T1, T2>(T1 item1, T2 item2)
	{
		return new Tuple<T1, T2>(item1, item2);
	}

	public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 item1, T2 item2, T3 item3)
	{
		return new Tuple<T1, T2, T3>(item1, item2, item3);
	}

	public static Tuple<T1, T2, T3, T4> Create<T1, T2, T3, T4>(T1 item1, T2 item2, T3 item3, T4 item4)
	{
		return new Tuple<T1, T2, T3, T4>(item1, item2, item3, item4);
	}
}
}
