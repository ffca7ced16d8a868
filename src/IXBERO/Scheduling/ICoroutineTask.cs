/*
 * Two coroutine task shapes: one reports only an error, the other also a result. Both are
 * IYieldStatement, so a task can be yielded from a coroutine.
 */
namespace IXBERO.Scheduling
{
    public interface ICoroutineTask<TError> : IYieldStatement
    {
        TError Error { get; }
        void Start(IScheduler scheduler);
        void Stop();
        bool Running { get; }
        bool IsDone { get; }
        void Pause();
        void Unpause();
    }

    public interface ICoroutineTask<TResult, TError> : IYieldStatement
    {
        TResult Result { get; }
        TError Error { get; }
        void Start(IScheduler scheduler);
        void Stop();
        bool Running { get; }
        bool IsDone { get; }
        void Pause();
        void Unpause();
    }
}
