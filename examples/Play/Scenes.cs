// Host: the game's scenes, built in code in place of Unity's scene and prefab files.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		StandIn.RegisterScene("Starter", Starter);
	}

	static GameObject Make(string name, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		if (parent)
			g.transform.SetParent(parent, false);
		return g;
	}

	// blank music and sounds, one for each id
	static AudioClip[] Clips(System.Type ids)
	{
		return System.Array.ConvertAll(System.Enum.GetNames(ids), n => Resources.Load<AudioClip>("Sound/" + n));
	}

	// the singletons every scene uses; N5SceneStarter instantiates it once
	public static GameObject Global()
	{
		GameObject g = Make("Global");
		g.AddComponent<N5Config>();
		g.AddComponent<N5Inven>();
		g.AddComponent<N5Data>();
		g.AddComponent<N5Application>();
		N5SoundManager sound = g.AddComponent<N5SoundManager>();
		sound.arrayBGM = Clips(typeof(SOUND_BGM));
		sound.arrayFx = Clips(typeof(SOUND_FX));
		g.AddComponent<LsObjectPool>();
		g.AddComponent<LsAdHelper>();
		g.AddComponent<LsGPGS>();
		g.AddComponent<N5SceneManager>().imageFade = Make("Fade", g.transform).AddComponent<Image>();
		StandIn.FillReferences(g);
		StandIn.MakePrefab(g);
		return g;
	}

	// first scene: the starter and the loading screen
	static void Starter()
	{
		N5SceneStarter starter = Make("Starter").AddComponent<N5SceneStarter>();
		starter.prefabGlobal = Global();
		N5Loading loading = Make("Loading").AddComponent<N5Loading>();
		loading.canvasUpdate = Make("canvasUpdate", loading.transform);
		loading.canvasDeactive = Make("canvasDeactive", loading.transform);
		loading.canvasUpdate.SetActive(false);
		loading.canvasDeactive.SetActive(false);
	}
}
