using System.Linq;
using IXBERO.Core;

/// <summary>
/// Checks that an empire the server reports could exist in this game.
/// </summary>
public static class CheatChecker
{
	/// <summary>
	/// Nothing is missing or negative, and no unit type defends with more than its count of units at
	/// the highest level gives.
	/// </summary>
	public static bool HasReasonableValues(Opponent op)
	{
		if (op == null || op.Level < 1 || op.Army == null || op.ArmyDefensePoints == null || op.DefensePoints == null || op.Possessions == null
			|| !(Engine.Currencies.Zero - op.Possessions).ClampZero().IsZero || op.Army.Entries.Any(e => e.Value < 0)
			|| op.DefensePoints.Entries.Any(e => e.Value < 0))
		{
			return false;
		}
		RWMilitaryState military = SingletonMonobehaviour<RWMilitaryState>.Instance;
		return op.ArmyDefensePoints.Entries.All(e =>
		{
			RWUnitProperties props = military.GetUnit(e.Currency).Props;
			return e.Value >= 0 && e.Value <= op.Army.GetValue(e.Currency) * props.DefenseValue(props.MaximumLevel);
		});
	}
}
