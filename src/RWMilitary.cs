/// <summary>
/// A building that trains units (the data file's "units.&lt;unit&gt;.building").
/// </summary>
public class RWMilitary : RWBuildingType
{
}
