/*
 * Runs the knight gacha and reward screens as coroutines. It draws a random knight and charges
 * gems, scrolls the knight list to a newly gained knight, and shows the special-knight and
 * upgrade-result panels. It also counts down the challenge reset and keeps the ad button's state
 * up to date. The result screens share rootGC, four animation objects and kinghtGetRecentID, which
 * each one sets for its confirm handler. N5SceneManager.Static.protectESC blocks escape while a
 * sequence must not be interrupted, and waits use real or unscaled time so they still advance when
 * Time.timeScale is zero.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	/// <summary>
	/// Plays the start animation, then draws a knight, adds it, charges knightGCCost and reveals
	/// its power after one second of suspense. The gem balance is not checked here; it is reduced
	/// by the full cost after the draw.
	/// </summary>
	IEnumerator CoroutineGCProcess()
	{
		N5SceneManager.Static.protectESC = true;

		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

		rootGC.SetActive(true);

		animGCStart.gameObject.SetActive(true);

		// Busy-waits 1.45 s of real time, so the start animation plays out even if the game's time
		// scale is paused.
		float resumeTime = Time.realtimeSinceStartup;
		while(true)
		{
			if(Time.realtimeSinceStartup - resumeTime >= 1.45f)
				break;
			yield return null;
		}

		animGCEnd.gameObject.SetActive(true);

		// The draw, the add and the charge happen only after the first wait, so stopping the
		// coroutine earlier draws nothing and costs nothing.
		int getKnightID = N5Data.Static.ThrowKnightGC();
		AddKnightInKnightManager(getKnightID);

		N5Inven.Static.haveGem -= N5Config.Static.knightGCCost;

		imageGCKnight.sprite = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(getKnightID));
		kinghtGetRecentID = getKnightID;

		// Escape is unblocked and the close handler is registered before the power is revealed, so
		// the player can dismiss the screen during the one-second "?" phase.
		N5SceneManager.Static.protectESC = false;
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GC_CONFIRM);

		textGCKnightPower.text = "?";

		resumeTime = Time.realtimeSinceStartup;
		while(true)
		{
			if(Time.realtimeSinceStartup - resumeTime >= 1f)
				break;
			yield return null;
		}

		int knightPower = N5Data.Static.GetPowerFromKnightTable(getKnightID);
		textGCKnightPower.text = knightPower.ToString();
		// Sound threshold: a power of 30 plays the success sound, and 29 plays the fail sound.
		if(knightPower >= 30)
		{
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
		}
		else
		{
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_FAIL);
		}

		PlayEffectTextScaleByNGUITween(Vector3.one, textGCKnightPower, 1.75f, 0f);
	}

	/// <summary>
	/// Waits until onArrangeKnightItem goes false, then scrolls the knight list toward the given
	/// knight and plays its increase effect.
	/// </summary>
	IEnumerator CoroutineKnightGetItem(int knightID)
	{
		N5SceneManager.Static.protectESC = true;

		// NGUI 에서 리스트 갱신후 scrollRectKnightManage의 content 캔버스 위치값때문에 finished 한 시점에 재배치.
		float resumeRealTime = Time.realtimeSinceStartup;
		bool onKnightItemPlus = false;
		// onKnightItemPlus limits SetIncreaseKnightPrev to one call, although this loop runs every
		// frame. If knightID is not a key, nothing is marked and the loop just waits.
		while(onArrangeKnightItem)
		{
			if(!onKnightItemPlus)
			{
				foreach(int key in dicListItemKnight.Keys)
				{
					if(key == knightID)
					{
						dicListItemKnight[key].SetIncreaseKnightPrev();
						onKnightItemPlus = true;
						break;
					}
				}
			}
			yield return null;
		}

		// scrollRectKnightManage 스크롤 그곳으로 튀기.. Content의 position.y를 -108씩 증가시키면 리스트가 내려감.
		int knightIDIndex = -1;
		N5UIListItemKnight targetItem = null;
		// The index is knightID's position in the dictionary's key enumeration, and the scroll
		// math below treats it as the row position.
		List<int> knightList = new List<int>(dicListItemKnight.Keys);

		for(int i = 0; i < knightList.Count; i++)
		{
			if(knightID == knightList[i])
			{
				knightIDIndex = i;
				targetItem = dicListItemKnight[knightList[knightIDIndex]];
				break;
			}
		}
		if(knightIDIndex >= 0)
		{
			Vector3 pos = scrollRectKnightManage.content.anchoredPosition;
			// Rows are 108 units apart and 400 is subtracted. Index 5 gives 108*4-400 = 32. Index
			// 3 gives -184, and index 0 gives -508; both clamp to 0, so knights near the top do
			// not scroll the list.
			float destY = (108f * (knightIDIndex - 1)) - 400f;
			destY = Mathf.Clamp(destY, 0f, float.MaxValue);
			
			resumeRealTime = Time.realtimeSinceStartup;
			while(true)
			{
				if(Time.realtimeSinceStartup - resumeRealTime >= 0.5f)
					break;
				// For 0.5 s of real time, each frame closes a quarter of the remaining distance.
				// The final position depends on the frame count and may stop short of destY.
				pos.y = Mathf.Lerp(pos.y, destY, 0.25f);
				scrollRectKnightManage.content.anchoredPosition = pos;
				yield return null;
			}

			if(targetItem)
			{
				targetItem.EffectIncreaseKnight();
			}

       		// 스킬 타입 없을 때만
       		if(N5Data.Static.GetSkillType(knightID) < 1)
       		{
				// The "+1" digit appears only for knights whose skill type is below 1.
				AddDigitEffectNormal(targetItem.knightIcon.transform, 1, "+");
			}
		}
		N5SceneManager.Static.protectESC = false;

		// The upgrade tip is started by name only when the tip is visible and the knight has a row
		// in the list.
		if(tipKnightUpgrade.activeSelf && dicListItemKnight.ContainsKey(knightID))
			StartCoroutine("CoroutineTipKnightUpgrade", knightID);
	}

	/// <summary>
	/// Hides all four result animations, then shows only the special-knight panel with its icon,
	/// name, power and skill text. The confirm handler is registered at once, and protectESC is
	/// left as it is.
	/// </summary>
	IEnumerator CoroutineProcessGetSpecialKnight(int knightId)
	{
		animGCStart.gameObject.SetActive(false);
		animGCEnd.gameObject.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		animUpgradeDone.gameObject.SetActive(false);
		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

		rootGC.SetActive(true);
		animGetSpecial.gameObject.SetActive(true);

		Sprite spr = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
		imageGetSpecialKnightIcon.sprite = spr;
		kinghtGetRecentID = knightId;
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);

		int nameID = N5Data.Static.GetNameFromKnightTable(knightId);
		textGetSpecialName.text = N5Data.Static.GetString(nameID);

		int knightPower = N5Data.Static.GetPowerFromKnightTable(knightId);
		textGetSpecialAttack.text = "" + knightPower;

		if(textGetSpecialDesc)
		{
			nameID = N5Data.Static.GetSkillDescFromKnightTable(knightId);
			// Skill values for level 0 fill the format arguments of the description string.
			textGetSpecialDesc.text = N5Data.Static.GetString(nameID, N5Data.Static.GetSkillValue1(knightId, 0), N5Data.Static.GetSkillValue2(knightId, 0));
		}
		if(textGetSpecialDesc2)
		{
			int skillType2 = N5Data.Static.GetSkillType_2(knightId);
			// The second description is shown only when the second skill type is positive;
			// otherwise the text is disabled.
			if(skillType2 > 0)
			{
				nameID = N5Data.Static.GetSkillDescFromKnightTable2(knightId);
				textGetSpecialDesc2.text = N5Data.Static.GetString(nameID, N5Data.Static.GetSkillValue1_2(knightId, 0), N5Data.Static.GetSkillValue2_2(knightId, 0));
				textGetSpecialDesc2.enabled = true;
			}
			else
			{
				textGetSpecialDesc2.enabled = false;
			}
		}

		LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
		yield return null;
	}

	/// <summary>
	/// Shows the knight's current level next to the level before it, then reveals the title, power
	/// and skill texts one by one at 0.25 s steps. The close button stays disabled, and no close
	/// handler is registered, until the sequence ends.
	/// </summary>
	IEnumerator CoroutineProcessUpgradeDone(int knightId)
	{
		animGCStart.gameObject.SetActive(false);
		animGCEnd.gameObject.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		animUpgradeDone.gameObject.SetActive(false);
		{
			
			int knightLevel = N5Inven.Static.GetKnightLevel(knightId);
			// Example: if the inventory level is 3, the previous level is 2, and the sprites
			// "star3" and "star2" are loaded.
			int knightLevelPrev = knightLevel - 1;
			
			LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

			rootGC.SetActive(true);
			animUpgradeDone.gameObject.SetActive(true);

			Sprite sprIcon = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
			imageUpgradeDoneIcon.sprite = sprIcon;

			Sprite sprStar = Resources.Load<Sprite>("Sprites/star/star" + knightLevel);
			// Each star image is enabled only when its sprite loads. For a level-1 knight, the
			// "before" image is hidden whenever "star0" is absent.
			imageStarAfter.enabled = sprStar != null;
			imageStarAfter.sprite = sprStar;

			sprStar = Resources.Load<Sprite>("Sprites/star/star" + knightLevelPrev);
			imageStarBefore.enabled = sprStar != null;
			imageStarBefore.sprite = sprStar;

			kinghtGetRecentID = knightId;

			textUpgradeDoneAttackPrev.text = N5Data.Static.GetPowerFromKnightTable(knightId, knightLevelPrev).ToString();
			textUpgradeDoneAttack.text = N5Data.Static.GetPowerFromKnightTable(knightId, knightLevel).ToString();

			bool skill1Enable = N5Data.Static.GetSkillType(knightId) > 0;

			if(skill1Enable)
			{
				int skillDescId = N5Data.Static.GetSkillDescFromKnightTable(knightId);

				textUpgradeDoneDescPrev.text = N5Data.Static.GetString(
					skillDescId, 
					N5Data.Static.GetSkillValue1(knightId, knightLevelPrev), 
					N5Data.Static.GetSkillValue2(knightId, knightLevelPrev));

				textUpgradeDoneDesc.text = N5Data.Static.GetString(
					skillDescId, 
					N5Data.Static.GetSkillValue1(knightId, knightLevel), 
					N5Data.Static.GetSkillValue2(knightId, knightLevel));
			}
			// These enabled flags decide later whether the skill lines are animated, so they must
			// be set before the reveal sequence.
			textUpgradeDoneDescPrev.enabled = skill1Enable;
			textUpgradeDoneDesc.enabled = skill1Enable;

			bool skill2Enable = N5Data.Static.GetSkillType_2(knightId) > 0;
			if(skill2Enable)
			{
				int skillDescId = N5Data.Static.GetSkillDescFromKnightTable2(knightId);
				textUpgradeDoneDesc2Prev.text = N5Data.Static.GetString(
					skillDescId, 
					N5Data.Static.GetSkillValue1_2(knightId, knightLevelPrev), 
					N5Data.Static.GetSkillValue2_2(knightId, knightLevelPrev));
				
				textUpgradeDoneDesc2.text = N5Data.Static.GetString(
					skillDescId, 
					N5Data.Static.GetSkillValue1_2(knightId, knightLevel), 
					N5Data.Static.GetSkillValue2_2(knightId, knightLevel));
			}
			imageSecondArrow.enabled = skill2Enable;
			textUpgradeDoneDesc2Prev.enabled = skill2Enable;
			textUpgradeDoneDesc2.enabled = skill2Enable;

			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);

			// Closing is blocked here and restored at the end, so the reveal cannot be cut short.
			buttonCloseUpgradeDone.interactable = false;

			// 어느정도 기다렸다가..
			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(1f));
			// Together with the previous wait, this pauses 1.25 s of unscaled time before the
			// title appears.
			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

			// 강호 레벨별 결과를... 보여준다..
			TweenScale tweenLevelText = TweenScale.Begin(textUpgradeDoneTitle.gameObject, 0.25f, Vector3.one);
			// The title shrinks from twice its size with a bounce; the other elements start at
			// 1.15 times their size.
			tweenLevelText.from = Vector3.one * 2f;
			tweenLevelText.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
			textUpgradeDoneTitle.enabled = true;

			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

			TweenScale tweenAttackPrev = TweenScale.Begin(textUpgradeDoneAttackPrev.gameObject, 0.25f, Vector3.one);
			tweenAttackPrev.from = Vector3.one * 1.15f;
			tweenAttackPrev.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

			TweenScale tweenAttack = TweenScale.Begin(textUpgradeDoneAttack.gameObject, 0.25f, Vector3.one);
			tweenAttack.from = Vector3.one * 1.15f;
			tweenAttack.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			// skill 있을 때...
			if(textUpgradeDoneDescPrev.enabled)
			{
				// 어느정도 기다렸다가..
				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

				TweenScale tweenDescPrev = TweenScale.Begin(textUpgradeDoneDescPrev.gameObject, 0.25f, Vector3.one);
				tweenDescPrev.from = Vector3.one * 1.15f;
				tweenDescPrev.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

				TweenScale tweenDesc = TweenScale.Begin(textUpgradeDoneDesc.gameObject, 0.25f, Vector3.one);
				tweenDesc.from = Vector3.one * 1.15f;
				tweenDesc.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
			}

			// The second-skill pair is animated only if its texts were enabled above, that is, if
			// the second skill type is positive.
			if(textUpgradeDoneDesc2Prev.enabled)
			{
				// 어느정도 기다렸다가..
				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));
				
				TweenScale tweenDescPrev = TweenScale.Begin(textUpgradeDoneDesc2Prev.gameObject, 0.25f, Vector3.one);
				tweenDescPrev.from = Vector3.one * 1.15f;
				tweenDescPrev.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
				
				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));
				
				TweenScale tweenDesc = TweenScale.Begin(textUpgradeDoneDesc2.gameObject, 0.25f, Vector3.one);
				tweenDesc.from = Vector3.one * 1.15f;
				tweenDesc.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
			}

			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

            // The close handler is registered only after every element has been revealed.
            N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM);

			TweenScale tweenCloseButton = TweenScale.Begin(buttonCloseUpgradeDone.gameObject, 0.25f, Vector3.one);
			tweenCloseButton.from = Vector3.one * 1.15f;
			tweenCloseButton.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			buttonCloseUpgradeDone.interactable = true;
		}
	}

	/// <summary>
	/// Counts down to the next multiple of resetPeriodSecond since local midnight. Example: a
	/// period of 21600 at 14:30 gives 52200 s since midnight; 52200 mod 21600 = 9000, so 12600 s
	/// (03:30:00) remain. At zero it resets the try count and cancels the challenge dialog.
	/// </summary>
	public IEnumerator CoroutineChallengeCostTime(int resetPeriodSecond)
	{
      	System.TimeSpan tsCurrent = System.DateTime.Now - new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day);
      	long ticksForPeriodInCurrentDay = tsCurrent.Ticks % ((long)resetPeriodSecond * System.TimeSpan.TicksPerSecond);
      	System.TimeSpan tsForPeriodInCurrentDay = new System.TimeSpan(ticksForPeriodInCurrentDay);

		System.TimeSpan challengeCostTime = new System.TimeSpan(resetPeriodSecond * System.TimeSpan.TicksPerSecond) - tsForPeriodInCurrentDay;
		float challengeLeftCostTime = (float) challengeCostTime.TotalSeconds;
		while(challengeLeftCostTime > 0f)
		{
			// The cast truncates the seconds before multiplying, so only whole seconds are shown.
			// TimeSpan.Hours is 0–23, so the display is right for times under a day.
			challengeCostTime = new System.TimeSpan((long) challengeLeftCostTime * System.TimeSpan.TicksPerSecond);
			textChallengeCostTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", challengeCostTime.Hours, challengeCostTime.Minutes, challengeCostTime.Seconds);
			// Counts down with unscaled delta time, so a paused time scale does not stop the
			// timer.
			challengeLeftCostTime -= Time.unscaledDeltaTime;
			yield return null;
		}

		EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 0);
		ON_CLICK_CHALLENGE_CONFIRM_CANCEL();
	}
	
	/// <summary>
	/// Sets up the gold ad button once, then polls every frame and never ends on its own. The
	/// checks run in order: with no ads, the button shows "NO MORE AD"; with a cooldown string, it
	/// shows that; otherwise it shows string 10081 and the button is enabled.
	/// </summary>
	public IEnumerator CoroutineCheckAdState()
	{
		if(true)
		{
			{
				buttonStoreGoldWatchAd.interactable = false;
				// The color is set while the button is still disabled, so it starts gray. The loop
				// below runs before the first yield, so the color matches the real state in the
				// same frame.
				imageStoreGoldWatchAd.color = buttonStoreGoldWatchAd.interactable ? Color.white : Color.gray;

				N5Application.Static.saveData.LoadAdDisplayTime();
				buttonStoreGoldWatchAd.interactable = LsAdHelper.Static.IsThereAds();
			}
		}

		while(true)
		{
			{
				string adRemainTime = N5Application.Static.saveData.GetRemainAdDisplayTime();
				// Having no ads takes priority over the cooldown text, so a pending cooldown is
				// hidden when no ad is available.
				if(!LsAdHelper.Static.IsThereAds())
				{
					textStoreGoldAdRemainTime.text ="NO MORE AD";
					buttonStoreGoldWatchAd.interactable = false;
				}
				else if(adRemainTime != null)
				{
					textStoreGoldAdRemainTime.text = adRemainTime;
					buttonStoreGoldWatchAd.interactable = false;
				}
				else
				{
					textStoreGoldAdRemainTime.text = N5Data.Static.GetString(10081);
					buttonStoreGoldWatchAd.interactable = true;
				}

				imageStoreGoldWatchAd.color = buttonStoreGoldWatchAd.interactable ? Color.white : Color.gray;
			}

			yield return null;
		}
	}
}
