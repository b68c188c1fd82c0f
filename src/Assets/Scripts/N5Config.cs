using UnityEngine;

/// <summary>
/// Scene singleton holding tuning values. Other classes read them through Static, which is set only
/// once Awake has run and is cleared again in OnDestroy.
/// </summary>
public class N5Config : MonoBehaviour
{
    public static N5Config Static;

    public const string constVersion = "9.4 (104)";
    /// <summary>
    /// N5Loading appends this id to the store address when the player accepts the update prompt.
    /// </summary>
    public const string constAppId = "com.pelvovel.p007";

    public float startUIGamePositionTop;
    public float startUIGamePositionBottom;

    public Font[] arrayFont;

    /// <summary>
    /// N5SceneManager copies this through Static in its own Awake, so this component's Awake has to
    /// run first.
    /// </summary>
    public int startWave = 1;
    public int quickModeSkipStage = 3; // 3의 배수 스테이지만 등장
    public int quickModeStartStage1 = 261; //(x 2.2) 숲속의 보물
    public int quickModeStartStage2 = 811; //(x 1.4) 신비한 정원
    public int quickModeStartStage3 = 1265; //(x 1.1) 죽은 숲
    public int quickModeStartStage4 = 3712; //(x 1.05) 협곡의 끝
    public int quickModeStartStage5 = 8304; //(x 1.05) 기계의 반란
    public int quickModeRequireLevel1 = 20; //숲속의 보물
    public int quickModeRequireLevel2 = 40; //신비한 정원
    public int quickModeRequireLevel3 = 52; //죽은 숲
    public int quickModeRequireLevel4 = 65; //협곡의 끝
    public int quickModeRequireLevel5 = 75; //기계의 반란
    public int quickModeMaxKnight1 = 35; //숲속의 보물
    public int quickModeMaxKnight2 = 40; //신비한 정원
    public int quickModeMaxKnight3 = 45; //죽은 숲
    public int quickModeMaxKnight4 = 50; //협곡의 끝
    public int quickModeMaxKnight5 = 75; //기계의 반란
    public float quickModeMonsterMoveIntervalMax = 15f; //몬스터 움직임 시간 감소 상한.
    public float quickModeMonsterMoveIntervalDecreaseRatio = 0.9925f; //몬스터 움직임 시간 감소 비율.
    public float quickModeMonsterMoveIntervalMin = 2f; //몬스터 움직임 시간 감소 하한.
    public int quickModeFreeChallengeTry = 1; // 시간 흐름과 상관 없이 항상 제공되는 도전 기회
    public int quickModeFreeChallengeTryIncreasGemRatio = 2;     // 골드는 줘도 줘도 부족하지만 젬은 살 사람은 사기 때문에 주면 준만큼 더 많이 지갑을 열지 않나 하는 생각에 중복 보상은 준만큼만 더 볼 수 있게 강제
    public int quickModeFreeChallengeTryIncreasGemLimit = 10;    // 아니면 한번 받을 때 주는 양을 줄이든지.
    public int quickModeFreeChallengeResetPeriodSecond = 60; // 도전 기회 빈 칸에 다시 추가되는 시간. 1분으로 늘림. 하루 72판이 한계

