using System;
using IXBERO.Core;

/// <summary>
/// Scouting values from the data file ("scouting.*"), which the server's settings may override.
/// </summary>
public class RWScoutProperties
{
	/// <summary>
	/// How long an opponent stays on the world map after being placed there.
	/// </summary>
	public TimeSpan OpponentStayTime
	{
		get { return TimeSpan.FromSeconds(SingletonMonobehaviour<PropertiesManager>.Instance.GetProperty("scouting.opponentStayTime", 600L, true)); }
	}
}
