using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// UI element that can fade out and hide itself.
public class LsUIFadein : MonoBehaviour
{
	const float fadeTime = 0.25f;

	// Fades the graphics out, deactivates the object and restores their alpha for the next show.
	public void FadeoutDeactive()
	{
		if (gameObject.activeInHierarchy)
			StartCoroutine(CoroutineFadeout());
	}

	IEnumerator CoroutineFadeout()
	{
		Graphic[] graphics = GetComponentsInChildren<Graphic>();
		float[] alphas = new float[graphics.Length];
		for (int i = 0; i < graphics.Length; i++)
			alphas[i] = graphics[i].color.a;

		for (float t = 0; t < fadeTime; t += Time.unscaledDeltaTime)
		{
			SetAlpha(graphics, alphas, 1 - t / fadeTime);
			yield return null;
		}

		gameObject.SetActive(false);
		SetAlpha(graphics, alphas, 1);
	}

	static void SetAlpha(Graphic[] graphics, float[] alphas, float ratio)
	{
		for (int i = 0; i < graphics.Length; i++)
		{
			Color color = graphics[i].color;
			color.a = alphas[i] * ratio;
			graphics[i].color = color;
		}
	}
}
