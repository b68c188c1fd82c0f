// Host: the prefabs the object pool hands out, built in code in place of Unity's prefab files.
using UnityEngine;

public static class Prefabs
{
	static GameObject Make(string name, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		if (parent)
			g.transform.SetParent(parent, false);
		return g;
	}

	public static GameObject[] All()
	{
		GameObject[] all = { Player() };
		foreach (GameObject g in all)
		{
			StandIn.FillReferences(g);
			StandIn.MakePrefab(g);
		}
		return all;
	}

	// the princess's shooter: aims, fires and recalls the knights
	static GameObject Player()
	{
		GameObject g = Make("PLAYER");
		g.AddComponent<Rigidbody>().isKinematic = true;
		Make("Model", g.transform).AddComponent<Animator>();
		N5UnitPlayer player = g.AddComponent<N5UnitPlayer>();
		player.guideLine = Make("GuideLine", g.transform).AddComponent<N5GuideLine>();
		player.guideLine.prefabDot = Make("Dot");
		player.guideLine.prefabDotEnd = Make("DotEnd");
		StandIn.MakePrefab(player.guideLine.prefabDot);
		StandIn.MakePrefab(player.guideLine.prefabDotEnd);
		return g;
	}
}
