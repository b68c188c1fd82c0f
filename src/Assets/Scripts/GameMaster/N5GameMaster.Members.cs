/*
 * Holds the scene references and the play state of the game master, and drives the game flow.
 * Awake makes this instance Static and registers each EVENT_* method with LsEventListener by name,
 * so broadcasts anywhere reach these handlers. The handlers then move the state machine with
 * SetNextState, mostly guarded by m_State. LsState runs the coroutine named after each state. Gold
 * takes this path: a kill starts CoroutineFlyGold, FlyGold launches a pooled coin, and on arrival
 * EVENT_ADD_GOLD credits N5Inven and queues the amount in listAddGold. The inventory, the save
 * data and the config are reached through their Static instances.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PelvovelGuard;

// N5GameMaster: its fields, life cycle, state coroutines and the event handlers of the game flow.
public partial class N5GameMaster
{
	public Text knightArrivePower;
	public Text textAdWatchReward;
	public Text textBackupMessage;
	public Text textBest;
	public Text textCannonBuyPrice;
	public Text textCannonNonActiveMessage;
	public Text textChallengeCostGem;
	public Text textChallengeCostTime;
	public Text textChallengeFreeTryResetTime;
	public Text textClearAdRewardGem;
	public Text textClearBestScore;
	public Text textClearFailMessage;
	public Text textClearMessage;
	public Text textClearReward;
	public Text textClearStageNo;
	public Text textGCKnightCost;
	public Text textGCKnightPower;
	public Text textGemReward;
	public Text textGemShopAdTime;
	public Text textGetSpecialAttack;
	public Text textGetSpecialDesc;
	public Text textGetSpecialDesc2;
	public Text textGetSpecialName;
	public Text textGold;
	public Text textGoldReward;
	public Text textGoldShopAdTime;
	public Text textHaveGem;
	public Text textHaveGemInGame;
	public Text textHaveGoldInGame;
	public Text textHaveMax;
	public Text textKnightDisplayNormalNewArrive;
	public Text textKnightDisplaySpecialNewArrive;
	public Text textKnightManageGemHave;
	public Text textKnightManageGoldHave;
	public Text textKnightNew;
	public Text textKnightNumber;
	public Text textKnightNumberTotal;
	public Text textKnightPower;
	public Text textKnightSpecialDetail;
	public Text textKnightSpecialDetail2;
	public Text textKnightSpecialDetailName;
	public Text textKnightSpecialDetailPower;
	public Text textKnightSpecialDetailPowerUp;
	public Text textLevelupDesc1;
	public Text textLevelupDesc2;
	public Text textLevelupDesc3;
	public Text textLevelupDesc4;
	public Text textLevelupHave;
	public Text textLevelupHaveMax;
	public Text textLevelupHealth;
	public Text textLevelupNext;
	public Text textLevelupValueSkill1;
	public Text textLevelupValueSkill1Next;
	public Text textLevelupValueSkill2;
	public Text textLevelupValueSkill2Next;
	public Text textLine;
	public Text textPricessHP;
	public Text textPricessHPMax;
	public Text textPrincessLevel;
	public Text textPrincessLevelStart;
	public Text textQuickKnightMax1;
	public Text textQuickKnightMax2;
	public Text textQuickKnightMax3;
	public Text textQuickKnightMax4;
	public Text textQuickKnightMax5;
	public Text textQuickReqRevel1;
	public Text textQuickReqRevel2;
	public Text textQuickReqRevel3;
	public Text textQuickReqRevel4;
	public Text textQuickReqRevel5;
	public Text textReviewMessage;
	public Text textSettingNick;
	public Text textSkill1;
	public Text textSkill3;
	public Text textSkillPower1;
	public Text textSkillPower2;
	public Text textSkillPower3;
	public Text textStageQMode;
	public Text textStoreGemAdRemainTime;
	public Text textStoreGemHaveGem;
	public Text textStoreGemHaveGold;
	public Text textStoreGemNumber0;
	public Text textStoreGemNumber1;
	public Text textStoreGemNumber2;
	public Text textStoreGemNumber3;
	public Text textStoreGemNumberFree;
	public Text textStoreGemPrice0;
	public Text textStoreGemPrice1;
	public Text textStoreGemPrice2;
	public Text textStoreGemPrice3;
	public Text textStoreGoldAdRemainTime;
	public Text textStoreGoldChangeGold0;
	public Text textStoreGoldChangeGold1;
	public Text textStoreGoldChangeGold2;
	public Text textStoreGoldChangeGold3;
	public Text textStoreGoldHaveGem;
	public Text textStoreGoldHaveGold;
	public Text textStoreGoldNumberFree;
	public Text textStoreGoldUseGem0;
	public Text textStoreGoldUseGem1;
	public Text textStoreGoldUseGem2;
	public Text textStoreGoldUseGem3;
	public Text textTimeLineRemain;
	public Text textUpgradeDoneAttack;
	public Text textUpgradeDoneAttackPrev;
	public Text textUpgradeDoneDesc;
	public Text textUpgradeDoneDesc2;
	public Text textUpgradeDoneDesc2Prev;
	public Text textUpgradeDoneDescPrev;
	public Text textUpgradeDoneTitle;
	public Text textVersion;
	public Text textWatchAdReward;
	public Text textWatchAdRewardInGame;
	public Text textWave;
	public Text textWaveLineCurrent;
	public Text textWaveLineEnd;

	public GameObject backupMessageRoot;
	public GameObject backupWarnRoot;
	public GameObject bossAlertRoot;
	public GameObject bottomRoot;
	public GameObject buttonSkillMetoInGame;
	public GameObject buttonSkillSpearInGame;
	public GameObject cannonBallContents;
	public GameObject cannonBallTemplate;
	public GameObject cannonBuyConfirm;
	public GameObject canvasLanguage;
	public GameObject canvasRestart;
	public GameObject canvasRoot;
	public GameObject canvasSetting;
	public GameObject clearRoot;
	public GameObject counterContainer;
	public GameObject eventPopupRoot;
	public GameObject exitRoot;
	public GameObject exitRootWithCross;
	public GameObject freeRewardButton;
	public GameObject gameRoot;
	public GameObject imagetipDrag;
	public GameObject imagetipFinger;
	public GameObject imagetipFire;
	public GameObject imagetipTouch;
	public GameObject knightArriveTip;
	public GameObject knightContents;
	public GameObject knightObject;
	public GameObject knightSharePermission;
	public GameObject knightSpecialDetail;
	public GameObject knightTemplate;
	public GameObject knightTemplateSpecial;
	public GameObject levelupRoot;
	public GameObject objectMonthlySaleStartCenter;
	public GameObject objectMonthlySaleStoreTop;
	public GameObject objectSmokeRoot;
	public GameObject objectSpearMark;
	public GameObject objectStoreGemFrontLayer;
	public GameObject objectStoreMessage;
	public GameObject pauseRoot;
	public GameObject prefabCanvasPlay;
	public GameObject princessRoot;
	public GameObject princessUpgradeUI;
	public GameObject quickModeOb;
	public GameObject resultRoot;
	public GameObject reviewIcon;
	public GameObject reviewOK;
	public GameObject reviewRoot;
	public GameObject rootAlert;
	public GameObject rootAlertLeft;
	public GameObject rootAlertRight;
	public GameObject rootApplinkPopup;
	public GameObject rootArrivePopup;
	public GameObject rootCannonballView;
	public GameObject rootChallenge;
	public GameObject rootChallengeCost;
	public GameObject rootGC;
	public GameObject rootGuideCannonManage;
	public GameObject rootGuideCannonPurchase;
	public GameObject rootGuideCannonUpgrade;
	public GameObject rootGuideKnightManage;
	public GameObject rootGuideKnightManageButton;
	public GameObject rootGuideSkillMetho;
	public GameObject rootGuideSkillSpear;
	public GameObject rootKnightView;
	public GameObject rootLevelupUnlock;
	public GameObject rootMsg;
	public GameObject rootSettingASMessage;
	public GameObject rootTimeLineText;
	public GameObject rootWaveNormal;
	public GameObject rootWaveQuick;
	public GameObject shareRoot;
	public GameObject startRoot;
	public GameObject storeGemFrontLayer;
	public GameObject storeGemRoot;
	public GameObject storeGoldRoot;
	public GameObject textGetReFreeRewardMore;
	public GameObject tileChangeBonus;
	public GameObject tipArrow;
	public GameObject tipKnightManage;
	public GameObject tipKnightManageRemove;
	public GameObject tipKnightUpgrade;
	public GameObject tipKnightUpgrade1;
	public GameObject tipMob1;
	public GameObject tipMob2;
	public GameObject tipObject;
	public GameObject tipRecall;
	public GameObject tipShoot;
	public GameObject tipSkill1;
	public GameObject tipSkill2;
	public GameObject tipSkill3;
	public GameObject tipSquareA;
	public GameObject tipSquareB;
	public GameObject tipTapRoot;
	public GameObject topRoot;

	public Image imageAppLink;
	public Image imageAppLinkKorean;
	public Image imageBackupAndroid;
	public Image imageBackupIOS;
	public Image imageBossAlert;
	public Image imageClearNewRecord;
	public Image imageClearShareIconApple;
	public Image imageClearShareIconGoogle;
	public Image imageClearTitleEng;
	public Image imageClearTitleJap;
	public Image imageClearTitleKor;
	public Image imageGameLogo;
	public Image imageGameLogoJapan;
	public Image imageGameLogoJapanTileChange;
	public Image imageGameLogoKorean;
	public Image imageGameLogoKoreanTileChange;
	public Image imageGameLogoTileChange;
	public Image imageGameOver;
	public Image imageGameStart;
	public Image imageGaugeExp;
	public Image imageGCKnight;
	public Image imageGetSpecialKnightIcon;
	public Image imageGoldBG;
	public Image imageKnightManage0;
	public Image imageKnightManage1;
	public Image imageKnightManage2;
	public Image imageKnightManageCannonIcon;
	public Image imageKnightManageHeroIcon;
	public Image imageKnightSpecialDetail;
	public Image imageKnightSpecialDetailLevel;
	public Image imageKnightSpecialDetailPowerup;
	public Image imageLevelupUnlockBlack;
	public Image imageLevelupUnlockKnight;
	public Image imageLevelupValueSkill1Arrow;
	public Image imageLevelupValueSkill2Arrow;
	public Image imageMobMoveTimer;
	public Image imagePricessHP;
	public Image imageRestoreAndroid;
	public Image imageRestoreIOS;
	public Image imageSecondArrow;
	public Image imageStarAfter;
	public Image imageStarBefore;
	public Image imageStoreGemWatchAd;
	public Image imageStoreGoldWatchAd;
	public Image imageTileChange;
	public Image imageUpgradeDoneIcon;
	public Image imageWarningMobApproach;
	public Image knightArriveIcon;

	public Button buttonAchievementAndroid;
	public Button buttonAchievementIOS;
	public Button buttonAppLink;
	public Button buttonApplinkPopup;
	public Button buttonBackup;
	public Button buttonClearNext;
	public Button buttonClearOK;
	public Button buttonClearWatchAd;
	public Button buttonCloseUpgradeDone;
	public Button buttonContinue;
	public Button buttonDatabakcup;
	public Button buttonDataRestore;
	public Button buttonKnightManage;
	public Button buttonKnightManageDelete;
	public Button buttonLeaderBoardAndroid;
	public Button buttonLeaderBoardIOS;
	public Button buttonLeaderboardResult;
	public Button buttonLogout;
	public Button buttonPause;
	public Button buttonQuickChallenge1;
	public Button buttonQuickChallenge2;
	public Button buttonQuickChallenge3;
	public Button buttonQuickChallenge4;
	public Button buttonQuickChallenge5;
	public Button buttonQuickChallengeRecall;
	public Button buttonRestore;
	public Button buttonSettingAS;
	public Button buttonSettingClose;
	public Button buttonShopGem;
	public Button buttonSkill1;
	public Button buttonSkill2;
	public Button buttonSkill3;
	public Button buttonStoreGemWatchAd;
	public Button buttonStoreGoldWatchAd;
	public Button buttonWatchAd;

	public bool aimStarted;
	public bool canSkillMeteoPerWave;
	public bool canSkillSpearPerWave;
	public bool forceBreakAlert;
	public bool gameStarted;
	public bool haveAdWatch;
	public bool haveReachedFinalWave;
	public bool isEnableCountdown;
	public bool needGobackStore;
	public bool needUpdateSkillButton;
	public bool newRecord;
	public bool onArrangeKnightItem;
	public bool onClicked;
	public bool onFireballMark;
	public bool onMessage;
	public bool onPressed;
	public bool permissionDenied;
	public bool permissionGranted;
	public bool testFxMode;

	public int cannonRecentSelected;
	public int currentTileSet;
	public int kinghtGetRecentID;
	public int knightNumberOnManage;
	public int knightPowerOnManage;
	public int knightStrongestOnManage;
	public int maxContentCannonballInManage;
	public int maxContentListInManage;
	public int princessHP;
	public int quickModeMaxKnight;
	public int quickModeStartStage;
	public int recentChallengeRequireGem;
	public int tipClearCount;
	public int watchAdCount;

	public Toggle toggleApplinkPopup;
	public Toggle toggleBGM_Off;
	public Toggle toggleBGM_On;
	public Toggle toggleFxSound_Off;
	public Toggle toggleFxSound_On;
	public Toggle toggleJoinWar;
	public Toggle toggleKnightDisplayCannon;
	public Toggle toggleKnightDisplayNormal;
	public Toggle toggleKnightDisplaySpecial;
	public Toggle toggleQuality_High;
	public Toggle toggleQuality_Low;

	public Vector3 clickPosition;
	public Vector3 knightDisplayFrom;
	public Vector3 knightDisplayTo;
	public Vector3 movePosition;
	public Vector3 movePositionPrev;
	public Vector3 originalLocalScaleAlert;
	public Vector3 originalLocalScaleGold;
	public Vector3 positionDelata;
	public Vector3 releasePosition;

	public float lockAccum;
	public float mobForceRate;
	public float mobSpeedFactor;
	public float moneyBombTimer;
	public float stateAccumtimer;
	public float timeScaleOldKnightManage;
	public float timeScaleOldLevelup;

	public Animator animGCEnd;
	public Animator animGCStart;
	public Animator animGetSpecial;
	public Animator animUpgradeDone;

	public GameObject[] arrayArrivePopup;
	public GameObject[] arrayLevelGrahpic;
	public GameObject[] arrayObjectMonthlySaleAdd;
	public GameObject[] arrowLevelup;

	public RawImage imageApplinkPopup;
	public RawImage rawImageCrossPopup;
	public RawImage rawImagePopup;

	/// <summary>
	/// Created with the object, so these wrappers are never null when the play values are read or
	/// written.
	/// </summary>
	public CSecureVar<int> secureCurrentLine = new CSecureVar<int>();
	public CSecureVar<int> secureCurrentStage = new CSecureVar<int>();
	public CSecureVar<int> secureCurrentWave = new CSecureVar<int>();

	public Image[] arrayImageCannonSlot;
	public Image[] arrayTipOnClear;

	public Dictionary<int, int> dicKnightHaveID = new Dictionary<int, int>();
	public Dictionary<int, int> dicKnightHaveIDReserve = new Dictionary<int, int>();

	public List<int> listKnightHaveID = new List<int>();
	/// <summary>
	/// Table ids of knights got for the first time, appended by EVENT_SPAWN_KNIGHT_ARRIVE, one
	/// entry per first arrival.
	/// </summary>
	public List<int> listNewKnightId = new List<int>();

	public ParticleSystem particleGold;
	public ParticleSystem particleLevelup;

	public Sprite spriteCannonEmpty;
	public Sprite spriteCannonOccufied;

	public Button[] arrayButtonCannonSlot;

	public Texture[] arrayLevelFoothold;

	public Toggle[] arrayToggleNewArriveNoPopup;

	public RectTransform[] arrayTransformCannon;

	public Texture2D assetCurrent;

	public N5UIDialogUpgrade dialogUpgrade;

	public Dictionary<int, N5UIListItemKnight> dicListItemKnight = new Dictionary<int, N5UIListItemKnight>();

	public Dropdown dropDownLanguage;

	public N5EnemyForce enemyForce;

	public string findTheCatStr;

	/// <summary>
	/// Static, so the choice survives beyond this instance; EVENT_NEXT_WAVE reads it to pick
	/// BREAK_ONESHOT for CHALLENGE and BREAK otherwise.
	/// </summary>
	public static GameMode gameMode = GameMode.NORMAL;

	public long goldReward;

	public KnightDisplay knightDisplay;

	public BackgroundManager backgourndManager;

	/// <summary>
	/// Filled by EVENT_ADD_GOLD with one entry per paying coin, holding its big flag and amount.
	/// </summary>
	public List<N5UIDigitEffect.AddGoldData> listAddGold = new List<N5UIDigitEffect.AddGoldData>();

	public List<GameObject> listFireballMarkTemp = new List<GameObject>();

	public List<N5UIListItemCannonball> listListItemCannonball = new List<N5UIListItemCannonball>();

	public OrbitCamera orbitCamera;

	public ParticleSystemRenderer particleGoldRender;

	public AndroidPermission permissionCheck;

	public N5UnitPlayer playerScript;

	public U5GameUILevelSection princessLevelUpgradeSection;

	public ScrollRect scrollRectKnightManage;

	public N5SpellManager spellManager;

	/// <summary>
	/// Set in Awake, so it points at the instance that woke last.
	/// </summary>
	public static N5GameMaster Static;

	public UITexture textureBoss;

	public RectTransform transformKnightSpecialDetail;

	public Transform transformSpawnPlayer;

	//=============================================================================
	// Life cycle
	//=============================================================================

	void Awake()
	{
		// Assigned before any listener is added, so code reached through a handler can already use
		// Static.
		Static = this;

		// every EVENT_* handler of the class
		foreach (System.Reflection.MethodInfo method in GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
		{
			// Matching goes by the name prefix only, over public and non-public instance methods.
			// Giving a new handler the EVENT_ prefix is enough to register it, and renaming one
			// away from the prefix drops it without any error.
			if (method.Name.StartsWith("EVENT_"))
			{
				// Registered under the method's own name, so a broadcast of that name, such as
				// EVENT_END_OF_GAME in EVENT_SET_DAMAGE, is routed to the method of that name on
				// this object.
				LsEventListener.AddListener(method.Name, this);
			}
		}
	}

	void OnDestroy()
	{
		// Called with the same object that Awake registered, so broadcasts stop reaching this
		// master once it is destroyed.
		LsEventListener.RemoveListener(this);
	}

	// LsState starts the coroutine "<STATE>_STATE" of each State.
	IEnumerator PREFARE_STATE()
	{
		// Started alongside and not awaited: the PREFARE state's own coroutine is only
		// CoroutineInit.
		StartCoroutine(CoroutineAddGold());
		// Returns the enumerator rather than yielding, so the state runs CoroutineInit's steps
		// directly.
		return CoroutineInit();
	}
	/// <summary>
	/// Each wrapper only forwards an enumerator. The method names must stay exactly
	/// "&lt;STATE&gt;_STATE" or the state runs nothing.
	/// </summary>
	IEnumerator GOTO_IDLE_STATE() { return CoroutineGotoIdle(); }
	IEnumerator IDLE_STATE() { return CoroutineIdle(); }
	IEnumerator GOTO_READY_STATE() { return CoroutineGotoGame(); }
	IEnumerator READY_STATE() { return CoroutineReady(); }
	IEnumerator ON_GAME_STATE() { return CoroutineOnGame(); }
	IEnumerator BREAK_STATE() { return CoroutineStageClear(); }
	/// <summary>
	/// BREAK_ONESHOT, which EVENT_NEXT_WAVE picks in challenge mode, runs the stage-start coroutine
	/// and skips the clear screen that BREAK shows.
	/// </summary>
	IEnumerator BREAK_ONESHOT_STATE() { return CoroutineStageStart(); }
	IEnumerator END_STATE() { return CoroutineGameOver(); }

	// The start buttons (continue, challenge, restart, play dialog) leave the title screen.
	void EVENT_START_GAME()
	{
		// The IDLE guard keeps a second press, or a press in any other state, from restarting the
		// flow.
		if (m_State == State.IDLE)
		{
			SetNextState(State.GOTO_READY);
		}
	}

	// The enemy force has cleared a wave: the clear screen (BREAK) for the wave it moves on to.
	void EVENT_NEXT_WAVE(int inWave, bool isLastWave)
	{
		currentWave = inWave;
		haveReachedFinalWave = isLastWave;
		// Both skills become usable again at every wave clear.
		canSkillMeteoPerWave = true;
		canSkillSpearPerWave = true;
		SetNextState(gameMode == GameMode.CHALLENGE ? State.BREAK_ONESHOT : State.BREAK);
	}

	// The enemy force moved on to another stage of the wave: the line on the HUD.
	void EVENT_NEXT_STAGE(int inStage)
	{
		currentStage = inStage;
		// Line within the wave, capped at the wave's length. If the wave starts at stage 21, stage
		// 23 gives 23-21+1 = 3. On a 5-stage wave, stage 30 gives min(10, 5) = 5. currentWave must
		// already hold the new wave, which EVENT_NEXT_WAVE sets.
		currentLine = Mathf.Min(inStage - N5Data.Static.GetStartStageFromWave(currentWave) + 1, N5Data.Static.GetWaveLength(currentWave));
		textLine.text = currentLine.ToString();
		textWaveLineCurrent.text = currentLine.ToString();
		textStageQMode.text = currentStage.ToString();
		StartCoroutine(CoroutineGuideSpear());
	}

	// A monster reached the wall; at no HP the game is over.
	void EVENT_SET_DAMAGE(int inDamage)
	{
		// StartCoroutine runs the HP coroutine up to its first yield before returning. The check
		// below therefore sees princessHP as it stands at that point.
		StartCoroutine(CoroutineAddPrincessHP(-inDamage));
		// The ON_GAME guard makes the game over happen once. Damage that arrives after END is set
		// neither sets END again nor broadcasts again.
		if (princessHP <= 0 && m_State == State.ON_GAME)
		{
			SetNextState(State.END);
			LsEventListener.Broadcast("EVENT_END_OF_GAME");
		}
	}

	// A killed monster drops its gold.
	void EVENT_KILL_ENEMY(N5UnitBlock inMob)
	{
		// No delay for an ordinary kill; boss kills pass their own delay through
		// EVENT_KILL_ENEMY_BOSS.
		StartCoroutine(CoroutineFlyGold(0f, inMob));
	}

	// Gold that has reached the counter; only the paying coin of a drop adds.
	void EVENT_ADD_GOLD(int inGold, bool isBig, bool needGoldPlus)
	{
		// A coin sent with needGoldPlus false is shown only; its amount is neither credited nor
		// queued.
		if (!needGoldPlus)
			return;
		N5Inven.Static.haveGold += inGold;
		listAddGold.Add(new N5UIDigitEffect.AddGoldData(isBig, inGold));
		// Refreshes every gold display at once, so each paying coin updates the counters as it
		// lands.
		EVENT_REFRESH_UI();
	}

	void EVENT_ADD_GEM(int inGem)
	{
		// Started by its string name, which must match the method's spelling. The gem is credited
		// and saved right away, without waiting for the effect.
		StartCoroutine("CoruotineEffectAddGem", inGem);
		N5Inven.Static.haveGem += inGem;
		N5Application.Static.Save();
	}

	// The time left until the monsters move; below 0 the timer is off.
	void EVENT_UI_SET_MOBMOVE_TIMER(float inRemain, float inInterval)
	{
		// Fraction of the interval left: 1.5 s of 3 s gives 0.5. A negative remain empties the
		// gauge.
		imageMobMoveTimer.fillAmount = inRemain < 0 ? 0 : inRemain / inInterval;
	}

	// Monsters near the wall: the warning on the HUD until they move off or the wave breaks.
	void EVENT_MONSTER_APPROACH_WARNING(bool inEnable)
	{
		// Starts the warning only when it is hidden, and asks it to stop only when it is shown, so
		// repeated events with the same value do nothing. The stop goes through forceBreakAlert
		// and leaves the image alone here.
		if (inEnable && !imageWarningMobApproach.gameObject.activeSelf)
			StartCoroutine(CoroutineTutorialWarningMobApproach());
		else if (!inEnable && imageWarningMobApproach.gameObject.activeSelf)
			forceBreakAlert = true;
	}

	// A new game from N5SceneManager.startWave: full HP, HUD, player and enemies cleared.
	void Reset()
	{
		// Full HP for the current level, the same maximum EVENT_RECOVER_HP heals up to.
		princessHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
		canSkillMeteoPerWave = true;
		canSkillSpearPerWave = true;
		newRecord = false;
		// The UI is set back first. The player and the enemy force are reset before the final
		// refresh, so the refresh shows the new game's values.
		InitUIControl();
		playerScript.Reset();
		enemyForce.Reset();
		EVENT_REFRESH_UI();
	}

	// Started by name too (StartCoroutine("Signin")).
	IEnumerator Signin()
	{
		// Forwards the enumerator so that a coroutine started by this name runs WaitAndSignin.
		return WaitAndSignin();
	}

	void LoginCallback(bool success)
	{
		// The logout and leaderboard buttons follow the sign-in result. Only a success clears the
		// logged-out flag in PlayerPrefs; a failure leaves the flag as it was.
		buttonLogout.interactable = success;
		buttonLeaderboardResult.interactable = success;
		if (success)
			PlayerPrefs.SetInt("STATE_LOG_OUT", 0);
	}

	//=============================================================================
	// Event
	//=============================================================================

	// Gold, gem, level, exp and wave on every screen that shows them.
	void EVENT_REFRESH_UI()
	{
		int level = N5Inven.Static.princessLevel;
		SetDigitWithScaling(N5Inven.Static.haveGold, textGold);
		SetDigitWithScaling(N5Inven.Static.haveGold, textHaveGoldInGame);
		SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGem);
		SetDigitWithScaling(N5Inven.Static.haveGem, textHaveGemInGame);
		SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
		SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);
		textPrincessLevel.text = level.ToString();
		textHaveMax.text = N5Data.Static.GetMaxKnightLevelTable(level).ToString();
		textWave.text = currentWave.ToString();

		// Gauge within the current level. With the table giving 100 for level 2 and 250 for level
		// 3, a level-3 princess with 175 exp fills (175-100)/150 = 0.5. Level 1 counts from 0, and
		// a level whose table value does not rise shows a full gauge.
		long expFrom = level > 1 ? N5Data.Static.GetExpFromLevelTable(level - 1) : 0;
		long expTo = N5Data.Static.GetExpFromLevelTable(level);
		imageGaugeExp.fillAmount = expTo > expFrom ? (float)(N5Inven.Static.princessExp - expFrom) / (expTo - expFrom) : 1;
	}

	// The skill and knight buttons depend on the player's state.
	void EVENT_PLAYER_STATE(N5UnitPlayer.State inState)
	{
		// Only raises a flag, so the skill buttons are updated later and not inside this event.
		needUpdateSkillButton = true;
	}

	// Exp that does not reach the next level.
	void FlytoAddExp(Vector3 inFromPosition, int inAddExp)
	{
		N5Inven.Static.princessExp += inAddExp;
		// Adds with no level check, then refreshes so the gauge shows the new exp.
		EVENT_REFRESH_UI();
	}

	// One coin flies from the mob to the gold counter (N5UIScore); it pays through EVENT_ADD_GOLD when it arrives.
	void FlyGold(N5UnitBlock inMob, bool isBig, bool needGoldPlus)
	{
		// The amount is fixed when the coin is launched, from the mob's level and type and the
		// stage and wave current at that moment.
		int gold = N5Inven.Static.GetKillPoint(inMob.GetLevel(), inMob.typeMob, currentStage, currentWave);
		// A pooled coin, parented to the canvas without keeping its world position and placed at
		// the mob's screen point.
		GameObject coin = LsObjectPool.Static.Take("N5UIScore");
		coin.transform.SetParent(canvasRoot.transform, false);
		coin.transform.position = Camera.main.WorldToScreenPoint(inMob.transform.position);
		coin.SetActive(true);
		// Flies from the mob's screen point to the gold text. The amount and both flags travel
		// with the coin until EVENT_ADD_GOLD.
		coin.GetComponent<N5UIScore>().FlyTo(gold, coin.transform.position, textGold.transform.position, isBig, needGoldPlus);
	}

	// Speed of the state timers; -1 puts the normal speed back.
	void SetGameSpeed(float inSpeed)
	{
		// For example, 2 gives double speed, while 0, -1 or any value at or below zero gives 1.
		mobSpeedFactor = inSpeed > 0 ? inSpeed : 1.0f;
	}

	// The pending mob force rate drives the state timers.
	void FlushMobForceRate()
	{
		// Copies the rate as it is, with no check, unlike SetGameSpeed.
		mobSpeedFactor = mobForceRate;
	}

	// Game over of a normal game: the result screen with the wave reached and the best (ON_CLICK_EXIT closes it).
	void ProcessGameResult()
	{
		// Shows the wave reached and the saved best, and shows the new-record mark only if
		// newRecord was set during the game.
		textClearStageNo.text = currentWave.ToString();
		textClearBestScore.text = N5Application.Static.saveData.maxWave.ToString();
		imageClearNewRecord.gameObject.SetActive(newRecord);
		// Saved before the result screen opens.
		N5Application.Static.Save();
		resultRoot.SetActive(true);
	}

	//=============================================================================
	// Knight manager
	//=============================================================================

	void ON_CLICK_BUTTON_CANNON()
	{
		RefreshKnightManagePowerSection();
		// The power section is refreshed before the cannon damage.
		RefreshCannonDamage();
	}

	// Points the list at the knight got last.
	void SetRecentGameCenterKnightSlot()
	{
		// 0 or below means no knight has been got yet, so the list stays where it is.
		if (kinghtGetRecentID > 0)
			StartCoroutine(CoroutineIncreaseFrameKnightUpgrade(kinghtGetRecentID));
	}

	// Started by these names: the get-special and upgrade-done popups, the recent-knight slot.
	IEnumerator CoroutineGetSpecialKnight(int knightId)
	{
		return Start_GetSpecial(knightId);
	}

	IEnumerator CoroutineUpgradeDone(int knightId)
	{
		return Start_LevelUp(knightId);
	}

	/// <summary>
	/// Same coroutine as SetRecentGameCenterKnightSlot, under a name that can be started by string.
	/// </summary>
	IEnumerator CoroutineSetRecentGCKnightSlot(int knightId)
	{
		return CoroutineIncreaseFrameKnightUpgrade(knightId);
	}

	public static int CompareKnightID(int left, int right)
	{
		// Ascending by id, through plain subtraction.
		return left - right;
	}

	public static int CompareCannon(N5Inven.Cannon left, N5Inven.Cannon right)
	{
		// Cannons are sorted ascending by slot, and cannonballs ascending by level.
		return left.cannonSlot.CompareTo(right.cannonSlot);
	}

	public static int CompareCannonball(N5Inven.CannonBall left, N5Inven.CannonBall right)
	{
		return left.level.CompareTo(right.level);
	}

	// Number text: in full up to 9,999, then scaled (12.3K, 4.5M, 6.7B).
	public static void SetDigitWithScaling(long inValue, out string outText)
	{
		// Below 10,000 in size the number is written in full with group separators: 9,999 gives
		// "9,999" and -512 gives "-512".
		if (Math.Abs(inValue) < 10000)
		{
			outText = inValue.ToString("#,0");
			return;
		}
		double value = inValue;
		int unit = -1;
		do
		{
			// Divides by 1000 until the value rounded to one decimal is below 1000, or until the
			// unit reaches B. 12,345 gives 12.3K and 1,234,567 gives 1.2M. 5,000,000,000,000 stops
			// at B as "5000B".
			value /= 1000;
			unit++;
		}
		while (Math.Round(Math.Abs(value), 1) >= 1000 && unit < 2);
		// The sign is kept, so -12,345 gives "-12.3K". The format follows the current culture's
		// decimal separator.
		outText = value.ToString("0.#") + "KMB"[unit];
	}

	public static void SetDigitWithScaling(long inValue, Text inText)
	{
		string text;
		SetDigitWithScaling(inValue, out text);
		inText.text = text;
	}

	//=============================================================================
	// Storage permission (screenshot share)
	//=============================================================================

	// No runtime permission off Android: it counts as granted.
	void CheckStoragePermission()
	{
		OnCheckAlready();
	}

	void OnCheckAlready()
	{
		// Storage permission is granted here with no check.
		permissionGranted = true;
	}

	// Asked with an explanation first: the share stops, the popup tells why.
	void OnCheckExplain()
	{
		// A refusal after an explanation stops the share and opens the permission popup. The
		// popup's close is registered with the scene manager so that the back action closes it.
		permissionDenied = true;
		knightSharePermission.SetActive(true);
		N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_PERMISSION_CLOSE);
	}

	// Asked without explanation: the answer comes to OnRequestResult.
	void OnCheckNonExplain()
	{
	}

	void OnCheckFailed()
	{
		// Marks the permission as denied only.
		permissionDenied = true;
	}

	void OnRequestResult()
	{
		permissionGranted = true;
	}

	//=============================================================================
	// Settings, pause and exit
	//=============================================================================

	// Home from the pause: the game stops and the title comes back (gold and the wave reached stay).
	void EVENT_GOTO_IDLE()
	{
		// Only leaves a running game, so a press in any other state is ignored.
		if (m_State == State.ON_GAME)
		{
			// Stopping by name reaches only coroutines started with the same string. These names
			// must match how the skill and knight-manage checks were started.
			StopCoroutine("CoroutineCheckSkillButton");
			StopCoroutine("CoroutineKnaightManageButton");
			SetNextState(State.GOTO_IDLE);
		}
	}

	//=============================================================================
	// Social, review, share and start-up popups
	//=============================================================================

	// Started by name at a wave clear when a review is due.
	IEnumerator CoroutineReview()
	{
		// Forwards the enumerator so that the coroutine can be started by this name.
		return WAIT_AND_REVIEW_DONE();
	}

	//=============================================================================
	// Boss waves, special monsters, cannons, pets and effects
	//=============================================================================

	public Image imageMsgGood;
	public Image imageMsgNice;

	// The boss's coins fly from where it fell; the boss table's reward follows at the end of the boss battle.
	void EVENT_KILL_ENEMY_BOSS(N5UnitBlock inBoss, float inDelay)
	{
		// The boss's delay is passed on, so its coins leave later than an ordinary kill's.
		StartCoroutine(CoroutineFlyGold(inDelay, inBoss));
	}

	void EVENT_UI_MSG_BOSS_ALERT(string inImagePath)
	{
		StartCoroutine(CoroutineTutorialBossAlert(inImagePath));
	}

	// The boss killed / the board cleared.
	void EVENT_UI_MSG_GOOD(Vector3 inPosition)
	{
		// Both messages show for 1 second each.
		StartCoroutine(CoroutineTutorialMessage(imageMsgGood, 1.0f));
	}

	void EVENT_UI_MSG_NICE(Vector3 inPosition)
	{
		StartCoroutine(CoroutineTutorialMessage(imageMsgNice, 1.0f));
	}

	// A knight freed in the field has joined: the arrival tip; a knight never had before is new in the knight list.
	void EVENT_SPAWN_KNIGHT_ARRIVE(int inTableId, bool isFirst)
	{
		// A knight is added to the new list only on its first arrival.
		if (isFirst)
			listNewKnightId.Add(inTableId);
		// Stops any tip still running before starting a new one, so a new arrival restarts the tip
		// instead of stacking a second one. Both calls use the same string name.
		StopCoroutine("ShowKnightArriveTip");
		StartCoroutine("ShowKnightArriveTip", inTableId);
	}

	//=============================================================================
	// Spells
	//=============================================================================

	// The heal spell's effect: HP back to the level's max, paid in gold per HP healed (the cost CanSpellHeal checked).
	void EVENT_RECOVER_HP()
	{
		// HP missing from the level's maximum, paid at once in gold. A maximum of 100 with 60 HP
		// left at 5 gold per HP heals 40 for 200 gold. At full HP nothing is healed or paid.
		int lostHp = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
		N5Inven.Static.haveGold -= lostHp * N5Inven.Static.GetSpellCostHeal();
		// The gold is taken at once, while the HP comes back through the coroutine.
		StartCoroutine(CoroutineAddPrincessHP(lostHp));
		EVENT_REFRESH_UI();
	}

	//=============================================================================
	// Challenge and quick mode
	//=============================================================================

	// The app's quick mode: the data read, the state flow started and, once the title is up, the challenge of the princess's level.
	public void OnQuickStart()
	{
		// Data reading runs in the background, not awaited. CoroutineQuickStart waits for the
		// title state before it acts.
		StartCoroutine(N5Data.Static.CoroutineReadData(true));
		StartGame();
		StartCoroutine(CoroutineQuickStart());
	}

	IEnumerator CoroutineQuickStart()
	{
		// Waits frame by frame until the state flow reaches IDLE.
		while (m_State != State.IDLE)
			yield return null;
		N5Config c = N5Config.Static;
		int slot = 0;
		// Counts each threshold, levels 2 to 5, that the princess's level meets. With thresholds
		// 10, 20, 30 and 40, level 25 gives slot 2; no threshold met gives 0.
		foreach (int level in new[] { c.quickModeRequireLevel2, c.quickModeRequireLevel3, c.quickModeRequireLevel4, c.quickModeRequireLevel5 })
			if (N5Inven.Static.princessLevel >= level)
				slot++;
		// The challenge is opened first, then the quick stage of the counted slot is started.
		ON_CLICK_CONTINUE_CHALLENGE();
		ON_CLICK_CONTINUE_QUICK(slot);
	}

	// Game over of a challenge: the quick stage reached, kept as the best of the slot (told by its start stage) when higher.
	void ProcessGameResultChallenge()
	{
		N5Config c = N5Config.Static;
		N5Inven v = N5Inven.Static;
		// The slot is told by its start stage. Any start stage that matches none of slots 1 to 4
		// is recorded as slot 5.
		if (quickModeStartStage == c.quickModeStartStage1)
			v.challengeRecent1 = ShowChallengeResult(v.challengeRecent1);
		else if (quickModeStartStage == c.quickModeStartStage2)
			v.challengeRecent2 = ShowChallengeResult(v.challengeRecent2);
		else if (quickModeStartStage == c.quickModeStartStage3)
			v.challengeRecent3 = ShowChallengeResult(v.challengeRecent3);
		else if (quickModeStartStage == c.quickModeStartStage4)
			v.challengeRecent4 = ShowChallengeResult(v.challengeRecent4);
		else
			v.challengeRecent5 = ShowChallengeResult(v.challengeRecent5);
		// The recent results are saved before the result screen opens.
		N5Application.Static.SaveGameRecent();
		resultRoot.SetActive(true);
	}

	int ShowChallengeResult(int inBest)
	{
		// Only a strictly higher stage is a new record; equalling the best is not one. With a best
		// of 40, stage 42 shows a new record and returns 42, which the caller stores as the slot's
		// best.
		newRecord = currentStage > inBest;
		int best = Math.Max(currentStage, inBest);
		textClearStageNo.text = currentStage.ToString();
		textClearBestScore.text = best.ToString();
		imageClearNewRecord.gameObject.SetActive(newRecord);
		return best;
	}
}
