/*
 * Pauses the game while this popup is shown. Enabling it saves Time.timeScale and sets it to 0,
 * matches the paired on/off toggles to the sound manager's music and effect state, registers
 * ON_CLICK_CLOSE with the scene manager and shows a banner, and disabling undoes each step. Close
 * and continue only deactivate the object and leave the restoring to OnDisable, while exit goes
 * through CallbackAdsFinished so the idle event is broadcast before the popup hides.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class N5UIPopupPause : N5UIPopup
{
	public Toggle toggleBGM_On;						// BGM 켜짐
	public Toggle toggleBGM_Off;					// BGM 꺼짐

	public Toggle toggleFxSound_On;					// FxSound 켜짐
	public Toggle toggleFxSound_Off;				// FxSound Off

	private float timeScaleOld = 1.0f;				// 일시정지 직전의 게임 타임 배율

	void OnEnable()
	{
		base.OnEnable ();

		// 사운드 관련 세팅
		// 타임스케일
		timeScaleOld = Time.timeScale;
		Time.timeScale = 0.0f;

		bool isEnable = N5SoundManager.Static.IsEnableMusic ();
		
		// Each pair gets opposite values, so exactly one toggle of the pair shows as on.
		toggleBGM_On.isOn	= isEnable;
		toggleBGM_Off.isOn	= !isEnable;

		isEnable = N5SoundManager.Static.IsEnableEffect ();
		
		toggleFxSound_On.isOn	= isEnable;
		toggleFxSound_Off.isOn	= !isEnable;
		
		// 플로우
		N5SceneManager.Static.RegisterClose (ON_CLICK_CLOSE);
		//활성화되면 banner 뜨게
		LsAdHelper.Static.ShowBanner ();
	}

	void OnDisable()
	{
		N5SceneManager.Static.UnregisterClose (ON_CLICK_CLOSE);
		base.OnDisable ();
		// 일시정지 취소
		Time.timeScale = timeScaleOld >= 1.0f ? timeScaleOld : 1.0f;
		//비활성화되면 banner 숨기기
		LsAdHelper.Static.HideBanner ();
	}
	
	
	
	public void ON_CHECK_BGM_ON()
	{
		N5SoundManager.Static.EnableMusic( true );
	}
	
	public void ON_CHECK_BGM_OFF()
	{
		N5SoundManager.Static.EnableMusic( false );
	}
	
	public void ON_CHECK_FXSOUND_ON()
	{
		N5SoundManager.Static.EnableEffect( true );
	}
	
	public void ON_CHECK_FXSOUND_OFF()
	{
		N5SoundManager.Static.EnableEffect( false );
	}

	public void ON_CLICK_CLOSE()
	{
		Debug.Log ("lulu--N5UIPopupPause--点击暂停界面close按钮");
		MyAdvertisementManager.OnHideBannerAds ();
		this.gameObject.SetActive(false);
	}

	public void ON_CLICK_CONTINUE()
	{
		Debug.Log ("lulu--N5UIPopupPause--点击暂停界面继续按钮");
		MyAdvertisementManager.OnHideBannerAds ();
		this.gameObject.SetActive( false );
	}

	public void ON_CLICK_EXIT()
	{
		Debug.Log ("lulu--N5UIPopupPause--点击home键");
		MyAdvertisementManager.OnHideBannerAds ();
		MyAdvertisementManager.OnShowBannerAds (false); 

		MyAdvertisementManager.OnShowNativeAds (5);
		CallbackAdsFinished (true);
	}

	IEnumerator CoroutineAdsFinished()
	{
		// A frame yield still advances while Time.timeScale is 0, so the broadcast runs even
		// though the game is paused.
		yield return null;
		LsEventListener.Broadcast ("EVENT_GOTO_IDLE");
		this.gameObject.SetActive(false);
	}

	public void CallbackAdsFinished(bool isComplete)
	{
		// With false nothing happens and the popup stays open.
		if (isComplete == true) {
			StartCoroutine ("CoroutineAdsFinished");
		} 
	}
}
