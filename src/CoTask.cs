/*
 * Wraps a routine of yield statements so a scheduler can run it as a task that ends with a result
 * or an error. Start hands Body to the scheduler. Body steps the routine, passes on each yield,
 * idles while paused and stops at the first ReturnStatement, which the subclass's OnReturn turns
 * into Result or Error. IsDone is set when Body ends, and waiters poll it or the stopped flag
 * through the yieldables.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Scheduling;
using UnityEngine;

/// <summary>
/// Runs a routine of yield statements as a task. The routine ends the task early by yielding what
/// Return gives; running to its end finishes it with no error.
/// </summary>
public abstract class CoTask : IYieldStatement
{
	/// <summary>
	/// Marker yielded by the routine. Body catches it before it reaches the scheduler, so its null
	/// yieldables are never waited on.
	/// </summary>
	protected class ReturnStatement : IYieldStatement
	{
		public readonly object value;
		/// <summary>
		/// In the two-type task this picks whether value goes to Error or to Result.
		/// </summary>
		public readonly bool isError;

		public ReturnStatement(object value, bool isError)
		{
			this.value = value;
			this.isError = isError;
		}

		public object UnityYieldable() { return null; }
		public object UnityYieldable(MonoBehaviour runner) { return null; }
		public object IXBEROYieldable() { return null; }
	}

	private readonly IEnumerator<IYieldStatement> routine;
	private ICoroutine coroutine;
	private bool paused;
	private bool stopped;

	protected CoTask(IEnumerator<IYieldStatement> routine)
	{
		this.routine = routine;
	}

	/// <summary>
	/// False before Start, after the routine ends, and once the scheduler's coroutine stops.
	/// </summary>
	public bool Running { get { return coroutine != null && coroutine.IsRunning && !IsDone; } }
	public bool IsDone { get; private set; }

	public void Start(IScheduler scheduler)
	{
		coroutine = scheduler.StartCoroutine(Body());
	}

	/// <summary>
	/// Stop leaves IsDone false, so callers can tell a stop from a finish, while waiters still end
	/// through stopped.
	/// </summary>
	public void Stop()
	{
		stopped = true;
		if (coroutine != null)
		{
			coroutine.Stop();
		}
	}

	public void Pause() { paused = true; }
	public void Unpause() { paused = false; }

	protected abstract void OnReturn(ReturnStatement statement);

	private IEnumerator<IYieldStatement> Body()
	{
		while (true)
		{
			// A pause takes effect only between routine steps: a yield already passed on is waited
			// out first, then Body idles one tick at a time until Unpause.
			while (paused)
			{
				yield return null;
			}
			if (!routine.MoveNext())
			{
				break;
			}
			// A ReturnStatement ends the task at once, so routine code after it never runs. A
			// routine that just runs out leaves Result and Error at their defaults.
			var returned = routine.Current as ReturnStatement;
			if (returned != null)
			{
				OnReturn(returned);
				break;
			}
			yield return routine.Current;
		}
		IsDone = true;
	}

	/// <summary>
	/// Ends on a finish or a Stop, checking once a frame. The yieldables hand this out so other
	/// routines can wait on the task.
	/// </summary>
	private IEnumerator WaitUntilDone()
	{
		while (!IsDone && !stopped)
		{
			yield return null;
		}
	}

	public object UnityYieldable() { return WaitUntilDone(); }
	/// <summary>
	/// Runs the wait as a Unity coroutine on runner, so the task can be waited on from a plain
	/// Unity coroutine.
	/// </summary>
	public object UnityYieldable(MonoBehaviour runner) { return runner.StartCoroutine(WaitUntilDone()); }
	public object IXBEROYieldable() { return WaitUntilDone(); }
}

public class CoTask<TError> : CoTask, ICoroutineTask<TError>
{
	public CoTask(IEnumerator<IYieldStatement> routine) : base(routine) {}

	public TError Error { get; private set; }

	public static CoTask<TError> CreateAndStart(IEnumerator<IYieldStatement> routine, IScheduler scheduler)
	{
		var task = new CoTask<TError>(routine);
		task.Start(scheduler);
		return task;
	}

	/// <summary>
	/// Yielded by the routine, ends the task with this error.
	/// </summary>
	public static IYieldStatement Return(TError error)
	{
		return new ReturnStatement(error, true);
	}

	protected override void OnReturn(ReturnStatement statement)
	{
		// The cast throws if the yielded value is not a TError.
		Error = (TError)statement.value;
	}
}

public class CoTask<TResult, TError> : CoTask, ICoroutineTask<TResult, TError>
{
	public CoTask(IEnumerator<IYieldStatement> routine) : base(routine) {}

	public TResult Result { get; private set; }
	public TError Error { get; private set; }

	public static CoTask<TResult, TError> CreateAndStart(IEnumerator<IYieldStatement> routine, IScheduler scheduler)
	{
		var task = new CoTask<TResult, TError>(routine);
		task.Start(scheduler);
		return task;
	}

	/// <summary>
	/// Yielded by the routine, ends the task with this error.
	/// </summary>
	public static IYieldStatement Return(TError error)
	{
		return new ReturnStatement(error, true);
	}

	/// <summary>
	/// Yielded by the routine, ends the task with this result.
	/// </summary>
	public static IYieldStatement Return(TResult result)
	{
		return new ReturnStatement(result, false);
	}

	protected override void OnReturn(ReturnStatement statement)
	{
		// Return(TError) and Return(TResult) wrap their values the same way, so only isError tells
		// the two slots apart.
		if (statement.isError)
		{
			Error = (TError)statement.value;
		}
		else
		{
			Result = (TResult)statement.value;
		}
	}
}
