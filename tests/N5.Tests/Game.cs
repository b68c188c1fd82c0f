// Shared set-up: every test starts from an empty engine with its own PlayerPrefs file and data folder.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own prefs file and data folder, named by GUID. StandIn is shared static
/// state, which is why tests never run in parallel.
/// </summary>
public abstract class GameTest : IDisposable
{
	readonly string prefs = Path.Combine(Path.GetTempPath(), "n5-test-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
	// Application.persistentDataPath: the cloud folder, screenshots
	readonly string data = Path.Combine(Path.GetTempPath(), "n5-test-data-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		// The paths are set before Reset so the fresh engine uses this test's own files.
		StandIn.PrefsFile = prefs;
		StandIn.DataFolder = data;
		StandIn.Reset();
	}

	public void Dispose()
	{
		StandIn.Reset();
		// File.Delete does nothing for a file never written, but Directory.Delete throws on a
		// missing folder, hence the check.
		File.Delete(prefs);
		if (Directory.Exists(data))
			Directory.Delete(data, true);
	}

	protected static N5GameMaster Gm { get { return N5GameMaster.Static; } }

	// a new run of the game on the same saved PlayerPrefs
	protected static void Restart()
	{
		StandIn.Reset();
		Host.StartToIdle();
	}

	protected static void Until(Func<bool> done)
	{
		// The 1200-frame cap makes a condition that is never met fail the assert instead of
		// hanging.
		for (int i = 0; i < 1200 && !done(); i++)
			StandIn.Step();
		Assert.True(done());
	}
}

// The game as the host starts it: the Starter scene, loading, then the play scene until the title screen is up.
public static class Host
{
	public static void StartToIdle()
	{
		Scenes.Register();
		StandIn.LoadScene("Starter");
		// A Unity object tests false before it exists or once it is destroyed. There is no assert
		// here, so a start that never reaches IDLE falls through to the test's own asserts.
		for (int i = 0; i < 1200 && !(N5GameMaster.Static && N5GameMaster.Static.GetState() == N5GameMaster.State.IDLE); i++)
			StandIn.Step();
	}

	// the title screen, then the continue button, until the game is on; the first-play tutorial is done unless asked for
	public static N5GameMaster StartGame(bool tutorial = false)
	{
		StartToIdle();
		N5GameMaster gm = N5GameMaster.Static;
		if (!tutorial)
			N5Application.Static.DoneTip();
		Program.Click("ON_CLICK_CONTINUE", null);
		UntilOnGame();
		return gm;
	}

	// until the game is on, then a second
	public static void UntilOnGame()
	{
		// A 3000-frame cap with no assert; the callers' own checks catch a game that never starts.
		for (int i = 0; i < 3000 && N5GameMaster.Static.GetState() != N5GameMaster.State.ON_GAME; i++)
			StandIn.Step();
		StandIn.Wait(1f);
	}

	// the monsters on the board
	public static System.Collections.Generic.List<N5UnitBlock> Monsters()
	{
		var list = new System.Collections.Generic.List<N5UnitBlock>();
		// A monster spread over several tiles is found on each of them, so Contains keeps it once;
		// the bool check skips destroyed ones.
		for (int x = 0; x < N5EnemyForce.constTileNumberWidth; x++)
			for (int z = 0; z < N5EnemyForce.constTileNumberDepth; z++)
				if (N5GameMaster.Static.enemyForce.GetMonster(x, z) is N5UnitBlock b && b && !list.Contains(b))
					list.Add(b);
		return list;
	}
}
