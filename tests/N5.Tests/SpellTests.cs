// Spells: meteor, spear trap and heal from their buttons; a spell at a time, the gem store, once a wave.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SpellTests : GameTest
{
	/// <summary>
	/// The game master of the current test, set by StartGame.
	/// </summary>
	N5GameMaster gm;

	// a game on, the meteor and spear guides seen (they unlock the spells), with gems
	void StartGame(int inGem)
	{
		gm = Host.StartGame();
		N5Application.Static.saveData.guideUseMethoDisplay = 1;
		N5Application.Static.saveData.guideUseSpearDisplay = 1;
		N5Inven.Static.haveGem = inGem;
		// A short wait lets the spell buttons update to the new gems and guide flags.
		StandIn.Wait(0.2f);
	}

	/// <summary>
	/// Each monster's health is recorded before the spell, so the damage can be compared per
	/// monster.
	/// </summary>
	static Dictionary<N5UnitBlock, int> Health()
	{
		var health = new Dictionary<N5UnitBlock, int>();
		foreach (N5UnitBlock b in Host.Monsters())
			health[b] = b.GetHealth();
		return health;
	}

	[Fact]
	public void MeteorDamagesEveryMonsterByTablePower()
	{
		StartGame(12);
		// sturdy monsters, so that none dies
		foreach (N5UnitBlock b in Host.Monsters())
			b.SetHealthCurrent(100);
		Dictionary<N5UnitBlock, int> health = Health();

		// Program.Click calls the handler by name. The meteor's gem cost is charged and shown at
		// once, and seven seconds let the meteor land and end.
		Program.Click("ON_CLICK_Skill1", null);
		Assert.Equal(12 - N5Config.Static.spellCostGemMetho, N5Inven.Static.haveGem);
		Assert.Equal((12 - N5Config.Static.spellCostGemMetho).ToString(), gm.textHaveGemInGame.text);
		StandIn.Wait(7f);

		// Every monster loses exactly the level-1 table power, and no spell is running afterwards.
		int power = N5Data.Static.GetPowerFromLevelTable_Skill1(1);
		foreach (var pair in health)
			Assert.Equal(pair.Value - power, pair.Key.GetHealth());
		Assert.False(gm.spellManager.OnSpell());
	}

	[Fact]
	public void SpearTrapDamagesOnlyItsLane()
	{
		StartGame(5);
		foreach (N5UnitBlock b in Host.Monsters())
			b.SetHealthCurrent(100);
		Dictionary<N5UnitBlock, int> health = Health();
		// the player's lane, marked by the skill-button updater
		int lane = Mathf.FloorToInt((gm.playerScript.transform.position.x - gm.enemyForce.leftTop.position.x) / 4f);
		Assert.True(gm.buttonSkill2.interactable);
		Assert.True(gm.objectSpearMark.activeSelf);

		Program.Click("ON_CLICK_Skill2", null);
		// All 5 gems given at the start are spent on the trap.
		Assert.Equal(0, N5Inven.Static.haveGem);
		StandIn.Wait(7f);

		int power = N5Data.Static.GetPowerFromLevelTable_Skill2(1);
		// Monsters both in and outside the lane must exist, otherwise the per-lane check would
		// prove nothing.
		Assert.Contains(health.Keys, b => b.tileX == lane);
		Assert.Contains(health.Keys, b => b.tileX != lane);
		foreach (var pair in health)
			Assert.Equal(pair.Key.tileX == lane ? pair.Value - power : pair.Value, pair.Key.GetHealth());
		// The lane mark is hidden after the trap.
		Assert.False(gm.objectSpearMark.activeSelf);
	}

	[Fact]
	public void HealRaisesHpToLevelMaxForGold()
	{
		StartGame(0);
		LsEventListener.Broadcast("EVENT_SET_DAMAGE", 3);
		// The heal price scales with damage taken: 3 damage costs 3 × spellCostGoldHeal. Gold is
		// set 10 above that, so 10 is left after healing.
		int cost = 3 * N5Config.Static.spellCostGoldHeal;
		N5Inven.Static.haveGold = cost + 10;
		StandIn.Wait(1f);
		Assert.Equal(cost.ToString("#,0"), gm.textSkill3.text);
		Assert.True(gm.buttonSkill3.interactable);

		Program.Click("ON_CLICK_Skill3", null);
		StandIn.Wait(4f);

		Assert.Equal(N5Data.Static.GetHpFromLevelTable(1), gm.princessHP);
		Assert.Equal(gm.princessHP.ToString(), gm.textPricessHP.text);
		Assert.Equal(10, N5Inven.Static.haveGold);
		// At full HP the heal button is disabled.
		Assert.False(gm.buttonSkill3.interactable);
	}

	[Fact]
	public void SpellRefusedWhileAnotherRuns()
	{
		StartGame(10);
		LsEventListener.Broadcast("EVENT_SET_DAMAGE", 1);
		N5Inven.Static.haveGold = N5Config.Static.spellCostGoldHeal;
		StandIn.Wait(1f);
		Program.Click("ON_CLICK_Skill3", null);
		// While the heal runs the meteor is refused, and its click charges no gems.
		Assert.False(gm.spellManager.CanSpell(N5Spell.Type.METHO));

		Program.Click("ON_CLICK_Skill1", null);
		Assert.Equal(10, N5Inven.Static.haveGem);
		StandIn.Wait(4f);
		// After four seconds the heal has ended and the meteor can be cast again.
		Assert.True(gm.spellManager.CanSpell(N5Spell.Type.METHO));
	}

	[Fact]
	public void TooFewGemsOpensGemStore()
	{
		StartGame(0);
		// One gem short of the meteor opens the gem store, charges nothing and starts no spell.
		N5Inven.Static.haveGem = N5Config.Static.spellCostGemMetho - 1;

		Program.Click("ON_CLICK_Skill1", null);

		Assert.True(gm.storeGemRoot.activeSelf);
		Assert.Equal(N5Config.Static.spellCostGemMetho - 1, N5Inven.Static.haveGem);
		Assert.False(gm.spellManager.OnSpell());
	}

	[Fact]
	public void MeteorOnceAWave()
	{
		StartGame(20);
		foreach (N5UnitBlock b in Host.Monsters())
			b.SetHealthCurrent(100);
		int left = 20 - N5Config.Static.spellCostGemMetho;
		Program.Click("ON_CLICK_Skill1", null);
		StandIn.Wait(7f);
		Assert.Equal(left, N5Inven.Static.haveGem);
		// neither the button nor the ad's free meteor again in this wave
		Assert.False(gm.buttonSkill1.interactable);
		Program.Click("ON_CLICK_Skill1", null);
		Program.Click("ON_CLICK_AD", null);
		Assert.False(gm.spellManager.OnSpell());
		Assert.Equal(left, N5Inven.Static.haveGem);

		// the next wave: the button is back while monsters stand
		LsEventListener.Broadcast("EVENT_NEXT_WAVE", 2, false);
		StandIn.Wait(0.2f);
		Assert.True(gm.buttonSkill1.interactable);
	}

	[Fact]
	public void AdMeteorCastsWithoutGems()
	{
		StartGame(0);
		Program.Click("ON_CLICK_AD", null);
		// The ad meteor starts a spell with no gems at all.
		Assert.True(gm.spellManager.OnSpell());
		Assert.Equal(0, N5Inven.Static.haveGem);
	}

	[Fact]
	public void MeteorTipCountedWhenShown()
	{
		StartGame(10);
		Assert.True(gm.tipSkill1.activeSelf);
		// Showing the meteor tip stores a count of 1 in the save data.
		Assert.Equal(1, N5Application.Static.saveData.tipSkillDisplay1);
	}

	[Fact]
	public void SpearGuideAtWaveTwoLineThreeGivesItsGemsAndHidesOnUse()
	{
		Host.StartToIdle();
		gm = N5GameMaster.Static;
		N5Application.Static.DoneTip();
		N5Inven.Static.waveRecent = 2;
		Program.Click("ON_CLICK_CONTINUE", null);
		// Play starts at wave 2 and frames are stepped until the spear guide appears, for at most
		// 3000 steps.
		for (int i = 0; i < 3000 && !gm.rootGuideSkillSpear.activeSelf; i++)
			StandIn.Step();

		Assert.True(gm.rootGuideSkillSpear.activeSelf);
		// The guide pauses time and grants exactly the trap's gem cost.
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(N5Config.Static.spellCostGemSpearTrap, N5Inven.Static.haveGem);
		Assert.True(N5Application.Static.CanUseSpear());

		// Using the trap hides the guide, resumes time, spends the granted gems and starts the
		// spell.
		Program.Click("ON_CLICK_Skill2", null);
		Assert.False(gm.rootGuideSkillSpear.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(0, N5Inven.Static.haveGem);
		Assert.True(gm.spellManager.OnSpell());
	}
}
