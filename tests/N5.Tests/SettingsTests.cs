// Settings, language, pause, exit to the title and the Escape key, through the game's own buttons.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class SettingsTests : GameTest
{
	static AudioSource Source(AudioClip clip)
	{
		// This finds the sound manager's source that holds the clip, and First throws if none
		// holds it.
		return N5SoundManager.Static.GetComponents<AudioSource>().First(a => a.clip == clip);
	}

	static Text Label()
	{
		// The first table-driven text under the start screen is the start-stage label.
		return Gm.startRoot.GetComponentInChildren<N5UITextFromTable>().GetComponent<Text>();
	}

	static void StartGame()
	{
		Gm.ON_CLICK_CONTINUE();
		// Continue leads to play only after a transition, so the helper waits for ON_GAME.
		Until(() => Gm.GetState() == N5GameMaster.State.ON_GAME);
	}

	static void Escape()
	{
		StandIn.Key(KeyCode.Escape);
		// Two steps give the key press time to be handled and the popups time to update.
		StandIn.Step(2);
	}

	[Fact]
	public void MusicOffStopsBgmAndSurvivesRestart()
	{
		Host.StartToIdle();
		Assert.True(Source(N5SoundManager.Static.arrayBGM[0]).isPlaying);

		Gm.ON_CLICK_SETTING();
		Gm.ON_CHECK_BGM_OFF();
		// Music off stops the first BGM at once. After a restart the choice is read back, so the
		// music stays stopped and the toggles show Off.
		Assert.False(Source(N5SoundManager.Static.arrayBGM[0]).isPlaying);

		Restart();
		Gm.ON_CLICK_SETTING();
		Assert.False(Source(N5SoundManager.Static.arrayBGM[0]).isPlaying);
		Assert.True(Gm.toggleBGM_Off.isOn);
		Assert.False(Gm.toggleBGM_On.isOn);
	}

	[Fact]
	public void QualityLowTurnsShadowsOff()
	{
		Host.StartToIdle();
		Gm.ON_CHECK_QUALITY_HIGH();
		// High quality gives hard shadows and low quality gives none, and the low choice survives
		// a restart.
		Assert.Equal(LightShadows.Hard, N5LightControl.Static.lightMain.shadows);

		Gm.ON_CHECK_QUALITY_LOW();
		Assert.Equal(LightShadows.None, N5LightControl.Static.lightMain.shadows);

		Restart();
		Gm.ON_CLICK_SETTING();
		Assert.Equal(LightShadows.None, N5LightControl.Static.lightMain.shadows);
		Assert.True(Gm.toggleQuality_Low.isOn);
	}

	[Fact]
	public void LanguageSelectReloadsTablesTextsAndIsReadBackAtStart()
	{
		Host.StartToIdle();
		Assert.Equal("Start stage", Label().text);
		// Selecting a language reloads the scene with a new game master. The wait therefore looks
		// for a different instance that is alive (Unity's bool conversion) and IDLE.
		N5GameMaster old = Gm;

		Gm.ON_CLICK_LANGUAGE_SELECT("KOREAN");
		Until(() => Gm != old && Gm && Gm.GetState() == N5GameMaster.State.IDLE);
		Assert.Equal("시작 스테이지", Label().text);
		// The game-over sprite and the logo switch to their Korean variants along with the table
		// texts.
		Assert.Equal("game_over_kor", Gm.imageGameOver.sprite.name);
		Assert.True(Gm.imageGameLogoKorean.gameObject.activeSelf);
		Assert.False(Gm.imageGameLogo.gameObject.activeSelf);

		Restart();
		// The selected language is stored, so the next start reads Korean back.
		Assert.Equal(SystemLanguage.Korean, N5Data.Static.languageSelected);
		Assert.Equal("시작 스테이지", Label().text);
	}

	[Fact]
	public void PauseStopsTimeAndContinueRestoresIt()
	{
		Host.StartToIdle();
		StartGame();

		Gm.ON_CLICK_PAUSE();
		Assert.True(Gm.pauseRoot.activeSelf);
		// With timeScale at 0, Time.time does not move over a one-second wait, and the state stays
		// ON_GAME.
		Assert.Equal(0f, Time.timeScale);
		float time = Time.time;
		StandIn.Wait(1);
		Assert.Equal(time, Time.time);
		Assert.Equal(N5GameMaster.State.ON_GAME, Gm.GetState());

		// Continue on the pause popup closes it and sets timeScale back to 1.
		Gm.pauseRoot.GetComponent<N5UIPopupPause>().ON_CLICK_CONTINUE();
		Assert.False(Gm.pauseRoot.activeSelf);
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void ExitToIdleKeepsGold()
	{
		Host.StartToIdle();
		StartGame();
		// Gold set during play must survive both the exit to the title and a restart, and show as
		// "123".
		N5Inven.Static.haveGold = 123;

		Gm.ON_CLICK_PAUSE();
		Gm.pauseRoot.GetComponent<N5UIPopupPause>().ON_CLICK_EXIT();
		Until(() => Gm.GetState() == N5GameMaster.State.IDLE);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Gm.startRoot.activeSelf);
		Assert.False(Gm.gameRoot.activeSelf);
		Assert.Equal(123, N5Inven.Static.haveGold);

		Restart();
		Assert.Equal(123, N5Inven.Static.haveGold);
		Assert.Equal("123", Gm.textGold.text);
	}

	[Fact]
	public void ExitLeavesForTitleEvenWhenAdIsSkipped()
	{
		Host.StartToIdle();
		StartGame();

		// what the ad helper answers for a skipped or failed ad
		Gm.CallbackAdsFinishedGameOver(false);
		Until(() => Gm.GetState() == N5GameMaster.State.IDLE);
		Assert.True(Gm.startRoot.activeSelf);
	}

	[Fact]
	public void ClearAllClosesOpenPopups()
	{
		Host.StartToIdle();
		StartGame();
		Gm.ON_CLICK_PAUSE();

		// ClearAll closes the open pause popup and puts timeScale back to 1.
		N5UIPopup.ClearAll();
		Assert.False(Gm.pauseRoot.activeSelf);
		Assert.False(N5UIPopup.IsThereAny());
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void EscapeClosesTopPopupFirstThenAsksToExit()
	{
		Host.StartToIdle();
		Gm.ON_CLICK_SETTING();
		// Restart opens over Settings, so two popups are stacked.
		Gm.ON_CLICK_RESTART();

		// Each Escape closes the top popup. With none left, Escape opens the exit popup, and a
		// second Escape closes it.
		Escape();
		Assert.False(Gm.canvasRestart.activeSelf);
		Assert.True(Gm.canvasSetting.activeSelf);
		Escape();
		Assert.False(Gm.canvasSetting.activeSelf);
		Assert.False(Gm.exitRoot.activeSelf);
		Escape();
		Assert.True(Gm.exitRoot.activeSelf);
		Escape();
		Assert.False(Gm.exitRoot.activeSelf);

		// The fifth Escape reopens the exit popup, and confirming it sets the quit flag.
		Escape();
		Gm.ON_CLICK_EXIT_CONFIRM();
		Assert.True(StandIn.Quitting);
	}

	[Fact]
	public void StringMissingInLanguageKeepsSceneText()
	{
		PlayerPrefs.SetInt("LANGUAGE", 30); // Russian: the table has no column for it
		Host.StartToIdle();

		// GetString returns null for the missing column, and the label keeps its scene text
		// instead of going blank.
		Assert.Null(N5Data.Static.GetString(10011));
		Assert.Equal("Start stage", Label().text);
	}

	[Fact]
	public void EffectSoundsSkippedWhenOff()
	{
		Host.StartToIdle();
		N5UiSound button = Gm.buttonPause.GetComponent<N5UiSound>();
		AudioSource hit = Source(N5SoundManager.Static.arrayFx[(int)SOUND_FX.HIT]);

		// With effects off, neither the broadcast hit sound nor the button sound plays, and the
		// game master's own AudioSource is disabled.
		Gm.ON_CHECK_FXSOUND_OFF();
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.HIT);
		button.PlaySound();
		Assert.False(hit.isPlaying);
		Assert.False(Gm.GetComponent<AudioSource>().enabled);
		Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip == button.audioClip && a.isPlaying);

		// Turning effects back on lets the same two sounds play.
		Gm.ON_CHECK_FXSOUND_ON();
		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.HIT);
		button.PlaySound();
		Assert.True(hit.isPlaying);
		Assert.Contains(UnityEngine.Object.FindObjectsOfType<AudioSource>(), a => a.clip == button.audioClip && a.isPlaying);
	}
}
