/*
 * Flies a pooled icon or label between two world positions with iTween while its image and text
 * bob upward. When the move ends, the object goes back to LsObjectPool and the callback receives
 * the stored parameter, which defaults to -1.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIFlyto : MonoBehaviour {
	// Merchandise
	public Image imageFly;
	public Text textFly;

	// Data
	System.Action<int> callbackComplete;
	int callbackParam;
	float jumpAmount = 1.0f;

	public void Fly(Vector3 inTo, Vector3 inFrom, float inDuration, float inJumpAmount, System.Action<int> inCallback, int inParam = -1) {
		callbackComplete = inCallback;
		transform.position = inFrom;
		callbackParam = inParam;

		Hashtable hash = LsUtiliTween.AddHash_position(null, inTo);
		hash = LsUtiliTween.AddHash_time(hash, inDuration);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeInExpo);
		hash = LsUtiliTween.AddHash_oncomplete(hash, "OnCompleteFly");

		iTween.MoveTo(gameObject, hash);
		// Set before the coroutines start, because each one reads jumpAmount on its first step
		// inside StartCoroutine.
		jumpAmount = inJumpAmount;

		if (imageFly) {
			StartCoroutine("CoroutineJumpImage", inDuration);
		}
		if (textFly) {
			StartCoroutine("CoroutineJumpText", inDuration);
		}
	}

	IEnumerator CoroutineJumpImage(float inDuration) {
		Vector3 local = imageFly.transform.localPosition;

		Hashtable hash = LsUtiliTween.AddHash_amount(null, Vector3.up * jumpAmount);
		// Half the flight time with ping-pong looping gives one rise and fall per flight. A 1 s
		// flight with jump 0.5 rises 0.5 over 0.5 s, then falls back.
		hash = LsUtiliTween.AddHash_time(hash, inDuration * 0.5f);
		hash = LsUtiliTween.AddHash_looptype(hash, iTween.LoopType.pingPong);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutExpo);

		iTween.MoveBy(imageFly.gameObject, hash);

		yield return new WaitForSeconds(inDuration);

		// Ping-pong never ends by itself, so the tween is removed and the saved local position
		// restored to clear any leftover offset.
		LsUtiliTween.RemoveTweenRecursive(imageFly.gameObject);
		imageFly.transform.localPosition = local;
	}

	IEnumerator CoroutineJumpText(float inDuration) {
		Vector3 local = textFly.transform.localPosition;

		Hashtable hash = LsUtiliTween.AddHash_amount(null, Vector3.up * jumpAmount);
		hash = LsUtiliTween.AddHash_time(hash, inDuration * 0.5f);
		hash = LsUtiliTween.AddHash_looptype(hash, iTween.LoopType.pingPong);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutExpo);

		iTween.MoveBy(textFly.gameObject, hash);

		yield return new WaitForSeconds(inDuration);

		LsUtiliTween.RemoveTweenRecursive(textFly.gameObject);
		textFly.transform.localPosition = local;
	}

	/// <summary>
	/// iTween calls this through the oncomplete name set in Fly, so renaming it breaks the hook.
	/// </summary>
	public void OnCompleteFly() {
		LsObjectPool.Static.Return(gameObject);

		if (callbackComplete != null) {
			callbackComplete(callbackParam);
		}
	}
}
