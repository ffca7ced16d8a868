/*
 * Building lifecycle states and the contract for a building type's properties. Values that depend
 * on level are methods taking the level; fixed values are properties.
 */
namespace Engine
{
    public enum BuildingState
    {
        /// <summary>
        /// Preview is 0, the default state of an unset field.
        /// </summary>
        Preview,
        Constructing,
        Normal,
        Demolishing
    }

    public interface IBuildingProperties
    {
        string LocalName { get; }

        Currencies ConstructionCost { get; }
        Currencies ConstructionCostInitial { get; }
        long ConstructionTime { get; }
        long ConstructionXP(int level);
        int DemolishTime { get; }

        int CityHallLevelReq(int level);
        Currencies UpgradeCost(int level);
        long UpgradeTime(int level);

        int InitialLevel { get; }
        int MaximumLevel { get; }
        int MaxBuild { get; }
        
        long GoldAtMax { get; }
    }
}
