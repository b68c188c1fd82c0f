// Shared set-up: every test starts from an empty engine with its own PlayerPrefs file.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "n5-test-prefs-" + Guid.NewGuid().ToString("N") + ".txt");

	protected GameTest()
	{
		StandIn.PrefsFile = prefs;
		StandIn.Reset();
	}

	public void Dispose()
	{
		StandIn.Reset();
		File.Delete(prefs);
	}
}
