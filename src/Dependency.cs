using Engine;

/// <summary>
/// A condition on the city: a building built and reached a level, as the game state's counters
/// tell. Check reports each change of IsAchieved.
/// </summary>
public class Dependency
{
	public delegate void AchievedChangedHandler(Dependency dependency, bool achieved);

	public event AchievedChangedHandler AchievedChangedEvent;

	private readonly string building;
	private readonly int level;
	private bool achieved;

	public Dependency(string building, int level)
	{
		this.building = building;
		this.level = level;
		achieved = IsAchieved;
	}

	public bool IsAchieved
	{
		get
		{
			GameState state = GameState.Instance;
			return state.GetValue(Building.CountKey(building), 0) > 0 && state.GetValue(Building.MaxReachedLevelKey(building), 0) >= level;
		}
	}

	/// <summary>
	/// Looks again, telling the listeners if IsAchieved changed.
	/// </summary>
	public void Check()
	{
		if (IsAchieved != achieved)
		{
			achieved = !achieved;
			if (AchievedChangedEvent != null)
			{
				AchievedChangedEvent(this, achieved);
			}
		}
	}
}
