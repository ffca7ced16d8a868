/*
 * Lifecycle states valued 0 to 2: Created, Started, Destroyed.
 */
namespace Engine.DependencyTree
{
    public enum DependencyState
    {
        Created,
        Started,
        Destroyed
    }
}
