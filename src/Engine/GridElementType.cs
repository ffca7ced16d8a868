namespace Engine
{
	/// <summary>
	/// The ground of a grid cell, as Grid.TrueGridElementTypeAt gives it.
	/// </summary>
	public static class GridElementType
	{
		public const int Default = 0;
		public const int Impassable = 1;
	}
}
