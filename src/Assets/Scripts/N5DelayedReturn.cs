/*
 * Returns its GameObject to the shared object pool `delay` seconds after every enabling.
 */
using UnityEngine;
using System.Collections;

public class N5DelayedReturn : MonoBehaviour {
	public	float	delay = 1.5f;

	// Use this for initialization
	void OnEnable () {
		// Stopping first means a re-enabled object runs only one timer.
		StopCoroutine("CoroutineDelayedReturn");
		StartCoroutine("CoroutineDelayedReturn");
	}
	
	IEnumerator CoroutineDelayedReturn() {
		yield return new WaitForSeconds(delay);

		LsObjectPool.Static.Return(gameObject);
	}
}
