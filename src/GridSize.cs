/// <summary>
/// A number of cells along u and v.
/// </summary>
public struct GridSize
{
	public int u;
	public int v;

	public GridSize(int u, int v)
	{
		this.u = u;
		this.v = v;
	}
}
