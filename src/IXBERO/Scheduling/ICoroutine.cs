/*
 * A yieldable coroutine handle that can be stopped and queried.
 */
using UnityEngine;

namespace IXBERO.Scheduling
{
    public interface ICoroutine : IYieldStatement
    {
        void Stop();

        bool IsRunning { get; }
    }
}