    public int tileSetTotalCount = 5;
    public int tileSetChangeWave = 20;
    public int princessHP = 10;
    public int damageMobNormal = 1;
    public int damageMobMiniboss = 2;
    public int damageMobBoss = 3;
    public int baseKillPoint = 10;
    public int unitBasePriceBuy = 8;
    public int unitPriceUpgrade = 2600;
    public int defaultKnightId = 10001;
    public int displayTouchDragTipStage = 10;
    public int displayRecallTipStage = 5;
    public int displaySkillTipCount1 = 1;
    public int displaySkillTipCount2 = 5;
    public int displaySkillTipCount3 = 5;
    public int displayKnightManageTipCount = 5;
    public int displayKnightManageGuideCount = 1;
    public int displayMethoUseGuideCount = 1;
    public int displaySpearUseGuideCount = 1;
    public int displayKnightManageUseGuideCount = 1;
    public int displayKnightUpgradeGuideCount = 1;
    public int displayCannonGuideCount = 1;
    public int displayCannonPurchaseGuideCount = 1;
    public int displayCannonUpgradeGuideCount = 1;
    public float unitRadius = 1f;
    public int spellCostGemMetho = 5;
    public int spellCostGemSpearTrap = 5;
    public int spellCostGoldHeal = 1000;
    public int knightGCCost = 30;
    public int stageIntervalPlayWithAd = 20; // 20이나 30이나 비슷하다. Ad에 의한 재화 획득량 증가는 완만하게 이루어진다.
    public int stageMaxJump = 101;
    public int gotoReviewWaveTime = 5;
    public int reviewRewardGem = 5;
    public int shareRewardGem = 5;
    public int gotoShareWaveTime = 5;
    public int adDisplayInterval = 120;
    public float maxGuideAngle = 82.5f;
    public int maxPlayOnceEffect = 3;
    public float speedIncreaseTime = 6f;
    public float speedIncreaseRatio = 3f;
    public float recallTipDisplayTime = 15;
    public float fireDelayDefault = 0.15f;
    public float fireDelayMin = 0.01f;
    public int criticalDamagePercentMin = 150;
    public int criticalDamagePercentMax = 250;
    public float criticalDamageBasePercent = 0.05f; // 라이선서의 크리율 상승 대비 스나이퍼의 크리율 상승이 더 커야 한다.
    public float monsterMoveDuration = 20f;
    public float allClearRewardForGoldSum = 1;    // 골드 보상을 돈 긁어모으기 식으로 얻는 보스테이지 보상 비율
    public float startCameraAngleSpeed = 35; // 시작화면 카메라 회전속도
    public float startCameraIdleZoom = 200;
    public float startCameraGameZoom = 305;
    public float startCameraIdleAngle = 30;
    public float startCameraGameAngle = 80;
    public float startUITransitionTime = 1.5f;
    public float startUIIdlePositionTop = 100;
    public float startUIIdlePositionBottom = -420;

    // 일차배율은 초당 무료 수익의 5배, 최대치는 인게임의 1일 수익
    // 이차배율은 10%, 최대치는 인게임의 3일치 수익
    // 삼차배율은 20%, 최대치는 50%된 상태에선 7.5일치 수익, 최대치는 인게임의 2주치 수익
    // 보너스 스테이지만으로 얻을 수 있는 최다량의 골드의 5배가 일차배율 구매
    // 일차배율의 0.98*0.98배가 이차배율 구매
    // 일차배율의 0.98*0.98*0.98배가 삼차배율 구매
    // 골드 획득은 보너스 스테이지(16배)>기본 스테이지(1배)>무료 수익
    public int storeGemNumberProductFree = 2; // 0.33$
    public int storeGemNumberProduct0 = 20; // 1.29$
    public int storeGemNumberProduct1 = 65; // 3.89$
    public int storeGemNumberProduct2 = 230; // 12.99$. 경제적 가치 1
    public int storeGemNumberProduct3 = 800; // 41.99$

    public int storeGemNumberProduct0_MonthlyAdd = 6;
    public int storeGemNumberProduct1_MonthlyAdd = 20;
    public int storeGemNumberProduct2_MonthlyAdd = 69;
    public int storeGemNumberProduct3_MonthlyAdd = 240;

    public int storeGoldUseGemForGold0 = 5;
    public int storeGoldUseGemForGold1 = 20;
    public int storeGoldUseGemForGold2 = 50;
    public int storeGoldUseGemForGold3 = 100;

    public int storeGoldGiveGoldForGold0 = 1000;
    public int storeGoldGiveGoldForGold1 = 10000;
    public int storeGoldGiveGoldForGold2 = 100000;
    public int storeGoldGiveGoldForGold3 = 300000;

    public int percentKnightManageImage0 = 10; // 관리 초상화가 뜰 수 있는 최대 확률
    public int percentKnightManageImage1 = 20;
    public int percentKnightManageImage2 = 30;

    public float bombDamageRatio = 0.5f;
    public float bombHpRatio = 1.5f;

    // ---- 캐논 전용 필드 시작 ----------------------------------
    public int cannonActiveLevel = 20; // 캐논의 해금 레벨

    public float cannonAttackSpeed = 0.5f; // 캐논포의 공격속도 증가분
    public float cannonFireAngle = 60; // 캐논포의 발사 각도

    /// <summary>
    /// 각 레벨마다 캐논을 오픈하기 위하여 지불해야 할 골드
    /// </summary>
    public int[] arrayCannonArrangePrice = new int[6]
    { 100, 200, 300, 400, 500, 600 };

    
    public int cannonCannonballBuyPrice = 1000; // 캐논탄을 사기 위한 재화(골드)
    public int cannonCannonballHaveMax = 10;    // 캐논탄의 최대 보유량

