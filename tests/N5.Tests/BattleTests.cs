// The battle: a game started from the title screen, knights fired at the blocks, kills, the wall, wave clear, game over.
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	/// <summary>
	/// StartGame sets this; tests that go through Host.StartToIdle take N5GameMaster.Static
	/// instead.
	/// </summary>
	N5GameMaster gm;

	void StartGame(bool tutorial = false)
	{
		gm = Host.StartGame(tutorial);
	}

	/// <summary>
	/// This sums GetHealth over every monster Host lists, so a drop between two calls shows that
	/// some block was hit without naming which one.
	/// </summary>
	int TotalHealth()
	{
		int sum = 0;
		foreach (N5UnitBlock b in Host.Monsters())
			sum += b.GetHealth();
		return sum;
	}

	[Fact]
	public void ContinueStartsFirstGameThroughTutorial()
	{
		StartGame(tutorial: true);
		// The tip flag is still unset before the tutorial plays; ten seconds later it must be set,
		// with the game running on wave 1 and monsters on the board.
		Assert.False(N5Application.Static.IsDoneTip());
		StandIn.Wait(10f);

		Assert.Equal(N5GameMaster.State.ON_GAME, gm.GetState());
		Assert.True(N5Application.Static.IsDoneTip());
		Assert.True(gm.gameRoot.activeSelf);
		Assert.False(gm.startRoot.activeSelf);
		Assert.Equal("1", gm.textWave.text);
		Assert.NotEmpty(Host.Monsters());
	}

	[Fact]
	public void FiredKnightsHitBlocksAndKillsPay()
	{
		StartGame();
		int health = TotalHealth();

		// A drag in screen points from (360, 262) to (400, 562) fires the knights, and
		// BossTests.Fire uses the same pair.
		Program.Drag(new Vector2(360, 262), new Vector2(400, 562));
		StandIn.Wait(3f);

		// At least one kill must have paid gold and exp, the gold label must match the inventory,
		// and the player must be back at IDLE after three seconds.
		Assert.True(TotalHealth() < health);
		Assert.True(N5Inven.Static.haveGold > 0);
		Assert.Equal(N5Inven.Static.haveGold.ToString(), gm.textGold.text);
		Assert.True(N5Inven.Static.princessExp > 0);
		Assert.Equal(N5UnitPlayer.State.IDLE, gm.playerScript.GetState());
	}

	[Fact]
	public void MonsterAtWallHurtsPrincessUntilGameOver()
	{
		StartGame();
		int hp = gm.princessHP;

		N5UnitBlock block = Host.Monsters()[0];
		// Forcing one block into CRASH_WALL makes it strike once: a second later the princess has
		// lost exactly one normal mob's damage, and the HP label shows the new value.
		block.Goto(N5UnitBlock.State.CRASH_WALL);
		StandIn.Wait(1f);
		Assert.Equal(hp - N5Config.Static.GetDamageMobNormal(), gm.princessHP);
		Assert.Equal(gm.princessHP.ToString(), gm.textPricessHP.text);

		// Further hits go straight through EVENT_SET_DAMAGE until HP is no longer above zero, and
		// the next assertion requires HP to stop at exactly 0, not below.
		while (gm.princessHP > 0)
			LsEventListener.Broadcast("EVENT_SET_DAMAGE", N5Config.Static.GetDamageMobNormal());
		Assert.Equal(0, gm.princessHP);
		StandIn.Wait(10f);

		Assert.True(gm.resultRoot.activeSelf);
		Assert.Equal(N5GameMaster.State.IDLE, gm.GetState());
		// After game over, waveRecent still holds the wave that was lost, wave 1.
		Assert.Equal(1, N5Inven.Static.waveRecent);
	}

	[Fact]
	public void WaveClearPaysTableGemsAndKeepsBestWhenHigher()
	{
		StartGame();
		// The best wave is set above the wave being cleared (1), so the final assertion checks
		// that a clear never lowers maxWave.
		N5Application.Static.saveData.maxWave = 5;

		// The enemy force's coroutines are stopped before it is forced to BREAK, so only that
		// forced state drives the wave clear.
		gm.enemyForce.StopAllCoroutines();
		gm.enemyForce.Goto(N5EnemyForce.State.BREAK);
		StandIn.Wait(6f);

		Assert.Equal(N5GameMaster.State.BREAK, gm.GetState());
		Assert.True(gm.clearRoot.activeSelf);
		// haveGem must equal exactly wave 1's table reward.
		Assert.Equal(N5Data.Static.GetWaveReward(1), N5Inven.Static.haveGem);
		Assert.Equal(5, N5Application.Static.saveData.maxWave);

		Program.Click("ON_CLICK_NEXT_WAVE", null);
		StandIn.Wait(4f);
		Assert.Equal(N5GameMaster.State.ON_GAME, gm.GetState());
		Assert.Equal("2", gm.textWave.text);
	}

	[Fact]
	public void StageGoldPastTheTableIsTheLastStagesGold()
	{
		Host.StartToIdle();
		// A stage one beyond 40 must pay the same jump_gold as stage 40's row.
		Assert.Equal(N5Data.Static.GetStageDataFrom(40).jump_gold, N5Data.Static.CalculateGold(41));
	}

	[Fact]
	public void PlayDialogAdStartsAtAdvertisedWave()
	{
		Host.StartToIdle();
		gm = N5GameMaster.Static;
		N5Application.Static.DoneTip();
		// the tables hold ten waves: an ad every three
		N5Config.Static.stageIntervalPlayWithAd = 3;
		// With the best wave at 8 and an ad every 3 waves, the ad start must land on wave 7, as
		// asserted below, and not on the best wave itself.
		N5Application.Static.saveData.maxWave = 8;

		gm.ON_CLICK_START();
		// Two steps give the dialog opened by ON_CLICK_START time to appear before its ad button
		// is clicked by name.
		StandIn.Step(2);
		Program.Click("ON_CLICK_START_WITH_AD", null);
		Host.UntilOnGame();
		Assert.Equal("7", gm.textWave.text);
	}

	[Fact]
	public void LevelUpAtExactExpThreshold()
	{
		StartGame();
		long threshold = N5Data.Static.GetExpFromLevelTable(1);

		// Exp one short of the level 1 threshold keeps level 1; the single extra point reaches it
		// exactly and gives level 2, so reaching the threshold is enough.
		LsEventListener.Broadcast("EVENT_ADD_EXP", (int)(threshold - 1), Vector3.zero);
		Assert.Equal(1, N5Inven.Static.princessLevel);
		LsEventListener.Broadcast("EVENT_ADD_EXP", 1, Vector3.zero);
		Assert.Equal(2, N5Inven.Static.princessLevel);

		// Once the level-up screen has passed, the princess's HP is the table HP for level 2.
		StandIn.Wait(10f);
		Assert.Equal(N5Data.Static.GetHpFromLevelTable(2), gm.princessHP);
	}
}
