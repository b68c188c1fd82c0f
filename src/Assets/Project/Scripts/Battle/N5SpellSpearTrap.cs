/*
 * Spear trap spell: the target column arrives through EVENT_RECENT_SPEAR_POSITION_X, which moves
 * the trap object and stores the column. ACTIVE shakes the camera, replays every child
 * TweenPosition from its recorded start, makes the enemy force jump at that column, and waits 0.75
 * s before dealing damage there. After another second it hides the trap and restores the camera.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5SpellSpearTrap : N5Spell
{
	public GameObject		objectTrap;
	private int					demageTileX;
	private N5EnemyForce 		enemyForce;
	private TweenPosition[] 	arrayTweenPosition;
	private Vector3[]			arrayFirstPosition;

	void Awake()
	{
		LsEventListener.AddListener("EVENT_RECENT_SPEAR_POSITION_X", this);
		arrayTweenPosition = objectTrap.GetComponentsInChildren<TweenPosition>();
		arrayFirstPosition = new Vector3[arrayTweenPosition.Length];
		for(int i = 0; i < arrayTweenPosition.Length; ++i)
		{
			// Start positions are captured once, so every cast can put each spear back where its
			// tween begins.
			arrayFirstPosition[i] = arrayTweenPosition[i].from;
		}

		enemyForce = GetComponent<N5EnemyForce>();
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	void EVENT_RECENT_SPEAR_POSITION_X(int inTileX)
	{
		Vector3 pos = objectTrap.transform.position;
		// Example: with leftTop at x 10, column 3 and a tile width of 4, this gives 10 + 12 + 2 =
		// 24.
		pos.x = enemyForce.leftTop.position.x + inTileX * N5EnemyForce.constTileWidth + 2;
		objectTrap.transform.position = pos;
		demageTileX = inTileX;
	}
	
	IEnumerator READY_STATE()
	{
		SetNextState(SpellState.ACTIVE);
		NextState();

		yield return null;
	}
							
	IEnumerator ACTIVE_STATE()
	{
		var cam = Camera.main.GetComponent<OrbitCamera>();
		cam.enabled = false;
		// OrbitCamera stays off for the shake and is switched back on after the damage step.
		iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.075f, 2);	

		onActive = true;
		objectTrap.SetActive(true);
		for(int i = 0; i < arrayTweenPosition.Length; ++i)
		{
			arrayTweenPosition[i].ResetToBeginning();
			arrayTweenPosition[i].Play(true);
			arrayTweenPosition[i].transform.localPosition = arrayFirstPosition[i];	
		}

		enemyForce.JumpBySpearTrap(demageTileX);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_TRAP);

		yield return new WaitForSeconds(0.75f);

		int damage = N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel);
		// The level-table power is clamped so the trap deals at least 1.
		damage = damage >= 1 ? damage : 1;
		enemyForce.DamageBySpearTrap(damage, demageTileX);

		yield return new WaitForSeconds(1f);


		objectTrap.SetActive(false);

		cam.enabled = true;

		Camera.main.cullingMask |= 1 << LayerMask.NameToLayer("level");

		SetNextState(SpellState.END);
		NextState();
	}

	IEnumerator END_STATE()
	{
		Goto(SpellState.DEACTIVE);
		yield return null;
	}
}
