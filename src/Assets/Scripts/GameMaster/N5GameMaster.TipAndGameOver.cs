/*
 * Runs several timed sequences for N5GameMaster as Unity coroutines. A scripted aiming tutorial
 * feeds made-up touch positions into playerScript.StartAim and Drag. The in-game loop polls touch
 * input while the state is ON_GAME, and the game-over sequence saves progress and hands off to a
 * result handler before moving to GOTO_IDLE. CoroutineGameStart starts two button coroutines by
 * string name that CoroutineGameOver later stops by the same names, so those strings must stay in
 * step. Gold pop-ups wait in listAddGold and are shown here one at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.SocialPlatforms;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	IEnumerator PanOutCameraForTip()
	{
		// Starts aiming from the exact screen centre, then waits one frame.
		Vector3 touchPos = new Vector3(Screen.width / 2f, Screen.height / 2f,
		                               0f);
		playerScript.StartAim(touchPos);
		yield return null;
	}
	
	IEnumerator CoroutineTip()
	{
		// The fake touch starts at 65% of width and 35% of height, e.g. (702, 672) on a 1080x1920
		// screen, and stays still for just over 2 seconds.
		Vector3 startPos = new Vector3(Screen.width * 0.65f,
		                               Screen.height * 0.35f, 0f);
		Vector3 currentTouchpos = startPos;
		playerScript.StartAim(startPos);

		tipObject.SetActive(true);
		RectTransform tipRect = tipObject.GetComponent<RectTransform>();
		tipRect.position = currentTouchpos;
		
		imagetipFinger.gameObject.SetActive(true);
		imagetipTouch.gameObject.SetActive(true);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(false);
		
		TweenScale tweenFinger = TweenScale.Begin(imagetipFinger.gameObject, 1f, Vector3.one);
		tweenFinger.from = (Vector3.one * 2.5f);
		tweenFinger.method = UITweener.Method.EaseOut;
		
		float ftime = 0f;
		float dragDist = 250f;
		while(ftime <= 2f) {
			ftime += Time.deltaTime;
			yield return null;
		}
		
		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(true);

		Vector3 firstDragDir = Vector3.zero;
		float totalDragDistance = 0;
		while(true) {
			// Moves the finger straight up at 250 pixels per second until it passes a quarter of
			// screen height, e.g. 480 px on a 1920-high screen, about 1.9 seconds.
			dragDist = Time.deltaTime * 250f;
			totalDragDistance += dragDist;
			currentTouchpos += Vector3.up * dragDist;
			
			playerScript.Drag(currentTouchpos);
			tipRect.position = currentTouchpos;
			if(totalDragDistance > Screen.height * 0.25f) {
				break;
			}
			yield return null;
		}
		// Because the drag went straight up, this comes out as Vector3.up, the base for the sweeps
		// below.
		firstDragDir = (currentTouchpos - startPos).normalized;

		float turnValue = 0f;
		Vector3 tempDir = Vector3.zero;
		// Swings the finger along an arc around startPos with radius totalDragDistance, turning 50
		// degrees per second about z until past 20 degrees (about 0.4 s).
		while(true) {
			turnValue += Time.deltaTime * 50f;
			
			tempDir = Quaternion.Euler(0f, 0f, turnValue) * firstDragDir;
			Vector3 turnPos = startPos + tempDir.normalized * totalDragDistance;
			
			playerScript.Drag(turnPos);
			tipRect.position = turnPos;
			if(turnValue > 20f) {
				break;
			}
			yield return null;
		}
		
		// Sweeps back the other way until past -20 degrees, about 0.8 s from +20.
		while(true) {
			turnValue -= Time.deltaTime * 50f;
			
			tempDir = Quaternion.Euler(0f, 0f, turnValue) * firstDragDir;
			Vector3 turnPos = startPos + tempDir.normalized * totalDragDistance;
			
			playerScript.Drag(turnPos);
			tipRect.position = turnPos;
			if(turnValue < -20f) {
				break;
			}
			yield return null;
		}

		// Uses the first non-null GetMonster(i, 1) for i from 0 to 5; if all are null, the
		// aim-at-target phase is skipped.
		N5UnitBlock target = null;
		for(int i=0; i<6; i++) {
			target = enemyForce.GetMonster(i, 1);
			if(target != null) {
				break;
			}
		}
		
		if(target != null) {
			Vector3 targetPos = target.transform.position;
			Vector3 targetScreenPos = Camera.main.WorldToScreenPoint(targetPos);
			Vector3 playerPos = playerScript.transform.position;
			Vector3 playerScreenPos = Camera.main.WorldToScreenPoint(playerPos);
			// Aim direction is measured in screen space from the player to the target, so it
			// matches the screen-space drag positions.
			Vector3 aimTarget = (targetScreenPos - playerScreenPos).normalized;
			
			while(true) {
				turnValue -= Time.deltaTime * 45f;
				
				// The step size scales with Time.deltaTime, so the turn speed does not depend on
				// frame rate; the loop ends only once tempDir reaches aimTarget within
				// Mathf.Epsilon.
				tempDir = Vector3.RotateTowards(tempDir, aimTarget, 0.017453292f * Time.deltaTime * 35f, 0.017453292f * Time.deltaTime * 35f);
				Vector3 turnPos = startPos + tempDir.normalized * totalDragDistance;
				
				playerScript.Drag(turnPos);
				tipRect.position = turnPos;
				
				if(Vector3.Magnitude(aimTarget - tempDir) < Mathf.Epsilon) {
					break;
				}
				yield return null;
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		imagetipTouch.gameObject.SetActive(false);
		imagetipDrag.gameObject.SetActive(false);
		imagetipFire.gameObject.SetActive(true);
		// SetDontRetreat stays on only around CancelAim and DoneTip and is turned off again at the
		// end.
		playerScript.SetDontRetreat(true);
		playerScript.CancelAim();
		
		N5Application.Static.DoneTip();
		tipObject.SetActive(false);
		
		imagetipFire.gameObject.SetActive(false);
		playerScript.SetDontRetreat(false);
	}
	
	IEnumerator CoroutineWatchAdNoAdt()
	{
		// Both ad buttons stay off until the first check one second later.
		buttonWatchAd.interactable = false;
		buttonSkill3.interactable = false;
		
		textWatchAdReward.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
		textWatchAdRewardInGame.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
		
		// Checks once per second with no exit, so it runs until stopped from outside or the object
		// is disabled.
		while(true) {
			yield return new WaitForSeconds(1f);
			bool bIsThereAdt = LsAdHelper.Static.IsThereAds();
			buttonWatchAd.interactable = bIsThereAdt;
			buttonSkill3.interactable = bIsThereAdt;
		}
	}
	
	IEnumerator CoroutineGameStart()
	{
		buttonPause.gameObject.SetActive(true);
		
		enemyForce.StartGame();
		gameStarted = true;
		StartCoroutine("CoroutineCheckSkillButton");
		StartCoroutine("CoroutineKnaightManageButton");
		
		EVENT_PLAYER_STATE(N5UnitPlayer.State.IDLE);
		// Touch input is skipped in testFxMode; the loop ends as soon as the state leaves ON_GAME.
		while(m_State == State.ON_GAME) {
			if(testFxMode == false) {
				UpdateTouch();
			}
			
			yield return null;
		}
		
		
		NextState();
		
		// Whether forceBreakAlert is set depends on the warning image still being visible when
		// play ends.
		if(imageWarningMobApproach.gameObject.activeSelf == true) {
			forceBreakAlert = true;
		}
		
		buttonPause.gameObject.SetActive(false);
	}

	IEnumerator CoroutineGameOver()
	{
		Debug.Log("sasa--N5GameMaster--END_STATE游戏失败==" + N5GameMaster.gameMode);
		
		MyAdvertisementManager.OnShowNativeAds(5);
		
		// Only NORMAL mode records the wave reached.
		if(N5GameMaster.gameMode == GameMode.NORMAL) {
			N5Inven.Static.waveRecent = currentWave;
		}
		
		N5Application.Static.SaveGameRecent();
		
		// The names must match the strings used in StartCoroutine, or these calls stop nothing.
		StopCoroutine("CoroutineCheckAlert");
		StopCoroutine("CoroutineCheckSkillButton");
		StopCoroutine("CoroutineKnaightManageButton");
		
		// The orbit camera stays off while the shake tween drives the main camera and is turned
		// back on after that tween is removed.
		orbitCamera.enabled = false;
		
		objectSmokeRoot.SetActive(true);
		tipShoot.SetActive(false);
		imageGameOver.gameObject.SetActive(true);

		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", new object[]{SOUND_BGM.BGM_1});
		
		// Scales the game-over image up from 10% of its size to its current size over 0.5 s.
		Hashtable hash = LsUtiliTween.AddHash_scale(null, imageGameOver.transform.localScale * 0.1f);
		hash = LsUtiliTween.AddHash_time(hash, 0.5f);
		hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutElastic);
		iTween.ScaleFrom(imageGameOver.gameObject, hash);

		foreach(ParticleEmitter emitter in objectSmokeRoot.GetComponentsInChildren<ParticleEmitter>()) {
			emitter.ClearParticles();
			emitter.Emit();
		}
		
		LsEventListener.Broadcast("EVENT_UI_PRINCESS_ENDING");

        // The shake is set for 100 s but is cut off by RemoveTweenRecursive after the 3.5 s wait.
        iTween.ShakeRotation(Camera.main.gameObject, Vector3.one * 0.05f, 100f);
        
		yield return new WaitForSeconds(3.5f);
		LsEventListener.Broadcast("EVENT_UI_ENDING_EVENT_ENDED");
        
		LsUtiliTween.RemoveTweenRecursive(Camera.main.gameObject);
		
        orbitCamera.enabled = true;
		// Every mode except CHALLENGE goes to ProcessGameResult.
		if(N5GameMaster.gameMode != GameMode.CHALLENGE) {
			ProcessGameResult();
		} else {
			ProcessGameResultChallenge();
		}
		
		imageGameOver.gameObject.SetActive(false);
		
		LsEventListener.Broadcast("EVENT_UI_PRINCESS_ANIMATION", new object[]{"idle"});
		
		SetNextState(State.GOTO_IDLE);
		NextState();
	}
	
	IEnumerator CoroutineAddGemDigitEffect(int inAmount)
	{
		// Uses real time, so the 0.25 s delay still passes when Time.timeScale is zero.
		float fWaitStart = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - fWaitStart < 0.25f) {
			yield return null;
		}
		
		// Only panels that are active get the pulse and the "+amount" pop-up.
		if(startRoot.activeSelf == true) {
			PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGem, 1.5f);
		}
		
		if(gameRoot.activeSelf == true) {
			PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.5f);
		}
		
		if(storeGemRoot.activeSelf == true) {
			PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGem, 1.5f);
		}
		
		if(storeGoldRoot.activeSelf == true) {
			PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGem, 1.5f);
		}
		
		if(storeGemRoot.activeSelf == true) {
			AddDigitEffectNormal(textStoreGemHaveGem.transform, inAmount, "+");
		}
		
		if(storeGoldRoot.activeSelf == true) {
			AddDigitEffectNormal(textStoreGoldHaveGem.transform, inAmount, "+");
		}
		
		if(startRoot.activeSelf == true) {
			AddDigitEffectNormal(textHaveGem.transform, inAmount, "+");
		}
		
		if(gameRoot.activeSelf == true) {
			AddDigitEffectNormal(textHaveGemInGame.transform, inAmount, "+");
		}
		
		// The store gem labels are refreshed even when their panels are hidden.
		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
		
		EVENT_REFRESH_UI();
	}
	
	IEnumerator CoroutineAddGoldDigitEffect(int inAmount)
	{
		float fWaitStart = Time.realtimeSinceStartup;
		while(Time.realtimeSinceStartup - fWaitStart < 0.25f) {
			yield return null;
		}
		
		if(storeGemRoot.activeSelf == true) {
			PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGold, 1.35f);
		}
		
		if(storeGoldRoot.activeSelf == true) {
			PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGold, 1.35f);
		}
		
		if(storeGemRoot.activeSelf == true) {
			AddDigitEffectNormal(textStoreGemHaveGold.transform, inAmount, "+");
		}
		
		if(storeGoldRoot.activeSelf == true) {
			AddDigitEffectNormal(textStoreGoldHaveGold.transform, inAmount, "+");
		}
		
		// Gem labels are refreshed here too, next to the gold ones.
		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
		
		SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
		SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
		
		EVENT_REFRESH_UI();
	}
	
	//===========골드 획득 이팩트==============
	IEnumerator CoroutineAddGoldMonsterKill()
	{
		// Shows at most one queued gold gain each time more than 0.5 s has built up, so a burst of
		// kills plays out in sequence.
		float goldStopwatch = 0f;
		
		while(true) {
			if(goldStopwatch > 0.5f && listAddGold.Count > 0) {
				goldStopwatch = 0f;
				N5UIDigitEffect.AddGoldData temp = listAddGold[0];
				listAddGold.Remove(temp);
				
				GameObject obj = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW");
				obj.SetActive(true);
				// Passing false keeps the pooled object's local layout relative to textGold.
				obj.transform.SetParent(textGold.transform, false);
				
				N5UIDigitEffect ds = obj.GetComponent<N5UIDigitEffect>();
				SetDigitWithScaling(temp.goldAmount, ds.textDigit);
				// The plus sign is added after SetDigitWithScaling has formatted the number.
				ds.textDigit.text = ds.textDigit.text.Insert(0, "+");
				ds.StartEffect(temp.isBig);
			}
			
			goldStopwatch += Time.deltaTime;
			yield return null;
		}
	}
	//========================================
}
