using System;
using System.Collections.Generic;
using System.IO;
using IXBERO.Storage;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs in an empty scene with its own save folder; Restart ends the run as a quit does
/// and starts with the saved data only.
/// </summary>
public abstract class GameTest : IDisposable
{
	private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> Logs = new List<string>();

	protected GameTest()
	{
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		FrameLoop.Reset();
		Storage.ReleaseAll();
		Debug.LogMessageReceived += OnLog;
	}

	private void OnLog(string type, string message)
	{
		Logs.Add(type + ": " + message);
	}

	/// <summary>
	/// Creates the start object, as the host does, and runs its first frame.
	/// </summary>
	protected RomanWars StartGame()
	{
		RomanWars game = new GameObject("Game").AddComponent<RomanWars>();
		FrameLoop.Step(0f);
		return game;
	}

	protected void Restart()
	{
		FrameLoop.Quit();
		Storage.SaveAll();
		FrameLoop.Reset();
		Storage.ReleaseAll();
	}

	public void Dispose()
	{
		Debug.LogMessageReceived -= OnLog;
		FrameLoop.Reset();
		Storage.ReleaseAll();
		Directory.Delete(dataPath, true);
	}
}
