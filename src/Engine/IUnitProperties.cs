/*
 * Per-level unit stats, costs and times, each taking the level, plus the maximum level.
 */
namespace Engine
{
    public interface IUnitProperties
    {
        long AttackValue(int level);
        long DefenseValue(int level);
        long SpeedValue(int level);
        Currencies TrainingCost(int level);
        long TrainingTime(int level);
        Currencies ResearchCost(int level);
        long ResearchTime(int level);
        int MaximumLevel { get; }
    }
}
