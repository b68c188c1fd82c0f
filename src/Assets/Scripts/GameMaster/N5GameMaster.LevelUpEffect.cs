/*
 * Coroutines that drive the game's feedback UI: store currency pops, ad-button polling, queued
 * gold pop-ups, the level-up panel with its knight-unlock icons, the boss alert and warning
 * messages. The level-up sequence sets Time.timeScale to 0, so it and the unlock coroutine measure
 * waits with Time.realtimeSinceStartup, because scaled waits would stall. CoroutineLevelupEffect
 * starts and stops CoroutineLevelupUnlockKnight by its string name. The alert coroutines share the
 * onMessage flag, raising it on entry and clearing it when they finish.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	/// <summary>
	/// After a 0.25 s real-time delay, pulses and adds a "+amount" pop over the gold text of each
	/// store panel that is active. It then rewrites the gem and gold counters on both panels,
	/// visible or not, and raises EVENT_REFRESH_UI.
	/// </summary>
	public IEnumerator CoroutineStoreGoldDigitEffect(int inAmount)
	{
		float time = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - time < 0.25f)
		{
			yield return null;
		}

		if (storeGemRoot.activeSelf)
		{
			PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGold, 1.35f, 0);
		}

		if (storeGoldRoot.activeSelf)
		{
			PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGold, 1.35f, 0);
		}

		// ADD EFFECT TEXT INCREASE
		if (storeGemRoot.activeSelf)
		{
			AddDigitEffectNormal(textStoreGemHaveGold.transform, inAmount, "+");
		}

		if (storeGoldRoot.activeSelf)
		{
			AddDigitEffectNormal(textStoreGoldHaveGold.transform, inAmount, "+");
		}

		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
		SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
		SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
		EVENT_REFRESH_UI();
	}

	/// <summary>
	/// Runs until stopped from outside. Both buttons stay disabled until the first one-second poll
	/// finds an ad. WaitForSeconds uses scaled time, so polling halts while timeScale is 0.
	/// </summary>
	public IEnumerator CoroutineEnableWatchAd()
	{
		buttonWatchAd.interactable = false;
		buttonSkill3.interactable = false;
		textWatchAdReward.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();
		textWatchAdRewardInGame.text = "+" + N5Config.Static.storeGemNumberProductFree.ToString();

		while (true)
		{
			yield return new WaitForSeconds(1);

			var isThereAd = LsAdHelper.Static.IsThereAds();

			buttonWatchAd.interactable = isThereAd;
			buttonSkill3.interactable = isThereAd;
		}
	}

	/// <summary>
	/// Treats listAddGold as a FIFO queue and spawns at most one pop per 0.5 s of scaled time. For
	/// example, three queued entries appear about 0.5 s apart. fetchTime keeps growing while the
	/// list is empty, so the first entry after an idle spell pops on the next frame.
	/// </summary>
	private IEnumerator CoroutineAddGold()
	{
		float fetchTime = 0;

		while (true)
		{
			if (fetchTime > 0.5f && listAddGold.Count > 0)
			{
				fetchTime = 0;
				//pop a data
				N5UIDigitEffect.AddGoldData data = listAddGold[0];
				// data is element 0, so Remove takes out the head entry.
				listAddGold.Remove(data);

				GameObject newObjEffect = LsObjectPool.Static.Take("DIGIT_EFFECT_YELLOW");
				newObjEffect.SetActive(true);
				newObjEffect.transform.SetParent(textGold.transform, false);

				N5UIDigitEffect c = newObjEffect.GetComponent<N5UIDigitEffect>();
				SetDigitWithScaling(data.goldAmount, c.textDigit);

				// The "+" is prepended after SetDigitWithScaling has formatted the number.
				c.textDigit.text = c.textDigit.text.Insert(0, "+");

				c.StartEffect(data.isBig);
			}

			fetchTime += Time.deltaTime;

			yield return null;
		}
	}

	/// <summary>
	/// Shows the level-up panel, pauses the game and reveals each change in turn, using half-second
	/// real-time steps. A skill step is skipped when that skill's power does not rise. After a 5 s
	/// hold it closes the panel, restores timeScale and calls LevelupMainUI.
	/// </summary>
	public IEnumerator CoroutineLevelupEffect()
	{
		// Saved so the pause below can be undone at the end.
		timeScaleOldLevelup = Time.timeScale;

		// This writes back to the inventory, so any level below 2 is raised for good. current is
		// therefore at least 1. For example, level 5 shows 4 and animates to 5.
		if (N5Inven.Static.princessLevel < 2)
		{
			N5Inven.Static.princessLevel = 2;
		}

		int current = N5Inven.Static.princessLevel - 1;
		int next = N5Inven.Static.princessLevel;

		textLevelupNext.text = current.ToString();

		int skill1Cur = N5Data.Static.GetPowerFromLevelTable_Skill1(current);
		int skill2Cur = N5Data.Static.GetPowerFromLevelTable_Skill2(current);

		int skill1Next = N5Data.Static.GetPowerFromLevelTable_Skill1(next);
		int skill2Next = N5Data.Static.GetPowerFromLevelTable_Skill2(next);

		textLevelupValueSkill1.text = skill1Cur.ToString();                                 //skill 1 power
		textLevelupValueSkill2.text = skill2Cur.ToString();                                 //skill 2 power

		textLevelupValueSkill1Next.text = skill1Next.ToString();     //skill 1 power next
		textLevelupValueSkill2Next.text = skill2Next.ToString();     //skill 2 power next

		textLevelupValueSkill1Next.gameObject.SetActive(true);
		textLevelupValueSkill2Next.gameObject.SetActive(true);
		// Arrows stay hidden until TweenScaleLevelupArrow runs in that skill's step.
		imageLevelupValueSkill1Arrow.gameObject.SetActive(false);
		imageLevelupValueSkill2Arrow.gameObject.SetActive(false);
		textLevelupDesc1.gameObject.SetActive(true);
		textLevelupDesc2.gameObject.SetActive(true);
		textLevelupDesc3.gameObject.SetActive(true);
		textLevelupDesc4.gameObject.SetActive(true);

		textLevelupHave.text = N5Inven.Static.GetHaveKnightActive().ToString();
		textLevelupHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(current).ToString();

		textLevelupHealth.text = N5Data.Static.GetHpFromLevelTable(current).ToString();                                          //health

		levelupRoot.SetActive(true);
		LsEventListener.Broadcast("EVENT_FXGUI_PLAY", new object[] { N5SkeletonAnimator.EVENT.LEVEL_UP });
		// This wait uses scaled time, so it must come before timeScale is set to 0 or it would
		// never end.
		yield return new WaitForSeconds(0.25f);

		//START ANIMATION UNLOCK KNIGHT
		StopCoroutine("CoroutineLevelupUnlockKnight");
		// Started by name with the new level, so the StopCoroutine(string) calls can interrupt it.
		StartCoroutine("CoroutineLevelupUnlockKnight", next);

		Time.timeScale = 0;
		float time = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - time < 0.5f)
		{
			yield return null;
		}

		//PLAY EFFECT NEXT LEVEL
		PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupNext, 1.35f, 0);
		textLevelupNext.text = next.ToString();
		time = Time.realtimeSinceStartup;

		while (Time.realtimeSinceStartup - time < 0.5f)
		{
			yield return null;
		}

		//PLAY EFFECT UPDATE SKILL 1 IF NEED
		if (skill1Next > skill1Cur)
		{
			textLevelupDesc1.gameObject.SetActive(true);
			PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc1, 1.35f, 0);
			time = Time.realtimeSinceStartup; TweenScaleLevelupArrow(imageLevelupValueSkill1Arrow.gameObject);
			while (Time.realtimeSinceStartup - time < 0.5f) { yield return null; }
		}

		//PLAY EFFECT UPDATE SKILL 2 IF NEED
		if (skill2Next > skill2Cur)
		{
			textLevelupDesc2.gameObject.SetActive(true);
			PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc2, 1.35f, 0);
			time = Time.realtimeSinceStartup; TweenScaleLevelupArrow(imageLevelupValueSkill2Arrow.gameObject);
			while (Time.realtimeSinceStartup - time < 0.5f) { yield return null; }
		}

		time = Time.realtimeSinceStartup;

		//PLAY EFFECT UPDATE MAX KNIGHT
		textLevelupDesc3.gameObject.SetActive(true);
		PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc3, 1.35f, 0);
		textLevelupHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(next).ToString();
		PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHaveMax, 1.5f, 0);

		while (Time.realtimeSinceStartup - time < 0.5f) { yield return null; }

		time = Time.realtimeSinceStartup;

		//PLAY EFFECT UPDATE KNIGHT POWER
		textLevelupDesc4.gameObject.SetActive(true);
		PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupDesc4, 1.35f, 0);
		textLevelupHealth.text = N5Data.Static.GetHpFromLevelTable(next).ToString();
		PlayEffectTextScaleByNGUITween(Vector3.one, textLevelupHealth, 1.5f, 0);

		while (Time.realtimeSinceStartup - time < 0.5f) { yield return null; }

		time = Time.realtimeSinceStartup;

		// The panel holds for 5 real seconds before closing.
		while (Time.realtimeSinceStartup - time < 5) { yield return null; }

		//MUST BE BREAK ANIMATION BY STOP COR
		StopCoroutine("CoroutineLevelupUnlockKnight");
		rootLevelupUnlock.SetActive(false);

		levelupRoot.SetActive(false);
		// A saved scale below 1 comes back as 1. For example, 0.5 or 0 becomes 1, while 2 stays 2.
		Time.timeScale = timeScaleOldLevelup >= 1 ? timeScaleOldLevelup : 1;
		// timeScale is running again here, so a scaled wait is fine.
		yield return new WaitForSeconds(0.5f);

		LevelupMainUI();
	}

	/// <summary>
	/// For each knight unlocked at the given level, hides the unlock panel for one frame and resets
	/// it to one-tenth scale. It then shows that knight's icon for one real-time second, so it
	/// keeps running under the level-up pause. With an empty list the panel stays hidden. After the
	/// last icon the panel stays active, and the caller hides it.
	/// </summary>
	public IEnumerator CoroutineLevelupUnlockKnight(int levelCurrent)
	{
		var unlockKnightList = N5Data.Static.GetUnlockKnightList(levelCurrent);

		rootLevelupUnlock.SetActive(false);
		yield return null;

		foreach (int i in unlockKnightList)
		{
			rootLevelupUnlock.SetActive(false);
			rootLevelupUnlock.transform.localScale = Vector3.one * 0.1f;
			yield return null;
			{
				rootLevelupUnlock.SetActive(true);
				Sprite newIcon = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(i));

				imageLevelupUnlockBlack.sprite = newIcon;
				imageLevelupUnlockKnight.sprite = newIcon;

				float time = Time.realtimeSinceStartup;
				while (Time.realtimeSinceStartup - time < 1)
				{
					yield return null;
				}
			}
		}

		yield return null;
	}

	/// <summary>
	/// Sets onMessage and shows the boss image at its native size. In ON_GAME it snaps the orbit
	/// camera zoom to 195, waits 2 scaled seconds, then raises the zoom by 200 per second until it
	/// passes the old value. For example, from 195 to an old zoom of 300 takes about 0.5 s. It then
	/// snaps exactly to the old zoom. In other states it simply waits 3 s.
	/// </summary>
	public IEnumerator CoroutineShowBossAlertImage(string imagePath)
	{
		onMessage = true;
		bossAlertRoot.SetActive(true);

		Sprite newImage = Resources.Load<Sprite>(imagePath);
		imageBossAlert.sprite = newImage;
		imageBossAlert.SetNativeSize();

		if (GetState() == State.ON_GAME)
		{
			float oldZoom = 0;

			var orbitCamera = Camera.main.GetComponent<OrbitCamera>();
			// Without an OrbitCamera, oldZoom stays 0 and the zoom steps are skipped.
			if (orbitCamera)
			{
				oldZoom = orbitCamera.GetZoom();
				orbitCamera.SetZoom(195);
			}

			yield return new WaitForSeconds(2);

			while (orbitCamera)
			{
				var camZoomValue = orbitCamera.GetZoom();
				orbitCamera.SetZoom(camZoomValue + Time.deltaTime * 200);

				if (orbitCamera.GetZoom() > oldZoom)
				{
					break;
				}
				else
				{
					yield return null;
				}
			}

			if (orbitCamera)
				orbitCamera.SetZoom(oldZoom);
		}
		else
		{
			yield return new WaitForSeconds(3);
		}

		//SHOW GUIDE IF NEED
		var saveData = N5Application.Static.saveData;
		// The guide is shown only while its display count is below the configured limit. Each
		// showing grants gems equal to the spell's gem cost and saves.
		if (saveData.guideUseMethoDisplay < N5Config.Static.displayMethoUseGuideCount)
		{
			rootGuideSkillMetho.SetActive(true);
			saveData.guideUseMethoDisplay++;
			N5Inven.Static.haveGem += N5Config.Static.spellCostGemMetho;
			N5Application.Static.Save();
			EVENT_REFRESH_UI();
		}

		bossAlertRoot.SetActive(false);
		onMessage = false;
	}

	/// <summary>
	/// Plays the warning's tweens from the start. The warning stays up until forceBreakAlert is set
	/// or 100 s of scaled time pass; the timer freezes while timeScale is 0. The flag is reset
	/// afterwards, so the next warning is not cut short.
	/// </summary>
	public IEnumerator CoroutineImageDisplayMessage()
	{
		onMessage = true;
		imageWarningMobApproach.gameObject.SetActive(true);

		foreach (UITweener tweener in imageWarningMobApproach.gameObject.GetComponents<UITweener>())
		{
			tweener.ResetToBeginning();
			tweener.PlayForward();
		}

		//SET TIMER
		float time = 0;
		while (time <= 100 && !forceBreakAlert)
		{
			time += Time.deltaTime;
			yield return null;
		}

		forceBreakAlert = false;
		imageWarningMobApproach.gameObject.SetActive(false);
		onMessage = false;
	}

	/// <summary>
	/// Waits one frame, then shows the image. It scales it elastically up from one-tenth of
	/// originalLocalScaleAlert, holds it for inDuration scaled seconds, fades it out over 0.1 s,
	/// strips its tweens and hides it.
	/// </summary>
	public IEnumerator CoroutineImageDisplayMessage(UnityEngine.UI.Image imageMsg, float inDuration)
	{
		onMessage = true;
		yield return null;
		{
			imageMsg.gameObject.SetActive(true);

			foreach (Graphic g in imageMsg.gameObject.GetComponentsInChildren<Graphic>())
			{
				// A previous FadeTo leaves alpha at 0, so each Graphic is made opaque again before
				// reuse.
				g.color = new Color(g.color.r, g.color.g, g.color.b, 1);
			}

			iTween.ScaleFrom(imageMsg.gameObject, LsUtiliTween.AddHash_scale(null, originalLocalScaleAlert * 0.1f).AddHash_time(0.5f).AddHash_easetype(iTween.EaseType.easeOutElastic));

			yield return new WaitForSeconds(inDuration);

			iTween.FadeTo(imageMsg.gameObject, LsUtiliTween.AddHash_alpha(null, 0).AddHash_time(0.1f).AddHash_looptype(iTween.LoopType.none));
			yield return new WaitForSeconds(0.1f);

			LsUtiliTween.RemoveTweenRecursive(imageMsg.gameObject);
			imageMsg.gameObject.SetActive(false);

			onMessage = false;
		}
	}
}
