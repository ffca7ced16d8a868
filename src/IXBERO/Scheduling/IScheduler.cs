/*
 * Starts an enumerator of yield statements as a stoppable ICoroutine.
 */
using System.Collections.Generic;

namespace IXBERO.Scheduling {
    public interface IScheduler
    {
        ICoroutine StartCoroutine(IEnumerator<IYieldStatement> routine);
    }
}
