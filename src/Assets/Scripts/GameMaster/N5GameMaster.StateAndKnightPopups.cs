/*
 * Drives the game master's knight reward popups, a daily challenge reset countdown, and several
 * small coroutines that re-enable or hide store and settings UI, plus a network upload.
 * Start_GetSpecial and Start_LevelUp share one setup: they hide all four popup animations under
 * rootGC, stop the BGM, and show only their own panel. Both store the knight id in
 * kinghtGetRecentID and register a close handler with N5SceneManager. The level-up popup reveals
 * its parts one by one on unscaled timers, so it runs even while the game is paused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System;
using UnityEngine.Advertisements;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
	/// <summary>
	/// The states for the LsState base class, numbered from 0 in declaration order.
	/// </summary>
	public enum State
	{
		PREFARE = 0,
		IDLE,
		GOTO_READY,
		GOTO_IDLE,
		READY,
		ON_GAME,
		BREAK,
		BREAK_ONESHOT,
		TIP,
		END,
	}

	/// <summary>
	/// Three display kinds numbered 0 to 2.
	/// </summary>
	public enum KnightDisplay
	{
		SPECIAL = 0,
		NORMAL,
		CANNON,
	}

	IEnumerator Start_GetSpecial(int knightId)
	{
		// All four popup animations are turned off first, so only the one enabled below is visible
		// under rootGC.
		animGCStart.gameObject.SetActive(false);
		animGCEnd.gameObject.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		animUpgradeDone.gameObject.SetActive(false);

		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

		rootGC.SetActive(true);
		{
			animGetSpecial.gameObject.SetActive(true);

			{
				Sprite sprite = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
				imageGetSpecialKnightIcon.sprite = sprite;
			}

			kinghtGetRecentID = knightId;
			// The close handler is registered at once, so this popup can be dismissed as soon as
			// it appears.
			N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM);

			// Name
			int id = N5Data.Static.GetNameFromKnightTable(knightId);
			textGetSpecialName.text = N5Data.Static.GetString(id);
			int power = N5Data.Static.GetPowerFromKnightTable(knightId);
			textGetSpecialAttack.text = power.ToString();
			// Both description fields are optional; Unity's null check skips whichever is not
			// assigned.
			if (textGetSpecialDesc)
			{
				id = N5Data.Static.GetSkillDescFromKnightTable(knightId);
				// Skill values are read at level 0, the values shown for a knight that has just
				// been obtained.
				textGetSpecialDesc.text = N5Data.Static.GetString(id, N5Data.Static.GetSkillValue1(knightId, 0), N5Data.Static.GetSkillValue2(knightId, 0));
			}
			if (textGetSpecialDesc2)
			{
				// A second skill type of 0 or less means there is no second skill, so its text is
				// hidden.
				if ( N5Data.Static.GetSkillType_2(knightId) > 0 )
				{
					id = N5Data.Static.GetSkillDescFromKnightTable2(knightId);
					textGetSpecialDesc2.text = N5Data.Static.GetString(id, N5Data.Static.GetSkillValue1_2(knightId, 0), N5Data.Static.GetSkillValue2_2(knightId, 0));
					textGetSpecialDesc2.enabled = true;
				}
				else
					textGetSpecialDesc2.enabled = false;
			}
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);
			yield return null;
		}
	}

	IEnumerator Start_LevelUp(int knightId)
	{
		animGCStart.gameObject.SetActive(false);
		animGCEnd.gameObject.SetActive(false);
		animGetSpecial.gameObject.SetActive(false);
		animUpgradeDone.gameObject.SetActive(false);

		int lv = N5Inven.Static.GetKnightLevel(knightId);
		// The popup compares the current level with the one before it. For example, a knight now
		// at level 3 shows star2 changing to star3 and the powers for levels 2 and 3.
		int prev_lv = lv - 1;

		LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);

		rootGC.SetActive(true);
		{
			animUpgradeDone.gameObject.SetActive(true);

			{
				Sprite sprite = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(knightId));
				imageUpgradeDoneIcon.sprite = sprite;

				sprite = Resources.Load<Sprite>("Sprites/star/star" + lv.ToString());
				// A star image is hidden when no sprite exists for that level number, such as when
				// prev_lv is 0.
				imageStarAfter.enabled = (sprite != null);
				imageStarAfter.sprite = sprite;

				sprite = Resources.Load<Sprite>("Sprites/star/star" + prev_lv.ToString());
				imageStarBefore.enabled = (sprite != null);
				imageStarBefore.sprite = sprite;


			}

			kinghtGetRecentID = knightId;

			textUpgradeDoneAttackPrev.text = N5Data.Static.GetPowerFromKnightTable(knightId, prev_lv).ToString();
			textUpgradeDoneAttack.text = N5Data.Static.GetPowerFromKnightTable(knightId, lv).ToString();
			bool useSkill = ( N5Data.Static.GetSkillType(knightId) > 0 );

			if (useSkill == true)
			{
				int id = N5Data.Static.GetSkillDescFromKnightTable(knightId);
				textUpgradeDoneDescPrev.text = N5Data.Static.GetString(id, N5Data.Static.GetSkillValue1(knightId, prev_lv), N5Data.Static.GetSkillValue2(knightId, prev_lv));
				textUpgradeDoneDesc.text = N5Data.Static.GetString(id, N5Data.Static.GetSkillValue1(knightId, lv), N5Data.Static.GetSkillValue2(knightId, lv));
			}

			textUpgradeDoneDescPrev.enabled = useSkill;
			textUpgradeDoneDesc.enabled = useSkill;

			bool useSkill2 = (N5Data.Static.GetSkillType_2(knightId) > 0);

			if (useSkill2)
			{
				int id = N5Data.Static.GetSkillDescFromKnightTable2(knightId);
				textUpgradeDoneDesc2Prev.text = N5Data.Static.GetString(id, N5Data.Static.GetSkillValue1_2(knightId, prev_lv), N5Data.Static.GetSkillValue2_2(knightId, prev_lv));
				textUpgradeDoneDesc2.text = N5Data.Static.GetString(id, N5Data.Static.GetSkillValue1_2(knightId, lv), N5Data.Static.GetSkillValue2_2(knightId, lv));
			}

			imageSecondArrow.enabled = useSkill2;
			textUpgradeDoneDesc2Prev.enabled = useSkill2;
			textUpgradeDoneDesc2.enabled = useSkill2;

			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_SUCCESS);

			// The close button stays disabled until every reveal step below has finished.
			buttonCloseUpgradeDone.interactable = false;

			// The waits add up to 2 seconds before the close button returns, plus 0.5 seconds for
			// each skill shown, so 3 seconds at most.
			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(1));
			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

			var ts = TweenScale.Begin(textUpgradeDoneTitle.gameObject, 0.25f, Vector3.one);
			ts.from = Vector3.one * 2;
			ts.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			textUpgradeDoneTitle.enabled = true;
			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

			ts = TweenScale.Begin(textUpgradeDoneAttackPrev.gameObject, 0.25f, Vector3.one);
			ts.from = Vector3.one * 1.15f;
			ts.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

			ts = TweenScale.Begin(textUpgradeDoneAttack.gameObject, 0.25f, Vector3.one);
			ts.from = Vector3.one * 1.15f;
			ts.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

			// This check reads the enabled flag set from useSkill above, so that assignment must
			// happen before this point.
			if (textUpgradeDoneDescPrev.enabled)
			{
				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

				ts = TweenScale.Begin(textUpgradeDoneDescPrev.gameObject, 0.25f, Vector3.one);
				ts.from = Vector3.one * 1.15f;
				ts.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);

				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

				ts = TweenScale.Begin(textUpgradeDoneDesc.gameObject, 0.25f, Vector3.one);
				ts.from = Vector3.one * 1.15f;
				ts.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
				
			}

			if (textUpgradeDoneDesc2Prev.enabled)
			{
				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

				ts = TweenScale.Begin(textUpgradeDoneDesc2Prev.gameObject, 0.25f, Vector3.one);
				ts.from = Vector3.one * 1.15f;
				ts.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);


				yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

				ts = TweenScale.Begin(textUpgradeDoneDesc2.gameObject, 0.25f, Vector3.one);
				ts.from = Vector3.one * 1.15f;
				ts.method = UITweener.Method.BounceIn;
				LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
			}



			yield return StartCoroutine(N5Application.Static.WaitforSecondUnscaled(0.25f));

			// The close handler is registered only here, after the full reveal, unlike the
			// special-knight popup.
			N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM);
			ts = TweenScale.Begin(buttonCloseUpgradeDone.gameObject, 0.25f, Vector3.one);
			ts.from = Vector3.one * 1.15f;
			ts.method = UITweener.Method.BounceIn;
			LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.GACHA_COUNT);
			buttonCloseUpgradeDone.interactable = true;
		}
	}

	//=============================================================================
	// Private
	//=============================================================================


	IEnumerator Co_resetChallengeCostTimer(int resetPeriodSecond)
	{
		// This is the time elapsed since local midnight.
		var left = DateTime.Now - new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);
		// This is the part of the current reset period that has already passed. For example, with
		// a period of 3600 at 10:20:00, 37200 seconds have elapsed, the remainder is 1200, and the
		// countdown shows 00:40:00. A period of zero makes this modulo throw.
		var resetCostTime = left.Ticks % (resetPeriodSecond * TimeSpan.TicksPerSecond);

		left = new TimeSpan(resetPeriodSecond * TimeSpan.TicksPerSecond) - new TimeSpan(resetCostTime);

		float seconds = (float)left.TotalSeconds;

		while (seconds > 0)
		{
			// The seconds are truncated to whole seconds before they are formatted as hours,
			// minutes and seconds. Periods of a day or more would lose the days part.
			TimeSpan ts = new TimeSpan((long)seconds * TimeSpan.TicksPerSecond);
			textChallengeCostTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
			// Unscaled time keeps the countdown running while Time.timeScale is changed.
			seconds -= Time.unscaledDeltaTime;
			yield return null;
		}

		// When the countdown ends, the challenge try count is cleared, and then the cancel handler
		// closes the confirm dialog.
		EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 0);

		ON_CLICK_CHALLENGE_CONFIRM_CANCEL();
	}

	//=============================================================================
	// Event
	//=============================================================================



	private IEnumerator _Co_reset_button_time_gold()
	{
		// The ad button label is set to string 10081 and the button is made usable again.
		textStoreGoldAdRemainTime.text = N5Data.Static.GetString(10081);

		buttonStoreGoldWatchAd.interactable = true;

		// interactable was set just above, so this always picks white.
		imageStoreGoldWatchAd.color = buttonStoreGoldWatchAd.interactable ? Color.white : Color.gray;

		// The gold version ends on its first step, while the gem version below waits one frame
		// before it ends.
		yield break;
	}

	private IEnumerator _Co_reset_button_time_gem()
	{
		textStoreGemAdRemainTime.text = N5Data.Static.GetString(10081);

		buttonStoreGemWatchAd.interactable = true;

		imageStoreGemWatchAd.color = buttonStoreGemWatchAd.interactable ? Color.white : Color.gray;

		yield return null;
	}

	private IEnumerator _Co_frontlayer_reset()
	{
		float start_time = Time.realtimeSinceStartup;

		// The wait is measured in real time, so the layer hides after 10 seconds whatever the time
		// scale.
		while (Time.realtimeSinceStartup - start_time < 10F)
		{
			yield return null;
		}
        objectStoreGemFrontLayer.SetActive(false);
	}

	IEnumerator _Co_WaitAndResetButton()
	{

		buttonDatabakcup.interactable = false;
		buttonDataRestore.interactable = false;

		buttonSettingClose.interactable = false;

		// WaitForSeconds uses scaled time, so a timeScale of 0 keeps these buttons disabled.
		yield return new WaitForSeconds(5);

		buttonDatabakcup.interactable = true;
		buttonDataRestore.interactable = true;

		buttonSettingClose.interactable = true;
	}

	IEnumerator DataBackup()
	{
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes("This is some test data");

		// This sends a PUT request with a fixed UTF-8 payload and waits for it to complete.
		var uwr = UnityEngine.Experimental.Networking.UnityWebRequest.Put("http://www.backup-host.example/root/p007/as_result/kkk", bytes);
		yield return uwr.Send();

		// The outcome is only logged, and nothing else reacts to a failure.
		if (!String.IsNullOrEmpty(uwr.error))
		{
			Debug.Log(uwr.error);
		}
		else
		{
			Debug.Log("Upload complete!");
		}
		// The request is disposed on both paths.
		uwr.Dispose();
	}

}
