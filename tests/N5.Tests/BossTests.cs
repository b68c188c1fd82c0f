// Boss waves, special monsters, knight skills, cannons, the pet and the effects of a hit or a kill.
using System.Linq;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	N5GameMaster gm;

	// a game from the title at the given wave, the first-play tutorial and the meteor guide (first boss) seen
	void StartAtWave(int wave)
	{
		Host.StartToIdle();
		gm = N5GameMaster.Static;
		N5Application.Static.DoneTip();
		N5Application.Static.saveData.guideUseMethoDisplay = N5Config.Static.displayMethoUseGuideCount;
		// waveRecent is the wave that ON_CLICK_CONTINUE resumes, so StartAtWave(3) plays wave 3,
		// the wave whose boss table BossBattle(3) reads.
		N5Inven.Static.waveRecent = wave;
		Program.Click("ON_CLICK_CONTINUE", null);
		// The loop waits at most 3000 steps for ON_GAME and ends silently on timeout, so a game
		// that never starts fails only at the caller's own assertions.
		for (int i = 0; i < 3000 && gm.GetState() != N5GameMaster.State.ON_GAME; i++)
			StandIn.Step();
	}

	// the boss battle of the wave at once: the board cleared of the wave's monsters, the boss and its first summons
	N5UnitBlock BossBattle(int wave)
	{
		StartAtWave(wave);
		// Stopping the force's coroutines and removing every monster leaves an empty board, so
		// afterwards Host lists only the boss and its summons.
		gm.enemyForce.StopAllCoroutines();
		foreach (N5UnitBlock mob in Host.Monsters())
			LsEventListener.Broadcast("EVENT_REMOVE_ENEMY", mob, false);
		gm.enemyForce.Goto(N5EnemyForce.State.B_SPAWN);
		// With B_SPAWN forced, the wait ends at B_ATTACK, and Single then demands exactly one
		// monster of type BOSS, throwing on none or on two.
		WaitUntil(() => gm.enemyForce.GetState() == N5EnemyForce.State.B_ATTACK);
		return Host.Monsters().Single(b => b.typeMob == N5UnitBlock.Type.BOSS);
	}

	/// <summary>
	/// This takes at most seconds * 60 steps (1200 for the default 20) and stops as soon as done is
	/// true; a timeout is not reported, so the caller's next assertion shows it.
	/// </summary>
	static void WaitUntil(System.Func<bool> done, float seconds = 20f)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++)
			StandIn.Step();
	}

	[Fact]
	public void BossKilledPaysTableGoldAndGem()
	{
		N5UnitBlock boss = BossBattle(3);
		N5CSVParserBoss.Data table = N5Data.Static.GetBossData(3);
		// The boss must start at its table HP, and the alert must show the table's boss_image
		// sprite.
		Assert.Equal(table.hp, boss.GetHealth());
		Assert.True(gm.bossAlertRoot.activeSelf);
		Assert.Equal(table.boss_image, gm.imageBossAlert.sprite.name);
		long gold = N5Inven.Static.haveGold;
		int gem = N5Inven.Static.haveGem;

		// Damage equal to the table HP kills at once: the state is DEAD_CAMERA right after the
		// call, before any step.
		boss.Damage(table.hp);
		// the last-kill camera flies to it, then it dies: coins, the "good" message
		Assert.Equal(N5UnitBlock.State.DEAD_CAMERA, boss.GetState());
		WaitUntil(() => gm.imageMsgGood.gameObject.activeSelf, 5f);
		Assert.False(boss.gameObject.activeSelf);

		// (the boss's exp levels the princess up: the level-up screen holds the game a while)
		WaitUntil(() => N5Inven.Static.haveGem != gem, 30f);
		Assert.Equal(gem + table.reward_gem, N5Inven.Static.haveGem);
		// Gems must rise by exactly reward_gem, while gold only needs to reach at least
		// reward_gold more, since coins may pay gold on top.
		Assert.True(N5Inven.Static.haveGold >= gold + table.reward_gold);
		Assert.Empty(Host.Monsters());
		// After the kill camera, the orbit camera must be updating again.
		Assert.False(Camera.main.GetComponent<OrbitCamera>().pauseUpdate);
		WaitUntil(() => gm.GetState() == N5GameMaster.State.BREAK);
		Assert.Equal(N5GameMaster.State.BREAK, gm.GetState());
	}

	[Fact]
	public void AlertsCloseWithoutOrbitCamera()
	{
		StartAtWave(1);
		// With the OrbitCamera removed, both the broadcast alert and the alert coroutine started
		// directly must still close within four seconds each.
		Object.Destroy(Camera.main.GetComponent<OrbitCamera>());
		StandIn.Step();

		LsEventListener.Broadcast("EVENT_UI_MSG_BOSS_ALERT", "boss");
		StandIn.Wait(4f);
		Assert.False(gm.bossAlertRoot.activeSelf);
		gm.StartCoroutine(gm.CoroutineShowBossAlertImage("boss"));
		StandIn.Wait(4f);
		Assert.False(gm.bossAlertRoot.activeSelf);
	}

	[Fact]
	public void MessagesShowOpaque()
	{
		StartAtWave(1);
		LsEventListener.Broadcast("EVENT_UI_MSG_GOOD", Vector3.zero);
		// A broadcast message and one started by hand must both be fully opaque half a second in.
		gm.StartCoroutine(gm.CoroutineImageDisplayMessage(gm.imageMsgNice, 1f));
		StandIn.Wait(0.5f);
		Assert.Equal(1f, gm.imageMsgGood.color.a);
		Assert.Equal(1f, gm.imageMsgNice.color.a);
	}

	[Fact]
	public void BossFallsWithMonsterOnLastRowWaveStillEnds()
	{
		N5UnitBlock boss = BossBattle(3);
		// a summon that a boss move has just brought onto the wall row
		N5UnitBlock mob = Host.Monsters().First(b => b != boss);
		// The summon is moved to the last depth row by hand: its old board cell is cleared first
		// so the board never holds it twice, then it is stored at the new cell.
		N5UnitBlock[,] board = gm.enemyForce.GetEnemyForceArray();
		board[mob.tileX, mob.tileZ] = null;
		mob.tileZ = N5EnemyForce.constTileNumberDepth - 1;
		board[mob.tileX, mob.tileZ] = mob;

		// Killing the boss while that summon still stands on the wall row must still let the force
		// reach B_END and the game reach BREAK.
		boss.Damage(boss.GetHealth());
		WaitUntil(() => gm.enemyForce.GetState() == N5EnemyForce.State.B_END, 10f);
		Assert.Equal(N5EnemyForce.State.B_END, gm.enemyForce.GetState());
		WaitUntil(() => gm.GetState() == N5GameMaster.State.BREAK, 30f);
		Assert.Equal(N5GameMaster.State.BREAK, gm.GetState());
	}

	[Fact]
	public void BossSummonsWithinTableMinMax()
	{
		N5UnitBlock boss = BossBattle(6);
		N5CSVParserBoss.Data table = N5Data.Static.GetBossData(6);
		var summons = Host.Monsters().Where(b => b != boss).ToList();

		// The summon count and each summon's health must fall within wave 6's table bounds,
		// inclusive; "(Clone)" is stripped from each name before it is looked up in
		// arraySummon_prefab.
		Assert.InRange(summons.Count, table.summon_min, table.summon_max);
		foreach (N5UnitBlock mob in summons)
		{
			Assert.Contains(mob.name.Replace("(Clone)", ""), table.arraySummon_prefab);
			Assert.InRange(mob.GetHealth(), table.summon_hp_min, table.summon_hp_max);
		}
	}

	[Fact]
	public void BrokenJailFreesKnightIntoUnitList()
	{
		gm = Host.StartGame();
		// jails come in the classic mode, at the stage row's chance
		N5GameMaster.gameMode = GameMode.CLASSIC;
		// Every stage row of wave 1 gets addKnightSpawnPercent 100, so a jail appears for certain
		// rather than by chance.
		for (int stage = 1; stage <= N5Data.Static.GetWaveLength(1); stage++)
			N5Data.Static.GetStageDataFrom(stage).addKnightSpawnPercent = 100;
		WaitUntil(() => gm.enemyForce.GetState() == N5EnemyForce.State.ATTACK, 5f);
		// The turn is ended by event, and then the test waits up to five seconds for a jail to
		// appear among the monsters.
		LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");
		WaitUntil(() => Host.Monsters().Any(b => b is N5UnitKnightJail), 5f);
		N5UnitBlock jail = Host.Monsters().First(b => b is N5UnitKnightJail);
		int units = N5Inven.Static.GetUnitList().Count;

		jail.Damage(jail.GetHealth());
		WaitUntil(() => N5Inven.Static.GetUnitList().Count > units, 5f);
		// gameMode is static, so it is reset before the assertions; otherwise a failing assertion
		// would leave CLASSIC set for later tests.
		N5GameMaster.gameMode = GameMode.NORMAL;

		// The freed knight is the last entry of the unit list: its table must name a non-empty
		// prefab, and the arrival tip must show its table power.
		int freed = N5Inven.Static.GetUnitList().Last().tableID;
		Assert.Equal(units + 1, N5Inven.Static.GetUnitList().Count);
		Assert.NotEqual("", N5Data.Static.GetPrefabFromKnightTable(freed));
		Assert.True(gm.knightArriveTip.activeSelf);
		Assert.Equal(N5Data.Static.GetPowerFromKnightTable(freed).ToString(), gm.knightArrivePower.text);
	}

	// a monster of the board next to another one
	static bool HasNeighbour(N5UnitBlock b)
	{
		// Monsters count as neighbours at tile distance 1 on both axes, diagonals included: (2,3)
		// and (3,4) are neighbours, but (2,3) and (2,5) are not.
		return Host.Monsters().Any(o => o != b && Mathf.Abs(o.tileX - b.tileX) <= 1 && Mathf.Abs(o.tileZ - b.tileZ) <= 1);
	}

	[Fact]
	public void BombDamagesItsNeighbours()
	{
		StartAtWave(2);
		// The test plays up to five turns until a bomb with a neighbour is on the board; each turn
		// waits for ATTACK with every monster active.
		for (int i = 0; i < 5 && !Host.Monsters().Any(b => b is N5UnitBomb && HasNeighbour(b)); i++)
		{
			LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");
			WaitUntil(() => gm.enemyForce.GetState() == N5EnemyForce.State.ATTACK && Host.Monsters().All(b => b.gameObject.activeSelf), 5f);
		}
		N5UnitBlock bomb = Host.Monsters().First(b => b is N5UnitBomb && HasNeighbour(b));
		var near = Host.Monsters().Where(o => o != bomb && Mathf.Abs(o.tileX - bomb.tileX) <= 1 && Mathf.Abs(o.tileZ - bomb.tileZ) <= 1).ToList();
		var far = Host.Monsters().Except(near).Where(o => o != bomb).ToList();
		var health = Host.Monsters().ToDictionary(b => b, b => b.GetHealth());
		// The expected blast is the bomb's level times bombDamageRatio, truncated, and the check
		// below raises it to at least 1; for example, level 3 with ratio 0.5 gives 1.5, truncated
		// to 1.
		int damage = (int)(bomb.GetLevel() * N5Config.Static.bombDamageRatio);

		bomb.Damage(bomb.GetHealth());
		StandIn.Wait(0.5f);

		// Each neighbour loses max(1, damage) but never drops below 0, while every other monster
		// keeps its health exactly.
		foreach (N5UnitBlock b in near)
			Assert.Equal(Mathf.Max(0, health[b] - Mathf.Max(1, damage)), b.GetHealth());
		foreach (N5UnitBlock b in far)
			Assert.Equal(health[b], b.GetHealth());
	}

	// only the given knights go out
	static void Knights(params int[] ids)
	{
		// The inventory's unit list is cleared and each id is added directly; called with no ids,
		// the list stays empty and no knight goes out.
		N5Inven.Static.GetUnitList().Clear();
		foreach (int id in ids)
			N5Inven.Static.AddUnitDirect(id);
	}

	static void Fire()
	{
		// This is the same drag as in BattleTests that fires the knights.
		Program.Drag(new Vector2(360, 262), new Vector2(400, 562));
	}

	[Fact]
	public void CloneKnightClonesItsTableKnightOnHit()
	{
		gm = Host.StartGame();
		// Only knight 20015 goes out, and every clone it makes must carry the table id that
		// GetSkillValue1(20015, 0) gives.
		Knights(20015);

		Fire();
		WaitUntil(() => gm.playerScript.listUnitClone.Count > 0, 3f);

		Assert.NotEmpty(gm.playerScript.listUnitClone);
		Assert.All(gm.playerScript.listUnitClone, k => Assert.Equal(N5Data.Static.GetSkillValue1(20015, 0), k.GetTableId()));
	}

	// a knight of the table that hits the block at the point, as the physics would report it
	static void Hit(N5UnitBlock block, N5UnitMyBase knight, Vector3 point)
	{
		// A hand-built Collision stands in for the physics: the knight as the other object, a
		// forward velocity and one contact at the point with normal -forward, so the block's
		// damage rules run directly.
		block.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = knight.gameObject, relativeVelocity = Vector3.forward,
			contacts = new[] { new ContactPoint { point = point, normal = -Vector3.forward } } });
	}

	static N5UnitMyBase Knight(int id)
	{
		// The knight's prefab comes from the pool and is initialised with its table id and the
		// power from GetPowerFromKnightTable(id, 0).
		N5UnitMyBase knight = LsObjectPool.Static.Take(N5Data.Static.GetPrefabFromKnightTable(id)).GetComponent<N5UnitMyBase>();
		knight.InitUnit(id, N5Data.Static.GetPowerFromKnightTable(id, 0), 0);
		return knight;
	}

	[Fact]
	public void CriticalSkillHitsAtItsChanceForItsDamage()
	{
		gm = Host.StartGame();
		N5UnitBlock block = Host.Monsters()[0];
		// The large health keeps the block alive through all 400 hits.
		block.InitHealth(100000);
		block.SetHealthCurrent(100000);
		N5UnitMyBase knight = Knight(20011);
		int chance = N5Data.Static.GetSkillValue1(20011, 0), damage = N5Data.Static.GetSkillValue2(20011, 0);

		int criticals = 0;
		for (int i = 0; i < 400; i++)
		{
			int health = block.GetHealth();
			Hit(block, knight, block.transform.position);
			int lost = health - block.GetHealth();
			// Each hit takes either the skill's critical damage or the knight's base damage; any
			// other loss fails.
			Assert.True(lost == damage || lost == knight.GetBaseDamage());
			criticals += lost == damage ? 1 : 0;
		}

		// The bounds are half and one and a half times 400 * chance / 100; for example, chance 10
		// accepts 20 to 60 criticals.
		Assert.InRange(criticals, 400 * chance / 200, 400 * chance * 3 / 200);
		// An active CRITICAL effect must show the critical damage as its text.
		Assert.Contains(StandIn.AllObjects(), g => g.activeSelf && g.name.StartsWith("CRITICAL") && g.GetComponentInChildren<UnityEngine.UI.Text>().text == damage.ToString());
	}

	[Fact]
	public void ShieldBlocksHitsFromItsSideOnly()
	{
		gm = Host.StartGame();
		N5UnitBlock block = Host.Monsters()[0];
		block.InitHealth(100);
		block.SetHealthCurrent(100);
		block.listShield.Add(N5UnitBlock.ShieldDirection.FRONT);
		N5UnitMyBase knight = Knight(10001);
		Vector3 at = block.transform.position;

		// With a FRONT shield, a hit at 1.9 toward -forward is blocked: health stays 100 and a
		// BLOCK effect shows. The hits toward +forward and -right each take base damage.
		Hit(block, knight, at - Vector3.forward * 1.9f);
		Assert.Equal(100, block.GetHealth());
		Assert.Contains(StandIn.AllObjects(), g => g.activeSelf && g.name.StartsWith("BLOCK"));
		Hit(block, knight, at + Vector3.forward * 1.9f);
		Hit(block, knight, at - Vector3.right * 1.9f);
		Assert.Equal(100 - 2 * knight.GetBaseDamage(), block.GetHealth());

		// a monster thrown against the shield is blocked too
		StandIn.Wait(0.25f);
		// The active BLOCK effects are counted first, so that the collision of another monster on
		// the shielded side must add exactly one more while health stays unchanged.
		int blocks = StandIn.AllObjects().Count(g => g.activeSelf && g.name.StartsWith("BLOCK"));
		block.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = Host.Monsters()[1].gameObject, relativeVelocity = Vector3.forward,
			contacts = new[] { new ContactPoint { point = at - Vector3.forward * 1.9f, normal = -Vector3.forward } } });
		Assert.Equal(blocks + 1, StandIn.AllObjects().Count(g => g.activeSelf && g.name.StartsWith("BLOCK")));
		Assert.Equal(100 - 2 * knight.GetBaseDamage(), block.GetHealth());
	}

	[Fact]
	public void BlockWithoutDamageTextTakesAHit()
	{
		gm = Host.StartGame();
		GameObject prefab = LsObjectPool.Static.prefabs.First(p => p.name == "Mob_Goblin");
		// The pooled prefab itself loses its textDamage, so the instance made from it has none,
		// and the hit must still take base damage.
		prefab.GetComponent<N5UnitBlock>().textDamage = null;
		N5UnitBlock block = Object.Instantiate(prefab).GetComponent<N5UnitBlock>();
		block.gameObject.SetActive(true);
		block.InitHealth(10);
		N5UnitMyBase knight = Knight(10001);

		Hit(block, knight, block.transform.position);

		Assert.Equal(10 - knight.GetBaseDamage(), block.GetHealth());
		// the monster's own hit effect follows the block's hit
		Assert.Contains(StandIn.AllObjects(), g => g.activeSelf && g.name.StartsWith("CFXM_Hit_NormalMob"));
	}

	[Fact]
	public void SecondPlayOfAnEffectEndsAtItsOwnEnd()
	{
		gm = Host.StartGame();
		N5UnitBlock block = Host.Monsters()[0];
		int ends = 0;

		// The same MOVE effect is played twice in a row; only the second has an end callback,
		// which must not have run yet and must run exactly once within two seconds.
		block.PlayFx(N5FxControl.Type.MOVE);
		block.PlayFx(N5FxControl.Type.MOVE, t => ends++);
		Assert.Equal(0, ends);
		StandIn.Wait(2f);
		Assert.Equal(1, ends);
	}

	[Fact]
	public void KnightsGoOutBySkillTypeThenPower()
	{
		gm = Host.StartGame();
		// the higher skill type, of lower power, first
		Knights(20024, 20022);

		Fire();
		StandIn.Wait(0.1f);

		// The unit list itself is read back, so firing must have reordered it to 20022 and then
		// 20024.
		Assert.Equal(new[] { 20022, 20024 }, N5Inven.Static.GetUnitList().Select(u => u.tableID));
	}

	// every knight an attack takes from the pool is back in it once the knights are home
	[Theory]
	[InlineData(new[] { 20014, 10001, 10001, 10001, 10001 })]	// the fortress takes in three of the others
	[InlineData(new[] { 20015 })]								// the clone knight's clones
	public void AttackGivesItsKnightsBackToThePool(int[] ids)
	{
		gm = Host.StartGame();
		Knights(ids);

		Fire();
		WaitUntil(() => gm.playerScript.GetState() == N5UnitPlayer.State.IDLE);

		var knights = StandIn.AllObjects().Where(g => g.name.StartsWith("Knight_Normal")).ToList();
		Assert.NotEmpty(knights);
		// The pool is taken from once for each Knight_Normal object found, and every object handed
		// out must be one of them, so the pool gives back existing knights rather than making new
		// ones.
		for (int i = 0; i < knights.Count; i++)
			Assert.Contains(LsObjectPool.Static.Take("Knight_Normal"), knights);
	}

	[Fact]
	public void MobBehindTheBossStopsAtItsBack()
	{
		N5UnitBlock boss = BossBattle(3);
		// a summon two rows behind the boss, under its second column
		N5UnitBlock mob = Host.Monsters().First(b => b != boss);
		LsEventListener.Broadcast("EVENT_REMOVE_FROM_TILE_BUFFER", mob);
		mob.tileX = boss.tileX + 1;
		mob.tileZ = boss.tileZ - 2;
		// The summon is registered by hand at its new cell on the force's board, after it was
		// removed from the tile buffer.
		gm.enemyForce.GetEnemyForceArray()[mob.tileX, mob.tileZ] = mob;

		LsEventListener.Broadcast("EVENT_ATTACK_STATE_END");
		StandIn.Wait(2f);

		// After the turn, the mob is still two rows off, and the cell between them answers with
		// the boss, so the boss covers that cell as well.
		Assert.Equal(boss.tileZ - 2, mob.tileZ);
		Assert.Equal(boss, gm.enemyForce.GetMonster(boss.tileX + 1, boss.tileZ - 1));
	}

	[Fact]
	public void SpellKillCameraFliesNextToTheBoss()
	{
		N5UnitBlock boss = BossBattle(3);
		// The expected camera spot is 75 along the boss's right, 30 up and 50 back in its own
		// rotation from its position; 1.2 seconds after a THUNDER kill, the camera must be within
		// 0.5 of it.
		Vector3 near = boss.transform.position + boss.transform.TransformDirection(75f, 30f, -50f);

		boss.Damage(boss.GetHealth(), N5UnitBlock.DamagedBy.THUNDER);
		StandIn.Wait(1.2f);

		Assert.True((Camera.main.transform.position - near).magnitude < 0.5f);
	}

	[Fact]
	public void MonsterKillCameraGivesTheLayersBack()
	{
		gm = Host.StartGame();
		N5UnitMyBase knight = Knight(10001);
		// The knight's first child is taken as its model, and its layer must be restored after the
		// dead-camera sequence.
		GameObject model = knight.transform.GetChild(0).gameObject;
		int layer = model.layer;

		LsEventListener.Broadcast("EVENT_ACTION_DEAD_CAMERA", knight.transform, Host.Monsters()[0].transform, N5UnitBlock.DamagedBy.MONSTER);
		StandIn.Wait(3f);

		Assert.Equal(layer, model.layer);
	}

	[Fact]
	public void PlacedCannonFiresBallThatDamagesBlock()
	{
		gm = Host.StartGame();
		// The pet is switched off so that its zap cannot add to the health drop measured below.
		Object.FindObjectsOfType<N5UnitPetEletric>()[0].gameObject.SetActive(false);
		// A default cannon in slot 2 must be placed at arrayTransformCannon[2] with a ball count
		// of 1.
		N5Inven.Static.AddDefaultCannon(2);
		gm.playerScript.PlaceCannon();
		N5UnitCannon cannon = gm.playerScript.listCannon.Single();
		Assert.Equal(gm.arrayTransformCannon[2].position, cannon.transform.position);
		Assert.Equal("1", cannon.textBallCount.text);
		// With no knights sent out, only the cannon ball can lower health: the drop must be
		// exactly arrayCannonBallDamageFromLevel[0], and the count then reads 0.
		Knights();
		int health = Host.Monsters().Sum(b => b.GetHealth());

		Fire();
		WaitUntil(() => Host.Monsters().Sum(b => b.GetHealth()) < health, 5f);

		Assert.Equal(health - N5Config.Static.arrayCannonBallDamageFromLevel[0], Host.Monsters().Sum(b => b.GetHealth()));
		Assert.Equal("0", cannon.textBallCount.text);
	}

	[Fact]
	public void PetZapsFrontBlockWhenPlayerAttacks()
	{
		gm = Host.StartGame();
		N5UnitPetEletric pet = Object.FindObjectsOfType<N5UnitPetEletric>()[0];
		Knights();
		int health = Host.Monsters().Sum(b => b.GetHealth());

		Fire();
		WaitUntil(() => pet.GetState() == N5UnitPetBase.State.SKILL, 2f);
		Assert.True(pet.eletricBolt.gameObject.activeSelf);
		N5UnitBlock target = pet.targetBlock;
		// The pet's target must be on the largest tileZ among the monsters.
		Assert.Equal(Host.Monsters().Max(b => b.tileZ), target.tileZ);
		WaitUntil(() => Host.Monsters().Sum(b => b.GetHealth()) < health, 2f);

		// The zap lowers total monster health by exactly attackDamage, since no knight goes out.
		Assert.Equal(health - pet.attackDamage, Host.Monsters().Sum(b => b.GetHealth()));
	}
}
