// Stand-in for the iTween plug-in: each tween is a component on its target that moves the value over "time"
// with "easetype", "delay" and "looptype", then sends "oncomplete" to "oncompletetarget".
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeInCubic, easeOutCubic, easeOutQuart, easeInExpo, easeOutExpo, easeOutElastic, easeOutBounce }

	public enum LoopType { none, loop, pingPong }

	enum Kind { Move, MoveBy, Scale, Rotate, Shake, Fade }

	Kind kind;
	Hashtable args;
	EaseType ease;
	LoopType loop;
	Vector3 from, to;
	Vector3[] path;
	Quaternion start;
	Graphic[] graphics;
	Renderer[] renderers;
	bool local, haveTo, running, reverse;
	float time, delay, elapsed, prev;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Move);
	}

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		MoveTo(target, new Hashtable { { "position", position }, { "time", time } });
	}

	public static void MoveBy(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.MoveBy);
	}

	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Scale);
	}

	// Jumps to the given scale and tweens back to the current one.
	public static void ScaleFrom(GameObject target, Hashtable args)
	{
		iTween t = Launch(target, args, Kind.Scale);
		t.to = target.transform.localScale;
		t.haveTo = true;
		target.transform.localScale = t.Vec("scale", t.to);
	}

	public static void RotateAdd(GameObject target, Vector3 amount, float time)
	{
		Launch(target, new Hashtable { { "amount", amount }, { "time", time } }, Kind.Rotate);
	}

	public static void ShakeRotation(GameObject target, Vector3 amount, float time)
	{
		Launch(target, new Hashtable { { "amount", amount }, { "time", time }, { "easetype", EaseType.linear } }, Kind.Shake);
	}

	// Fades the Graphics and renderer materials of the target and its children.
	public static void FadeTo(GameObject target, Hashtable args)
	{
		Launch(target, args, Kind.Fade);
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			t.Halt();
	}

	// Nothing is drawn, so there is no fade texture to remove.
	public static void CameraFadeDestroy()
	{
	}

	// A new tween replaces a running one of the same kind on the target.
	static iTween Launch(GameObject target, Hashtable args, Kind kind)
	{
		Stop(target, kind);
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.args = args;
		t.time = Num("time", args, 1f);
		t.delay = Num("delay", args, 0f);
		return t;
	}

	static void Stop(GameObject target, Kind kind)
	{
		foreach (iTween t in target.GetComponents<iTween>())
			if (t.kind == kind)
				t.Halt();
	}

	void Halt()
	{
		enabled = false;
		Destroy(this);
	}

	static float Num(string key, Hashtable args, float value)
	{
		return args[key] == null ? value : Convert.ToSingle(args[key]);
	}

	static T Pick<T>(object value, T other) where T : struct
	{
		T e;
		return value is T ? (T)value : value is string && Enum.TryParse((string)value, true, out e) ? e : other;
	}

	// The table's vector for key (else v), with "y" put in if given.
	Vector3 Vec(string key, Vector3 v)
	{
		if (args[key] is Vector3)
			v = (Vector3)args[key];
		// Only "y" is read as a single axis here, while iTween also takes "x" and "z" keys that
		// each set one axis.
		if (args["y"] != null)
			v.y = Num("y", args, 0f);
		return v;
	}

	// The values are taken when the tween starts, after its delay.
	void Begin()
	{
		running = true;
		ease = Pick(args["easetype"], EaseType.easeOutExpo);
		loop = Pick(args["looptype"], LoopType.none);
		local = args["islocal"] is bool && (bool)args["islocal"];
		Transform tr = transform;
		to = args["amount"] is Vector3 ? (Vector3)args["amount"] : to;
		if (kind == Kind.Move)
		{
			from = local ? tr.localPosition : tr.position;
			to = Vec("position", from);
			Vector3[] p = args["path"] as Vector3[];
			if (p != null)
			{
				path = new Vector3[p.Length + 1];
				path[0] = from;
				p.CopyTo(path, 1);
			}
		}
		else if (kind == Kind.Scale)
		{
			from = tr.localScale;
			if (!haveTo)
				to = Vec("scale", from);
		}
		else if (kind == Kind.Shake)
			start = tr.localRotation;
		else if (kind == Kind.Fade)
		{
			graphics = GetComponentsInChildren<Graphic>();
			renderers = GetComponentsInChildren<Renderer>();
			from.x = graphics.Length > 0 ? graphics[0].color.a : renderers.Length > 0 ? renderers[0].material.color.a : 1f;
			to.x = Num("alpha", args, 0f);
		}
	}

	void Update()
	{
		if (args == null)
		{
			Halt(); // a copy made by Instantiate: the table stays with the original
			return;
		}
		bool real = args["ignoretimescale"] is bool && (bool)args["ignoretimescale"];
		elapsed += real ? Time.unscaledDeltaTime : Time.deltaTime;
		if (elapsed < delay)
			return;
		if (!running)
			Begin();
		float t = time > 0f ? Mathf.Clamp01((elapsed - delay) / time) : 1f;
		Apply(Ease(ease, reverse ? 1f - t : t));
		if (t < 1f)
			return;
		if (loop != LoopType.none)
		{
			elapsed = delay;
			reverse = loop == LoopType.pingPong && !reverse;
			if (loop == LoopType.loop)
				prev = 0f;
			return;
		}
		Halt();
		if (args["oncomplete"] != null)
		{
			GameObject target = args["oncompletetarget"] as GameObject;
			(target != null ? target : gameObject).SendMessage((string)args["oncomplete"], args["oncompleteparams"]);
		}
	}

	void Apply(float p)
	{
		Transform tr = transform;
		Vector3 v = from + (to - from) * p;
		switch (kind)
		{
			case Kind.Move:
				// Path points are joined by straight segments here, and each segment gets an equal
				// share of the progress, while iTween moves along a curved spline through the
				// points.
				if (path != null)
				{
					int n = path.Length - 1, i = Math.Min((int)(p * n), n - 1);
					v = path[i] + (path[i + 1] - path[i]) * (p * n - i);
				}
				if (local)
					tr.localPosition = v;
				else
					tr.position = v;
				break;
			case Kind.Scale:
				tr.localScale = v;
				break;
			case Kind.MoveBy:
				tr.localPosition += tr.localRotation * (to * (p - prev));
				break;
			case Kind.Rotate:
				tr.localRotation = tr.localRotation * Quaternion.Euler(to * (p - prev));
				break;
			case Kind.Shake:
				Vector3 r = new Vector3(UnityEngine.Random.Range(-to.x, to.x), UnityEngine.Random.Range(-to.y, to.y), UnityEngine.Random.Range(-to.z, to.z));
				tr.localRotation = start * Quaternion.Euler(r * (1f - p));
				break;
			case Kind.Fade:
				foreach (Graphic g in graphics)
				{
					Color c = g.color;
					c.a = v.x;
					g.color = c;
				}
				foreach (Renderer m in renderers)
				{
					Color c = m.material.color;
					c.a = v.x;
					m.material.color = c;
				}
				break;
		}
		prev = p;
	}

	internal static float Ease(EaseType e, float t)
	{
		switch (e)
		{
			case EaseType.easeInQuad:
				return t * t;
			case EaseType.easeOutQuad:
				return 1f - (1f - t) * (1f - t);
			case EaseType.easeInCubic:
				return t * t * t;
			case EaseType.easeOutCubic:
				return 1f - (float)Math.Pow(1f - t, 3);
			case EaseType.easeOutQuart:
				return 1f - (float)Math.Pow(1f - t, 4);
			case EaseType.easeInExpo:
				return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
			case EaseType.easeOutExpo:
				return t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * t);
			case EaseType.easeOutElastic:
				return t <= 0f || t >= 1f ? t : (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * 2 * Math.PI / 3)) + 1f;
			case EaseType.easeOutBounce:
				if (t < 1 / 2.75f)
					return 7.5625f * t * t;
				if (t < 2 / 2.75f)
					return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
				if (t < 2.5f / 2.75f)
					return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
				return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
		}
		return t;
	}
}
