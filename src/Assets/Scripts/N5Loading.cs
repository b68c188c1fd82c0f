/*
 * Drives the loading screen: it shows the logo for the selected language, runs N5Data's loading
 * coroutine, and fills two progress bars from events. After loading, it waits while the deactivate
 * or update canvas is open before asking N5SceneManager to load the next scene. The update and
 * deactivate events are what open those canvases. Handlers are registered in Awake and all removed
 * together in OnDestroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class N5Loading : MonoBehaviour
{
	public Image imageLoading;

	public Image imageLogo;
	public Image imageLogoKor;
	public Image imageLogoJpn;

	public GameObject canvasUpdate;
	public GameObject canvasDeactive;
	public Text textUpdateTitle;
	public Text textUpdateDesc;

	public Image imageReadProgress;

	// 이벤트
	void Awake() 
	{
		// Each name registered here has a handler method of the same name further down.
		LsEventListener.AddListener("EVENT_LOADING_PROGRESS", this);

		LsEventListener.AddListener("EVENT_UPDATE_APP", this);
		LsEventListener.AddListener("EVENT_DEACTIVE_APP", this);

		LsEventListener.AddListener("EVENT_READ_TABLE", this);
	}

	// 이벤트
	void OnDestroy() 
	{
		LsEventListener.RemoveListener(this);
	}

	// 코르틴
	IEnumerator Start()
	{
		imageLogo.gameObject.SetActive(false);
		imageLogoKor.gameObject.SetActive(false);
		imageReadProgress.fillAmount = 0;

		if (N5Data.Static.languageSelected == SystemLanguage.Korean)
		{
			imageLogoKor.gameObject.SetActive(true);
		}
		else if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
		{
			imageLogoJpn.gameObject.SetActive(true);
		}
		else
		{
			imageLogo.gameObject.SetActive(true);
		}

 		// The waits begin only after loading finishes, so a prompt raised during loading still
 		// holds back the scene change until it is closed. No method here hides the deactivate
 		// canvas, and its button quits the app.
 		yield return StartCoroutine(N5Data.Static.LoadGameData());
 		Debug.LogWarning("StartCoroutine(N5Data.Static.LoadGameData()) - Done");

		while(canvasDeactive.activeSelf)
		{
			yield return null;
		}

		while(canvasUpdate.activeSelf)
		{
			yield return null;
		}
 		
		Debug.LogWarning("StartCoroutine(N5Data.Static.LoadGameData()) - Load");
		N5SceneManager.Static.Load();

		yield return null;
 	}

	//
	//	진행률 - 중복
	//

	void EVENT_LOADING_PROGRESS(float inProgress)
	{
		// Driven by the loading-progress event, separate from the table-read bar below.
		imageLoading.fillAmount = inProgress;
	}

	//
	//	온라인 매니저 콜백
	//

	void EVENT_UPDATE_APP()
	{
		canvasUpdate.SetActive(true);
	}

	void EVENT_DEACTIVE_APP()
	{
		canvasDeactive.SetActive(true);
	}

	void EVENT_READ_TABLE(float percent)
	{
		imageReadProgress.fillAmount = percent;
	}

	//
	//	Update button
	//

	public void ON_CLICK_UPDATE_YES()
	{
		string appId = N5Config.constAppId;
		// Opens the store page for the app id and hides the prompt, which lets Start continue to
		// the scene load.
		Application.OpenURL("market://details?id=" + appId);

		canvasUpdate.SetActive(false);
	}

	public void ON_CLICK_UPDATE_NO()
	{
		canvasUpdate.SetActive(false);
	}

	//
	//	Deactive app button
	//

	public void ON_CLICK_DEACTIVE_APP()
	{
		Application.Quit();
	}
}
