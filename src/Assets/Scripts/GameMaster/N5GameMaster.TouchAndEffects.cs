/*
 * Part of the game master that reacts to game events (experience gain and level-up, store
 * purchases, backups, knight upgrades, exit), turns single-finger touches into aiming, attacking
 * and retreat swipes, and runs the timed state coroutines for the preparation, tip, play and end
 * phases. Handlers change shared inventory values on N5Inven.Static, sometimes save through
 * N5Application, and start coroutines by name that animate UI text, gauges and alerts with NGUI
 * tweens and iTween. UpdateTouch keeps its press, aim and position fields from one frame to the
 * next and times the aim lock with Time.deltaTime, so it expects one call per frame. The PREFARE,
 * TIP, ON_GAME and END coroutines each end by choosing the next state and advancing the machine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.Advertisements;


public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	// --- Event Function start
	void EVENT_ADD_EXP( int inAddExp, Vector3 inFromPosition )
	{
		// The level and experience are read before any change, so every threshold below belongs to
		// the level the princess had on entry.
		int currentLevel = N5Inven.Static.princessLevel; // 현재 레벨
		long currentExp = N5Inven.Static.princessExp;

		long expFromLevelTable_current = N5Data.Static.GetExpFromLevelTable( currentLevel ); // 현재 레벨의 누적 경험치
		long expFromLevelTable_next = N5Data.Static.GetExpFromLevelTable( currentLevel + 1 ); // 다음 레벨의 누적 경험치
		long expFromLevelTable_prev = 0;

		if(currentLevel > 1)
			expFromLevelTable_prev = N5Data.Static.GetExpFromLevelTable( currentLevel - 1 );
		
		// Below the current level's cumulative threshold there is no level-up, and FlytoAddExp is
		// asked to show the gain from inFromPosition; this branch does not write princessExp here.
		if(currentExp + inAddExp < expFromLevelTable_current )
		{
			FlytoAddExp(inFromPosition, inAddExp);
		}
		else
		{
			// A negative next-level table value is treated as the top level: experience is pinned
			// to the current threshold and the gauge is drawn full instead of levelling up.
			if(expFromLevelTable_next < 0)
			{
				N5Inven.Static.princessExp = expFromLevelTable_current;
				imageGaugeExp.fillAmount = 1;
				EVENT_REFRESH_UI();
			}
			else
			{
				// In this branch the level rises by exactly one, even if the gain is large enough
				// to pass several thresholds.
				N5Inven.Static.princessLevel++;
				N5Inven.Static.princessExp += inAddExp;
				// 사용자 레벨업 카운트
				Analytics.CustomEvent ("user_level_up", new Dictionary<string, object> { { "levelup", N5Inven.Static.princessLevel } });
				// The achievement report is skipped when no LsGPGS instance exists, but the
				// analytics event above is always sent.
				if(LsGPGS.Static)
					LsGPGS.Static.ReportAchievementLevel(N5Inven.Static.princessLevel);
				// 미리 UI를 갱신해둔다.

				imageGaugeExp.fillAmount = (float)(N5Inven.Static.princessExp - expFromLevelTable_current) / (expFromLevelTable_next - expFromLevelTable_current);

				// Started by name, so StopCoroutine with the same string can cancel it.
				StartCoroutine("CoroutineLevelupEffect");
			}
		}
	}
	
	void EVENT_APPLY_FOOTHOLD_TEXTURE(Material materialFoothold)
	{
		// The Unity object bool check skips a missing or destroyed material; currentTileSet must
		// be a valid index into arrayLevelFoothold.
		if(materialFoothold)
			materialFoothold.SetTexture( "_MainTex", arrayLevelFoothold [currentTileSet] );
	}
	
	void EVENT_DISPLAY_RECALL_TIP( bool inEnable )
	{
		// SetActive is called only when the tip's state actually changes, so repeated calls with
		// the same flag have no effect.
		if(inEnable)
		{
			if(!tipRecall.activeSelf)
			{
				tipRecall.SetActive(true);
			}
		}
		else
		{
			if(tipRecall.activeSelf)
			{
				tipRecall.SetActive(false);
			}
		}
	}
	
	void EVENT_STORE_INITIALIZED()
	{
		buttonShopGem.interactable = true;
	}
	
	void EVENT_STORE_BUY_GEM( int slotIndex )
	{
		// The gem count is read from the store table by slot before it is added to the inventory,
		// and the same value feeds the effect.
		int giveGem =  LsIApManager.Static.GetGiveGemFromGemStoreTotal(slotIndex);
		
		StartCoroutine("CoruotineEffectAddGem", giveGem);
		
		N5Inven.Static.haveGem += giveGem;
		// The gain is saved at once, before the effect coroutine has finished showing it.
		N5Application.Static.Save();
		
		// Skill buttons 1 and 2 are turned off and needUpdateSkillButton is raised, leaving their
		// re-enabling to code that reads that flag.
		buttonSkill1.interactable = false;
		buttonSkill2.interactable = false;
		needUpdateSkillButton = true;
	}
	
	void EVENT_STORE_BUY_GEM_FAIL()
	{
		// Both coroutines are handled by string name; StopCoroutine(string) only stops coroutines
		// that were started with that same string.
		StartCoroutine("CoroutineDelayedStoreGemActivate");
		StopCoroutine("CoroutineDeactiveStoreGemFrontLayer");
	}
	
	void EVENT_UPGRADE_KNIGHT( int knightId )
	{
		// Stopping by name first means a second upgrade event restarts CoroutineUpgradeDone rather
		// than running two copies side by side.
		StopCoroutine("CoroutineUpgradeDone");
		StartCoroutine("CoroutineUpgradeDone", knightId);
	}
	
	void EVENT_UPGRADE_KNIGHT_CLOSE( int knightID )
	{
		// The confirm click runs before the manage click, and the knight id is stored in
		// kinghtGetRecentID before the slot coroutine receives it.
		ON_CLICK_KNIGHT_CONFIRM();
		ON_CLICK_KNIGHT_MANAGE();
		
		kinghtGetRecentID = knightID;
		StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
	}
	
	void EVENT_OPEN_STORE_GEM()
	{
		ON_CLICK_STORE_GEM();
	}
	
	void EVENT_OPEN_STORE_GOLD()
	{
		ON_CLICK_STORE_GOLD();
	}
	


	IEnumerator CoroutineDelayedStoreGemActivate()
	{
		// Waits a quarter second and then ends.
		yield return new WaitForSeconds(0.25f);
	}
	void EVENT_STORE_BUY_GOLD( int slotIndex )
	{
		// 실행 코드 시작
		N5Inven.Static.haveGold += LsIApManager.Static.GetGiveGoldFromGoldStore(slotIndex);
		// Gold is added and the gem price subtracted from the same slot's table entries, then
		// saved; nothing here compares the price with the gems on hand.
		N5Inven.Static.haveGem -= LsIApManager.Static.GetUseGemFromGoldStore(slotIndex);
		N5Application.Static.Save();
		
		// The gold amount is read from the table a second time only to drive the digit effect.
		int giveGold = LsIApManager.Static.GetGiveGoldFromGoldStore(slotIndex);
		StartCoroutine("CoroutineAddGoldDigitEffect", giveGold);
		
		// 실행 코드 종료
		
		buttonSkill3.interactable = false;
		// Only skill button 3 is disabled here, and needUpdateSkillButton is raised as with a gem
		// purchase.
		needUpdateSkillButton = true;
	}
	
	void EVENT_UI_EXIT()
	{
		// Calls the static "exit" method of a Java class on Android, passing Unity's current
		// activity; AndroidJavaClass is meant for the Android player.
		var jc = new AndroidJavaClass("org.roid.sharp.ILBridge");
		var jo = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		var context = jo.GetStatic<AndroidJavaObject> ("currentActivity");
		jc.CallStatic ("exit", context);
		// Toggles the exit popup: shown if neither exit root is active, hidden otherwise.
		EnableExitPopup(!IsEnableExitPopup());
	}
	
	void EVENT_BACKUP_SAVE( bool isSuccess )
	{
		backupMessageRoot.SetActive(true);
		// The backup close handler is registered with the scene manager each time the message is
		// shown.
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
		if(isSuccess)
		{
			// Text is fetched by numeric string id; save success and load success use different
			// ids, and both failures use the same one.
			textBackupMessage.text = N5Data.Static.GetString(10106);
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString(10108);
		}
	}
	
	void EVENT_BACKUP_LOAD( bool isSuccess )
	{
		backupMessageRoot.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
		if(isSuccess)
		{
			textBackupMessage.text = N5Data.Static.GetString(10107);
			// After a successful load the cannon is placed again, so its position matches the
			// loaded data.
			playerScript.PlaceCannon();
			
		}
		else
		{
			textBackupMessage.text = N5Data.Static.GetString(10108);
		}
		
		
	}

	void EVENT_PLACE_CANNON( Transform transformCannon, int inSlot )
	{
		// Copies world position and rotation from the anchor for the slot; inSlot must be a valid
		// index into arrayTransformCannon.
		transformCannon.position = arrayTransformCannon[inSlot].position;
		transformCannon.rotation = arrayTransformCannon[inSlot].rotation;
	}

	void EVENT_UI_KNIGHT_MANAGE_POWER( int inSlot )
	{
		RefreshKnightManagePowerSection();
		RefreshCannonDamage();
		
		// The pop effect on the slot's label is skipped if the button has no Text child, but the
		// power text always pops.
		Text t = arrayButtonCannonSlot[inSlot].GetComponentInChildren<Text>();
		
		if(t)
			PlayEffectTextScaleByNGUITween(Vector3.one, t, 1.35f, 0.0f);
		
		PlayEffectTextScaleByNGUITween(Vector3.one, textKnightPower, 1.35f, 0.0f);
	}

	// --- Event Function End
	
	
	public void StartGame()
	{
		// Stops every coroutine running on this component, including UI effects and polling loops,
		// before the state machine is sent to PREFARE.
		StopAllCoroutines();
		SetNextState(State.PREFARE);
		NextState();
	}

	void UpdateTouch()
	{
		// onReleased is local and false each frame, while onPressed, aimStarted and the positions
		// are fields that keep their values from frame to frame.
		bool onReleased = false;
		
		// Any key or touch hides both cannon guides, and this runs before the early returns, so it
		// happens even while a popup is open.
		if(Input.anyKey)
		{
			if(rootGuideCannonPurchase.activeSelf)
			{
				rootGuideCannonPurchase.SetActive(false);
			}
			
			if(rootGuideCannonUpgrade.activeSelf)
			{
				rootGuideCannonUpgrade.SetActive(false);
			}
		}
		
		// Touch handling stops while a popup or spell is active or the state is not ON_GAME; the
		// touch fields then keep whatever values they last had.
		if(N5UIPopup.IsThereAny())
			return;
		
		if(spellManager.OnSpell())
			return;
		if(m_State != State.ON_GAME)
			return;
		
		// Only a single finger is read; with two or more touches this frame's phases are ignored.
		if(Input.touchCount == 1)
		{
			Touch touch = Input.touches[0];
			if(touch.phase == TouchPhase.Began)
			{
				onPressed = true;
				onClicked = true; // 주의 : onClicked는 onPressed를 대체할 수 있다!
				// A new press sets both the click origin and the current position to the same
				// point, which zeroes clickDelta until the finger moves.
				movePosition = clickPosition = touch.position;
			}
				
			if(touch.phase == TouchPhase.Moved)
			{
				onPressed = true;
				movePosition = touch.position;
				// positionDelata is recomputed only on Moved frames, so frames where the finger
				// does not move reuse the last delta.
				positionDelata = movePosition - movePositionPrev;
			}
				
			if(touch.phase == TouchPhase.Ended)
			{
				onPressed = false;
				onReleased = true;
				// On release only releasePosition is updated; movePosition keeps the last moved
				// position, and clickDelta below uses that.
				releasePosition = touch.position;
			}
		}
			

		// Retreat Test.
		
		
		Vector3 clickDelta = clickPosition - movePosition;
		
	
		// A retreat is a downward swipe on release (touch y grows upward). Example: press at
		// (300,500), last move at (310,400) gives clickDelta (-10,100); 100 beats 10 and exceeds
		// 85.33, so it fires if the player is waiting or attacking and the press landed on ground.
		if(
			(playerScript.GetState() == N5UnitPlayer.State.WAIT || playerScript.GetState() == N5UnitPlayer.State.ATTACK)
			&&
			onReleased == true
			&&
			Mathf.Abs(clickDelta.y) > Mathf.Abs(clickDelta.x)
			&&
			clickDelta.y > 85.333336f
			&&
			playerScript.IsHitGround(clickPosition)
		  )
		{
			// 후퇴 이벤트 발동
			LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
		}
		
		// Aiming starts once per press, only when both sides allow aim control, no boss alert is
		// shown and the current point hits ground; a false StartAim leaves aimStarted false so a
		// later frame can try again.
		if(enemyForce.CanControlAim() && playerScript.CanControlAim() && onPressed && aimStarted == false)
		{
			if(bossAlertRoot.activeSelf == false)
			{
				if(playerScript.IsHitGround(movePosition))
				{
					if(playerScript.StartAim(movePosition))
					{
						aimStarted = true;
					}
					else
					{
						aimStarted = false;
					}
				}
			}
		}

		// While aiming, a finger that moves less than sqrt(2) pixels per moved frame builds
		// lockAccum; after more than one second the aim is locked, and any larger move resets it
		// to zero.
		if(onPressed && aimStarted)
		{
			// 화면 터치 이동량 측정
			if(positionDelata.sqrMagnitude < 2f)
				lockAccum += Time.deltaTime;
			else
				lockAccum = 0f;
			// 위치 고정 판단.
			if(lockAccum > 1f)
			{
				playerScript.LockAim(true);
			}
			else
			{
				playerScript.LockAim(false);
				// Dragging off the ground cancels the aim instead of moving it.
				if(playerScript.IsHitGround(movePosition))
				{
					playerScript.Drag(movePosition);
				}
				else
				{
					playerScript.CancelAim();
				}
			}
		}

		// Release attacks only if the release point hits ground, but aimStarted is cleared either
		// way so the next press can start a new aim.
		if(onReleased)
		{
			if(playerScript.IsHitGround(releasePosition))
				playerScript.Attack();
			aimStarted = false;
		}
		// Saved last so the next Moved frame measures its delta against this frame's position.
		movePositionPrev = movePosition;
	}


	#region state

	/// <summary>
	/// Prepares the enemies for currentWave and the background, waits half a second, then moves to
	/// GOTO_IDLE through LsStateMachine.
	/// </summary>
	IEnumerator PREFARE_STATE_BUBBLE()
	{
		N5SceneManager.Static.GoScenePatchWaveGame();
		stateAccumtimer = 0.0f;
		enemyForce.PrepareEnemy(currentWave);
		backgourndManager.Prepare();
		yield return new WaitForSeconds(0.5f);
		SetNextState(State.GOTO_IDLE);
		LsStateMachine.NextState();
	}

	IEnumerator IDLE_STATE_BUBBLE()
	{
		// These states only reset stateAccumtimer and finish at once; nothing here moves them on
		// to another state.
		stateAccumtimer = 0.0f;
		yield break;
	}

	IEnumerator GOTO_IDLE_STATE_BUBBLE()
	{
		stateAccumtimer = 0.0f;
		yield break;
	}

	IEnumerator GOTO_READY_STATE_BUBBLE()
	{
		stateAccumtimer = 0.0f;
		yield break;
	}

	IEnumerator READY_STATE_BUBBLE()
	{
		stateAccumtimer = 0.0f;
		yield break;
	}

	IEnumerator BREAK_STATE_BUBBLE()
	{
		stateAccumtimer = 0.0f;
		yield break;
	}

	IEnumerator BREAK_ONESHOT_STATE_BUBBLE()
	{
		stateAccumtimer = 0.0f;
		yield break;
	}

	IEnumerator TIP_STATE()
	{
		// 초기화
		bool onProcessing = true;
		// The tip runs for up to five seconds of time scaled by mobSpeedFactor, or until a single
		// touch ends.
		float processAccumTimer = 0.0f;
		float processDurtion = 5.0f;
		
		// The returned handle lets the tip animation be stopped as soon as the loop ends, whether
		// by timeout or by touch.
		Coroutine coroutineTipShoot = StartCoroutine("CoroutineTipShoot");
		
		SetGameSpeed(1.0f);
		// while 시작 전
		while(processAccumTimer < processDurtion)
		{
			processAccumTimer += Time.deltaTime * mobSpeedFactor;
			
			// Breaking on a touch skips the rest of the wait but still runs the cleanup and the
			// switch to ON_GAME.
			if(CheckAnyTouch())
				break;
				
			yield return null;
		}
		StopCoroutine(coroutineTipShoot);
		

		// Tweens under tipTapRoot are removed before SetGameSpeed(-1.0f) and the change to
		// ON_GAME.
		LsUtiliTween.RemoveTweenRecursive(tipTapRoot);
		SetGameSpeed(-1.0f);
		// while 종료 후

		SetNextState(State.ON_GAME);
		NextState();
	}

	/// <summary>
	/// True only on the frame in which the one and only touch ends; presses, moves and multi-touch
	/// give false.
	/// </summary>
	bool CheckAnyTouch()
	{
		if(Input.touchCount == 1)
		{
			Touch touch = Input.touches[0];
			return touch.phase == TouchPhase.Ended;
		}
		return false;
	}

	IEnumerator CoroutineTipShoot()
	{
		// Resets the demo: squares on, mobs and arrow off, and their old tweens removed so a
		// restart does not stack movement.
		tipSquareA.SetActive(true);
		tipSquareB.SetActive(true);
		tipMob1.SetActive(false);
		tipMob2.SetActive(false);
		tipArrow.SetActive(false);
		
		LsUtiliTween.RemoveTweenRecursive(tipMob1);
		LsUtiliTween.RemoveTweenRecursive(tipMob2);
		LsUtiliTween.RemoveTweenRecursive(tipArrow);
		
		yield return new WaitForSeconds(0.5f);
		
		tipMob1.SetActive(true);
		tipMob2.SetActive(true);
		// Both mobs move linearly over 4 seconds toward fixed points; the hashtable comes from
		// LsUtiliTween.
		iTween.MoveTo(tipMob1, LsUtiliTween.AddHash_position(new Vector3(2, -3, 0), 4, iTween.EaseType.linear) );
		iTween.MoveTo(tipMob2, LsUtiliTween.AddHash_position(new Vector3(1, -2, 5), 4, iTween.EaseType.linear) );
		
		yield return new WaitForSeconds(0.25f);
		
		GameObject o = null;

		// Two pooled arrows are fired at speed 200 along their facing. Random.Range with ints
		// excludes the top, so the start z is one of -2 to 2.
		o = LsObjectPool.Static.Take("NormalArrow");
		o.transform.position = new Vector3(-2, -2, Random.Range(-2, 3) );
		o.transform.LookAt(new Vector3(2, -3, 1));
		o.GetComponent<MoveObject>().SetVelocity(200.0f, o.transform.eulerAngles);
		
		yield return new WaitForSeconds(0.5f);
		
		o = LsObjectPool.Static.Take("NormalArrow");
		o.transform.position = new Vector3(-3, -1, Random.Range(-2, 3) );
		o.transform.LookAt(new Vector3(2, -2, 5));
		o.GetComponent<MoveObject>().SetVelocity(200.0f, o.transform.eulerAngles);
		
		yield return new WaitForSeconds(2.0f);
		
		tipArrow.SetActive(true);
		// After the shots the pointer arrow ping-pongs along z between 0 and 5 over 0.5 seconds
		// until the tip state stops this coroutine.
		TweenPingPong.Position(tipArrow, new Vector3(0, -3, 0), new Vector3(0, -3, 5), 0.5f);
		

	}
	
	#endregion // state


	#region gamestate


	IEnumerator ON_GAME_STATE_BUBBLE()
	{
		// 초기화
		bool onProcessing = true;
		float processAccumTimer = 0.0f;
		// With a duration of 0, the first pass through the loop ends it as soon as the scaled
		// delta time is zero or more, so the state moves on to END without yielding a frame.
		float processDurtion = 0.0f;
		
		SetGameSpeed(1.0f);
		// while 시작 전
		while(onProcessing)
		{
			processAccumTimer += Time.deltaTime * mobSpeedFactor;
			if(processAccumTimer >= processDurtion)
				break;

			yield return null;
		}
		SetGameSpeed(-1.0f);
		// while 종료 후

		SetNextState(State.END);
		NextState();
	}
	
	IEnumerator END_STATE_BUBBLE()
	{
		// 초기화
		bool onProcessing = true;
		float processAccumTimer = 0.0f;
		// Waits one second of scaled time before clearing enemies.
		float processDurtion = 1.0f;
		
		SetGameSpeed(1.0f);
		// while 시작 전
		while(onProcessing)
		{
			processAccumTimer += Time.deltaTime * mobSpeedFactor;
			if(processAccumTimer >= processDurtion)
				break;
			
			yield return null;
		}
		SetGameSpeed(-1.0f);
				

		// RemoveEnemy is called once per wave line, waveLineCount times in all, before returning
		// to GOTO_IDLE.
		for(int i = 0 ; i < N5Config.Static.waveLineCount ; i++)
		{
			enemyForce.RemoveEnemy();
		}
		// while 종료 후


		SetNextState(State.GOTO_IDLE);
		NextState();
	}
	#endregion // gamestate
	
	#region variables - cached value
	int currentStage
	{
		get
		{
			// Each of these properties reads and writes through its secure field's Get and Set; no
			// plain int backs them.
			return secureCurrentStage.Get();
		}
		set
		{
			secureCurrentStage.Set(value);
		}
	}
	
	int currentWave
	{
		get
		{
			return secureCurrentWave.Get();
		}
		set
		{
			secureCurrentWave.Set(value);
		}
	}

	public int GetCurrentWave()
	{
		return currentWave;
	}
	
	int currentLine
	{
		get
		{
			return secureCurrentLine.Get();
		}
		set
		{
			secureCurrentLine.Set(value);
		}
	}
	#endregion // variables - cached value
	// PART loop end
	
	
	#region section - UI
	public static void PlayEffectTextScaleByNGUITween(Vector3 originScale, Text inText, float targetScale = 1.35f, float inDelay = 0.0f)
	{
		// Begin tweens toward originScale over 0.35 s, and from is then set to a uniform
		// targetScale, so the target pops from 1.35x (by default) back to its resting scale with a
		// bouncing ease after inDelay.
		TweenScale tween = TweenScale.Begin(inText.gameObject, 0.35f, originScale);
		tween.delay = inDelay;
		tween.from = targetScale * Vector3.one;
		tween.method = UITweener.Method.BounceOut;
	}
	
	public static void PlayEffectTextScaleByNGUITween(Vector3 originScale, GameObject inTarget, float targetScale = 1.35f, float inDelay = 0.0f)
	{
		// Same pop as the Text overload, applied to any GameObject.
		TweenScale tween = TweenScale.Begin(inTarget, 0.35f, originScale);
		tween.delay = inDelay;
		tween.from = targetScale * Vector3.one;
		tween.method = UITweener.Method.BounceOut;
	}

	void PlayEffectTextScale(Vector3 originScale, Text inText, float targetScale = 1.35f)
	{
		// The scale is set to originScale first so ScaleFrom starts from a known value; only y is
		// enlarged (origin.y times targetScale) and eases back with a bounce over 0.35 s.
		inText.transform.localScale = originScale;
		
		Hashtable ht = LsUtiliTween.AddHash_y(null, originScale.y * targetScale);
		ht = LsUtiliTween.AddHash_time(ht, 0.35f);
		ht = LsUtiliTween.AddHash_easetype(ht, iTween.EaseType.easeOutBounce);

		iTween.ScaleFrom(inText.gameObject, ht);
	}
	
	void RegisterButtonEvent()
	{
		buttonApplinkPopup.onClick.AddListener(() => { });
	}
	
	
	
	// button event start --------------------
	
	void InitUIControl()
	{
		// Every skill and knight button starts disabled, and the ad counters restart at zero for
		// this session.
		buttonSkill1.interactable = false;
		buttonSkill2.interactable = false;
		buttonSkill3.interactable = false;
		buttonKnightManage.interactable = false;
		
		haveAdWatch = false;
		watchAdCount = 0;
		
		SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);
		
		SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel), textSkillPower1);
		SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel), textSkillPower2);
		SetDigitWithScaling(0, textSkillPower3);

		SetDigitWithScaling(0, textSkill3);
		
		textKnightNew.gameObject.SetActive(false);
		
		textPricessHP.text = princessHP.ToString();
		imagePricessHP.fillAmount = 1.0f;
		textPricessHPMax.text = textPricessHP.text;
		
		// 시작 웨이브, 시작 Stage 색팅
		currentWave = N5SceneManager.Static.startWave;
		// The stage is derived from the scene manager's start wave, and the line labels restart at
		// 1 with the wave length as the end value.
		currentStage = N5Data.Static.GetStartStageFromWave(N5SceneManager.Static.startWave) ;
		textWave.text = N5SceneManager.Static.startWave.ToString();
		textLine.text = "1";
		textWaveLineCurrent.text = "1";
		textWaveLineEnd.text = N5Data.Static.GetWaveLength(currentWave).ToString();
		
		
		textBest.text = N5Application.Static.saveData.maxWave.ToString();
		
		textAdWatchReward.text = "?";
		textClearAdRewardGem.text = N5Config.Static.storeGemNumberProductFree.ToString();
		
		
		TweenEnableButton(buttonSkill1.gameObject, false, 1.025f);
		TweenEnableButton(buttonSkill2.gameObject, false, 1.025f);
		TweenEnableButton(buttonSkill3.gameObject, false, 1.025f);
		TweenEnableButton(buttonKnightManage.gameObject, false, 1.025f);
		
		
		// The gold label is filled and popped only when play starts past wave 1.
		if(N5SceneManager.Static.startWave > 1)
		{
			SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
			PlayEffectTextScale(originalLocalScaleGold, textGold);
		}
		
		imageMobMoveTimer.fillAmount = 0.0f;
	}
	
	
	public void RefreshUIQuickMode()
	{
		// TweenScale은 퀵모드 갱신 중이나 클라이언트 사용알 붙잡지말고 그냥 삭제되되록 한다
		TweenScale ts = null;
		// Existing TweenScale components are destroyed so each refresh starts from a clean scale
		// and pulses do not build up over repeated calls.
		ts = buttonQuickChallenge1.GetComponent<TweenScale>(); if(ts) Destroy(ts);
		ts = buttonQuickChallenge2.GetComponent<TweenScale>(); if(ts) Destroy(ts);
		ts = buttonQuickChallenge3.GetComponent<TweenScale>(); if(ts) Destroy(ts);
		ts = buttonQuickChallenge4.GetComponent<TweenScale>(); if(ts) Destroy(ts);
		ts = buttonQuickChallenge5.GetComponent<TweenScale>(); if(ts) Destroy(ts);

		
		textQuickKnightMax1.text = "X"+N5Config.Static.quickModeMaxKnight1;
		textQuickKnightMax2.text = "X"+N5Config.Static.quickModeMaxKnight2;
		textQuickKnightMax3.text = "X"+N5Config.Static.quickModeMaxKnight3;
		textQuickKnightMax4.text = "X"+N5Config.Static.quickModeMaxKnight4;
		textQuickKnightMax5.text = "X"+N5Config.Static.quickModeMaxKnight5;
		
		// Each label spans from its required level to one below the next tier's. Example: levels 5
		// and 10 give "5 ~ 9" after the prefix; the fifth tier has no upper bound.
		textQuickReqRevel1.text = "等级"+N5Config.Static.quickModeRequireLevel1+" ~ " + (N5Config.Static.quickModeRequireLevel2-1);
		textQuickReqRevel2.text = "等级"+N5Config.Static.quickModeRequireLevel2+" ~ " + (N5Config.Static.quickModeRequireLevel3-1);
		textQuickReqRevel3.text = "等级"+N5Config.Static.quickModeRequireLevel3+" ~ " + (N5Config.Static.quickModeRequireLevel4-1);
		textQuickReqRevel4.text = "等级"+N5Config.Static.quickModeRequireLevel4+" ~ " + (N5Config.Static.quickModeRequireLevel5-1);
		textQuickReqRevel5.text = "等级"+N5Config.Static.quickModeRequireLevel5+" ~ ";
		
		#region reset
		// Every tier is first reset to disabled, unit scale and gray; the checks below then
		// highlight only the tiers whose range holds the current level.
		buttonQuickChallenge1.interactable = false;
		buttonQuickChallenge2.interactable = false;
		buttonQuickChallenge3.interactable = false;
		buttonQuickChallenge4.interactable = false;
		buttonQuickChallenge5.interactable = false;
		
		buttonQuickChallenge1.transform.localScale = Vector3.one;
		buttonQuickChallenge2.transform.localScale = Vector3.one;
		buttonQuickChallenge3.transform.localScale = Vector3.one;
		buttonQuickChallenge4.transform.localScale = Vector3.one;
		buttonQuickChallenge5.transform.localScale = Vector3.one;
		
		textQuickReqRevel1.color = Color.gray;
		textQuickReqRevel2.color = Color.gray;
		textQuickReqRevel3.color = Color.gray;
		textQuickReqRevel4.color = Color.gray;
		textQuickReqRevel5.color = Color.gray;
		
		textQuickKnightMax1.color = Color.gray;
		textQuickKnightMax2.color = Color.gray;
		textQuickKnightMax3.color = Color.gray;
		textQuickKnightMax4.color = Color.gray;
		textQuickKnightMax5.color = Color.gray;
		#endregion reset
		
		// With ascending thresholds at most one tier matches; a level below quickModeRequireLevel1
		// enables none.
		if(N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel1 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel2)
		{
			textQuickReqRevel1.color = Color.white;
			textQuickKnightMax1.color = Color.white;
			buttonQuickChallenge1.interactable = true;
			
			// The enabled tier pulses between 1.0 and 1.1 scale every 0.25 s in ping-pong.
			TweenScale t = TweenScale.Begin(buttonQuickChallenge1.gameObject, 0.25f, Vector3.one * 1.1f);
			t.from = Vector3.one;
			t.style = UITweener.Style.PingPong;
		}
		
		if(N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel2 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel3)
		{
			textQuickReqRevel2.color = Color.white;
			textQuickKnightMax2.color = Color.white;
			buttonQuickChallenge2.interactable = true;
			buttonQuickChallenge2.transform.localScale = Vector3.one * 1.15f;
			
			TweenScale t = TweenScale.Begin(buttonQuickChallenge2.gameObject, 0.25f, Vector3.one * 1.1f);
			t.from = Vector3.one;
			t.style = UITweener.Style.PingPong;
		}
		
		if(N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel3 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel4)
		{
			textQuickReqRevel3.color = Color.white;
			textQuickKnightMax3.color = Color.white;
			buttonQuickChallenge3.interactable = true;
			buttonQuickChallenge3.transform.localScale = Vector3.one * 1.15f;
			
			TweenScale t = TweenScale.Begin(buttonQuickChallenge3.gameObject, 0.25f, Vector3.one * 1.1f);
			t.from = Vector3.one;
			t.style = UITweener.Style.PingPong;
		}
		
		if(N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel4 && N5Inven.Static.princessLevel < N5Config.Static.quickModeRequireLevel5)
		{
			textQuickReqRevel4.color = Color.white;
			textQuickKnightMax4.color = Color.white;
			buttonQuickChallenge4.interactable = true;
			buttonQuickChallenge4.transform.localScale = Vector3.one * 1.15f;
			
			TweenScale t = TweenScale.Begin(buttonQuickChallenge4.gameObject, 0.25f, Vector3.one * 1.1f);
			t.from = Vector3.one;
			t.style = UITweener.Style.PingPong;
		}
		
		if(N5Inven.Static.princessLevel >= N5Config.Static.quickModeRequireLevel5)
		{
			textQuickReqRevel5.color = Color.white;
			textQuickKnightMax5.color = Color.white;
			buttonQuickChallenge5.interactable = true;
			buttonQuickChallenge5.transform.localScale = Vector3.one * 1.15f;
			
			TweenScale t = TweenScale.Begin(buttonQuickChallenge5.gameObject, 0.25f, Vector3.one * 1.1f);
			t.from = Vector3.one;
			t.style = UITweener.Style.PingPong;
		}
	}
	
	void TweenScaleLevelupArrow(GameObject inTarget)
	{
		// The arrow grows from half height to full over 0.25 s and is then made visible.
		TweenScale tween = TweenScale.Begin(inTarget, 0.25f, Vector3.one);
		tween.from = new Vector3(1.0f, 0.5f, 1.0f);
		tween.method = UITweener.Method.Linear;
		inTarget.SetActive(true);
	}

	void EnableExitPopup(bool inEnable)
	{
		Debug.Log("tavo--N5GameMaster--EnableExitPopup:"+inEnable);
		// Both exit roots are hidden first, so at most one of them is visible after the call.
		exitRoot.SetActive(false);
		exitRootWithCross.SetActive(false);
		if(inEnable)
		{
			// When N5Data reports a valid cross popup, it shows that popup in exitRootWithCross;
			// otherwise the plain exit root appears.
			if(N5Data.Static.IsValidCrossPopup())
			{
				N5Data.Static.PopupCross(rawImageCrossPopup, exitRootWithCross);
			}
			else
			{
				exitRoot.SetActive(true);
			}
		}
	}
	
	bool IsEnableExitPopup()
	{
		// Either exit root being active counts as the popup being open, which is what
		// EVENT_UI_EXIT's toggle reads.
		return exitRoot.activeSelf || exitRootWithCross.activeSelf;
	}

	GameObject AddDigitEffectNormal(Transform inParent, int addAmount, string insert = "+")
	{
		// The effect comes from the object pool by key, is re-parented while keeping its local
		// layout (worldPositionStays false), and then shows the formatted amount with the prefix
		// in front.
		GameObject digitEffect = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW_NORMAL");

		digitEffect.SetActive(true);
		
		digitEffect.transform.SetParent(inParent, false);
		
		N5UIDigitEffect script = digitEffect.GetComponent<N5UIDigitEffect>();
		SetDigitWithScaling(addAmount, script.textDigit);
		script.textDigit.text = script.textDigit.text.Insert(0, insert);
		script.StartEffect(false);
		
		return digitEffect;
	}

	void AddDigitEffectNormal(Transform inParent, int addAmount, Vector3 offset, string insert = "+")
	{
		GameObject digitEffect = AddDigitEffectNormal(inParent, addAmount, insert);
		
		// The offset is added to both ends of the position tween, shifting the whole path; without
		// a TweenPosition nothing is shifted.
		TweenPosition t = digitEffect.GetComponent<TweenPosition>();
		if(t)
		{
			t.from += offset;
			t.to += offset;
		}
	}
	
	IEnumerator CoroutineEffectAddGold(int inAmount)
	{
		float accumTimer = 0.0f;

		// 실행 코드 종료
		while(true)
		{
			float duration = 0.5f;
			// Gold is shown in chunks of at most 100. Example: 250 gives 100, 100, 50. The wait
			// runs only after a full 100 chunk, so it is always 0.5/100 = 0.005 s; 0 or a negative
			// amount ends after one pass.
			int num = (inAmount > 100 ? 100 : inAmount);
			AddDigitEffectNormal(textGold.transform, num, "+");
			StartCoroutine(CoroutineAddGoldEffect());
			inAmount -= num;
			if(inAmount == 0)
				break;
			yield return new WaitForSeconds(duration / num);
		}
	}

	IEnumerator CoroutineAdWatchButton()
	{
		while(true)
		{
			// The counter shows remaining ad watches, never below zero, and refreshes every 0.25 s
			// for as long as this loop runs.
			if(counterContainer)
			{
				Text text = counterContainer.GetComponentInChildren<Text>();
				if(text)
					text.text = Mathf.Max(0, (N5Config.Static.freereward_watchAdCount - watchAdCount) ).ToString();
			}
			
			// When no rewarded ad is ready, the watch state is reset to zero and saved and the
			// reward button is hidden.
			if(Advertisement.IsReady(N5Config.Static.unityAdsRewardPlachmentId))
			{
				LsUtiliTween.RemoveTweenRecursive(textGetReFreeRewardMore);
				if(haveAdWatch)
				{
					N5Application.Static.Save();
					// The gold reward is a share of current gold and the gem reward is the
					// per-watch gem amount times the allowed watch count.
					goldReward = N5Inven.Static.haveGold * N5Config.Static.packageReward_percentageOfGold;
					long gemReward = N5Config.Static.packageReward_incAmountOfGem * N5Config.Static.freereward_watchAdCount;
					SetDigitWithScaling(goldReward, textGoldReward);
					textGemReward.text = gemReward.ToString();

					// UI 쇼
					TweenEnableButton( freeRewardButton, true );
					
					// The "more" text pulses between 1.0 and 1.5 while watches remain, and its
					// tweens are removed once the limit is reached.
					if(N5Config.Static.freereward_watchAdCount > watchAdCount)
					{
						TweenScale tween = TweenScale.Begin(textGetReFreeRewardMore.gameObject, 0.25f, Vector3.one * 1.5f);
						tween.style = UITweener.Style.PingPong;
						tween.from = Vector3.one;
					}
					else
					{
						LsUtiliTween.RemoveTweenRecursive(textGetReFreeRewardMore);
					}
				}
				else
				{
					// Update Watch Ad Count Button
					LsUtiliTween.RemoveTweenRecursive(textGetReFreeRewardMore);
					// UI 숨김
					TweenEnableButton( freeRewardButton, false );
				}
			}
			else
			{
				haveAdWatch = false;
				watchAdCount = 0;
				N5Application.Static.Save();
				
				LsUtiliTween.RemoveTweenRecursive(textGetReFreeRewardMore);
				// UI 숨김
				TweenEnableButton( freeRewardButton, false );
			}
			yield return new WaitForSeconds(0.25f);
		}
	}

	IEnumerator CoroutineAddGoldEffect()
	{
		if(particleGoldRender)
		{
			// The renderer's own material is cleared and set back before the gold particles
			// replay.
			Material m = particleGoldRender.material;
			particleGoldRender.material = null;
			particleGoldRender.material = m;
		}
		
		particleGold.Play(true);
		
		yield return null;		
	}

	IEnumerator CoroutineLevelup()
	{
		int levelCurrent = N5Inven.Static.princessLevel;
		int levelReal = N5Inven.Static.princessLevelReal;
		
		// When the displayed level lags the real one, the level-up display waits 1.25 s first.
		if(levelCurrent != levelReal)
		{
			yield return new WaitForSeconds(1.25f); // slide out 애니메이션 끝난 후
		}
		
		textKnightNew.text = "";
		// A message appears only when the next level equals the first gem store level; otherwise
		// the text stays empty and the upgrade panel path below runs.
		if( levelCurrent+1 == N5Config.Static.storeGemFirstStoreLevel )
		{
			// 레벨업 보상

			textKnightNew.text = N5Data.Static.GetString(10019);

		}
		
		if(textKnightNew.text != "")
		{
			// Fade in over 0.5 s, then the scale tweens are given delays of 0.5 and 0.6 s and the
			// fade-out a delay of 1 + 0.1 + 0.1 = 1.2 s.
			TweenAlpha tween = TweenAlpha.Begin( textKnightNew.gameObject, 0.5f, 1);
			tween.from = 0;
			
			TweenScale scaleIn = TweenScale.Begin( textKnightNew.gameObject, 0.1f, 2 * Vector3.one);
			scaleIn.delay = 0.5f;
			scaleIn.from = new Vector3(3.35f, 3.35f, 3.35f);
			
			TweenScale scaleOut = TweenScale.Begin( textKnightNew.gameObject, 0.1f, Vector3.one);
			scaleOut.delay = 0.5f + scaleIn.duration;
			scaleOut.from = 2 * Vector3.one;
			
			TweenAlpha tween2 = TweenAlpha.Begin( textKnightNew.gameObject, 0.5f, 0);
			tween2.delay = 1 + scaleIn.duration + scaleOut.duration;
			tween2.from = 1;
			
			// 데이터 갱신 : 레벨업 즉시 갱신하자. 지연 갱신은 엉망이 된디.
			// 실제 레벨로 갱신해준다.
			N5Inven.Static.princessLevel = N5Inven.Static.princessLevelReal;
			EVENT_REFRESH_UI();
			
			
			// The message path syncs the level, resets the mob force rate and money bomb timer,
			// and skips the upgrade panel entirely.
			mobForceRate = 1.0f;
			FlushMobForceRate();
			moneyBombTimer = 0.0f;
			
			yield break;
		}
		
		// END 레벨업 버블
		
		// 레벨 표시 이동
		princessUpgradeUI.SetActive(true);
		// The panel grows from zero width to full over 0.25 s, and the section is given the level
		// before the upgrade so it can show the change.
		princessUpgradeUI.transform.localScale = new Vector3(0, 1, 1);
		TweenScale t = TweenScale.Begin(princessUpgradeUI, 0.25f, new Vector3(1, 1, 1));
		princessLevelUpgradeSection.levelPrev = levelCurrent;
		princessLevelUpgradeSection.Refresh();
		// 레벨 표시 이동 끝
		
		yield return new WaitForSeconds(0.75f);
		
		// Tween 강제 종료 시켜준다.
		LsUtiliTween.RemoveTweenRecursive(princessLevelUpgradeSection.gameObject);
		// After 0.75 s all running tweens on the level, HP, skill and princess displays are
		// removed so the motions below start from a stopped state.
		LsUtiliTween.RemoveTweenRecursive(princessLevelUpgradeSection.rootClickArea);
		LsUtiliTween.RemoveTweenRecursive(textPrincessLevelStart.gameObject);
		LsUtiliTween.RemoveTweenRecursive(textPrincessLevel.gameObject);
		LsUtiliTween.RemoveTweenRecursive(arrowLevelup[0]);
		LsUtiliTween.RemoveTweenRecursive(arrowLevelup[1]);
		LsUtiliTween.RemoveTweenRecursive(textHaveMax.gameObject);
		LsUtiliTween.RemoveTweenRecursive(textPricessHPMax.gameObject);
		LsUtiliTween.RemoveTweenRecursive(textPricessHP.gameObject);
		LsUtiliTween.RemoveTweenRecursive(textSkill1.gameObject);
		LsUtiliTween.RemoveTweenRecursive(textSkillPower1.gameObject);
		LsUtiliTween.RemoveTweenRecursive(princessRoot.gameObject);
		LsUtiliTween.RemoveTweenRecursive(textSkillPower2.gameObject);
		// 강제 종료 처리 끝
		
		// 하트에 대한 모션
		textPrincessLevelStart.text = levelCurrent.ToString();
		// The start label shows the old level and the main label the real one, while the start
		// label shrinks to zero over 0.25 s.
		textPrincessLevel.text = levelReal.ToString();
		
		arrowLevelup[0].SetActive(true);
		arrowLevelup[1].SetActive(true);
		arrowLevelup[0].transform.localScale = new Vector3(1 , 0.5f, 1);
		arrowLevelup[1].transform.localScale = new Vector3(1 , 0.5f, 1);
		TweenScaleLevelupArrow(arrowLevelup[0]);
		TweenScaleLevelupArrow(arrowLevelup[1]);
		
		TweenScale.Begin(textPrincessLevelStart.gameObject, 0.25f, Vector3.zero);
		// The knight unlock coroutine receives the old level, and the displayed level is synced to
		// the real level only after a further 0.25 s.
		StartCoroutine(CoroutineLevelupUnlockKnight(levelCurrent));
		yield return new WaitForSeconds(0.25f);
		N5Inven.Static.princessLevel = N5Inven.Static.princessLevelReal;
		
		princessLevelUpgradeSection.SetState((int)U5GameUILevelSection.State.WAIT);
	}

	void LevelupMainUI()
	{
		// LevelupWithLevel작업
		Vector3 savePosition = princessRoot.transform.position;
		
		// The particle is cleared before playing so a second level-up starts the burst fresh.
		particleLevelup.gameObject.SetActive(true);
		particleLevelup.Clear();
		particleLevelup.Play(true);
		
		playerScript.LevelupEffect();

		// 작동 순서 중요
		textPrincessLevel.text = N5Inven.Static.princessLevel.ToString();
		// Must follow the line above, since it copies the label just set to the new level.
		textPrincessLevelStart.text = textPrincessLevel.text;
		
		textHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel).ToString();
		PlayEffectTextScale(Vector3.one, textHaveMax, 3.5f);
		
		// HP is reset to the new level's table value and shown as full.
		princessHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
		textPricessHP.text = princessHP.ToString(); 
		textPricessHPMax.text = princessHP.ToString();
		imagePricessHP.fillAmount = 1.0f;
		
		PlayEffectTextScale(Vector3.one, textPricessHPMax, 3.5f);
		PlayEffectTextScale(Vector3.one, textPricessHP, 3.5f);

		
		SetDigitWithScaling(N5Inven.Static.GetSpellCostThunder(), textSkill1);
		SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill1(N5Inven.Static.princessLevel), textSkillPower1);
		
		PlayEffectTextScale(Vector3.one, textSkill1, 3.5f);
		PlayEffectTextScale(Vector3.one, textSkillPower1, 3.5f);
		
		SetDigitWithScaling(N5Data.Static.GetPowerFromLevelTable_Skill2(N5Inven.Static.princessLevel), textSkillPower2);
		PlayEffectTextScale(Vector3.one, textSkillPower2, 3.5f);
		
		// Tweens on princessRoot are removed and its world position is restored to the value saved
		// on entry.
		LsUtiliTween.RemoveTweenRecursive(princessRoot);
		princessRoot.transform.position = savePosition;
		
		// Unlock Knight
		List<N5Inven.Unit> cachedListUnitInUse = N5Inven.Static.GetUnitList();
		List<N5Inven.Unit> cachedListUnitInReserve = N5Inven.Static.GetUnitListReserve();
		// The open knight count is the new level's maximum minus units in use. Example: max 5 with
		// 3 in use gives 2; with one reserve unit, the first pass adds it and the second finds the
		// reserve empty and adds nothing.
		int diff = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel) - cachedListUnitInUse.Count;
		if(diff > 0)
		{
			for(int i = 0 ; i < diff ; ++i)
			{
				if(cachedListUnitInReserve.Count > 0)
				{
					N5Inven.Unit _u = cachedListUnitInReserve[cachedListUnitInReserve.Count - 1];
					N5Inven.Static.AddUnitDirect(_u.tableID);
					// Units are taken from the end of the reserve list and removed from it, so the
					// next pass sees the next one.
					cachedListUnitInReserve.Remove(_u); // while 문을 도는 것 보다 그냥 삭제하는 것이 낫겠다.
				}
			}
		}
		
		EVENT_REFRESH_UI();
	}
	
	// 특별히 호출될 때 혹시 이미 꺼진 상태가 될 수도 있으니 정리해서 초기화 해둔다.
	IEnumerator CoroutineBossAlert(string imagePath)
	{
		// 초기화
		LsUtiliTween.RemoveTweenRecursive(rootAlert);
		// Old tweens are removed and every part hidden at zero scale first, so a repeat call
		// starts from the same point even if an earlier alert was cut short.
		LsUtiliTween.RemoveTweenRecursive(rootAlertLeft);
		LsUtiliTween.RemoveTweenRecursive(rootAlertRight);
		LsUtiliTween.RemoveTweenRecursive(bossAlertRoot);
		
		rootAlert.SetActive(false);
		rootAlertLeft.SetActive(false);
		rootAlertRight.SetActive(false);
		bossAlertRoot.SetActive(false);
		rootAlertLeft.transform.localScale = Vector3.zero;
		rootAlertRight.transform.localScale = Vector3.zero;
		bossAlertRoot.transform.localScale = Vector3.zero;
		
		// 초기화 끝
		
		rootAlert.SetActive(true);
		rootAlertLeft.SetActive(true);
		rootAlertRight.SetActive(true);
		bossAlertRoot.SetActive(true);
		
		textureBoss.texture = null;
		// The boss image is loaded from Resources by path and drawn at 1.25x its pixel-perfect
		// size. Example: 200x100 becomes 250x125, truncated to int.
		assetCurrent = Resources.Load<Texture2D>(imagePath);
		textureBoss.texture = assetCurrent;
		textureBoss.MakePixelPerfect();
		textureBoss.SetDimensions((int)(textureBoss.width * 1.25f), (int)(textureBoss.height * 1.25f));
		
		TweenAlpha tween1 = TweenAlpha.Begin(rootAlert, 0, 1);
		tween1.from = 0;
		
		TweenAlpha tween2 = TweenAlpha.Begin(rootAlert, 0.5f, 0);
		tween2.delay = 0.5f;
		tween2.from = 1;
		
		
		// The left and right parts sit still for 0.5 s, then slide one unit outward in opposite
		// directions over 0.25 s while the root fades out.
		TweenPosition tween3 = TweenPosition.Begin(rootAlertLeft, 0, Vector3.zero);
		tween3.from = Vector3.zero;
		
		TweenPosition tween4 = TweenPosition.Begin(rootAlertLeft, 0.25f, new Vector3(1, 0, 0));
		tween4.delay = 0.5f;
		tween4.from = Vector3.zero;
		
		TweenPosition tween5 = TweenPosition.Begin(rootAlertRight, 0, Vector3.zero);
		tween5.from = Vector3.zero;
		
		TweenPosition tween6 = TweenPosition.Begin(rootAlertRight, 0.25f, new Vector3(-1, 0, 0));
		tween6.delay = 0.5f;
		tween6.from = Vector3.zero;
		
		// While bossAlertRoot is active UpdateTouch will not start an aim, so no aiming can begin
		// until the alert is hidden after 1.85 s.
		TweenScale tween8 = TweenScale.Begin(bossAlertRoot, 0.5f, Vector3.one);
		tween8.from = Vector3.zero;
		
		
		yield return new WaitForSeconds(1.85f);
		rootAlert.SetActive(false);
		rootAlertLeft.SetActive(false);
		rootAlertRight.SetActive(false);
		bossAlertRoot.SetActive(false);
	}

	IEnumerator CoroutineMsg(Image imageMsg, float inDuration)
	{
		LsUtiliTween.RemoveTweenRecursive(rootMsg);
		LsUtiliTween.RemoveTweenRecursive(imageMsg.gameObject);
		
		// The image starts 180 units to the left and is tweened to the center over 0.25 s.
		imageMsg.rectTransform.anchoredPosition = new Vector3(-180, 0, 0);
		imageMsg.rectTransform.localScale = Vector3.one;
		rootMsg.SetActive(true);
		imageMsg.gameObject.SetActive(true);
		
		LsUtiliTween.PlayScaleFromTo(imageMsg.gameObject, LsUtiliTween.AddHash_name("In"), 1, 1.2f, 0.125f);
		LsUtiliTween.PlayAlphaFromTo(imageMsg.gameObject, LsUtiliTween.AddHash_name("In"), 1, 0, 0.25f);
		LsUtiliTween.PlayPositionTo(imageMsg.gameObject, LsUtiliTween.AddHash_name("In"), new Vector3(0, 0, 0), 0.25f);
		
		// After inDuration the "In" tweens are removed and the image leaves toward x 180; both the
		// root and the image are hidden 0.5 s later.
		yield return new WaitForSeconds(inDuration);
		
		LsUtiliTween.RemoveTweenRecursive(imageMsg.gameObject);
		LsUtiliTween.PlayScaleFromTo(imageMsg.gameObject, LsUtiliTween.AddHash_name("Out"), 1.2f, 1f, 0.125f);
		LsUtiliTween.PlayAlphaFromTo(imageMsg.gameObject, LsUtiliTween.AddHash_name("Out"), 1, 0, 0.25f);
		LsUtiliTween.PlayPositionTo(imageMsg.gameObject, LsUtiliTween.AddHash_name("Out"), new Vector3(180, 0, 0), 0.25f);
		
		yield return new WaitForSeconds(0.5f);
		
		rootMsg.SetActive(false);
		imageMsg.gameObject.SetActive(false);
	}

	IEnumerator CoroutineAlert(float inDuration)
	{
		// Uses the same fade and slide as the boss alert but without an image or boss root, plus
		// an exponential scale and alpha tween on the right part; everything is hidden after 0.25
		// s.
		LsUtiliTween.RemoveTweenRecursive(rootAlert);
		LsUtiliTween.RemoveTweenRecursive(rootAlertLeft);
		LsUtiliTween.RemoveTweenRecursive(rootAlertRight);
		rootAlert.SetActive(true);
		rootAlertLeft.SetActive(true);
		rootAlertRight.SetActive(true);
		
		TweenAlpha tween1 = TweenAlpha.Begin( rootAlert, 0, 1);
		tween1.from = 0;
		
		TweenAlpha tween2 = TweenAlpha.Begin( rootAlert, 0.5f, 0);
		tween2.delay = 0.5f;
		tween2.from = 1;
		
		TweenPosition tween3 = TweenPosition.Begin( rootAlertLeft, 0, Vector3.zero);
		tween3.from = Vector3.zero;
		
		TweenPosition tween4 = TweenPosition.Begin( rootAlertLeft, 0.25f, new Vector3(1, 0, 0));
		tween4.delay = 0.5f;
		tween4.from = Vector3.zero;
		
		TweenPosition tween5 = TweenPosition.Begin( rootAlertRight, 0, Vector3.zero);
		tween5.from = Vector3.zero;
		
		TweenPosition tween6 = TweenPosition.Begin( rootAlertRight, 0.25f, new Vector3(-1, 0, 0));
		tween6.delay = 0.5f;
		tween6.from = Vector3.zero;

		LsUtiliTween.PlayScaleFromTo(rootAlertRight, 1, 0.5f, 2, 0.25f, false, iTween.EaseType.easeInExpo);
		LsUtiliTween.PlayAlphaFromTo(rootAlertRight, 1.0f, 0.0f, 0.25f, false, iTween.EaseType.easeInExpo);
		
		yield return new WaitForSeconds(0.25f);
		
		rootAlert.SetActive(false);
		rootAlertLeft.SetActive(false);
		rootAlertRight.SetActive(false);
	}
	#endregion // section - UI
}
