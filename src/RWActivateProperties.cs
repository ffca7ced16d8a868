using IXBERO.Core;

/// <summary>
/// What activates a building ("buildings.&lt;name&gt;.activate"): another building built up to a
/// level. Building is null for a building that needs nothing.
/// </summary>
public class RWActivateProperties
{
	public RWActivateProperties(string buildingName)
	{
		var props = SingletonMonobehaviour<PropertiesManager>.Instance;
		string key = "buildings." + buildingName + ".activate.";
		Building = props.GetProperty<string>(key + "building", null);
		Level = props.GetProperty(key + "level", 0);
	}

	public string Building { get; private set; }

	public int Level { get; private set; }
}
