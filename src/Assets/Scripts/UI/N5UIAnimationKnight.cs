/*
 * Fires a named trigger on the knight UI's Animator whenever EVENT_UI_KNIGHT_ANIMATION is
 * broadcast with a trigger string.
 */
using UnityEngine;

public class N5UIAnimationKnight : MonoBehaviour
{
	public Animator animControl;
	
	
	void Awake()
	{
		LsEventListener.AddListener("EVENT_UI_KNIGHT_ANIMATION", this);
	}
	
	void OnDestroy()
	{
		LsEventListener.RemoveListener(this);
	}
	
	void EVENT_UI_KNIGHT_ANIMATION(string inTrigger)
	{
		animControl.SetTrigger(inTrigger);
	}
}
