/*
 * Tracks the N5Spell components on the same GameObject by their type and decides whether a cast is
 * allowed. The Spell_* methods broadcast start and UI events and raise onSpell; EVENT_SPELL_EFFECT
 * starts the matching spell, and EVENT_SPELL_END clears onSpell. CanSpell refuses while onSpell is
 * set or while the requested spell is still active.
 */
using UnityEngine;
using System.Collections.Generic;

public class N5SpellManager : MonoBehaviour 
{
	private bool 									onSpell;
	private Dictionary<N5Spell.Type, N5Spell>		dicSpell = new Dictionary<N5Spell.Type, N5Spell>();

	void Awake()
	{
		LsEventListener.AddListener("EVENT_SPELL_EFFECT", this);
		LsEventListener.AddListener("EVENT_SPELL_END", this);

		N5Spell[] arraySpell = GetComponents<N5Spell>();
		foreach(N5Spell spell in arraySpell)
		{
			// Dictionary.Add throws if two components share a typeSpell, so each spell type may
			// appear only once on the object.
			dicSpell.Add(spell.typeSpell, spell);
		}
	}

	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}

	/// <summary>
	/// Types with no registered component are ignored.
	/// </summary>
	void EVENT_SPELL_EFFECT(N5Spell.Type inType)
	{
		if(dicSpell.ContainsKey(inType))
		{
			N5Spell spell = dicSpell[inType];
			spell.StartSpell();
		}
	}

	void EVENT_SPELL_END(N5Spell.Type inType)
	{
		onSpell = false;
	}

	public void Spell_Thunder()
	{
		LsEventListener.Broadcast("EVENT_SPELL_START", N5Spell.Type.METHO);
		LsEventListener.Broadcast("EVENT_UI_PRINCESS_SPELL", N5Spell.Type.METHO);
		onSpell = true;
	}

	public void Spell_SpearTrap()
	{
		LsEventListener.Broadcast("EVENT_SPELL_START", N5Spell.Type.SPEAR_TRAP);
		LsEventListener.Broadcast("EVENT_UI_PRINCESS_SPELL", N5Spell.Type.SPEAR_TRAP);
		onSpell = true;
	}

	public void Spell_Heal()
	{
		// This manager is itself a listener for EVENT_SPELL_EFFECT, so this broadcast reaches
		// EVENT_SPELL_EFFECT above and starts the heal spell.
		LsEventListener.Broadcast("EVENT_SPELL_EFFECT", N5Spell.Type.HEAL);
		LsEventListener.Broadcast("EVENT_SPELL_START", N5Spell.Type.HEAL);
		onSpell = true;
	}

	/// <summary>
	/// Starts the fireball directly, with no events and without setting onSpell, so a fireball
	/// never blocks CanSpell.
	/// </summary>
	public void Spell_Fireball(int startTileX)
	{
		if(dicSpell.ContainsKey(N5Spell.Type.FIREBALL))
		{
			var fireball = dicSpell[N5Spell.Type.FIREBALL] as N5SpellFireball;
			fireball.StartSpell(startTileX);
		}
	}

	public bool CanSpell(N5Spell.Type inType)
	{
		if(onSpell)		return false;

		if(dicSpell.ContainsKey(inType))
		{
			N5Spell spell = dicSpell[inType];
			return ! spell.onActive;
		}

		return false;
	}

	public bool OnSpell()
	{
		return onSpell;
	}
}
