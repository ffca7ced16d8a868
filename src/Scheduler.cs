using System;
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using UnityEngine;

/// <summary>
/// Runs routines that yield an absolute Timing.time to wait for, null to wait a frame, or a nested
/// routine that runs to its end first. A routine runs up to its first wait as soon as it starts.
/// </summary>
public class Scheduler : SingletonMonobehaviour<Scheduler>
{
	private class Routine
	{
		public readonly List<IEnumerator> stack = new List<IEnumerator>();
		public double wakeAt = double.MinValue;
		public int waitFrame = -1;
	}

	private readonly List<Routine> routines = new List<Routine>();

	public void StartRoutine(IEnumerator routine)
	{
		var r = new Routine();
		r.stack.Add(routine);
		routines.Add(r);
		Advance(r);
	}

	/// <summary>
	/// Stops the routine, or the nested routine, and whatever it waits on. The routine that
	/// yielded a stopped nested one goes on at once.
	/// </summary>
	public void StopRoutine(IEnumerator routine)
	{
		foreach (Routine r in routines.ToArray())
		{
			int index = r.stack.IndexOf(routine);
			if (index < 0)
			{
				continue;
			}
			r.stack.RemoveRange(index, r.stack.Count - index);
			r.wakeAt = double.MinValue;
			r.waitFrame = -1;
			if (r.stack.Count == 0)
			{
				routines.Remove(r);
			}
			else if (!running.Contains(r))
			{
				Advance(r);
			}
			return;
		}
	}

	/// <summary>
	/// The time the routine waits for, less now; 0 when it waits for no time.
	/// </summary>
	public static double TimeLeft(IEnumerator routine)
	{
		return routine.Current is double ? (double)routine.Current - Timing.time : 0;
	}

	private readonly List<Routine> running = new List<Routine>();

	private void Update()
	{
		foreach (Routine r in routines.ToArray())
		{
			if (routines.Contains(r) && Time.frameCount > r.waitFrame && Timing.time >= r.wakeAt)
			{
				Advance(r);
			}
		}
	}

	private void Advance(Routine r)
	{
		r.wakeAt = double.MinValue;
		r.waitFrame = -1;
		running.Add(r);
		while (r.stack.Count > 0)
		{
			IEnumerator top = r.stack[r.stack.Count - 1];
			bool moved;
			try
			{
				moved = top.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				r.stack.Clear();
				break;
			}
			if (r.stack.Count == 0 || r.stack[r.stack.Count - 1] != top)
			{
				// Stopped during its own step.
				continue;
			}
			if (!moved)
			{
				r.stack.RemoveAt(r.stack.Count - 1);
				continue;
			}
			object yielded = top.Current;
			if (yielded is IEnumerator)
			{
				r.stack.Add((IEnumerator)yielded);
			}
			else if (yielded == null)
			{
				r.waitFrame = Time.frameCount;
				break;
			}
			else if (Convert.ToDouble(yielded) > Timing.time)
			{
				r.wakeAt = Convert.ToDouble(yielded);
				break;
			}
		}
		running.Remove(r);
		if (r.stack.Count == 0)
		{
			routines.Remove(r);
		}
	}
}
