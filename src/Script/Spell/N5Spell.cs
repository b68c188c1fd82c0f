/*
 * A spell state machine. StartSpell is ignored while onActive is true; otherwise it stops running
 * coroutines and enters READY. Cancel queues DEACTIVE, whose coroutine clears onActive.
 */
using UnityEngine;
using System.Collections;

public class N5Spell : LsState<N5Spell.SpellState>
{
	public enum Type 
	{
		METHO,
		SPEAR_TRAP,
		HEAL,
		FIREBALL,
		END,
		Evasion,
		DISARMAMENT,
		/// <summary>
		/// Shares value 0 with METHO.
		/// </summary>
		THUNDER = METHO,
	}

	public enum SpellState
	{
		READY,
		ACTIVE,
		END,
		DEACTIVE,
	}

	public float duration = 2f;
	[HideInInspector]
	public bool onActive = false;
	public Type typeSpell;

	//	interface
	public void StartSpell()
	{
		if (onActive)
		{
			return ;
		}

		//	clear만 하면 현재 코루틴 멈춰버림
		StopAllCoroutines();
		Goto(SpellState.READY);
	}

	public void Cancel()
	{
		SetNextState(SpellState.DEACTIVE);
	}

	IEnumerator DEACTIVE_STATE()
	{
		onActive = false;
		yield return null;
	}
}
