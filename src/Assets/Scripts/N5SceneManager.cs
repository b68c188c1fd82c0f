/*
 * Keeps a full-screen fade image and the load of the "S2_Play" scene in step, and publishes itself
 * through Static. Start sizes the image to the screen, keeps its colour and fades in. Load polls
 * until no fade runs, loads the scene with activation held, reports progress as events, fades out,
 * then lets the scene activate. onFading is the shared flag behind this wait. Update turns ESC
 * into a call to the most recently registered close action, or into a pause or exit request,
 * depending on the game master's state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class N5SceneManager : LsState<N5SceneManager.Scene>
{
	public enum Scene
	{
		S0_LOBBY,
		S1_LOAD,
		S2_PLAY,

		END,
	}

	public Image imageFade;
	public float timeFade = 0.5f;
	public Scene sceneCurrent;

	//	prefence에 저장된 시작지점
	public int startWave = 1;

	//	설정의 다시하기구현
	public bool isRestart = true;
	
	/// <summary>
	/// True while either fade coroutine runs. CoroutineLoadScene waits on it both before starting
	/// the load and before fading out.
	/// </summary>
	bool	onFading;
	/// <summary>
	/// Base colour read from the image in Start. Each fade copies it and changes only the alpha.
	/// </summary>
	Color 	colorFade;

	public static N5SceneManager Static;

	//	ESC key특성 처리시 
	public bool protectESC;

	/// <summary>
	/// Used as a stack. ESC calls only the last entry and leaves it in the list, so the action
	/// itself must unregister.
	/// </summary>
	List<System.Action> listCloseFunction = new List<System.Action>();

	void Awake()
	{
		Static = this;

		startWave = N5Config.Static.startWave;
	}

	IEnumerator Start ()
	{	
		yield return null;

		RectTransform rectTransImageFade = imageFade.gameObject.GetComponent<RectTransform>();
		// Sets the image to the screen's pixel size so the fade covers the whole view.
		rectTransImageFade.sizeDelta = new Vector2(Screen.width, Screen.height);
		this.colorFade = this.imageFade.color;
		yield return null;

		this.Fadein();
	}

	void OnDestroy()
	{
		Static = null;
	}

	public void Load()
	{
		StartCoroutine(CoroutineLoadScene()) ;
	}

	void Update()
	{
		if (protectESC == false && Input.GetKeyUp(KeyCode.Escape))
		{
			//	2.49 ESC 누르면 일시정지메뉴 & 종료팁 띄우던거 변경

			//	게임 매니지가 없는 경우 동작X
            if (N5GameMaster.Static == false)
            {
                return; 
            }

			// In ON_GAME, IDLE and READY, a registered close action takes priority over the
			// default ESC response. READY has no default response.
			if (N5GameMaster.Static.GetState() == N5GameMaster.State.ON_GAME)
			{
                //  튜토리얼 도중 esc를 받으면 안됌
                if (listCloseFunction.Count > 0)
                {
                    listCloseFunction[listCloseFunction.Count - 1]();
                    return;
                }

				//	일시정지 팝업 띄우기
                //  EventButton_PauseClick을 호출해도 됨.
				if (N5GameMaster.Static)
                {
                    N5GameMaster.Static.pauseRoot.SetActive(true);
				}
			}
			else if (N5GameMaster.Static.GetState() == N5GameMaster.State.IDLE)
			{
                if (listCloseFunction.Count > 0)
                {
                    listCloseFunction[listCloseFunction.Count - 1]();
                    return;
                }

				//못나가게 변경
                LsEventListener.Broadcast("EVENT_UI_EXIT");
			}
			else if (N5GameMaster.Static.GetState() == N5GameMaster.State.READY)
			{
                if (listCloseFunction.Count > 0)
                {
                    listCloseFunction[listCloseFunction.Count - 1]();
                    return;
                }
			}
		}
	}


	public void RegisterClose(System.Action inAction)
	{
		if (!listCloseFunction.Contains(inAction))
		{
			// A duplicate is ignored, so an action keeps the position of its first registration.
			listCloseFunction.Add(inAction);
		}
	}

	public void UnregisterClose(System.Action inAction)
	{
		if (listCloseFunction.Contains(inAction))
		{
			listCloseFunction.Remove(inAction);
		}
	}

	public void UnregisterCloseAll()
	{
		listCloseFunction.Clear();
	}

	IEnumerator CoroutineLoadScene()
	{
		Debug.LogWarning(1);
		// Runs the load only once, on the first frame with no fade running. The yield at the
		// bottom waits one frame between checks.
		while (true)
		{
			if (onFading == false)
			{
				Debug.LogWarning(2);
				AsyncOperation async = SceneManager.LoadSceneAsync("S2_Play");

				//2.14 fadeout 처리로 변경
				async.allowSceneActivation = false;
				// With allowSceneActivation off, Unity stops progress at 0.9, so the loop below
				// waits for 0.89 rather than 1.
				LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", async.progress);

				while (async.progress < 0.89f)
				{
					Debug.LogWarning(3);
					yield return null;
				}

				//	2초 Delay강제입력
				float randValue = Random.Range(2.0f, 2.01f);
				float lastTime = Time.realtimeSinceStartup;
				float deltaTime = 0;

				while (deltaTime <= randValue)
				{
                    deltaTime = Time.realtimeSinceStartup - lastTime;

					LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", deltaTime / randValue);

					yield return null;
				}

				// 완료. 완료시 표시
				Debug.LogWarning(4);
				LsEventListener.Broadcast("EVENT_LOADING_PROGRESS", 1f);		//항상 1로 표시
				                                                                                        
	            while (onFading)
	            {
					Debug.LogWarning(5);
	                yield return null;
	            }

				Debug.LogWarning(5);
				// Activation is released only after the screen is fully covered, so the scene
				// switch is hidden.
				yield return StartCoroutine(CoroutineFadeout());
				async.allowSceneActivation = true;

				yield break;
			}

			yield return null;
        }
	}

	public void Fadein()
	{
		StartCoroutine(CoroutineFadein()) ;
	}

    public void Fadeout()
    {
        StartCoroutine(CoroutineFadeout()) ;
    }

    /// <summary>
    /// Starts at alpha 1 and subtracts elapsed real time divided by timeFade each frame. With
    /// timeFade 0.5 at 60 fps, each frame removes about 0.033, so the fade takes about 30 frames.
    /// onFading is cleared only after N5Data's read finishes, so a pending load also waits for the
    /// data.
    /// </summary>
    IEnumerator CoroutineFadein()
    {   
        onFading = true;
        imageFade.enabled = true;
		Color colorFade = this.colorFade;
        colorFade.a = 1f;
        imageFade.color = colorFade;

        // Uses real time, so the fade runs even when Time.timeScale is 0.
        float lastTime = Time.realtimeSinceStartup;
        float deltaTime = 0;

        while (true)
        {
            deltaTime = Time.realtimeSinceStartup - lastTime;
            colorFade.a -= (deltaTime / timeFade);
            imageFade.color = colorFade;

             if (colorFade.a < 0.01f)
             {
                 break;
             }

            lastTime = Time.realtimeSinceStartup;
            yield return null;
        }

        imageFade.enabled = false;
        yield return StartCoroutine(N5Data.Static.CoroutineReadData(false));

        onFading = false;
        yield break;
    }

    /// <summary>
    /// The reverse of CoroutineFadein: alpha rises from 0 and stops above 0.99. The image stays
    /// enabled so the screen remains covered, then a 0.1 s pause follows before the fade is
    /// reported done.
    /// </summary>
    IEnumerator CoroutineFadeout()
    {   
		onFading = true;
        imageFade.enabled = true;
		Color colorFade = this.colorFade;
        colorFade.a = 0f;
        imageFade.color = colorFade;

        float lastTime = Time.realtimeSinceStartup;
        float deltaTime = 0;

        while (true)
        {
            deltaTime = Time.realtimeSinceStartup - lastTime;
            colorFade.a += (deltaTime / timeFade);
            imageFade.color = colorFade;

            if (colorFade.a > .99f)
            {
                break;
            }

            lastTime = Time.realtimeSinceStartup;

            yield return null;
        }

        yield return new WaitForSeconds(0.10f);

        colorFade.a = 1f;
        onFading = false;
        yield break;
    }

	// a fade is running
	public bool isBusy
	{
		get { return onFading; }
	}

	// marks the wave game as the current scene (it is already loaded)
	public void GoScenePatchWaveGame()
	{
		sceneCurrent = Scene.S2_PLAY;
	}
}
