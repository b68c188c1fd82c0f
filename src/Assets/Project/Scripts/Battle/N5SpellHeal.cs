/*
 * Heal spell: ACTIVE marks the spell active, restarts the heal particles, plays its sound, then
 * after two seconds broadcasts EVENT_RECOVER_HP; END returns to DEACTIVE and broadcasts
 * EVENT_SPELL_END with HEAL, which N5SpellManager handles by clearing its onSpell flag.
 */
using UnityEngine;
using System.Collections;

public class N5SpellHeal : N5Spell 
{
	public ParticleSystem		particleHeal;
	private N5EnemyForce 		enemyForce;

	void Awake()
	{
		enemyForce = GetComponent<N5EnemyForce>();
	}
	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}
	
	IEnumerator READY_STATE()
	{
		SetNextState(SpellState.ACTIVE);
		NextState();

		yield return null;
	}
	
	IEnumerator ACTIVE_STATE()
	{
		onActive 			= true;
		particleHeal.gameObject.SetActive(true);
		// Clearing before Play keeps particles left from an earlier cast out of this one.
		particleHeal.Clear();
		particleHeal.Play(true);
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.SPELL_HEAL);
		yield return new WaitForSeconds(2f);
		LsEventListener.Broadcast("EVENT_RECOVER_HP");
		SetNextState(SpellState.END);
		NextState();
	}
	
	IEnumerator END_STATE()
	{
		Goto(SpellState.DEACTIVE);
		LsEventListener.Broadcast("EVENT_SPELL_END", N5Spell.Type.HEAL);
		yield return null;
	}
}
