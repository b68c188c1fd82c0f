/*
 * Moves a pooled object upward by inJumpAmount over inDuration with an iTween ease-out, then
 * returns it to LsObjectPool and runs the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIFlyup : MonoBehaviour {
	// Merchandise
	public Image imageFly;
	public Text textFly;

	// Data
	System.Action callbackComplete;
	Vector3 localScale;
	float jumpAmount = 1.0f;

	void Awake() {
		localScale = transform.localScale;
	}

	// Use this for initialization
	void OnEnable() {
	}

	public void Fly(Vector3 inFrom, float inDuration, float inJumpAmount, System.Action inCallback) {
		callbackComplete = inCallback;
		transform.position = inFrom;

		Hashtable hash = LsUtiliTween.AddHash_amount(null, Vector3.up * inJumpAmount);
		hash = LsUtiliTween.AddHash_time(hash, inDuration);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutQuart);
		// iTween calls OnCompleteFly by this name when the move ends, and that is where the object
		// goes back to the pool.
		hash = LsUtiliTween.AddHash_oncomplete(hash, "OnCompleteFly");

		iTween.MoveBy(gameObject, hash);
	}

	public void OnCompleteFly() {
		LsObjectPool.Static.Return(gameObject);

		if (callbackComplete != null) {
			callbackComplete();
		}
	}
}
