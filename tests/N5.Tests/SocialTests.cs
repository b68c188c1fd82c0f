// Sign-in, reports, share, invite and review, the start-up popups of data.xml and the lobby; then their rules.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class SocialTests : GameTest, IDisposable
{
	// each test has its own server folder
	readonly string server = Path.Combine(Path.GetTempPath(), "n5-test-server-" + Guid.NewGuid().ToString("N"));
	readonly TextWriter consoleOld = Console.Out;
	readonly StringWriter console = new StringWriter();

	public SocialTests()
	{
		// Each test starts with an empty capture and an empty Social.Reports.
		Console.SetOut(console);
		Social.Reports.Clear();
	}

	/// <summary>
	/// The class lists IDisposable again, so the interface call reaches this method. It runs the
	/// base cleanup first, then restores the console and removes the server folder.
	/// </summary>
	public new void Dispose()
	{
		base.Dispose();
		Console.SetOut(consoleOld);
		if (Directory.Exists(server))
			Directory.Delete(server, true);
	}

	// the studio's data.xml with these elements, on the server stand-in
	void Serve(string elements)
	{
		string dir = Path.Combine(server, "www.studio.example/root/p007");
		Directory.CreateDirectory(dir);
		File.WriteAllText(Path.Combine(dir, "data.xml"), "<DATA>" + elements + "</DATA>");
		File.WriteAllText(Path.Combine(dir, "applink.jpg"), "");
		StandIn.ServerFolder = server;
	}

	// a game from the title screen to the clear screen of its first wave
	static void ClearFirstWave()
	{
		// The tip is marked done before the start event, then the first wave is ended with wave 2
		// as the next one.
		N5Application.Static.DoneTip();
		LsEventListener.Broadcast("EVENT_START_GAME");
		ClearWave(2);
	}

	// the enemy force's end of wave, once the play is on
	static void ClearWave(int inNextWave)
	{
		Until(() => Gm.GetState() == N5GameMaster.State.ON_GAME);
		// Three seconds of play pass before the wave-end event, and one second after the clear
		// screen appears.
		StandIn.Wait(3);
		LsEventListener.Broadcast("EVENT_NEXT_WAVE", inNextWave, false);
		Until(() => Gm.clearRoot.activeSelf);
		StandIn.Wait(1);
	}

	[Fact]
	public void SigninAtStartEnablesLeaderboardButtonsButNotAfterLogout()
	{
		Host.StartToIdle();
		// The three-second wait gives the start-up sign-in time to finish.
		StandIn.Wait(3);

		Assert.True(LsGPGS.Static.isLogined);
		Assert.True(Gm.buttonLeaderboardResult.interactable);
		Gm.ON_CLICK_LEADERBOARD();
		Assert.Contains("[Social] leaderboard shown", console.ToString());

		// After logout and a restart there is no sign-in at start, and the achievement button
		// shows nothing. After three more seconds the user is signed in again.
		Gm.ON_CLICK_SETTING_LOGOUT();
		Restart();
		StandIn.Wait(3);

		Assert.False(LsGPGS.Static.isLogined);
		Assert.False(Gm.buttonLeaderboardResult.interactable);
		Gm.ON_CLICK_ACHIEVEMENT();
		Assert.DoesNotContain("[Social] achievements shown", console.ToString());
		StandIn.Wait(3);
		Assert.True(LsGPGS.Static.isLogined);
	}

	[Fact]
	public void ClearedWaveReportsBestScoreAndLevelUpItsAchievement()
	{
		Host.StartToIdle();
		StandIn.Wait(3);

		ClearFirstWave();
		// A large experience grant forces a level up, which reports the level_2 achievement.
		LsEventListener.Broadcast("EVENT_ADD_EXP", 100000, Vector3.zero);

		Assert.Contains("score leaderboard_stage 1", Social.Reports);
		Assert.Contains("achievement stage_1 100", Social.Reports);
		Assert.Contains("achievement level_2 100", Social.Reports);
	}

	[Fact]
	public void ShareWritesScreenshotAndAsksToShareIt()
	{
		Host.StartToIdle();

		Gm.ON_CLICK_SHARE();
		StandIn.Step(2);

		// The screenshot is written to persistentDataPath with a ScreenShot_ prefix, must not be
		// empty, and is followed by a share activity.
		string[] shots = Directory.GetFiles(Application.persistentDataPath, "ScreenShot_*.png");
		Assert.Single(shots);
		Assert.True(new FileInfo(shots[0]).Length > 0);
		Assert.Contains("startActivity", console.ToString());
	}

	[Fact]
	public void InviteAndReviewPayTheirGemsOnce()
	{
		Host.StartToIdle();
		long gem = N5Inven.Static.haveGem;

		// The share popup is opened directly so that Yes has something to close.
		Gm.shareRoot.SetActive(true);
		Gm.ON_CLICK_INVITE_YES();
		Assert.False(Gm.shareRoot.activeSelf);
		Assert.Equal(gem + N5Config.Static.shareRewardGem, N5Inven.Static.haveGem);
		Assert.Contains("startActivity", console.ToString());

		// The review pays reviewRewardGem on top of the share reward and opens the store page.
		Gm.ON_CLICK_REVIEW_GOTO();
		Assert.Equal(gem + N5Config.Static.shareRewardGem + N5Config.Static.reviewRewardGem, N5Inven.Static.haveGem);
		Assert.Contains("OpenURL market://details?id=com.pelvovel.p007", console.ToString());

		// the "+N" effects only show
		StandIn.Wait(2);
		Restart();
		// After the restart doneReview is 1 and gems are unchanged, so both rewards were saved and
		// paid once.
		Assert.Equal(1, N5Application.Static.saveData.doneReview);
		Assert.Equal(gem + N5Config.Static.shareRewardGem + N5Config.Static.reviewRewardGem, N5Inven.Static.haveGem);
	}

	[Fact]
	public void SharePopupComesAtTheClearNConfigSets()
	{
		Host.StartToIdle();
		// clearWaveTimes starts one below gotoShareWaveTime, so the first clear reaches it and
		// brings up the share popup, not the review.
		N5Application.Static.saveData.clearWaveTimes = N5Config.Static.gotoShareWaveTime - 1;

		ClearFirstWave();

		Assert.True(Gm.shareRoot.activeSelf);
		Assert.False(Gm.reviewRoot.activeSelf);
		Gm.ON_CLICK_INVITE_NO();
		Assert.False(Gm.shareRoot.activeSelf);
	}

	[Fact]
	public void ReviewOnceDoneIsNotOfferedAgain()
	{
		Host.StartToIdle();
		// A review wave time of 1 offers review on the first clear. Once it is done, the next
		// clear does not offer it again.
		N5Config.Static.gotoReviewWaveTime = 1;
		ClearFirstWave();
		Assert.True(Gm.reviewRoot.activeSelf);
		Assert.Equal(N5Data.Static.GetString(10026), Gm.textReviewMessage.text);
		Gm.ON_CLICK_REVIEW_GOTO();

		Gm.ON_CLICK_NEXT_WAVE();
		ClearWave(3);

		Assert.False(Gm.reviewRoot.activeSelf);
	}

	/// <summary>
	/// The served data turns on the event popup, the first new-arrival popup and the app-link
	/// popup.
	/// </summary>
	const string popups = "<EVENT><POPUP01 active='1' image_url='http://www.studio.example/root/p007/event_' target_url='https://event.example' /></EVENT>"
		+ "<NEW_ARRIVE><POPUP01_ANDROID active='1' /></NEW_ARRIVE>"
		+ "<APP_LINK active='1' link_android='market://details?id=app' url_image='http://www.studio.example/root/p007/applink' />";

	[Fact]
	public void DataXmlFlagsBringUpPopupsWithCloseAndDayKeys()
	{
		Serve(popups);
		Host.StartToIdle();

		// The game stays in PREFARE while the popups are up, and reaches IDLE only after all three
		// are closed.
		Assert.Equal(N5GameMaster.State.PREFARE, Gm.GetState());
		Assert.True(Gm.eventPopupRoot.activeSelf);
		Assert.True(Gm.arrayArrivePopup[0].activeSelf);
		Assert.False(Gm.arrayArrivePopup[1].activeSelf);
		Assert.True(Gm.rootApplinkPopup.activeSelf);

		Gm.ON_CLICK_GOTO_EVENT_PAGE();
		Assert.False(Gm.eventPopupRoot.activeSelf);
		Assert.Contains("OpenURL https://event.example", console.ToString());
		Gm.ON_CLICK_APP_LINK();
		Assert.Contains("OpenURL market://details?id=app", console.ToString());
		Gm.toggleApplinkPopup.isOn = true;
		Gm.ON_CLICK_APPLINK_NO_POPUP24_01(true);
		Gm.ON_CLICK_APPLINK_CLOSE();
		Gm.arrayToggleNewArriveNoPopup[0].isOn = true;
		Gm.ON_CLICK_NEW_ARRIVE_NO_POPUP24_01(true);
		Gm.ON_CLICK_NEW_ARRIVE_CLOSE01();
		Until(() => Gm.GetState() == N5GameMaster.State.IDLE);

		// Closing with the 24-hour toggles on stores a key for each popup.
		Assert.True(PlayerPrefs.HasKey("_APPLINK_NO_POPUP_24HOURS01"));
		Assert.True(PlayerPrefs.HasKey("_NEW_ARRIVE_NO_POPUP_24HOURS01"));
	}

	[Fact]
	public void DayKeySuppressesPopupUntilADayHasPassed()
	{
		Serve(popups);
		// Both keys hold the current time, so both popups are suppressed and the game goes
		// straight to IDLE.
		PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS01", DateTime.Now.ToString());
		PlayerPrefs.SetString("_APPLINK_NO_POPUP_24HOURS01", DateTime.Now.ToString());
		Host.StartToIdle();
		Assert.Equal(N5GameMaster.State.IDLE, Gm.GetState());

		// Moving only the new-arrival key 25 hours back brings that popup back, while the app link
		// stays hidden.
		PlayerPrefs.SetString("_NEW_ARRIVE_NO_POPUP_24HOURS01", DateTime.Now.AddHours(-25).ToString());
		StandIn.Reset();
		// The server folder is set again after Reset so the second start reads the same data.
		StandIn.ServerFolder = server;
		Host.StartToIdle();
		Assert.Equal(N5GameMaster.State.PREFARE, Gm.GetState());
		Assert.True(Gm.arrayArrivePopup[0].activeSelf);
		Assert.False(Gm.rootApplinkPopup.activeSelf);
	}

	[Fact]
	public void DayKeysOfOneLocaleReadInAnother()
	{
		Serve(popups);
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// The day keys are written under ko-KR and read under en-US. The app link staying
			// hidden shows the stored time parses across cultures.
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
			Host.StartToIdle();
			Gm.toggleApplinkPopup.isOn = true;
			Gm.ON_CLICK_APPLINK_NO_POPUP24_01(true);
			Gm.arrayToggleNewArriveNoPopup[0].isOn = true;
			Gm.ON_CLICK_NEW_ARRIVE_NO_POPUP24_01(true);

			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			StandIn.Reset();
			StandIn.ServerFolder = server;
			Host.StartToIdle();
			// Only the event popup is still expected, so closing it through its page button lets
			// the game reach IDLE.
			Gm.ON_CLICK_GOTO_EVENT_PAGE();
			Until(() => Gm.GetState() == N5GameMaster.State.IDLE);
			Assert.False(Gm.rootApplinkPopup.activeSelf);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	// the prompt holds the loading screen until it is answered
	static N5Loading Load()
	{
		// The helper registers the scenes, loads Starter, waits one second and returns the loading
		// screen.
		Scenes.Register();
		StandIn.LoadScene("Starter");
		StandIn.Wait(1);
		return UnityEngine.Object.FindObjectsOfType<N5Loading>()[0];
	}

	[Fact]
	public void VersionCheckAsksUpdateOnlyForNewerServerVersion()
	{
		// A server version of 104 brings up no update prompt, while 105 does.
		Serve("<GLOBAL version_android='104' knight_gc_cost='30' />");
		Assert.False(Load().canvasUpdate.activeSelf);

		StandIn.Reset();
		Serve("<GLOBAL version_android='105' knight_gc_cost='30' />");
		N5Loading loading = Load();
		Assert.True(loading.canvasUpdate.activeSelf);
		StandIn.Wait(5);
		// While the prompt is open the play scene is not loaded, so the game master is null or
		// destroyed. After Yes opens the store page, loading continues.
		Assert.False(N5GameMaster.Static);
		loading.ON_CLICK_UPDATE_YES();
		Assert.Contains("OpenURL market://details?id=com.pelvovel.p007", console.ToString());
		StandIn.Wait(5);
		Assert.True(N5GameMaster.Static);
	}

	[Fact]
	public void LobbyMusicToggleFlipsTextAndSoundManager()
	{
		Scenes.Register();
		StandIn.LoadScene("S0_Lobby");
		StandIn.Wait(2);
		// The lobby's leaderboard button is enabled right after the lobby loads.
		N5Lobby lobby = UnityEngine.Object.FindObjectsOfType<N5Lobby>()[0];
		Assert.True(lobby.buttonLeaderboard.interactable);

		lobby.ON_CLICK_SETTING();
		Assert.Equal("Muisc On", lobby.textSettingMusic.text);
		lobby.ON_CLICK_SETTING_MUSIC();

		Assert.Equal("Music Off", lobby.textSettingMusic.text);
		Assert.False(N5SoundManager.Static.IsEnableMusic());
		// Turning music off flips the label, disables music in the sound manager and stores
		// ENABLE_MUSIC as 0. The default of 1 would show if it were not stored.
		Assert.Equal(0, PlayerPrefs.GetInt("ENABLE_MUSIC", 1));
	}
}