    /// <summary>
    /// 캐논탄의 업그레이드(등급업) 비용
    /// </summary>
    public int[] arrayCannonBallUpgradeCost = new int[10]
    { 100, 210, 310, 410, 510, 610, 710, 810, 910, 1010 };

    /// <summary>
    /// 캐논탄의 업그레이드(등급) 레벨에 따른 캐논탄 데미지
    /// </summary>
    public int[] arrayCannonBallDamageFromLevel = new int[]
    { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
    // ---- 캐논 전용 필드 끝 ------------------------------------

    void Awake()
    {
        Static = this;

        // Whatever the inspector or the initializer set for gotoReviewWaveTime is replaced here.
        // Any wave count compared against it can never reach int.MaxValue.
        gotoReviewWaveTime = int.MaxValue;
    }

    void OnDestroy()
    {
        Static = null;
    }

    /// <summary>
    /// 캐논탄의 최대 업그레이드 등급 수를 리턴함
    /// </summary>
    /// <returns></returns>
    public int GetCannonballMaxUpgrade()
    {
        // The max grade is the number of cost entries. Each grade from 0 up to this max needs a
        // damage entry, so arrayCannonBallDamageFromLevel has to stay one entry longer: 10 costs
        // need 11 damages.
        return arrayCannonBallUpgradeCost.Length;
    }

    /// <summary>
    /// 일반 몬스터가 성에 가한 데미지를 리턴함
    /// </summary>
    /// <returns></returns>
    public int GetDamageMobNormal()
    {
        // Up to wave 1000 the base damage applies. From 1001 to 1099 the tens digit adds 1 per
        // step, so wave 1057 gives 1 + 1*5 = 6. From 1100 on the damage is fixed at the cap of 10.
        int damage = damageMobNormal;
        // Needs N5GameMaster.Static to be set, or this throws NullReferenceException.
        int currentStageLevel = N5GameMaster.Static.GetCurrentWave();
        int maxLimitDamage = 10;
        int adder = 1;
        if (currentStageLevel > 1000)
        {
            if (currentStageLevel >= 1100)
            {
                damage = maxLimitDamage;
            }
            else
            {
                damage = damageMobNormal + adder * ((currentStageLevel % 100) / 10);
                if (damage > maxLimitDamage)
                {
                    damage = maxLimitDamage;
                }
            }
        }
        Debug.Log(currentStageLevel + " - " + damage);
        return damage;
    }
    
    /// <summary>
    /// 미니 보스 몬스터가 성에 가한 데미지를 리턴함
    /// </summary>
    /// <returns></returns>
    public int GetDamageMobMiniboss()
    {
        // Same shape as the normal mob, with step 3 and cap 32. Wave 1095 gives 2 + 3*9 = 29, and
        // wave 1100 or later gives 32.
        int damage = damageMobMiniboss;
        int currentStageLevel = N5GameMaster.Static.GetCurrentWave();
        int maxLimitDamage = 32;
        int adder = 3;
        if (currentStageLevel > 1000)
        {
            if (currentStageLevel >= 1100)
            {
                damage = maxLimitDamage;
            }
            else
            {
                damage = damageMobMiniboss + adder * ((currentStageLevel % 100) / 10);
                if (damage > maxLimitDamage)
                {
                    damage = maxLimitDamage;
                }
            }
        }
        Debug.LogWarning(currentStageLevel + " - " + damage);
        return damage;
    }

    public int waveLineCount = 10;
    public int storeGemFirstStoreLevel = 5; // level-up that brings the gem reward
    public int freereward_watchAdCount = 3;
    public int packageReward_incAmountOfGem = 1;
    public long packageReward_percentageOfGold = 1;
    public string unityAdsRewardPlachmentId = "rewardedVideo";

    // knight manage list: time runs at 0 there, so real seconds
    public WaitForSecondsRealtime waitForSecondsEarlyManageKnight = new WaitForSecondsRealtime(0.025f);
    /// <summary>
    /// Each wait object is built once here, and every coroutine that yields it shares that
    /// instance.
    /// </summary>
    public WaitForSecondsRealtime waitForSecondsBeforeCannonDisplay = new WaitForSecondsRealtime(0.1f);
    public WaitForSecondsRealtime waitForSecondsBeforeCannonDisplay2 = new WaitForSecondsRealtime(0.1f);
    public WaitForSecondsRealtime waitForSecondsManageCannon = new WaitForSecondsRealtime(0.025f);
}
