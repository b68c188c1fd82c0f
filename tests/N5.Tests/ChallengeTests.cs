// Challenge mode and the app's quick mode: slot buttons, free and paid tries, the challenge game and its best.
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test calls Start by hand before anything else, because gm and config are only set there;
/// every test then drives the game through Program.Click, event broadcasts and stepped frames.
/// </summary>
public class ChallengeTests : GameTest
{
	/// <summary>
	/// This is the master found when Start last ran; once a scene reload replaces
	/// N5GameMaster.Static, Start must run again to rebind it, as ChallengeGameOverKeepsHigherBest
	/// does.
	/// </summary>
	N5GameMaster gm;
	N5Config config;

	void Start()
	{
		// the free tries come back each minute of the real clock: keep the test clear of a minute's end, and of its first
		// second, where a try saved (to the second) reads as one of the period before
		while (DateTime.Now.Second >= 45 || DateTime.Now.Second < 1)
			System.Threading.Thread.Sleep(250);
		// Host.StartToIdle steps up to 1200 frames until the master reports IDLE, so the two
		// singletons read next exist only after it returns; DoneTip then marks the first-play
		// tutorial done before any click.
		Host.StartToIdle();
		gm = N5GameMaster.Static;
		config = N5Config.Static;
		N5Application.Static.DoneTip();
	}

	// tries already played in this period (the last one now)
	static void Tried(int inTries, DateTime inLast)
	{
		// These are the two keys the try counter is read from: the count, and the last play time
		// as DateTime.ToString text; Tried(1, DateTime.Now) makes the next try a paid one.
		EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", inTries);
		EncryptedPlayerPrefs.SetString("_CHALLENGE_RECENT_PLAY_TIME", inLast.ToString());
	}

	/// <summary>
	/// This returns -1 when the key was never written, so an expected 1 proves that a try was
	/// saved.
	/// </summary>
	static int Tries() { return EncryptedPlayerPrefs.GetInt("_CHALLENGE_TRY_NUMBER", -1); }

	void Quick(int inSlot)
	{
		// The challenge root is opened first, then the slot button is clicked with its index as a
		// string; slot 0 uses the config's ...1 values and slot 1 its ...2 values.
		Program.Click("ON_CLICK_CONTINUE_CHALLENGE", null);
		Program.Click("ON_CLICK_CONTINUE_QUICK", inSlot.ToString());
	}

	void GameOver()
	{
		// One damage is broadcast per call until princessHP reaches 0, with at most 100 calls,
		// then ten seconds are waited for the result screen.
		for (int i = 0; i < 100 && gm.princessHP > 0; i++)
			LsEventListener.Broadcast("EVENT_SET_DAMAGE", 1);
		StandIn.Wait(10f);
	}

	[Fact]
	public void SlotButtonUsableOnlyFromItsLevel()
	{
		Start();
		// At one level below slot two's requirement only slot one is usable; at exactly the
		// requirement it flips, so the two level ranges do not overlap.
		N5Inven.Static.princessLevel = config.quickModeRequireLevel2 - 1;
		gm.RefreshUIQuickMode();
		Program.Click("ON_CLICK_CONTINUE_CHALLENGE", null);

		Assert.True(gm.rootChallenge.activeSelf);
		Assert.True(gm.buttonQuickChallenge1.interactable);
		Assert.False(gm.buttonQuickChallenge2.interactable);
		Assert.Equal("等级20 ~ 39", gm.textQuickReqRevel1.text);
		Assert.Equal("X40", gm.textQuickKnightMax2.text);

		N5Inven.Static.princessLevel = config.quickModeRequireLevel2;
		gm.RefreshUIQuickMode();
		Assert.False(gm.buttonQuickChallenge1.interactable);
		Assert.True(gm.buttonQuickChallenge2.interactable);

		// Escape closes the challenge root within two frames.
		StandIn.Key(KeyCode.Escape);
		StandIn.Step(2);
		Assert.False(gm.rootChallenge.activeSelf);
	}

