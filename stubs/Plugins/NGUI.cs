// Stand-in for NGUI's tweeners (UITweener, TweenAlpha/Color/Position/Rotation/Scale) and widgets (UIWidget, UITexture):
// a tweener samples from..to over duration (unscaled time) after its delay while enabled.
using System;
using UnityEngine;
using UnityEngine.UI;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }

	/// <summary>
	/// Only Once and PingPong exist here; NGUI's UITweener.Style also has Loop.
	/// </summary>
	public enum Style { Once, PingPong }

	public Method method;
	public Style style;
	public float delay;
	public float duration = 1f;
	float factor, wait;
	bool started, forward = true;

	protected abstract void OnUpdate(float f);

	void Update()
	{
		if (!started)
		{
			started = true;
			wait = delay;
		}
		if (wait > 0f)
		{
			wait -= Time.unscaledDeltaTime;
			return;
		}
		factor += (duration > 0f ? Time.unscaledDeltaTime / duration : 1f) * (forward ? 1f : -1f);
		if (style == Style.PingPong && (factor > 1f || factor < 0f))
		{
			factor = Mathf.Clamp01(factor);
			forward = !forward;
		}
		Sample(Mathf.Clamp01(factor));
		if (style == Style.Once && (factor >= 1f || factor <= 0f))
			enabled = false;
	}

	void Sample(float f)
	{
		switch (method)
		{
			case Method.EaseIn:
				f = 1f - (float)Math.Sin(0.5 * Math.PI * (1f - f));
				break;
			case Method.EaseOut:
				f = (float)Math.Sin(0.5 * Math.PI * f);
				break;
			case Method.EaseInOut:
				f = f - (float)(Math.Sin(2 * Math.PI * f) / (2 * Math.PI));
				break;
			case Method.BounceIn:
				f = 1f - iTween.Ease(iTween.EaseType.easeOutBounce, 1f - f);
				break;
			case Method.BounceOut:
				f = iTween.Ease(iTween.EaseType.easeOutBounce, f);
				break;
		}
		OnUpdate(f);
	}

	public void Play(bool forward)
	{
		this.forward = forward;
		enabled = true;
	}

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	public void ResetToBeginning()
	{
		started = false;
		factor = forward ? 0f : 1f;
		Sample(factor);
	}

	// The tweener of the object (added if missing), restarted forward over duration.
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T t = go.GetComponent<T>();
		if (t == null)
			t = go.AddComponent<T>();
		t.started = false;
		t.factor = 0f;
		t.forward = true;
		t.duration = duration;
		t.style = Style.Once;
		t.enabled = true;
		return t;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>
	/// Fades a Unity UI Graphic on the same object and does nothing without one, whereas NGUI's
	/// TweenAlpha changes the alpha of an NGUI widget or panel.
	/// </summary>
	protected override void OnUpdate(float f)
	{
		Graphic g = GetComponent<Graphic>();
		if (g == null)
			return;
		Color c = g.color;
		c.a = from + (to - from) * f;
		g.color = c;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha t = Begin<TweenAlpha>(go, duration);
		Graphic g = go.GetComponent<Graphic>();
		t.from = g != null ? g.color.a : 1f;
		t.to = alpha;
		return t;
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	protected override void OnUpdate(float f)
	{
		Graphic g = GetComponent<Graphic>();
		if (g != null)
			g.color = new Color(from.r + (to.r - from.r) * f, from.g + (to.g - from.g) * f, from.b + (to.b - from.b) * f, from.a + (to.a - from.a) * f);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f)
	{
		transform.localPosition = from + (to - from) * f;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition t = Begin<TweenPosition>(go, duration);
		t.from = go.transform.localPosition;
		t.to = pos;
		return t;
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float f)
	{
		transform.localRotation = Quaternion.Euler(from + (to - from) * f);
	}

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation t = Begin<TweenRotation>(go, duration);
		t.from = go.transform.localRotation.eulerAngles;
		t.to = rot.eulerAngles;
		return t;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float f)
	{
		transform.localScale = from + (to - from) * f;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = Begin<TweenScale>(go, duration);
		t.from = go.transform.localScale;
		t.to = scale;
		return t;
	}
}

public class UIWidget : MonoBehaviour
{
	public int width = 100;
	public int height = 100;

	/// <summary>
	/// The body is empty here, whereas NGUI's UIWidget snaps the widget's position and scale to
	/// whole pixels.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UITexture : UIWidget
{
	public Texture texture;

	// The widget takes the texture's size.
	public override void MakePixelPerfect()
	{
		if (texture != null)
			SetDimensions(texture.width, texture.height);
	}
}
