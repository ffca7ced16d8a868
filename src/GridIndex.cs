/// <summary>
/// A cell of a grid: u across, v up. Negative coordinates mark an invalid index.
/// </summary>
public struct GridIndex
{
	public static readonly GridIndex Invalid = new GridIndex(-1, -1);

	public int u;
	public int v;

	public GridIndex(int u, int v)
	{
		this.u = u;
		this.v = v;
	}

	public bool IsInvalid
	{
		get { return u < 0 || v < 0; }
	}

	public override string ToString()
	{
		return u + "," + v;
	}
}
