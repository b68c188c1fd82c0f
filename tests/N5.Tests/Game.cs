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

// The game as the host starts it: the Starter scene, loading, then the play scene until the title screen is up.
public static class Host
{
	public static void StartToIdle()
	{
		Scenes.Register();
		StandIn.LoadScene("Starter");
		for (int i = 0; i < 1200 && !(N5GameMaster.Static && N5GameMaster.Static.GetState() == N5GameMaster.cu.IDLE); i++)
			StandIn.Step();
	}
}
