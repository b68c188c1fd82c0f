// Host: the prefabs the object pool hands out, built in code in place of Unity's prefab files.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class Prefabs
{
	// effects that only show: blank objects
	static readonly string[] effects = { "CFXM_Hit_NormalMob", "CFXM_Hit_Boss", "CFXM_Explosion", "CFXM_Explosion_Cannon",
		"CFXM_Spwan", "CFXM_Spwan_Boss", "CFXM_Clone", "CFXM_JumpOver", "CFX_GroundSmokeExplosionAlt", "CFXM_Spell_Thunderbolt",
		"CFXM_Spell_Fire", "Die_boss", "STUN", "P_Stun", "TELEPORT", "tile_over" };

	public static GameObject[] All()
	{
		List<GameObject> all = new List<GameObject> { Player(), Knight("Knight_Normal"), Knight("Knight_Rare"), Knight("Knight_Special"),
			Mob<N5UnitEnemy01>("Mob_Goblin", N5UnitBlock.Type.GOBLIN_NORMAL, 1), Mob<N5UnitEnemy01>("Mob_Orc", N5UnitBlock.Type.GOBLIN_NORMAL, 1),
			Mob<N5UnitEnemy01>("Mob_Gold", N5UnitBlock.Type.GOLD, 1), Mob<N5UnitEnemyLeader>("Mob_Leader", N5UnitBlock.Type.LEADER, 1),
			Mob<N5UnitBomb>("Mob_Bomb", N5UnitBlock.Type.BOMB, 1), Mob<N5UnitEnemyBoss>("Boss_Troll", N5UnitBlock.Type.BOSS, 2),
			Mob<N5UnitKnightJail>("Jail_Knight", N5UnitBlock.Type.JAIL, 1), Mob<N5UnitKnightJail>("Jail_Knight_EPIC", N5UnitBlock.Type.JAIL, 1),
			Crash(), Digit("DIGIT_EFFECT_YELLOW"), Digit("DIGIT_EFFECT_YELLOW_NORMAL"), Score() };
		foreach (string name in effects)
			all.Add(Make(name));
		GameObject critical = Make("CRITICAL");
		Make("Text", critical.transform).AddComponent<Text>();
		all.Add(critical);
		// an owned cannon, placed at its slot by PlaceCannon (after a restore too)
		all.Add(Make("Cannon01").AddComponent<N5UnitCannon>().gameObject);
		Fx(all);
		foreach (GameObject g in all)
		{
			StandIn.FillReferences(g);
			StandIn.MakePrefab(g);
		}
		return all.ToArray();
	}

	// the princess's shooter: aims, fires and recalls the knights
	static GameObject Player()
	{
		GameObject g = Make("PLAYER");
		g.AddComponent<Rigidbody>().isKinematic = true;
		Make("Model", g.transform).AddComponent<Animator>();
		N5UnitPlayer player = g.AddComponent<N5UnitPlayer>();
		player.arrowMark = Make("arrowMark", g.transform).transform;
		player.arrowMark.localPosition = new Vector3(0, 1, 2);
		// behind the retreat line, so recalled knights run into it
		player.retreatPoint = Make("retreatPoint", g.transform).transform;
		player.retreatPoint.localPosition = new Vector3(0, 1, -20);
		player.guideLine = Make("GuideLine", g.transform).AddComponent<N5GuideLine>();
		player.guideLine.transformArrow = player.arrowMark;
		player.guideLine.prefabDot = Make("Dot");
		player.guideLine.prefabDotEnd = Make("DotEnd");
		StandIn.MakePrefab(player.guideLine.prefabDot);
		StandIn.MakePrefab(player.guideLine.prefabDotEnd);
		return g;
	}

	// a knight the player fires: a ball that bounces off walls and mobs
	static GameObject Knight(string name)
	{
		GameObject g = Make(name);
		g.AddComponent<SphereCollider>();
		g.AddComponent<Rigidbody>().useGravity = false;
		Make("Model", g.transform).AddComponent<Animator>();
		N5UnitMyBase knight = g.AddComponent<N5UnitMyBase>();
		knight.fireSpeed = 40;
		knight.arrayKnightTexture = new Texture[5];
		for (int i = 0; i < 5; i++)
			knight.arrayKnightTexture[i] = Resources.Load<Texture>("Textures/knight_" + i);
		return g;
	}

	// a block on the board: tiles x tiles of 4 x 4 units, HP shown above it
	static GameObject Mob<T>(string name, N5UnitBlock.Type type, int tiles) where T : N5UnitBlock
	{
		GameObject g = Make(name);
		g.AddComponent<Rigidbody>().isKinematic = true;
		g.AddComponent<BoxCollider>().size = new Vector3(tiles * 4 - 0.2f, 6, tiles * 4 - 0.2f);
		T mob = g.AddComponent<T>();
		mob.typeMob = type;
		mob.sizeOfTileX = mob.sizeOfTileY = tiles;
		mob.listShield = new List<N5UnitBlock.ShieldDirection>();
		mob.graphicRoot = Make("graphicRoot", g.transform);
		mob.graphicRoot.AddComponent<Animator>();
		mob.footHold = Make("footHold", g.transform);
		mob.footHold.AddComponent<MeshRenderer>();
		Transform canvas = Make("Canvas", g.transform).transform;
		canvas.localPosition = new Vector3(0, 8, 0);
		mob.textHP = Make("textHP", canvas).AddComponent<Text>();
		mob.textDamage = Make("textDamage", canvas).AddComponent<Text>();
		mob.imageHP = Make("imageHP", canvas).AddComponent<Image>();
		return g;
	}

	// pieces of a broken block that scatter
	static GameObject Crash()
	{
		GameObject g = Make("crash_piece");
		N5Crash crash = g.AddComponent<N5Crash>();
		crash.arrayRigidBody = new[] { Make("piece0", g.transform).AddComponent<Rigidbody>(), Make("piece1", g.transform).AddComponent<Rigidbody>() };
		return g;
	}

	// "+N" that rises and fades over a counter
	static GameObject Digit(string name)
	{
		GameObject g = Make(name);
		g.AddComponent<Text>();
		g.AddComponent<TweenAlpha>();
		g.AddComponent<TweenPosition>();
		g.AddComponent<N5UIDigitEffect>();
		return g;
	}

	// a coin that flies to the gold counter
	static GameObject Score()
	{
		GameObject g = Make("N5UIScore");
		g.AddComponent<N5UIScore>();
		return g;
	}

	// the battle's extras: a cannonball per level, the shield's "BLOCK", a move effect on each block, effects that return themselves
	static void Fx(List<GameObject> all)
	{
		for (int level = 0; level <= 10; level++)
		{
			GameObject ball = Make("CANNON_BALL_" + level.ToString("D2"));
			ball.AddComponent<Rigidbody>();
			ball.AddComponent<SphereCollider>().isTrigger = true;
			ball.AddComponent<N5UnitCannonBall>();
			all.Add(ball);
		}
		all.Add(Make("BLOCK"));
		GameObject move = Make("CFXM_Move");
		move.AddComponent<ParticleSystem>().duration = 0.5f;
		move.AddComponent<LsUnscaledParticle>();
		move.AddComponent<N5FxPlayer>();
		Make("Smoke", move.transform).AddComponent<CFX_AutoDestructShuriken>();
		all.Add(move);
		foreach (GameObject g in all)
		{
			if (g.GetComponent<N5UnitBlock>())
			{
				N5FxControl fx = Make("FxMove", g.transform).AddComponent<N5FxControl>();
				fx.typeEffect = N5FxControl.Type.MOVE;
				Make("Piece", fx.transform).AddComponent<N5FxPiece>().prefabName = "CFXM_Move";
			}
			if (g.name == "CRITICAL" || g.name == "BLOCK" || g.name == "STUN" || g.name == "TELEPORT")
				g.AddComponent<N5DelayedReturn>();
		}
		// the cannon's model turns and fires
		Make("Model", all.Find(g => g.name == "Cannon01").transform).AddComponent<Animator>();
	}
}
