/*
 * Waits `duration` seconds of frame time, or less once DestructQucikly is called, then returns the
 * GameObject to the pool, drops itself from N5FxControl.listAutoDestruct and destroys this
 * component.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class N5EffectAutoDestruct : MonoBehaviour {
	public	float	duration;
			bool	destructQuickly = false;

	// Use this for initialization
	void Start () {
		StartCoroutine("CoroutineDestruct");
	}

	public	void	DestructQucikly() {
		destructQuickly	= true;
	}

	IEnumerator CoroutineDestruct() {
		// The loop ends once the summed deltaTime passes duration, so a duration of 0 still waits
		// one frame.
		for (float playTime = 0; playTime <= duration; ) {
			if( destructQuickly )
				break;

			playTime += Time.deltaTime;
			yield return null;
		}

		if( LsObjectPool.Static ) {
			LsObjectPool.Static.Return(gameObject);
		}

		if (N5FxControl.listAutoDestruct.Contains(this)) {
			N5FxControl.listAutoDestruct.Remove(this);
		}

		destructQuickly	= false;

		Destroy(this);
	}
}
