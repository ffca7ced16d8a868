/// <summary>
/// A storage building, one level of a storage chain.
/// </summary>
public class RWStorage : RWBuildingType
{
}
