/*
 * Fireball spell state machine: StartSpell(tileX) records the target column, then READY hands
 * straight to ACTIVE, which waits one frame and moves to END, and END returns the spell to
 * DEACTIVE; no damage, effects or events are produced along the way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5SpellFireball : N5Spell
{
	private N5EnemyForce 		enemyForce;
	public float				delayDamage = 1.0f;

	private int					attackTileX = 1;

	private List<GameObject>	listThrowMark = new List<GameObject>();
	private List<N5UnitBlock>	listMonsterTemp = new List<N5UnitBlock>();

	private List<GameObject>	listFireball = new List<GameObject>();

	void Awake()
	{
		enemyForce = GetComponent<N5EnemyForce>();
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	// 파이어볼 범위 보내기
	public void StartSpell(int tileX)
	{
		attackTileX = tileX;
		StartSpell();
	}

	IEnumerator READY_STATE()
	{
		SetNextState(SpellState.ACTIVE);
		NextState();

		yield return null;
	}

	IEnumerator ACTIVE_STATE()
	{
		yield return null;


		SetNextState(SpellState.END);
		NextState();
	}

	IEnumerator END_STATE()
	{
		Goto(SpellState.DEACTIVE);

		yield return null;
	}
}
