/*
 * Shows one pooled particle prefab for N5FxControl: Load takes it from the pool, Play parents it
 * at an offset and starts it after a delay, and Release returns it and reports the end once.
 */
using UnityEngine;
using System.Collections;

public class N5FxPiece : MonoBehaviour {
	public Vector3 offset;
	public string prefabName;
	public float delayTime;

	public Transform transformParent;
	
	N5FxControl.delegateFxEnd delegateEnd;
	GameObject loadObject;
	ParticleSystem loadParticle;

	Transform oldParent;

	/// <summary>
	/// Load must run first, since loadObject is used here.
	/// </summary>
	public void Play(N5FxControl.delegateFxEnd inDelegate = null) {

		delegateEnd = inDelegate;
		oldParent = loadObject.transform.parent;
		if (transformParent) {
			loadObject.transform.SetParent(transformParent, false);
		} else {
			loadObject.transform.SetParent(transform, false);
		}
		loadObject.transform.localPosition = offset;
		// Started by name; Release stops it through StopAllCoroutines.
		StartCoroutine("CoroutinePlay");
	}

	IEnumerator CoroutinePlay() {
		CFX_AutoDestructShuriken[] fxObj = loadObject.GetComponentsInChildren<CFX_AutoDestructShuriken>();
		foreach(CFX_AutoDestructShuriken eachFx in fxObj)
		{
			eachFx.OnlyDeactivate = true;
		}
		
		yield return new WaitForSeconds(delayTime);
		loadObject.SetActive(true);
		loadParticle.Clear(true);
		loadParticle.Play(true);
		
		// Looping effects never release here and wait for Stop.
		if (loadParticle.loop == false) {
			yield return new WaitForSeconds(loadParticle.duration + 1f);
		    // if this effect is the end fx, then there is no way we can exit this coroutine unless the effect stop.
	        Release();
        }
    }

	public void Load() {
		Release();
		loadObject = LsObjectPool.Static.Take(prefabName);
		loadParticle = loadObject.GetComponent<ParticleSystem>();	
	}

	public void Release() {
		// The callback is cleared at the end, so it fires at most once per Play.
		if (delegateEnd != null) {
			delegateEnd();
		}
		
		StopAllCoroutines();
		
		if (loadObject) {
			loadObject.transform.SetParent(oldParent);
			LsObjectPool.Static.Return(loadObject);
			loadObject = null;
		}
		
		delegateEnd = null;
	}
}
