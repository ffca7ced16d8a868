/*
 * Legacy task handles: the base exposes stopping, progress, CheckForException and YieldUntilDone,
 * and the generic form adds a Value result.
 */
using UnityEngine;

namespace LanvoRix
{
    /// <summary>
    /// Superseded by IXBERO.Scheduling.ICoroutineTask.
    /// </summary>
    [System.Obsolete]
    public interface ICoroutineTask
    {
        void Stop();
        bool Running { get; }
        bool IsDone { get; }
        void CheckForException();
        object YieldUntilDone();
    }
    [System.Obsolete]
    public interface ICoroutineTask<T> : ICoroutineTask
    {
        T Value { get; }
    }
}