	[Fact]
	public void FreeTryStartsChallengeAtSlotStage()
	{
		Start();
		Quick(1);
		Host.UntilOnGame();

		Assert.Equal(GameMode.CHALLENGE, N5GameMaster.gameMode);
		Assert.Equal(config.quickModeStartStage2, gm.quickModeStartStage);
		Assert.Equal(config.quickModeMaxKnight2, gm.quickModeMaxKnight);
		Assert.False(gm.rootChallenge.activeSelf);
		Assert.True(gm.rootWaveQuick.activeInHierarchy);
		Assert.False(gm.rootWaveNormal.activeSelf);
		// The stage label starts past 1 because slot 1 begins at quickModeStartStage2, and every
		// monster on the board is at least that level.
		Assert.True(int.Parse(gm.textStageQMode.text) > 1);
		Assert.All(Host.Monsters(), b => Assert.True(b.GetLevel() >= config.quickModeStartStage2));
		Assert.Equal(1, Tries());
	}

	[Fact]
	public void QuickWaveEndIsShortBreakWithoutClearScreen()
	{
		Start();
		// waveRecent is set before the game so the test can check that a quick-mode wave break
		// leaves the normal wave counter at 7.
		N5Inven.Static.waveRecent = 7;
		Quick(0);
		Host.UntilOnGame();

		// Stopping the enemy force's coroutines and forcing BREAK ends the wave at once; the
		// master should then show the one-shot break and be back ON_GAME within 3 s.
		gm.enemyForce.StopAllCoroutines();
		gm.enemyForce.Goto(N5EnemyForce.State.BREAK);
		StandIn.Step();
		Assert.Equal(N5GameMaster.State.BREAK_ONESHOT, gm.GetState());
		StandIn.Wait(3f);

		Assert.Equal(N5GameMaster.State.ON_GAME, gm.GetState());
		Assert.False(gm.clearRoot.activeSelf);
		Assert.Equal(7, N5Inven.Static.waveRecent);
	}

	[Fact]
	public void NextTryCostsGemsWithCountdown()
	{
		Start();
		Tried(1, DateTime.Now);
		Quick(0);
		StandIn.Wait(1f);

		Assert.Equal(N5GameMaster.State.IDLE, gm.GetState());
		Assert.True(gm.rootChallengeCost.activeSelf);
		// The price follows the formula in GemPriceCappedAtLimit with one try already used.
		Assert.Equal("X 2", gm.textChallengeCostGem.text);
		// The countdown must be two-digit hh:mm:ss, while the free-try reset time may have any
		// number of digits.
		Assert.Matches(@"^\d\d:\d\d:\d\d$", gm.textChallengeCostTime.text);
		Assert.Matches(@"^\d+:\d+:\d+$", gm.textChallengeFreeTryResetTime.text);

		// too few gems: the gem store
		N5Inven.Static.haveGem = 1;
		Program.Click("ON_CLICK_CHALLENGE_CONFIRM_YES", null);
		Assert.True(gm.storeGemRoot.activeSelf);
		Program.Click("ON_CLICK_STORE_GEM_CLOSE", null);

		N5Inven.Static.haveGem = 5;
		// With 5 gems the price of 2 is taken (5 - 2 = 3), the count goes from 1 to 2, and the
		// challenge starts.
		Program.Click("ON_CLICK_CHALLENGE_CONFIRM_YES", null);
		Assert.Equal(3, N5Inven.Static.haveGem);
		Assert.False(gm.rootChallengeCost.activeSelf);
		Assert.Equal(2, Tries());
		Host.UntilOnGame();
		Assert.Equal(GameMode.CHALLENGE, N5GameMaster.gameMode);
	}

