// Host: the lobby scene (S0_Lobby), built in code in place of its scene file. A starter puts the Global prefab in
// when the lobby is the first scene.
using UnityEngine;
using UnityEngine.UI;

public static class Lobby
{
	static GameObject Make(string name, Transform parent, bool active = true)
	{
		GameObject g = new GameObject(name);
		g.transform.SetParent(parent, false);
		g.SetActive(active);
		return g;
	}

	public static void Build()
	{
		new GameObject("Starter").AddComponent<N5SceneStarter>().prefabGlobal = Scenes.Global();

		GameObject g = new GameObject("Lobby");
		N5Lobby lobby = g.AddComponent<N5Lobby>();
		lobby.canvasSetting = Make("canvasSetting", g.transform, false);
		lobby.textSettingMusic = Make("textSettingMusic", lobby.canvasSetting.transform).AddComponent<Text>();
		lobby.canvasLanguage = Make("canvasLanguage", g.transform, false);
		Make("English", lobby.canvasLanguage.transform).AddComponent<Text>().text = "English";
		lobby.canvasPromotion = Make("canvasPromotion", g.transform, false);
		lobby.bestRecord = Make("bestRecord", g.transform);
		lobby.textMaxStage = Make("textMaxStage", lobby.bestRecord.transform).AddComponent<Text>();

		// the play dialog
		GameObject play = new GameObject("CanvasPlay");
		play.AddComponent<N5UIDialogPlay>();
		StandIn.FillReferences(play);
		StandIn.MakePrefab(play);
		lobby.prefabCanvasPlay = play;
	}
}
