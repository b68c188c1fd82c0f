/*
 * Shows a floating damage number at a world point that scales up from tiny, rises 0.5 units, and
 * hides itself after a delay.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class N5UIDamageDigit : MonoBehaviour
{
	[HideInInspector]
	public bool onActive = false;
	
	
	private Text textDamage;
	private Vector3 scaleTextDamage;
	
	private Color colorNormal;
	
	
	void Awake()
	{
		scaleTextDamage = transform.localScale;
		
		textDamage = gameObject.GetComponent<Text>();
		textDamage.enabled = false;
		
		colorNormal = textDamage.color;
	}
	
	/// <summary>
	/// Clears any number left over from before the object was deactivated.
	/// </summary>
	void OnEnable()
	{
		textDamage.enabled = false;
		onActive = false;
	}
	
	public void PlayTween(int inDamage, Vector3 contactPoint, float inTime, bool isCritical = false)
	{
		if(gameObject.activeSelf == false)
		{
			gameObject.SetActive(true);
		}
		
		onActive = true;
		
		textDamage.enabled = true;

		textDamage.text = inDamage.ToString();
		transform.position = contactPoint;
		// Critical hits use a fixed orange-red and 2.5× scale instead of the cached colour and
		// 1.5×.
		textDamage.color = isCritical == false ? colorNormal : new Color(243/255f, 66/255f, 0/255f);
		transform.localScale = scaleTextDamage * (isCritical == false ? 1.5f : 2.5f);
		
		Hashtable argScale = LsUtiliTween.AddHash_scale(null, scaleTextDamage * 0.1f);
		argScale = LsUtiliTween.AddHash_time(argScale, inTime);
		argScale = LsUtiliTween.AddHash_easetype(argScale, iTween.EaseType.easeOutCubic);
		// ScaleFrom jumps to 0.1× the base scale and animates back to the enlarged scale set
		// above.
		iTween.ScaleFrom(gameObject, argScale);
		
		Hashtable argPosition = LsUtiliTween.AddHash_amount(null, Vector3.up * 0.5f);
		argPosition = LsUtiliTween.AddHash_time(argPosition, inTime);
		argPosition = LsUtiliTween.AddHash_easetype(argPosition, iTween.EaseType.easeOutCubic);
		iTween.MoveBy(gameObject, argPosition);
		
		// A critical hit stays 1.5× longer: inTime 0.5 hides after 0.75 s instead of 0.5 s.
		StartCoroutine("CoroutineDisable", inTime * (isCritical == false ? 1f : 1.5f));
	}
	
	private IEnumerator CoroutineDisable(float inDelay)
	{
		yield return new WaitForSeconds(inDelay);
		
		textDamage.enabled = false;
		
		onActive = false;
	}
}
