using System.Collections.Generic;
using UnityEngine;

// Pool of instances of the Inspector's prefabs, keyed by prefab name.
public class LsObjectPool : MonoBehaviour
{
	public static LsObjectPool Static;

	public GameObject[] prefabs;

	Dictionary<string, List<GameObject>> dicFree = new Dictionary<string, List<GameObject>>();
	Dictionary<GameObject, string> dicKey = new Dictionary<GameObject, string>();

	void Awake()
	{
		Static = this;
	}

	// Hands out an inactive instance (a returned one, else a new one in the scene); the caller places it and activates it.
	public GameObject Take(string inKey)
	{
		List<GameObject> list;
		if (dicFree.TryGetValue(inKey, out list))
		{
			while (list.Count > 0)
			{
				GameObject obj = list[list.Count - 1];
				list.RemoveAt(list.Count - 1);
				if (obj)
					return obj;
				dicKey.Remove(obj);
			}
		}

		GameObject prefab = null;
		if (prefabs != null)
			foreach (GameObject iter in prefabs)
				if (iter && iter.name == inKey)
					prefab = iter;
		if (!prefab)
		{
			Debug.LogError("LsObjectPool.Take - unknown key : " + inKey);
			return null;
		}

		GameObject newObj = Instantiate(prefab);
		newObj.SetActive(false);
		dicKey[newObj] = inKey;
		return newObj;
	}

	// Deactivates the object and keeps it for the next Take of its key.
	public void Return(GameObject inObject)
	{
		if (!inObject)
			return;
		inObject.SetActive(false);

		string key;
		if (!dicKey.TryGetValue(inObject, out key))
			return;
		List<GameObject> list;
		if (!dicFree.TryGetValue(key, out list))
			dicFree[key] = list = new List<GameObject>();
		if (!list.Contains(inObject))
			list.Add(inObject);
	}
}
