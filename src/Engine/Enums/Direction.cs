/*
 * Compass directions valued 0 to 3 in clockwise order.
 */
namespace Engine.Enums
{
    public enum Direction : int
    {
        North = 0,
        East = 1,
        South = 2,
        West = 3,
    }
}
