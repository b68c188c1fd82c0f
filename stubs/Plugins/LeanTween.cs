// Stand-in for the LeanTween plug-in: a tween is run by the iTween stand-in; LTDescr sets its ease before it starts.
using System.Collections;
using UnityEngine;

/// <summary>
/// LeanTween itself has many more ease types.
/// </summary>
public enum LeanTweenType { linear, easeOutQuart }

public class LTDescr
{
	internal Hashtable args;

	public LTDescr setEase(LeanTweenType easeType)
	{
		args["easetype"] = easeType.ToString();
		return this;
	}
}

public static class LeanTween
{
	public static LTDescr moveLocalX(GameObject gameObject, float to, float time)
	{
		Vector3 p = gameObject.transform.localPosition;
		p.x = to;
		LTDescr d = new LTDescr();
		d.args = new Hashtable { { "position", p }, { "time", time }, { "islocal", true }, { "easetype", "linear" } };
		iTween.MoveTo(gameObject, d.args);
		return d;
	}
}
