/*
 * Animates a pooled score label. FlyTo shows the amount, tweens the object to a target point,
 * plays a coin sound and bounces the gold icon. When the move finishes, OnCompleteFly sends the
 * amount and flags that FlyTo stored through EVENT_ADD_GOLD and returns the object to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIScore : MonoBehaviour 
{
	public Text textScore;
	public Text textCombo;
	public Image imageGold;

	bool		isBigPoint		= false;
	bool		needGoldPlus	= false;

	int		addScore				= 0;

	void OnEnable()
	{
		// Clears tweens and restores full text alpha, since a pooled object can come back with
		// state left from an earlier fly.
		LsUtiliTween.RemoveTweenRecursive (this.gameObject);
		
		Color color			= this.textScore.color;
		color.a	= 1;
		textScore.color	= color;
	}
	public void FlyTo( int inScore, Vector3 inStartPos, Vector3 inEndPos, bool isBig, bool inNeedGoldPlus, float inDuration = 0.85f )
	{
		isBigPoint		= isBig;
		needGoldPlus	= inNeedGoldPlus;
		
		addScore		= inScore;
		textScore.text				= this.addScore.ToString();
		
		var hash	= LsUtiliTween.AddHash_position( null, inEndPos );
		hash		= LsUtiliTween.AddHash_time( hash, inDuration );
		hash		= LsUtiliTween.AddHash_easetype( hash, iTween.EaseType.easeInExpo );
		hash		= LsUtiliTween.AddHash_oncomplete( hash, "OnCompleteFly" );
		
		iTween.MoveTo( this.gameObject, hash );
		
		LsEventListener.Broadcast ("EVENT_PLAY_SOUND_FX", SOUND_FX.COIN_REWARD);
		
		StartCoroutine( "CoroutineGoldJump", inDuration );
	}
	
	IEnumerator CoroutineGoldJump( float inDuration )
	{
		Vector3 originalPos	= imageGold.transform.localPosition;
		
		var hash0			= LsUtiliTween.AddHash_amount( null, Vector3.up * 2.5f );
		// The loop ping-pongs over half the duration: with 0.85 the icon rises 2.5 units in 0.425
		// s and falls back over the next 0.425 s.
		hash0				= LsUtiliTween.AddHash_time( hash0, inDuration * 0.5f );
		hash0				= LsUtiliTween.AddHash_looptype( hash0, iTween.LoopType.pingPong );
		hash0				= LsUtiliTween.AddHash_easetype( hash0, iTween.EaseType.easeOutExpo );
		iTween.MoveBy( imageGold.gameObject, hash0 );
		
		yield return new WaitForSeconds(inDuration);
		
		// Putting back the saved position undoes whatever offset the loop stopped at, so the next
		// use starts from rest.
		LsUtiliTween.RemoveTweenRecursive( imageGold.gameObject );
		imageGold.transform.localPosition	= originalPos;
	}
	
	void OnCompleteFly()
	{
		LsEventListener.Broadcast ("EVENT_ADD_GOLD", addScore, isBigPoint, needGoldPlus);
		
		LsObjectPool.Static.Return (this.gameObject);
	}

}
