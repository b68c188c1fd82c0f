using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public partial class N5GameMaster : LsState<N5GameMaster.State> {
	#region 小怪、城堡、炮台更新
	/// <summary>
	/// Fills the power and count labels, either for cannons or for the knight units, depending on
	/// knightDisplay.
	/// </summary>
	private void RefreshKnightManagePowerSection() {
		// 头像类型显示隐藏
		imageKnightManageHeroIcon.gameObject.SetActive(knightDisplay != KnightDisplay.CANNON);
		imageKnightManageCannonIcon.gameObject.SetActive(knightDisplay == KnightDisplay.CANNON);
		if (knightDisplay == KnightDisplay.CANNON) {
			var cannonAttackNumber = 0;
			var cannonAttackGemNumber = 0;
			var cannonList = N5Inven.Static.GetCannonList();
			foreach (var cItem in cannonList)
			{
				var cItemBallList = cItem.GetBallList();
				foreach (var subItem in cItemBallList)
				{
					// The ball level indexes the damage table, so every level must be a valid
					// index into arrayCannonBallDamageFromLevel.
					var currentBallDamage =
						N5Config.Static.arrayCannonBallDamageFromLevel[subItem.level];
					cannonAttackNumber += currentBallDamage;
				}
				// Counts the loaded balls, not their damage.
				cannonAttackGemNumber += cItemBallList.Count;
			}
			// Capacity is one full load per cannon. For example, 3 cannons with a per-cannon max
			// of 5 give 15.
			var maxBallCount = cannonList.Count * N5Config.Static.cannonCannonballHaveMax;

			textKnightPower.text = cannonAttackNumber.ToString();
			textKnightNumberTotal.text = maxBallCount.ToString();
			// The shown count is capped at capacity, so these labels never need the red over-limit
			// colour used for knights.
			textKnightNumber.text = cannonAttackGemNumber <= maxBallCount
				? cannonAttackGemNumber.ToString()
				: maxBallCount.ToString();

			Color color = new Color(1f, 0.973f, 0.824f);
			textKnightNumberTotal.color = color;
			textKnightNumber.color = color;
		}
		else {
			// 取得玩家所拥有的小怪
			var ownKnightList = N5Inven.Static.GetUnitList(); // 获得所已拥有的小怪
			var knightHaveAmount =
				N5Inven.Static.GetHaveKnight(); // 玩家身上的小怪数量
			var knightMaxNumber =
				N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel); // 最大的小怪数量可以带入战斗
			knightNumberOnManage = knightHaveAmount;
			knightPowerOnManage = N5Inven.Static.GetAttackPower();
			textKnightPower.text = knightPowerOnManage.ToString();
			textKnightNumberTotal.text = knightMaxNumber.ToString();
			textKnightNumber.text = knightHaveAmount.ToString();

			Color color = new Color(1f, 0.973f, 0.824f);
			// Red marks more units than the princess level allows into battle.
			textKnightNumberTotal.color = knightHaveAmount <= knightMaxNumber ? color : Color.red;
			textKnightNumber.color = knightHaveAmount <= knightMaxNumber ? color : Color.red;
		}
	}
	#endregion
	#region 小怪界面相关
	public void ON_CLICK_KNIGHT_CONFIRM() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_KNIGHT_CONFIRM");
		knightObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_CONFIRM);

		ApplyKnightManageOperation();
		
		// StopCoroutine with a string only stops coroutines that were started with the same string
		// name.
		StopCoroutine("CoroutineShowKnight");
		StopCoroutine("CoroutineSetRecentGCKnightSlot");
		foreach (var item in dicListItemKnight.Values) {
			Destroy(item.gameObject);
		}
		foreach (var item in listListItemCannonball) {
			Destroy(item.gameObject);
		}

		EVENT_REFRESH_UI();
		// 恢复时间流速
		Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;

		N5Application.Static.Save();
		N5Application.Static.SaveGameRecent();
		
		// 装備している小怪数が王女のレベルで装備できる上限以内の場合はヒントを隠す
		var currentHaveKnightActiveNumber = N5Inven.Static.GetHaveKnightActive();
		var knightMaxNumber = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
		// The tip stays visible while active units still exceed the limit for the princess level.
		if (currentHaveKnightActiveNumber <= knightMaxNumber && tipKnightManage.activeSelf) {
			tipKnightManage.SetActive(false);
		}
		// 隐藏小怪界面的guide提示
		if (rootGuideKnightManage.activeSelf) {
			rootGuideKnightManage.SetActive(false);
		}

		playerScript.PlaceCannon();
		
		// Runs after the list items are destroyed, so their assets can be freed.
		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void ON_CLICK_KNIGHT_CANCEL() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_KNIGHT_CANCEL");
		StopCoroutine("CoroutineShowKnight");
		StopCoroutine("CoroutineSetRecentGCKnightSlot");
		knightObject.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_CONFIRM);
		foreach (var item in listListItemCannonball) {
			Destroy(item.gameObject);
		}
		foreach (var item in dicListItemKnight.Values) {
			Destroy(item.gameObject);
		}
		Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;

		Resources.UnloadUnusedAssets();
		GC.Collect();
	}

	public void ON_CLICK_KNIGHT_PERMISSION_CLOSE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_KNIGHT_PERMISSION_CLOSE");
		knightSharePermission.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_KNIGHT_PERMISSION_CLOSE);
	}
	#endregion
	#region 开始界面
	public void ON_CLICK_CONTINUE() {
		Debug.Log("lordetec--N5GameMaster--点击开始按钮");
		MyAdvertisementManager.OnHideBannerAds(); // 被横幅广告挡住了......
		MyAdvertisementManager.OnShowNativeAds(2);
		gameMode = GameMode.NORMAL;
		rootWaveNormal.SetActive(true);
		rootWaveQuick.SetActive(false);
		N5SceneManager.Static.isRestart = false;
		// A configured startWave above 1 overrides the player's saved wave.
		N5SceneManager.Static.startWave = N5Config.Static.startWave <= 1
			? N5Inven.Static.waveRecent
			: N5Config.Static.startWave;
		if (N5Data.Static.GetWaveType(N5SceneManager.Static.startWave) == N5CSVParserStage.Wave_Type.BONUS) {
			// Only one wave is skipped. If the next wave is also a bonus wave, the game still
			// starts on a bonus wave.
			N5SceneManager.Static.startWave++; // 当经过计算后，发现一开始就是bonus情况
		}
		LsEventListener.Broadcast("EVENT_START_GAME");
	}
	#endregion
	#region 时间王界面相关
	public void ON_CLICK_CONTINUE_CHALLENGE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_CONTINUE_CHALLENGE");
		rootChallenge.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);
	}

	public void ON_CLICK_CONTINUE_CHALLENGE_CLOSE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_CONTINUE_CHALLENGE_CLOSE");
		rootChallenge.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);
		StopCoroutine("CoroutineChallengeTimeCheck");
	}

	public void ON_CLICK_CONTINUE_QUICK(int slot) {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_CONTINUE_QUICK：" + slot);
		// A slot outside 0–4 leaves the previous quick-mode values in place.
		if (slot == 0) {
			quickModeMaxKnight = N5Config.Static.quickModeMaxKnight1;
			quickModeStartStage = N5Config.Static.quickModeStartStage1;
		}
		if (slot == 1) {
			quickModeMaxKnight = N5Config.Static.quickModeMaxKnight2;
			quickModeStartStage = N5Config.Static.quickModeStartStage2;
		}
		if (slot == 2) {
			quickModeMaxKnight = N5Config.Static.quickModeMaxKnight3;
			quickModeStartStage = N5Config.Static.quickModeStartStage3;
		}
		if (slot == 3) {
			quickModeMaxKnight = N5Config.Static.quickModeMaxKnight4;
			quickModeStartStage = N5Config.Static.quickModeStartStage4;
		}
		if (slot == 4) {
			quickModeMaxKnight = N5Config.Static.quickModeMaxKnight5;
			quickModeStartStage = N5Config.Static.quickModeStartStage5;
		}

		#region 检查玩家过去游戏的记录 如果日期不同 设置免费challenge次数初始值
		// 检查玩家过去游戏的记录 如果日期不同，设置免费challenge次数初始值
		string recentChallengeTime = EncryptedPlayerPrefs.GetString("_CHALLENGE_RECENT_PLAY_TIME", null);
		// 有过游戏记录的情况下
		if (!string.IsNullOrEmpty(recentChallengeTime)) {
			// 复原玩家过去游戏时间
			DateTime recentPlayTime = System.DateTime.Parse(recentChallengeTime);
			// 今日凌晨0时0分
			long ticksOfToday = (DateTime.Now - new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)).Ticks;
			// Seconds become ticks, then the modulo gives the time since the most recent reset
			// boundary, counting boundaries from midnight. With a 3-hour period at 14:30, 14.5h %
			// 3h = 2.5h, so resetBaseTime becomes 12:00. The period must be positive, or the
			// modulo throws.
			long challengeResetPeriodSecondToTicks = N5Config.Static.quickModeFreeChallengeResetPeriodSecond * TimeSpan.TicksPerSecond;   // 次数刷新周期(周期转化为tick单位)
			challengeResetPeriodSecondToTicks = ticksOfToday % challengeResetPeriodSecondToTicks;
			// 免费次数刷新基准时间 = 当前时间 - 免费次数刷新周期
			// 12时<3时(刷新周期) 0时外也可跳过刷新
			DateTime resetBaseTime = DateTime.Now - new TimeSpan(challengeResetPeriodSecondToTicks);
			// 如果玩家的游戏记录的日期早于免费次数刷新的时间，则初始化免费次数记录
			if (recentPlayTime < resetBaseTime) {
				// The last play came before the latest boundary, so the free tries start over.
				EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 0);
			}
		}
		// 全新账户
		else {
			EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", 0);
		}
		#endregion
		
		// Read after the reset block, so a reset made just above is already counted.
		int freeChallengeTryNumber = EncryptedPlayerPrefs.GetInt("_CHALLENGE_TRY_NUMBER", 0);
		// 开始超过免费次数计算gem价格
		if (freeChallengeTryNumber >= N5Config.Static.quickModeFreeChallengeTry) {
			// 增加gem数量和上限判定
			recentChallengeRequireGem = (freeChallengeTryNumber + 1 - N5Config.Static.quickModeFreeChallengeTry) *
			                            N5Config.Static.quickModeFreeChallengeTryIncreasGemRatio;
			if (recentChallengeRequireGem >
			    N5Config.Static.quickModeFreeChallengeTryIncreasGemLimit) {
				recentChallengeRequireGem =
					N5Config.Static.quickModeFreeChallengeTryIncreasGemLimit;
			}

			// 设置gem并且打开提示窗口
			rootChallengeCost.SetActive(true);
			textChallengeCostGem.text = "X " + recentChallengeRequireGem.ToString();

			// 开启计时器显示倒计时
			isEnableCountdown = true;
			// Both coroutines are started by name, so the StopCoroutine calls by name in the close
			// and start paths can end them.
			StartCoroutine("CoroutineChallengeTimeCheck", N5Config.Static.quickModeFreeChallengeResetPeriodSecond);
			StartCoroutine("CoroutineChallengeCostTime", N5Config.Static.quickModeFreeChallengeResetPeriodSecond);

			N5SceneManager.Static.RegisterClose(ON_CLICK_CHALLENGE_CONFIRM_CANCEL);
		}
		// 没有超过免费次数
		else {
			// Free try: the game starts at once without a cost popup.
			StartChallenge();
			rootChallenge.SetActive(false);
			N5SceneManager.Static.UnregisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);
		}
	}

	IEnumerator CoroutineChallengeTimeCheck(int resetPeriodSecond) {
		while (true) {
			// Once the countdown reaches zero the flag goes off and the loop idles until the
			// coroutine is stopped.
			if (isEnableCountdown) {
				#region 如果展示了开打弹出框，计算倒计时
				// 检查玩家过去游戏的记录 如果日期不同，设置免费challenge次数初始值
				string recentChallengeTime = EncryptedPlayerPrefs.GetString("_CHALLENGE_RECENT_PLAY_TIME", null);
				// 有过游戏记录的情况下
				if (!string.IsNullOrEmpty(recentChallengeTime)) {
					// 复原玩家过去游戏时间，计算其后的下一个免费次数刷新时间（与重置判定相同，从当日0时起按周期对齐）
					DateTime recentPlayTime = DateTime.Parse(recentChallengeTime);
					// Next reset after the last play, on the same midnight-aligned grid as the
					// reset check. With a 3-hour period and a play at 13:10: 13h10m / 3h = 4, plus
					// 1 gives 5, and 5 × 3h puts the reset at 15:00. The int period times
					// TicksPerSecond is computed as long.
					DateTime newFreeTryResetTime = recentPlayTime.Date + new TimeSpan(((recentPlayTime - recentPlayTime.Date).Ticks / (resetPeriodSecond * TimeSpan.TicksPerSecond) + 1) * resetPeriodSecond * TimeSpan.TicksPerSecond);
					// Clamped at zero so a reset time already passed shows 0:0:0 instead of
					// building a DateTime from negative ticks.
					long diffTimeTicks = Math.Max(0, newFreeTryResetTime.Ticks - DateTime.Now.Ticks);
					// The remaining ticks are wrapped in a DateTime only to read hours, minutes
					// and seconds. Any whole days in the span are not shown.
					DateTime countdownTime = new DateTime(diffTimeTicks);

					// 倒计时
					if (countdownTime.Hour == 0 && countdownTime.Minute == 0 && countdownTime.Second == 0) {
						// 免费次数刷新之后
						textChallengeFreeTryResetTime.text = "0:0:0";
						// 结束倒计时
						isEnableCountdown = false;
					}
					else {
						// 免费次数刷新之前
						textChallengeFreeTryResetTime.text =
							countdownTime.Hour + ":" + countdownTime.Minute + ":" + countdownTime.Second;
					}
				}
				#endregion
			}
			
			yield return null;
		}
	}

	void StartChallenge() {
		Debug.Log("lordetec--N5GameMaster--StartChallenge");
		StopCoroutine("CoroutineChallengeTimeCheck");
		StopCoroutine("CoroutineChallengeCostTime");
		gameMode = GameMode.CHALLENGE;
		rootWaveNormal.SetActive(false);
		rootWaveQuick.SetActive(true);
		N5SceneManager.Static.isRestart = false;
		N5SceneManager.Static.startWave = N5Config.Static.startWave;
		var waveType = N5Data.Static.GetWaveType(N5SceneManager.Static.startWave);
		LsEventListener.Broadcast("EVENT_START_GAME");

		int freeChallengeTryNumber = EncryptedPlayerPrefs.GetInt("_CHALLENGE_TRY_NUMBER", 0);
		// The try count goes up on every start, free or paid, and the play time is stamped at the
		// same point. The reset check compares against this stamp.
		EncryptedPlayerPrefs.SetInt("_CHALLENGE_TRY_NUMBER", freeChallengeTryNumber + 1);
		// The reset check parses this text with DateTime.Parse, so writing and reading must use
		// the same culture format.
		EncryptedPlayerPrefs.SetString("_CHALLENGE_RECENT_PLAY_TIME", DateTime.Now.ToString());
	}

	public void ON_CLICK_CHALLENGE_CONFIRM_YES() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_CHALLENGE_CONFIRM_YES：");
		// Not enough gems: the gem store opens and nothing is deducted.
		if (N5Inven.Static.haveGem < recentChallengeRequireGem) {
			ON_CLICK_STORE_GEM();
		}
		else {
			rootChallenge.SetActive(false);
			N5SceneManager.Static.UnregisterClose(ON_CLICK_CONTINUE_CHALLENGE_CLOSE);
			rootChallengeCost.SetActive(false);
			N5SceneManager.Static.UnregisterClose(ON_CLICK_CHALLENGE_CONFIRM_CANCEL);
			// Gems are deducted and saved before StartChallenge counts the try.
			N5Inven.Static.haveGem -= recentChallengeRequireGem;
			EVENT_REFRESH_UI();
			N5Application.Static.Save();
			StartChallenge();
		}
	}

	public void ON_CLICK_CHALLENGE_CONFIRM_CANCEL() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_CHALLENGE_CONFIRM_CANCEL：");
		RefreshUIQuickMode();
		StopCoroutine("CoroutineChallengeCostTime");
		rootChallengeCost.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_CHALLENGE_CONFIRM_CANCEL);
	}
	#endregion
	#region 重开界面相关
	public void ON_CLICK_RESTART() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_RESTART");
		canvasRestart.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_RESTART_CANCEL);
	}

	public void ON_CLICK_RESTART_OK() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_RESTART_OK");
		N5SceneManager.Static.isRestart = true;
		N5SceneManager.Static.startWave = N5Config.Static.startWave;
		LsEventListener.Broadcast("EVENT_START_GAME");
		canvasRestart.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_RESTART_CANCEL);
	}

	public void ON_CLICK_RESTART_CANCEL() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_RESTART_CANCEL");
		canvasRestart.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_RESTART_CANCEL);
	}
	#endregion
	#region 金币界面相关
	public void ON_CLICK_STORE_GOLD() {
		Debug.Log("lordetec--N5GameMaster--点击金币商店按钮");
		MyAdvertisementManager.OnShowBannerAds(false);
		if (MyAdvertisementManager.OnGetMediaFlag() != 0) // 网络状态在手机的状态下
		{
			MyAdvertisementManager.OnShowNativeAds(5);
		}

		storeGoldRoot.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GOLD_CLOSE);
		// Only one store is shown at a time. The other store's close handler is removed so back
		// closes the visible one.
		storeGemRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_CLOSE);

		// 广告按钮表示
		buttonStoreGoldWatchAd.interactable = LsAdHelper.Static.IsThereAds();
		imageStoreGoldWatchAd.color = LsAdHelper.Static.IsThereAds() ? Color.white : Color.gray;

		// gem数字表示
		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);

		// gold数字表示
		SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);

		// free接口表示
		SetDigitWithScaling(N5Config.Static.storeGemNumberProductFree, textStoreGoldNumberFree);

		// 1金币购入的价格
		SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(0), textStoreGoldChangeGold0);
		SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(1), textStoreGoldChangeGold1);
		SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(2), textStoreGoldChangeGold2);
		SetDigitWithScaling(LsIApManager.Static.GetGiveGoldFromGoldStore(3), textStoreGoldChangeGold3);

		// 所需要的gem
		textStoreGoldUseGem0.text = LsIApManager.Static.GetUseGemFromGoldStore(0).ToString();
		textStoreGoldUseGem1.text = LsIApManager.Static.GetUseGemFromGoldStore(1).ToString();
		textStoreGoldUseGem2.text = LsIApManager.Static.GetUseGemFromGoldStore(2).ToString();
		textStoreGoldUseGem3.text = LsIApManager.Static.GetUseGemFromGoldStore(3).ToString();

		// The scale is saved only while running. Switching from one store to the other, with time
		// already stopped, keeps the earlier saved value instead of 0.
		if (Time.timeScale > 0) {
			timeScaleOldKnightManage = Time.timeScale;
		}
		Time.timeScale = 0;

		StopCoroutine("CoroutineCheckAdState");
		StartCoroutine("CoroutineCheckAdState");
	}

	private IEnumerator CoroutineAdDisplayTimeCheckGold() {
		while (true) {
			textGoldShopAdTime.text =
				N5Application.Static.saveData._adDisplayTime.ToString(
					System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
			yield return null;
		}
	}

	public void ON_CLICK_STORE_GOLD_CLOSE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GOLD_CLOSE--关闭金币界面");
		MyAdvertisementManager.OnHideBannerAds();
		storeGoldRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GOLD_CLOSE);
		Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;
		StopCoroutine("CoroutineCheckAdState");
		// Returns to knight management when the store was opened from there.
		if (needGobackStore) {
			needGobackStore = false;
			ON_CLICK_KNIGHT_MANAGE();
		}
	}

	public void ON_CLICK_STORE_GOLD_BUY0() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GOLD_BUY0");
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(0)) {
			EVENT_STORE_BUY_GOLD(0);
		}
		else {
			ON_CLICK_STORE_GEM();
		}
	}

	public void ON_CLICK_STORE_GOLD_BUY1() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GOLD_BUY1");
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(1)) {
			EVENT_STORE_BUY_GOLD(1);
		}
		else {
			ON_CLICK_STORE_GEM();
		}
	}

	public void ON_CLICK_STORE_GOLD_BUY2() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GOLD_BUY2");
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(2)) {
			EVENT_STORE_BUY_GOLD(2);
		}
		else {
			ON_CLICK_STORE_GEM();
		}
	}

	public void ON_CLICK_STORE_GOLD_BUY3() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GOLD_BUY3");
		if (N5Inven.Static.haveGem >= LsIApManager.Static.GetUseGemFromGoldStore(3)) {
			EVENT_STORE_BUY_GOLD(3);
		}
		else {
			ON_CLICK_STORE_GEM();
		}
	}
	#endregion
	#region 钻石界面相关
	public void ON_CLICK_STORE_GEM() {
		Debug.Log("lordetec--N5GameMaster--点击商店钻石按钮");
		MyAdvertisementManager.OnShowBannerAds(false);
		if (MyAdvertisementManager.OnGetMediaFlag() != 0) // 网络状态在手机的状态下
		{
			MyAdvertisementManager.OnShowNativeAds(5);
		}
		storeGemRoot.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_CLOSE);
		storeGoldRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GOLD_CLOSE);

		// gem数字表示
		SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);

		// gold数字表示
		SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
		textStoreGemNumberFree.text = N5Config.Static.storeGemNumberProductFree.ToString();
		textStoreGemNumber0.text = LsIApManager.Static.GetGiveGemFromGemStore(0).ToString();
		textStoreGemNumber1.text = LsIApManager.Static.GetGiveGemFromGemStore(1).ToString();
		textStoreGemNumber2.text = LsIApManager.Static.GetGiveGemFromGemStore(2).ToString();
		textStoreGemNumber3.text = LsIApManager.Static.GetGiveGemFromGemStore(3).ToString();
		textStoreGemPrice0.text = LsIApManager.Static.GetPriceFromGemStore(0).ToString();
		textStoreGemPrice1.text = LsIApManager.Static.GetPriceFromGemStore(1).ToString();
		textStoreGemPrice2.text = LsIApManager.Static.GetPriceFromGemStore(2).ToString();
		textStoreGemPrice3.text = LsIApManager.Static.GetPriceFromGemStore(3).ToString();

		if (Time.timeScale > 0) {
			timeScaleOldKnightManage = Time.timeScale;
		}

		Time.timeScale = 0;

		// Stopping before starting keeps a second copy from running when the store reopens.
		StopCoroutine("TextRefreshStoreGemADRemainTime");
		StartCoroutine("TextRefreshStoreGemADRemainTime");
	}

	private IEnumerator CoroutineAdDisplayTimeCheckGem() {
		while (true) {
			textGemShopAdTime.text =
				N5Application.Static.saveData._adDisplayTime.ToString(
					System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
			yield return null;
		}
	}

	public void ON_CLICK_STORE_GEM_CLOSE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GEM_CLOSE--关闭钻石界面");
		MyAdvertisementManager.OnHideBannerAds();
		storeGemRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_CLOSE);
		Time.timeScale = timeScaleOldKnightManage >= 1 ? timeScaleOldKnightManage : 1;
		StopCoroutine("TextRefreshStoreGemADRemainTime");
		if (needGobackStore) {
			needGobackStore = false;
			ON_CLICK_KNIGHT_MANAGE();
		}
	}

	/// <summary>
	/// 用game内钻石商店进入广告所用
	/// </summary>
	/// <param name="isComplete"></param>
	public void CallbackAdsFinishedStore(bool isComplete) {
		if (isComplete) {
			N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
			N5Application.Static.Save();
			SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
			SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
			SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
			SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
			EVENT_REFRESH_UI();
			StartCoroutine("CoruotineEffectAddGem", N5Config.Static.storeGemNumberProductFree);

			// 广告时间
			N5Application.Static.saveData.SaveADDisplayTime();
			buttonClearWatchAd.interactable = false;
		}
	}

	/// <summary>
	/// 用返回主画面的视频广告为清算缺gem
	/// </summary>
	/// <param name="isComplete"></param>
	public void CallbackAdsFinishedClear(bool isComplete) {
		if (isComplete) {
			N5Inven.Static.haveGem += N5Config.Static.storeGemNumberProductFree;
			N5Application.Static.Save();
			SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
			SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGemHaveGold);
			SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);
			SetDigitWithScaling(N5Inven.Static.haveGold, textStoreGoldHaveGold);
			EVENT_REFRESH_UI();
			StartCoroutine("CoruotineEffectAddGem", N5Config.Static.storeGemNumberProductFree);

			// 広告时间
			buttonClearWatchAd.interactable = false;
		}
	}

	public void ON_CLICK_STORE_GEM_MESSAGE_CONFIRM() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GEM_MESSAGE_CONFIRM");
		objectStoreMessage.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
	}

	public void ON_CLICK_STORE_GEM_FREE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GEM_FREE");
		LsAdHelper.Static.PlayAds(CallbackAdsFinishedStore);
	}

	public void ON_CLICK_STORE_GEM_BUY0() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GEM_BUY0");
		// Purchases are blocked until the config has finished loading; a message is shown instead.
		if (!N5Data.Static.GetConfig().readDone) {
			objectStoreMessage.SetActive(true);
			N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
		}
		else {
			LsIApManager.Static.BuyProductID("gem_01"); // 付费
		}
	}

	public void ON_CLICK_STORE_GEM_BUY1() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GEM_BUY1");
		if (!N5Data.Static.GetConfig().readDone) {
			objectStoreMessage.SetActive(true);
			N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
		}
		else {
			LsIApManager.Static.BuyProductID("gem_02"); // 付费
		}
	}

	public void ON_CLICK_STORE_GEM_BUY2() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GEM_BUY2");
		if (!N5Data.Static.GetConfig().readDone) {
			objectStoreMessage.SetActive(true);
			N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
		}
		else {
			LsIApManager.Static.BuyProductID("gem_03"); // 付费
		}
	}

	public void ON_CLICK_STORE_GEM_BUY3() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_STORE_GEM_BUY3");
		if (!N5Data.Static.GetConfig().readDone) {
			objectStoreMessage.SetActive(true);
			N5SceneManager.Static.RegisterClose(ON_CLICK_STORE_GEM_MESSAGE_CONFIRM);
		}
		else {
			LsIApManager.Static.BuyProductID("gem_04"); // 付费
		}
	}

	private IEnumerator CoroutineDeactiveStoreGemFrontLayer() {
		// Realtime wait so it still ends while timeScale is 0 in the stores.
		yield return new WaitForSecondsRealtime(0.3f * 2);
		storeGemFrontLayer.SetActive(false);
	}
	#endregion
	#region 退出界面相关
	public void ON_CLICK_EXIT_CONFIRM() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_EXIT_CONFIRM");
		Application.Quit();
	}

	public void ON_CLICK_EXIT_CANCEL() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_EXIT_CANCEL");
		EnableExitPopup(false);
	}
	#endregion
	#region 个人设置界面相关
	#region 备份功能相关
	IEnumerator CoroutineDisableBackupButton() {
		buttonBackup.interactable = false;
		buttonRestore.interactable = false;
		// Realtime wait so the buttons come back even while timeScale is 0.
		yield return new WaitForSecondsRealtime(3);
		buttonBackup.interactable = true;
		buttonRestore.interactable = true;
	}

	public void ON_CLICK_SETTING_AS() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_SETTING_AS");
		rootSettingASMessage.SetActive(true);
	}

	public void ON_CLICK_SETTING_AS_CONFIRM_YES() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_SETTING_AS_CONFIRM_YES");
		N5DataConfig config = N5Data.Static.GetConfig();
		// Support entries are keyed by the local social user id.
		if (config.dictionaryCS.ContainsKey(Social.localUser.id)) {
			N5DataConfig.CSItem item = config.dictionaryCS[Social.localUser.id];
			// Each support entry is applied once: it runs only when its seq is newer than the
			// stored one, and the stored seq is raised after applying.
			if (item != null && item.seq > EncryptedPlayerPrefs.GetInt("AS_SEQ_NUMBER", 0)) {
				if (item.gem_add > 0) {
					N5Inven.Static.haveGem += item.gem_add;
				}
				// This runs after gem_add, so a replacement value overrides any addition made from
				// the same entry.
				if (item.gem_replace > 0) {
					N5Inven.Static.haveGem = item.gem_replace;
				}
				// Exp and level are each written only when both are positive, so one is never
				// changed without the other.
				if (item.princess_exp > 0 && item.princess_level > 0) {
					N5Inven.Static.princessExp = item.princess_exp;
				}
				if (item.princess_exp > 0 && item.princess_level > 0) {
					N5Inven.Static.princessLevel = item.princess_level;
				}
				if (item.wave > 0) {
					N5Inven.Static.waveRecent = item.wave;
				}
				buttonSettingAS.gameObject.SetActive(false);
				EncryptedPlayerPrefs.SetInt("AS_SEQ_NUMBER", item.seq);
				N5Application.Static.Save();
				LsEventListener.Broadcast("EVENT_REFRESH_UI");
				StartCoroutine(DataBackup());
			}
		}

		rootSettingASMessage.SetActive(false);
	}

	IEnumerator CoroutineUploadASResult() {
		yield return new WaitForSecondsRealtime(1.2f);

		MacawDataUploadResult.MacawDataUploadResultReuestDTO dto = new MacawDataUploadResult.MacawDataUploadResultReuestDTO();
		yield return null;
	}

	public void ON_CLICK_SETTING_AS_CONFIRM_NO() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_SETTING_AS_CONFIRM_NO");
		rootSettingASMessage.SetActive(false);
	}

	public void ON_CLICK_SETTING_NICK_COPY() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_SETTING_NICK_COPY");
		UniClipboard.SetText(textSettingNick.text); // 复制到剪贴板
	}

	public void ON_CLICK_SETTING_BACKUP() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_SETTING_BACKUP");
		if (LsGPGS.Static.isLogined) {
			N5Application.Static.BackupToCloud();
		}
		else {
			// When not signed in, sign-in starts first and a message is shown. Backup is not
			// started here.
			StartCoroutine(Signin());
			backupMessageRoot.SetActive(true);
			N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
			textBackupMessage.text = N5Data.Static.GetString(10120); // 正在登陆。。。。。。
		}

		StartCoroutine("CoroutineDisableBackupButton");
	}

	public void ON_CLICK_SETTING_RESTORE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_SETTING_RESTORE");
		backupWarnRoot.SetActive(true);
		// The restore warning takes over the back action from the backup message.
		N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
		N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_BACKUP_WARN_CANCEL);
	}

	public void ON_CLICK_SETTING_BACKUP_CLOSE() {
		Debug.Log("lordetec--N5GameMaster--ON_CLICK_SETTING_BACKUP_CLOSE");
		backupMessageRoot.SetActive(false);
		N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_BACKUP_CLOSE);
	}
	#endregion
	#endregion
}
