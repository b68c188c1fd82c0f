/*
 * On each enable, turns the object 45 degrees about the vertical axis in a random direction, then
 * turns it 45 more the same way after rotateDelay seconds.
 */
using UnityEngine;
using System.Collections;

public class N5RedirectControl : MonoBehaviour
{
	public float rotateDelay = 2.5f;

	void OnEnable()
	{
		//	재호출 되는 경우, Corutine이 잘못구동됨
		StopCoroutine("CoroutineRotate");
		StartCoroutine("CoroutineRotate");
	}

	IEnumerator CoroutineRotate()
	{
		// An odd random value gives -1, an even one gives +1.
		float dir = (Random.Range(0, int.MaxValue) % 2 != 0) ? -1 : 1;
		iTween.RotateAdd(this.gameObject, Vector3.up * 45f * dir, 0.2f);
		yield return new WaitForSeconds(rotateDelay);
		iTween.RotateAdd(this.gameObject, Vector3.up * 45f * dir, 0.2f);
	}
}
