// Host: the lobby scene (S0_Lobby), built in code in place of its scene file. A starter puts the Global prefab in
// when the lobby is the first scene.
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class Lobby
{
	public static void Build()
	{
		new GameObject("Starter").AddComponent<N5SceneStarter>().prefabGlobal = Global();

		GameObject g = new GameObject("Lobby");
		N5Lobby lobby = g.AddComponent<N5Lobby>();
		lobby.canvasSetting = Make("canvasSetting", g.transform);
		lobby.canvasSetting.SetActive(false);
		lobby.textSettingMusic = Make("textSettingMusic", lobby.canvasSetting.transform).AddComponent<Text>();
		lobby.canvasLanguage = Make("canvasLanguage", g.transform);
		lobby.canvasLanguage.SetActive(false);
		Make("English", lobby.canvasLanguage.transform).AddComponent<Text>().text = "English";
		lobby.canvasPromotion = Make("canvasPromotion", g.transform);
		lobby.canvasPromotion.SetActive(false);
		lobby.bestRecord = Make("bestRecord", g.transform);
		lobby.textMaxStage = Make("textMaxStage", lobby.bestRecord.transform).AddComponent<Text>();
		lobby.prefabCanvasPlay = PlayDialog();
	}
}
