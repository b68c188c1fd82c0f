using UnityEngine;

// Tween helper: moves an object to and fro between two local positions.
public static class TweenPingPong
{
	public static void Position(GameObject inTarget, Vector3 inFrom, Vector3 inTo, float inTime)
	{
		TweenPosition tween = TweenPosition.Begin(inTarget, inTime, inTo);
		// Begin starts from the current position; setting from fixes the loop's other end.
		tween.from = inFrom;
		tween.style = UITweener.Style.PingPong;
	}
}
