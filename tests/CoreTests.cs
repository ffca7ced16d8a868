/*
 * Covers the persistence layer, the coroutine scheduler, the singleton base and the change events
 * of user settings. Restart from the shared base quits, saves and reloads, so any value read after
 * it comes only from what was saved.
 */
using System.Collections;
using System.Collections.Generic;
using IXBERO.Core;
using IXBERO.Storage;
using UnityEngine;
using Xunit;

public class CoreTests : GameTest
{
	[Fact]
	public void StorageRoundTripKeepsExactTypes()
	{
		// Each entry uses a different runtime type, so the casts after Restart prove the type is
		// kept and not just the value.
		var root = Storage.Get(StorageLifecycle.Game).Root;
		root["int"] = 3;
		root["long"] = 4L;
		root["float"] = 1.5f;
		root["double"] = 2.5;
		root["bool"] = true;
		root["string"] = "s";
		root["list"] = new List<object> { 1, "two" };
		root["nested"] = new Dictionary<string, object> { { "x", 7L } };
		root["storable"] = new StorableDictionary<long> { { "a", 1L } };
		// Session-lifetime data is written too, so the test can check that it is not carried over
		// a restart.
		Storage.Get(StorageLifecycle.Session).Root["gone"] = 1;
		Restart();

		root = Storage.Get(StorageLifecycle.Game).Root;
		Assert.Equal(3, (int)root["int"]);
		Assert.Equal(4L, (long)root["long"]);
		Assert.Equal(1.5f, (float)root["float"]);
		Assert.Equal(2.5, (double)root["double"]);
		Assert.True((bool)root["bool"]);
		Assert.Equal(new List<object> { 1, "two" }, (List<object>)root["list"]);
		Assert.Equal(7L, ((Dictionary<string, object>)root["nested"])["x"]);
		Assert.Equal(1L, ((StorableDictionary<long>)root["storable"]).Get("a"));
		Assert.False(Storage.Get(StorageLifecycle.Session).Root.ContainsKey("gone"));
	}

	private readonly List<string> steps = new List<string>();

	/// <summary>
	/// Yielding a double hands the scheduler an absolute time to wait until, not a duration.
	/// </summary>
	private IEnumerator Wait(double until)
	{
		yield return until;
	}

	private IEnumerator Outer(IEnumerator inner)
	{
		steps.Add("start");
		// Yielding another enumerator makes this routine wait until that one ends or is stopped.
		yield return inner;
		steps.Add("after inner");
		yield return null;
		steps.Add("next frame");
	}

	[Fact]
	public void SchedulerWaitsForAbsoluteTimesAndStoppedNestedRoutinesLetTheOuterGoOn()
	{
		IEnumerator inner = Wait(Timing.time + 5);
		Scheduler.Instance.StartRoutine(Outer(inner));
		Assert.Equal(new[] { "start" }, steps);
		FrameLoop.Run(1);
		// The inner wait ends 5 s after start, so after 1 s about 4 s remain; the range allows for
		// frame granularity.
		Assert.InRange(Scheduler.TimeLeft(inner), 3.5, 4.5);
		FrameLoop.Run(4.5f);
		Assert.Equal(new[] { "start", "after inner", "next frame" }, steps);

		steps.Clear();
		inner = Wait(Timing.time + 100);
		Scheduler.Instance.StartRoutine(Outer(inner));
		Scheduler.Instance.StopRoutine(inner);
		// Stopping the nested routine resumes the outer one at once, so "after inner" is logged
		// before any frame runs.
		Assert.Equal(new[] { "start", "after inner" }, steps);
		FrameLoop.Step(0.1f);
		Assert.Equal(3, steps.Count);

		steps.Clear();
		// With a deadline already past, the inner wait ends during StartRoutine. Stopping the
		// outer routine afterwards cuts it off before "next frame".
		IEnumerator outer = Outer(Wait(Timing.time - 1));
		Scheduler.Instance.StartRoutine(outer);
		Scheduler.Instance.StopRoutine(outer);
		FrameLoop.Run(1);
		Assert.Equal(new[] { "start", "after inner" }, steps);
	}

	[Fact]
	public void SingletonFindsTheLiveOneCreatesOneWhenNoneAndForgetsDestroyedOnes()
	{
		Assert.Null(SingletonMonobehaviour<Scheduler>.InstanceIfAvailable);
		Scheduler made = Scheduler.Instance;
		Assert.NotNull(made);
		Assert.Same(made, Scheduler.InstanceIfAvailable);
		UnityEngine.Object.Destroy(made.gameObject);
		// The destroy takes effect only after a frame, so one step is needed before a new
		// component can become the instance.
		FrameLoop.Step(0);
		Scheduler placed = new GameObject("placed").AddComponent<Scheduler>();
		Assert.Same(placed, Scheduler.Instance);
	}

	[Fact]
	public void StateDefaultsSilentlyThenFiresChangeEventsOnlyForRealChanges()
	{
		var changes = new List<string>();
		RWUserSettings settings = RWUserSettings.Instance;
		settings.ValueChangedEvent += (key, oldValue, newValue) => changes.Add(key + ":" + oldValue + "->" + newValue);
		settings.MusicEnabled = true;
		settings.MusicEnabled = false;
		// Setting true raises no event. Only the switch to false is reported, with its old and new
		// values.
		Assert.Equal(new[] { "MusicEnabled:True->False" }, changes);
	}
}
