/*
 * Builds iTween argument tables by chaining extension calls, each writing one key into the same
 * Hashtable and returning it. The Play overloads that take no table start one with their first key
 * (delay or easetype), add the loop type and pass it to the overload that takes a table. That
 * overload sets the start value on the object, adds the target and time, and calls iTween.ScaleTo,
 * FadeTo or MoveTo. RemoveTweenRecursive stops tweens depth-first down the hierarchy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// iTween helpers: AddHash_* put one iTween argument in the table (a new one for null) and return it; Play* run a tween.
public static class LsUtiliTween
{
	/// <summary>
	/// A null table gives a new one, so a chain can begin from null; a key already present is
	/// overwritten, so the last call for a key wins.
	/// </summary>
	static Hashtable Add(Hashtable ht, string inKey, object inValue)
	{
		if (ht == null)
			ht = new Hashtable();
		ht[inKey] = inValue;
		return ht;
	}

	public static Hashtable AddHash_alpha(this Hashtable ht, float alpha)
	{
		return Add(ht, "alpha", alpha);
	}
	public static Hashtable AddHash_amount(this Hashtable ht, Vector3 amount)
	{
		return Add(ht, "amount", amount);
	}
	public static Hashtable AddHash_easetype(this Hashtable ht, iTween.EaseType easeType)
	{
		return Add(ht, "easetype", easeType);
	}
	public static Hashtable AddHash_islocal(this Hashtable ht, bool isLocal)
	{
		return Add(ht, "islocal", isLocal);
	}
	public static Hashtable AddHash_looptype(this Hashtable ht, iTween.LoopType loopType)
	{
		return Add(ht, "looptype", loopType);
	}
	public static Hashtable AddHash_oncomplete(this Hashtable ht, string method)
	{
		return Add(ht, "oncomplete", method);
	}
	public static Hashtable AddHash_oncompleteparams(this Hashtable ht, object param)
	{
		return Add(ht, "oncompleteparams", param);
	}
	public static Hashtable AddHash_oncompletetarget(this Hashtable ht, GameObject target)
	{
		return Add(ht, "oncompletetarget", target);
	}
	public static Hashtable AddHash_path(this Hashtable ht, Vector3[] path)
	{
		return Add(ht, "path", path);
	}
	public static Hashtable AddHash_position(this Hashtable ht, Vector3 position)
	{
		return Add(ht, "position", position);
	}
	public static Hashtable AddHash_scale(this Hashtable ht, Vector3 scale)
	{
		return Add(ht, "scale", scale);
	}
	public static Hashtable AddHash_time(this Hashtable ht, float time)
	{
		return Add(ht, "time", time);
	}
	public static Hashtable AddHash_y(this Hashtable ht, float y)
	{
		return Add(ht, "y", y);
	}

	// A new table holding only the tween name.
	public static Hashtable AddHash_name(string name)
	{
		return Add(null, "name", name);
	}

	// A new table for a move: position, time, ease.
	public static Hashtable AddHash_position(Vector3 position, float time, iTween.EaseType easeType)
	{
		return Add(null, "position", position).AddHash_time(time).AddHash_easetype(easeType);
	}

	public static void PlayScaleFromTo(GameObject target, Hashtable args, float from, float to, float time)
	{
		// The start scale is set first because ScaleTo tweens from the current scale: with from 0,
		// to 1 and time 0.3, the object jumps to zero and grows to one over 0.3 seconds.
		target.transform.localScale = Vector3.one * from;
		// The caller's table is changed in place, so a table reused for another call still holds
		// these scale and time entries.
		iTween.ScaleTo(target, args.AddHash_scale(Vector3.one * to).AddHash_time(time));
	}

	// from, delay, to, time; isLoop plays it back and forth.
	public static void PlayScaleFromTo(GameObject target, float from, float delay, float to, float time, bool isLoop, iTween.EaseType easeType)
	{
		// isLoop true gives pingPong, so the scale keeps running from, to, from; false plays it
		// once.
		Hashtable args = Add(null, "delay", delay).AddHash_easetype(easeType).AddHash_looptype(isLoop ? iTween.LoopType.pingPong : iTween.LoopType.none);
		PlayScaleFromTo(target, args, from, to, time);
	}

	public static void PlayAlphaFromTo(GameObject target, Hashtable args, float from, float to, float time)
	{
		// Every Graphic under the object, its own included, starts at the same alpha from.
		foreach (Graphic graphic in target.GetComponentsInChildren<Graphic>())
		{
			Color color = graphic.color;
			color.a = from;
			graphic.color = color;
		}
		iTween.FadeTo(target, args.AddHash_alpha(to).AddHash_time(time));
	}

	public static void PlayAlphaFromTo(GameObject target, float from, float to, float time, bool isLoop, iTween.EaseType easeType)
	{
		PlayAlphaFromTo(target, Add(null, "easetype", easeType).AddHash_looptype(isLoop ? iTween.LoopType.pingPong : iTween.LoopType.none), from, to, time);
	}

	// Moves to a local position (UI offsets).
	public static void PlayPositionTo(GameObject target, Hashtable args, Vector3 to, float time)
	{
		// islocal is written last, so it replaces any islocal already in args, and the target
		// position is taken relative to the parent.
		iTween.MoveTo(target, args.AddHash_position(to).AddHash_time(time).AddHash_islocal(true));
	}

	// Stops the iTweens of the object and of all its children.
	public static GameObject RemoveTweenRecursive(GameObject target)
	{
		// A null or destroyed target is handed back unchanged.
		if (!target)
			return target;
		iTween.Stop(target);
		Transform parent = target.transform;
		for (int i = 0; i < parent.childCount; i++)
			RemoveTweenRecursive(parent.GetChild(i).gameObject);
		return target;
	}
}
