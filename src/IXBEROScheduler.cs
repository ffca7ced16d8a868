/*
 * Runs routines that yield IYieldStatement on a Scheduler. Each start wraps the routine in a
 * Coroutine, which pumps it on that scheduler and converts each statement as it goes. The
 * Coroutine can also be waited on, from Unity or from the scheduler, until it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Scheduling;
using UnityEngine;

/// <summary>
/// Runs routines of yield statements on the Scheduler that the getter gives.
/// </summary>
public class IXBEROScheduler : IScheduler
{
	private readonly Func<Scheduler> getScheduler;

	public IXBEROScheduler(Func<Scheduler> getScheduler)
	{
		this.getScheduler = getScheduler;
	}

	public ICoroutine StartCoroutine(IEnumerator<IYieldStatement> routine)
	{
		// The getter is called on every start, so each coroutine runs on whichever Scheduler it
		// returns at that moment.
		var coroutine = new Coroutine(routine, getScheduler());
		coroutine.Start();
		return coroutine;
	}

	private class Coroutine : ICoroutine
	{
		private readonly IEnumerator<IYieldStatement> routine;
		private readonly Scheduler scheduler;
		private IEnumerator run;

		public Coroutine(IEnumerator<IYieldStatement> routine, Scheduler scheduler)
		{
			this.routine = routine;
			this.scheduler = scheduler;
		}

		public void Start()
		{
			IsRunning = true;
			// run keeps the enumerator handed to the scheduler, because Stop must pass that same
			// object to StopRoutine.
			scheduler.StartRoutine(run = Run());
		}

		public bool IsRunning { get; private set; }

		private IEnumerator Run()
		{
			while (routine.MoveNext())
			{
				IYieldStatement statement = routine.Current;
				// A null statement stays null; any other is handed over in its scheduler form.
				yield return statement == null ? null : statement.IXBEROYieldable();
			}
			IsRunning = false;
		}

		public void Stop()
		{
			IsRunning = false;
			scheduler.StopRoutine(run);
		}

		private IEnumerator WaitWhileRunning()
		{
			// Waiters check once per step, so they finish on the step after Run ends or Stop is
			// called.
			while (IsRunning)
			{
				yield return null;
			}
		}

		public object UnityYieldable()
		{
			return WaitWhileRunning();
		}

		public object UnityYieldable(MonoBehaviour runner)
		{
			return runner.StartCoroutine(WaitWhileRunning());
		}

		public object IXBEROYieldable()
		{
			return WaitWhileRunning();
		}
	}
}
