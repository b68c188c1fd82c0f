// Host: what the play scene's screens carry in place of Unity's scene file: the settings screen's controls, button
// sounds, effect sounds that follow the settings, texts and sprites per language, the pause under the skill guides.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class SceneUi
{
	public static void Place(N5GameMaster gm)
	{
		Under(gm.canvasSetting.transform, true, gm.toggleBGM_On, gm.toggleBGM_Off, gm.toggleFxSound_On, gm.toggleFxSound_Off,
			gm.toggleQuality_High, gm.toggleQuality_Low, gm.dropDownLanguage, gm.textSettingNick);

		gm.gameObject.AddComponent<N5SoundControl>();
		foreach (Button b in new[] { gm.buttonContinue, gm.buttonPause, gm.buttonSettingClose })
		{
			N5UiSound sound = b.gameObject.AddComponent<N5UiSound>();
			sound.audioClip = Resources.Load<AudioClip>("Sound/button");
			b.onClick.AddListener(sound.PlaySound);
		}

		// the title's label over the start wave, from the string table in the language's font
		GameObject label = Make("Text_StartStage", gm.startRoot.transform);
		label.AddComponent<Text>().text = "Start stage";
		label.AddComponent<N5UITextFromTable>().tableId = 10011;
		label.AddComponent<N5UISetFont>();

		N5UISpriteLocalize start = gm.imageGameStart.gameObject.AddComponent<N5UISpriteLocalize>();
		gm.imageGameStart.sprite = Resources.Load<Sprite>("Sprites/ui/game_start");
		start.listSprite = new List<N5UISpriteLocalize.SpriteData> {
			new N5UISpriteLocalize.SpriteData { language = SystemLanguage.Korean, spriteApply = Resources.Load<Sprite>("Sprites/ui/game_start_kor") },
			new N5UISpriteLocalize.SpriteData { language = SystemLanguage.Japanese, spriteApply = Resources.Load<Sprite>("Sprites/ui/game_start_jap") } };
		N5UILangauageSprite over = gm.imageGameOver.gameObject.AddComponent<N5UILangauageSprite>();
		over.listLanguage = new List<SystemLanguage> { SystemLanguage.Korean, SystemLanguage.Japanese, SystemLanguage.English };
		over.listSprite = new List<Sprite> { Resources.Load<Sprite>("Sprites/ui/game_over_kor"), Resources.Load<Sprite>("Sprites/ui/game_over_jap"),
			Resources.Load<Sprite>("Sprites/ui/game_over") };

		gm.rootGuideSkillMetho.AddComponent<N5PauseForGuide>();
		gm.rootGuideSkillSpear.AddComponent<N5PauseForGuide>();
	}
}