	[Fact]
	public void ChallengeGameOverKeepsHigherBest()
	{
		Start();
		Quick(0);
		Host.UntilOnGame();
		GameOver();

		// The stage reached is read from the quick-mode label; it must appear on the result, be
		// marked as a new record and be saved both in challengeRecent1 and under "_CHALLENGE_1",
		// while slot two's best stays 1.
		int stage = int.Parse(gm.textStageQMode.text);
		Assert.True(stage > 1);
		Assert.True(gm.resultRoot.activeSelf);
		Assert.Equal(stage.ToString(), gm.textClearStageNo.text);
		Assert.True(gm.imageClearNewRecord.gameObject.activeSelf);
		Assert.Equal(stage, N5Inven.Static.challengeRecent1);
		Assert.Equal(stage.ToString(), GameSaveData.GetString("_CHALLENGE_1", ""));
		Assert.Equal(1, N5Inven.Static.challengeRecent2);
		Assert.Equal(N5GameMaster.State.IDLE, gm.GetState());
		Assert.Equal(GameMode.NORMAL, N5GameMaster.gameMode);

		// a lower result leaves the best (the result's exit reloads the play scene)
		Program.Click("ON_CLICK_EXIT", null);
		// This steps up to 1200 frames until the reload replaces the master singleton, then Start
		// rebinds gm and config.
		for (int i = 0; i < 1200 && N5GameMaster.Static == gm; i++)
			StandIn.Step();
		Start();
		// A best of 1000 is above the stage this run reaches, so the result keeps 1000 and shows
		// no new-record mark; Tried(0, ...) makes this second run free.
		N5Inven.Static.challengeRecent1 = 1000;
		Tried(0, DateTime.Now);
		Quick(0);
		Host.UntilOnGame();
		GameOver();
		Assert.Equal(1000, N5Inven.Static.challengeRecent1);
		Assert.Equal("1000", gm.textClearBestScore.text);
		Assert.False(gm.imageClearNewRecord.gameObject.activeSelf);
		Assert.Equal(1, N5Inven.Static.waveRecent);
	}

	[Fact]
	public void QuickModeAppStartsChallenge()
	{
		// The QUICK_MODE pref is set before start, so the app goes straight into a challenge on
		// slot 0's stage, with the master's AudioSource silent and one try counted.
		PlayerPrefs.SetInt("QUICK_MODE", 1);
		Start();
		StandIn.Wait(1f);

		Assert.True(gm.quickModeOb.activeSelf);
		Assert.False(gm.GetComponent<AudioSource>().isPlaying);
		Assert.NotEqual(N5GameMaster.State.IDLE, gm.GetState());
		Assert.Equal(GameMode.CHALLENGE, N5GameMaster.gameMode);
		Assert.Equal(config.quickModeStartStage1, gm.quickModeStartStage);
		Assert.Equal(1, Tries());
	}

	[Fact]
	public void GemPriceCappedAtLimit()
	{
		Start();
		// For each try count from 1 to 7 the shown price is min(tries × ratio, limit); cancelling
		// each time lets the next Quick reopen the popup, and recentChallengeRequireGem ends at
		// the limit.
		for (int tries = 1; tries <= 7; tries++)
		{
			Tried(tries, DateTime.Now);
			Quick(0);
			int price = Math.Min(tries * config.quickModeFreeChallengeTryIncreasGemRatio, config.quickModeFreeChallengeTryIncreasGemLimit);
			Assert.Equal("X " + price, gm.textChallengeCostGem.text);
			Program.Click("ON_CLICK_CHALLENGE_CONFIRM_CANCEL", null);
		}
		Assert.Equal(config.quickModeFreeChallengeTryIncreasGemLimit, gm.recentChallengeRequireGem);
	}

	[Fact]
	public void TryCountResetAfterPeriodBoundary()
	{
		Start();
		// the countdown to the next period runs out with the cost popup open
		Tried(1, DateTime.Now);
		Quick(0);
		// The full reset period plus one second passes with the popup open; the count drops to 0
		// and the popup closes.
		StandIn.Wait(config.quickModeFreeChallengeResetPeriodSecond + 1);
		Assert.Equal(0, Tries());
		Assert.False(gm.rootChallengeCost.activeSelf);

		// tries of an earlier period are not counted: free again
		Tried(3, DateTime.Now.AddSeconds(-config.quickModeFreeChallengeResetPeriodSecond - 1));
		Program.Click("ON_CLICK_CONTINUE_QUICK", "0");
		Assert.False(gm.rootChallengeCost.activeSelf);
		Assert.Equal(1, Tries());
		Assert.NotEqual(N5GameMaster.State.IDLE, gm.GetState());
	}

	[Fact]
	public void KnightsFiredCappedAtMaxKnight()
	{
		Start();
		for (int i = 0; i < 3; i++)
			N5Inven.Static.AddUnitDirect(config.defaultKnightId);
		// Slot 0's cap is lowered on the config singleton before Quick, so with four knights owned
		// a single drag shot may fire only 2 of them.
		config.quickModeMaxKnight1 = 2;
		Quick(0);
		Host.UntilOnGame();

		Program.Drag(new Vector2(360, 262), new Vector2(400, 562));
		Assert.Equal(2, gm.playerScript.listUnitAll.Count);
	}
}
