/*
 * Shows the pre-game dialog, which starts a run from the configured start wave or, after a
 * rewarded ad, from a later stage based on the saved best wave. Start skips the dialog when that
 * stage is not past the interval. Otherwise it registers ON_CLICK_CLOSE and polls ad availability
 * once a second. Each start path sets N5SceneManager.Static.startWave and then calls Play, which
 * unregisters the close callback and destroys the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIDialogPlay : MonoBehaviour {
	// Merchandise
	public Text textPlay;
	public Text textPlayWithAd;
	public Button buttonPlayWithAd;
	public Button buttonPlayImmediately;
	/// <summary>
	/// This flag is static, so once any dialog has started a game, later dialogs show an Admob ad
	/// before an immediate start.
	/// </summary>
	public static bool oncePlayed = false;

	// Use this for initialization
	IEnumerator Start() {
		// When maxWave is below the interval, the stage is 1, so the game starts at once and the
		// dialog is never seen.
		if (CalculateStartStage() <= N5Config.Static.stageIntervalPlayWithAd) {
			ON_CLICK_START_IMMEDIATELY();
			this.gameObject.SetActive(false);
			yield break;
		}

		// Set close callback
		N5SceneManager.Static.RegisterClose(ON_CLICK_CLOSE);

		// Check ad return
		StartCoroutine("CoroutineCheckAd");

		buttonPlayImmediately.interactable = true;
	}

	// Check ad return
	IEnumerator CoroutineCheckAd() {
		buttonPlayWithAd.interactable = false;
		textPlayWithAd.text = N5Data.Static.GetString(10033);

		yield return new WaitForSeconds(0.5f);

		bool isOn = false;
		for (; ; ) {
			if (CalculateStartStage() > N5Config.Static.stageIntervalPlayWithAd) { 
				if(LsAdHelper.Static.IsThereAds ()){
					buttonPlayWithAd.interactable = true;
					// isOn holds the state from the previous poll, so the bounce and stage label
					// run only when the button turns on, not on every poll.
					if (isOn == false && buttonPlayWithAd.interactable == true) {
						buttonPlayWithAd.transform.localScale = Vector3.one * 1.25f;
						TweenScale tween = TweenScale.Begin(buttonPlayWithAd.gameObject, 0.25f, Vector3.one);
						tween.method = UITweener.Method.BounceIn;

						textPlayWithAd.text = string.Format(N5Data.Static.GetString(10011) + ":{0:#}", CalculateStartStage());
					}
				}else{
					buttonPlayWithAd.interactable = false;
					textPlayWithAd.text = N5Data.Static.GetString(10034);
				}
			}
			isOn = buttonPlayWithAd.interactable;
			yield return new WaitForSeconds(1.0f);
		}

	}

	public void CallbackAdmobClosed(bool isClosed)
	{
		// Start game
		N5SceneManager.Static.startWave = N5Config.Static.startWave;
		Play();      
	}

	public void ON_CLICK_START_IMMEDIATELY() {    
		if (oncePlayed == true) {          
			LsAdHelper.Static.ShowAdmob(CallbackAdmobClosed);          
		} else {           
			// Start game           
			N5SceneManager.Static.startWave = N5Config.Static.startWave;           
			Play();       
		}    
	}

	public void ON_CLICK_START_WITH_AD() {
		// Start game
		LsAdHelper.Static.PlayAds(CallbackAdsFinished);
	}

	public void ON_CLICK_CLOSE() {
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CLOSE);

		Destroy(gameObject);
	}

	public void CallbackAdsFinished(bool isComplete)
	{
		if (isComplete == false) {
			return;
		}

		N5SceneManager.Static.startWave = CalculateStartStage();
		Play();
	}

	void Play() {
		// Add log
		LsEventListener.Broadcast("EVENT_START_GAME");

		// Start game
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CLOSE);

		oncePlayed = true;

		Destroy(gameObject);
	}

	public static int CalculateStartStage()
	{
		// Rounds maxWave down to a multiple of the interval, adds one, and caps the result at
		// stageMaxJump. For example, maxWave 27 with interval 10 gives 20 + 1 = 21.
		int stageStart = N5Application.Static.saveData.maxWave / N5Config.Static.stageIntervalPlayWithAd * N5Config.Static.stageIntervalPlayWithAd + 1;
		return (stageStart <= N5Config.Static.stageMaxJump) ? stageStart : N5Config.Static.stageMaxJump;
	}
}
