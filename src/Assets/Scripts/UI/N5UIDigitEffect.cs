/*
 * Plays a pooled floating-number effect: StartEffect fades, moves and pops the Text in. A
 * real-time timer then returns the object to LsObjectPool once the fade duration has passed, and
 * onCoroutine marks that timer as pending.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIDigitEffect : MonoBehaviour {
	public class AddGoldData {
		public bool isBig;
		public int goldAmount;
		public AddGoldData(bool inIsBig, int inAmount) {
			isBig = inIsBig; goldAmount = inAmount;
		}
	}

	[HideInInspector] public Text textDigit = null;
	TweenAlpha tweenAlpha;
	TweenPosition tweenPosition;
	Vector3 localScale;
	bool onCoroutine = false;
	void Awake() {
		textDigit = gameObject.GetComponent<Text>();
		tweenAlpha = gameObject.GetComponent<TweenAlpha>();
		tweenPosition = gameObject.GetComponent<TweenPosition>();
		localScale = transform.localScale;
	}

	// Use this for initialization
	void OnEnable() {
		// A pending timer here means the object was disabled before it could return itself, so it
		// is handed back to the pool now.
		if( onCoroutine == true ) {
			LsObjectPool.Static.Return(gameObject);
		}
		
		onCoroutine = false;
	}
	
	void OnDestroy() {
	}

	public void StartEffect(bool isBig) {
		StopCoroutine("CoroutineTween");
		StartCoroutine("CoroutineTween", tweenAlpha.duration);

		tweenAlpha.ResetToBeginning(); 
		tweenAlpha.PlayForward();
		
		tweenPosition.ResetToBeginning(); 
		tweenPosition.PlayForward();

		Vector3 vecScale = (isBig == false) ? localScale : localScale * 1.75f;

		// The pop-in runs for a quarter of the fade time, starting from a quarter of the base
		// scale. With a 1 s fade and isBig, it goes from 0.25x to 1.75x in 0.25 s.
		TweenScale tweenTmp = TweenScale.Begin(gameObject, tweenAlpha.duration * 0.25f, vecScale);
		tweenTmp.from = localScale * 0.25f;
		tweenTmp.method = UITweener.Method.EaseIn;

		if (isBig == true) {
			transform.localScale = localScale * 1.75f;
		} else {
			transform.localScale = localScale;
		}
	}
	
	IEnumerator CoroutineTween(float delay) {
		onCoroutine = true;
		// Using real time keeps the return on schedule even when Time.timeScale is zero.
		float realtime = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - realtime < delay) {
			yield return null;
		}
		LsObjectPool.Static.Return(gameObject);

		onCoroutine = false;
	}	
}
