/*
 * Runs the lobby as an LsState with a single READY state. On Start it shows the best wave from
 * saved data, waits one second, starts sign-in if needed, and shows a banner ad that OnDestroy
 * removes. Each button that opens the setting, language or promotion canvas registers its close
 * method with N5SceneManager, and each close unregisters that same method before hiding the
 * canvas. The promotion canvas opens when the config-download event delivers a banner texture.
 * Other buttons start play, show leaderboards and achievements once signed in, toggle music, and
 * share a link or screenshot on Android.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using StuckPixel;

public class N5Lobby : LsState<N5Lobby.State>
{
	// 상태
	public enum State
	{
		READY,

		END
	}

	public GameObject prefabCanvasPlay;

	public GameObject canvasSetting;
	public Text textSettingMusic;

	public GameObject bestRecord;
	public Text textMaxStage;
	
	public GameObject canvasPromotion;
	public RawImage rawIamgePromotion;

	public GameObject canvasLanguage;

	public Button buttonLeaderboard;
	public Button buttonAchievement;

	public Text textVersion;
	
	// 이벤트
	void Awake() 
	{
		Debug.Log("dev--N5Lobby--Awake");

		LsEventListener.AddListener("EVENT_DOWNLOAD_CONFIG_DONE", this);
	}

	// 코르틴
	IEnumerator Start()
	{
		// The leaderboard and achievement buttons start enabled only if already signed in.
		// LoginCallback enables them after a later successful sign-in, and nothing here disables
		// them on logout.
		bool isLogined = LsGPGS.Static.isLogined;

		buttonLeaderboard.interactable = isLogined;
		buttonAchievement.interactable = isLogined;

		if (N5Application.Static)
		{
			N5Application.Static.Load(null);

			// The best-wave label appears only when the saved max wave is above 1; otherwise the
			// whole record panel is hidden.
			if (N5Application.Static.saveData.maxWave > 1)
			{
				textMaxStage.text = "Max Wave : " + N5Application.Static.saveData.maxWave.ToString();
			}
			else
			{
				bestRecord.SetActive(false);
			}
		}

		// Sign-in starts one second after the lobby opens, and the banner is shown right after the
		// request without waiting for its result.
		yield return new WaitForSeconds(1f);
        Signin();

		LsAdHelper.Static.ShowBanner();
	}

	// 업데이트
	void Update()
	{
		if(Input.GetKeyUp(KeyCode.Escape))
		{
		}
	}

	// OnDestroy
	void OnDestroy() 
	{
		if (LsAdHelper.Static)
		{
			LsAdHelper.Static.DestroyBanner();
		}

		LsEventListener.RemoveListener(this);
	}

	//conn - EVENT_DOWNLOAD_CONFIG_DONE
	void EVENT_DOWNLOAD_CONFIG_DONE(N5DataConfig dataConfig, Texture textureBanner)
	{
		// The delivered texture fills the promotion image, and the close registered below is
		// removed again in ON_CLICK_PROMOTION_CLOSE.
		rawIamgePromotion.texture = textureBanner;
		canvasPromotion.SetActive(true);

		N5SceneManager.Static.RegisterClose(ON_CLICK_PROMOTION_CLOSE);
	}

	//
	// google sign-in callback function
	// param
	// - success : is success(true/false)
	//
	public void LoginCallback(bool success)
	{
		if (success)
		{
			buttonLeaderboard.interactable = true;
			buttonAchievement.interactable = true;
		}
	}

	//
	//	버튼
	//

	public void ON_CLICK_PLAY()
	{
        Instantiate(prefabCanvasPlay);
	}

	public void ON_CLICK_GOOGLE()
	{

	}

	public void ON_CLICK_LEADERBOARD()
	{
		if (LsGPGS.Static.isLogined)
		{
			Social.ShowLeaderboardUI();
		}
	}

	public void ON_CLICK_ACHIEVEMENT()
	{
		if (LsGPGS.Static.isLogined)
		{
			Social.ShowAchievementsUI();
		}
	}

	//
	//	Option
	//

	public void ON_CLICK_SHARE_LINK()
	{
		// Builds an Android send intent with plain text and starts it through a chooser on the
		// current Unity activity. It relies on Android Java classes, so it runs only in an Android
		// player.
		AndroidJavaClass jc = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject jo = new AndroidJavaObject ("android.content.Intent");

		//intent to string ( options : .setDate(), .setType(), 등등)
		jo.Call<AndroidJavaObject>("setAction", jc.GetStatic<string>("ACTION_SEND"));
		jo.Call<AndroidJavaObject>("setType", "text/plain");

		jo.Call<AndroidJavaObject>("putExtra", jc.GetStatic<string>("EXTRA_SUBJECT"), string.Empty); //공유 제목  
		jo.Call<AndroidJavaObject>("putExtra", jc.GetStatic<string>("EXTRA_TEXT"), "ArkaNights!\nhttps://play.google.com/store/apps/details?id=com.ftt.dragracer_gl_4kakao&hl=ko"); //공유 내용(스토어 url : market://details?id=[package name])

		AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = jc2.GetStatic<AndroidJavaObject> ("currentActivity");
		AndroidJavaObject createChooser = jo.CallStatic<AndroidJavaObject>("createChooser", jo, "Share Game");
		activity.Call ("startActivity", createChooser);
	}

	public void ON_CLICK_SHARE_IMAGE()
	{
		// The coroutine is started by its string name, so renaming ShareScreenshot without
		// updating this string breaks the button.
		StartCoroutine("ShareScreenshot");
	}

	//
	//	Setting
	//

	public void ON_CLICK_SETTING()
	{
		canvasSetting.SetActive(true);

		bool enable = N5SoundManager.Static.IsEnableMusic();
		textSettingMusic.text = (!enable) ? "Music Off" : "Muisc On";

		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
	}

	public void ON_CLICK_SETTING_LOGOUT()
	{
		if (LsGPGS.Static.isLogined)
		{
			LsGPGS.Static.Logout();
		}
	}

	public void ON_CLICK_SETTING_MUSIC()
	{
		// The state is read back after toggling so the label shows what the sound manager actually
		// holds.
		bool enable = N5SoundManager.Static.IsEnableMusic();
		N5SoundManager.Static.EnableMusic(!enable);

		enable = N5SoundManager.Static.IsEnableMusic();
		textSettingMusic.text = (!enable) ? "Music Off" : "Muisc On";
	}

	public void ON_CLICK_SETTING_LANGUAGE()
	{
		N5SceneManager.Static.RegisterClose(ON_CLICK_LANGUAGE_CLOSE);

		canvasLanguage.SetActive(true);
	}
	
	public void ON_CLICK_SETTING_CLOSE()
	{
		// Unregisters exactly the delegate that ON_CLICK_SETTING registered. The other close
		// methods follow the same pairing.
		N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_CLOSE);

		canvasSetting.SetActive(false);
	}
	
	public void ON_CLICK_LANGUAGE_CLOSE()
	{
		N5SceneManager.Static.UnregisterClose(ON_CLICK_LANGUAGE_CLOSE);
		
		canvasLanguage.SetActive(false);
	}
	
	public void ON_CLICK_LANGUAGE_SELECT(string inParam)
	{
	
	}

	//
	//	Sign-in
	//
	void Signin()
	{
		// call signin
		if (!LsGPGS.Static.isLogined)
		{
			Debug.Log("- request sign in...");
			LsGPGS.Static.Login(LoginCallback);
		}
	}

	//
	//	Advertising
	//

	public void ON_CLICK_PROMOTION_CLOSE()
	{
		N5SceneManager.Static.UnregisterClose(ON_CLICK_PROMOTION_CLOSE);

		canvasPromotion.SetActive(false);
	}

	public void ON_CLICK_PROMOTION_GOTO()
	{
		Debug.Log("ON_CLICK_PROMOTION_GOTO");
	}

	//
	//	SNS
	//

	IEnumerator ShareScreenshot() 
	{
		// Waiting for the end of the frame lets the capture include the fully rendered frame.
		// Without permission it only asks and does not share, so the player has to press the
		// button again after granting it.
		if (SPAndroidShare.CheckPermissions())
		{
			yield return new WaitForEndOfFrame();
			SPAndroidShare.ShareScreenBytes("Check this!", "Look at my score!", true, false);
		}
		else
		{
			SPAndroidShare.AskPermission();
		}

		yield return null;
	}
}
