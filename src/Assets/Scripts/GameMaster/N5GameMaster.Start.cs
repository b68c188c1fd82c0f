/*
 * Runs the game master's startup and a set of timed UI routines, all as Unity coroutines. Start
 * either goes straight into quick mode after a short pause, or runs the full launch. The full
 * launch starts data loading, aims the camera, sets menus to a known state, shows the logos and
 * store sale labels for the chosen language, starts play services, starts the game and wires up
 * the Android permission callbacks. Each other coroutine owns one piece of timed behavior: locking
 * backup buttons, the ad reward countdown, tips, review and share popups, gold from a dead mob,
 * the princess HP bar and the store overlay. They share state through fields of this partial class
 * and static singletons such as the save data and inventory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using UnityEngine.UI;

using UnityEngine.SceneManagement;

using UnityEngine.Experimental.Networking;

using UnityEngine.Advertisements;

// this stuff is JOB OF GAME MASTER
public partial class N5GameMaster : LsState<N5GameMaster.State>
{
    //============================================================
    #region GAME FLOW SCENARIO STATEMACHINE

    //-----------------
    // Field
    private IEnumerator Start()
    {
        // Load runs before the branch so the quick-mode check reads the freshly loaded state.
        N5AppQuickMode.Static.Load();

        if(N5AppQuickMode.Static.isQuickMode)
        {
            // Quick mode waits 0.3 s, silences this object's audio source and shows the
            // quick-start overlay; none of the normal launch below runs in this branch.
            yield return new WaitForSeconds(0.3f);
            GetComponent<AudioSource>().Stop();
            quickModeOb.SetActive(true);
            N5GameMaster.Static.OnQuickStart();
        }
        else
        {
            // Data reading is started as its own coroutine and not awaited, so the setup below
            // runs in the same frame while the read continues.
            StartCoroutine(N5Data.Static.CoroutineReadData(true));
            
            Debug.Log("sasa--N5GameMaster--Start");
            MyAdvertisementManager.OnShowBannerAds(false);
            LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
            
            // orbitCamera is cached here for later use, and its _y is set to the configured idle
            // angle before the first menu frame.
            orbitCamera = Camera.main.GetComponent<OrbitCamera>();
            orbitCamera._y = N5Config.Static.startCameraIdleAngle;
            
            // The leaderboard result button is clickable only if play services login has already
            // succeeded at this moment.
            buttonLeaderboardResult.interactable = LsGPGS.Static.isLogined;
            // Every logo, title, app-link and platform variant is first forced to a fixed state,
            // so the language switch below only has to enable one set. The iOS backup and restore
            // images stay on and the Android ones off, while both platforms' leaderboard and
            // achievement buttons are hidden.
            imageGameLogo.gameObject.SetActive(false);
            imageGameLogoKorean.gameObject.SetActive(false);
            imageGameLogoJapan.gameObject.SetActive(false);
            imageGameLogoTileChange.gameObject.SetActive(false);
            imageGameLogoKoreanTileChange.gameObject.SetActive(false);
            imageGameLogoJapanTileChange.gameObject.SetActive(false);
            imageClearTitleEng.gameObject.SetActive(false);
            imageClearTitleKor.gameObject.SetActive(false);
            imageAppLinkKorean.gameObject.SetActive(false);
            imageAppLink.gameObject.SetActive(false);
            imageBackupIOS.gameObject.SetActive(true);
            imageBackupAndroid.gameObject.SetActive(false);
            imageRestoreIOS.gameObject.SetActive(true);
            imageRestoreAndroid.gameObject.SetActive(false);
            buttonLeaderBoardIOS.gameObject.SetActive(false);
            buttonLeaderBoardAndroid.gameObject.SetActive(false);
            buttonAchievementIOS.gameObject.SetActive(false);
            buttonAchievementAndroid.gameObject.SetActive(false);
            
            // The localization passes over each menu group run before the quick-mode UI refresh.
            ChinesizationMainMenu();
            ChinesizationLevelUP();
            ChinesizationResultRoot();
            ChinesizationRestart();
            ChinesizationSetting();
            ChinesizationSettingASMessage();
            ChinesizationBackupMessage();
            ChinesizationClearRoot();
            ChinesizationKnightObject();
            RefreshUIQuickMode();

            // 아이템 버튼에 월별 이벤트 $ 숫자 출력
            if (N5Data.Static.GetConfig().isActiveMonthlyEvent)
            {
                // With the monthly event active, both sale banners and every bonus label are
                // shown.
                objectMonthlySaleStartCenter.SetActive(true);
                objectMonthlySaleStoreTop.SetActive(true);
                
                foreach (GameObject ob in arrayObjectMonthlySaleAdd)
                {
                    ob.SetActive(true);
                }

                // Bonus texts are filled only when there are exactly four labels, one per store
                // gem product 0 to 3; a MonthlyAdd of 50 shows "(+50)". With any other count the
                // labels are shown but keep their existing text.
                if (arrayObjectMonthlySaleAdd.Length == 4)
                {
                    arrayObjectMonthlySaleAdd[0].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct0_MonthlyAdd.ToString() + ")";
                    arrayObjectMonthlySaleAdd[1].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct1_MonthlyAdd.ToString() + ")";
                    arrayObjectMonthlySaleAdd[2].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct2_MonthlyAdd.ToString() + ")";
                    arrayObjectMonthlySaleAdd[3].GetComponent<Text>().text = "(+" + N5Config.Static.storeGemNumberProduct3_MonthlyAdd.ToString() + ")";
                }
            }
            else
            {
                // Event inactive: both banners and all bonus labels are hidden.
                objectMonthlySaleStartCenter.SetActive(false);
                objectMonthlySaleStoreTop.SetActive(false);
                
                foreach (GameObject ob in arrayObjectMonthlySaleAdd)
                {
                    ob.SetActive(false);
                }
            }

            // Exactly one logo, clear title and app-link set is enabled per language. Any language
            // other than Korean or Japanese falls back to the default set, and Japanese reuses the
            // default app-link image.
            if (N5Data.Static.languageSelected == SystemLanguage.Korean)
            {
                imageGameLogoKorean.gameObject.SetActive(true);
                imageClearTitleKor.gameObject.SetActive(true);
                imageGameLogoKoreanTileChange.gameObject.SetActive(true);
                imageAppLinkKorean.gameObject.SetActive(true);
            }
            else if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
            {
                imageGameLogoJapan.gameObject.SetActive(true);
                imageClearTitleJap.gameObject.SetActive(true);
                imageGameLogoJapanTileChange.gameObject.SetActive(true);
                imageAppLink.gameObject.SetActive(true);
            }
            else
            {
                imageGameLogo.gameObject.SetActive(true);
                imageClearTitleEng.gameObject.SetActive(true);
                imageGameLogoTileChange.gameObject.SetActive(true);
                imageAppLink.gameObject.SetActive(true);
            }

            {
                LsGPGS.Static.Initialize();
            }

            // Test용
            if (testFxMode == false)
            {
                //기본 Start()를 호출
                StartGame();
            }

            // Automatic sign-in is started by coroutine name only when the stored STATE_LOG_OUT
            // value is below 1; the default is 0, so a missing key also signs in.
            if (PlayerPrefs.GetInt("STATE_LOG_OUT", 0) < 1)
                StartCoroutine("Signin");

            // Unused assets are unloaded and a garbage collection is forced once the heavy setup
            // work is done.
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            // The permission helper is created and initialized before its callbacks are assigned.
            permissionCheck = new AndroidPermission();
            permissionCheck.Init();

            // Each permission check outcome, including the final request result, is routed to a
            // handler method on this class.
            permissionCheck.OnCheckExplainAction = this.OnCheckExplain;
            permissionCheck.OnCheckNonExplainAction = this.OnCheckNonExplain;
            permissionCheck.OnCheckAlreadyAction = this.OnCheckAlready;
            permissionCheck.OnCheckFailedAction = this.OnCheckFailed;
            permissionCheck.OnResultAction = this.OnRequestResult;

            // Stops the GUI effects on the thunder, spear-trap and heal skill buttons.
            LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
            LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
            LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);

            yield return null;
        }
    }

    #endregion
    //============================================================

    //============================================================
    #region BACKUP AND RESTORE(Data_backup&Restore)

    //-----------------
    // Method
    private IEnumerator LockBackupButtonsForWhile()
    {
        // The backup, restore and settings-close buttons are disabled together for 5 seconds and
        // then re-enabled, whatever happened meanwhile.
        buttonDatabakcup.interactable = false;
        buttonDataRestore.interactable = false;
        buttonSettingClose.interactable = false;

        yield return new WaitForSeconds(5);

        buttonDatabakcup.interactable = true;
        buttonDataRestore.interactable = true;
        buttonSettingClose.interactable = true;
    }

    private IEnumerator Upload()
    {
        byte[] myData = System.Text.Encoding.UTF8.GetBytes("This is some test data");
        UnityWebRequest www = UnityWebRequest.Put("http://www.studio.example/root/p007/as_result/kkk", myData);
        // Send yields until the request completes; a non-empty error is logged as a failure, and
        // Dispose releases the request on either path.
        yield return www.Send();

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
        }
        else
        {
            Debug.Log("Upload complete!");
        }
        www.Dispose();
    }

    #endregion
    //============================================================

    //============================================================
    #region STOREGEM WATCH AD

    //-----------------
    // Method

    IEnumerator TextRefreshStoreGemADRemainTime()
    {
        // The button starts disabled and grayed until the ad display time is loaded.
        buttonStoreGemWatchAd.interactable = false;
        imageStoreGemWatchAd.color = buttonStoreGemWatchAd.interactable ? Color.white : Color.gray;

        N5Application.Static.saveData.LoadAdDisplayTime();
        buttonStoreGemWatchAd.interactable = LsAdHelper.Static.IsThereAds();

        // The loop never exits by itself and runs once per frame until the coroutine is stopped or
        // its object is disabled. No ads left shows "NO MORE AD" and disables the button. A
        // non-null countdown string is shown with the button disabled. A null string means the
        // wait is over, so the prompt text is shown and the button enabled.
        while(true)
        {
            string strTime = N5Application.Static.saveData.GetRemainAdDisplayTime();

            if (!LsAdHelper.Static.IsThereAds())
            {
                // 광고 횟수 끝.//
                textStoreGemAdRemainTime.text = "NO MORE AD";
                buttonStoreGemWatchAd.interactable = false;
            }
            else
            {
                if (null != strTime)
                {
                    // 시청 시간 대기중. 
                    // 잔여 시간 표시
                    textStoreGemAdRemainTime.text = strTime;
                    buttonStoreGemWatchAd.interactable = false;
                }
                else
                {
                    // 시청시간 종료. -> 버튼 활성화 -> 보기 
                    // 문구 : Tap to Watch AD
                    textStoreGemAdRemainTime.text = N5Data.Static.GetString(10081);

                    buttonStoreGemWatchAd.interactable = true;
                }
            }

            // The image color follows the button state every frame: white when clickable, gray
            // otherwise.
            imageStoreGemWatchAd.color = buttonStoreGemWatchAd.interactable ? Color.white : Color.gray;
            yield return null;
        }
    }

    private IEnumerator WaitAndHideStoreGemFrontLayer()
    {
        // realtimeSinceStartup ignores Time.timeScale, so the 10-second wait still elapses while
        // the game is paused with a time scale of 0.
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - startTime < 10.0f)
        {
            yield return null;
        }

        objectStoreGemFrontLayer.SetActive(false);
    }

    #endregion
    //============================================================

    //============================================================
    #region App Launching

    IEnumerator WaitAndSignin()
    {
        // After 2.5 s, login is requested only if the player is still not logged in, and the
        // result goes to LoginCallback.
        yield return new WaitForSeconds(2.5f);

        if (!LsGPGS.Static.isLogined)
        {
            Debug.Log("- request sign in...");
            LsGPGS.Static.Login(this.LoginCallback);
        }
    }

    #endregion
    //============================================================

    //============================================================
    #region Review

    //-----------------
    // Method
    IEnumerator WAIT_AND_REVIEW_DONE()
    {
        yield return new WaitForSeconds(0.5f);

        // The icon and OK objects are cleared, then only the icon is turned back on, so the OK
        // object stays hidden.
        reviewRoot.SetActive(true);
        reviewIcon.SetActive(false);
        reviewOK.SetActive(false);

        reviewIcon.SetActive(true);
        textReviewMessage.text = N5Data.Static.GetString(10026);
        // Registers the close action so that closing this popup behaves like choosing to review
        // next time.
        N5SceneManager.Static.RegisterClose(this.ON_CLICK_REVIEW_NEXTTIME);
    }
    #endregion
    //============================================================

    //============================================================
    #region Share

    //-----------------
    // Method
    IEnumerator WAIT_AND_NON_SHARE_DONE()
    {
        // After 0.5 s the share popup appears, and closing it is handled as declining the invite.
        yield return new WaitForSeconds(0.5f);
        shareRoot.SetActive(true);
        N5SceneManager.Static.RegisterClose(this.ON_CLICK_INVITE_NO);
    }
    #endregion
    //============================================================

    //============================================================
    #region GAMEPLAY

    //-----------------
    // Method
    IEnumerator ShowKnightArriveTip(int tableId)
    {
        knightArriveTip.SetActive(true);
        TweenPosition tweenTip = knightArriveTip.GetComponent<TweenPosition>();
        // The tween is reset before playing forward, so the tip slides in from its start position
        // even if a previous run left it elsewhere.
        tweenTip.ResetToBeginning();
        tweenTip.PlayForward();

        // The sprite is loaded by the knight table's icon name under Sprites/knight/ and resized
        // to its native size. The tip then stays 3.5 s, slides back for 1 s, and is deactivated,
        // about 4.5 s in total.
        Sprite knightSprite = Resources.Load<Sprite>("Sprites/knight/" + N5Data.Static.GetIconFromKnightTable(tableId));
        knightArriveIcon.sprite = knightSprite;
        knightArriveIcon.SetNativeSize();
        knightArrivePower.text = N5Data.Static.GetPowerFromKnightTable(tableId).ToString();

        yield return new WaitForSeconds(3.5f);

        tweenTip.PlayReverse();

        yield return new WaitForSeconds(1.0f);

        knightArriveTip.SetActive(false);
    }

    #endregion
    //============================================================

    //============================================================
    #region DROP GOLD FROM MOB

    //-----------------
    // Method

    /// <summary>
    /// In Mob는 죽은 몹이다.
    /// </summary>
    /// <param name="inDelay"></param>
    /// <param name="inMob"></param>
    /// <returns></returns>
    IEnumerator DelayFeverGold(float inDelay, N5UnitBlock inMob)
    {
        // After the initial delay, FlyGold fires nine times 0.1 s apart, spanning 0.8 s. Only the
        // last call passes true as the third argument.
        yield return new WaitForSeconds(inDelay);

        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, false);
        yield return new WaitForSeconds(0.1f);
        FlyGold(inMob, true, true);
    }

    #endregion
    //============================================================

    //============================================================
    #region PRINCESS

    //-----------------
    // Method
    IEnumerator TextRefreshPricessHPVisualize(int addHp)
    {
        {
            // The target HP is the current HP plus addHp, clamped to 0 and the level's maximum.
            // With max 100 and HP 90, addHp 30 gives 100; with HP 10, addHp -25 gives 0.
            int lastHP = princessHP + addHp;

            if (lastHP > N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel))
            {
                lastHP = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
            }

            if (lastHP < 0)
            {
                lastHP = 0;
            }

            float fHP = princessHP;
            float fLastHP = lastHP;

            // princessHP takes the target at once, so any code reading it sees the final value
            // while only the display animates from the old one.
            princessHP = lastHP;

            {
                // Lost HP is the maximum minus the new HP, and the heal cost is the per-point cost
                // times that amount. With max 100 and HP 60, 40 is shown and the cost is 40 times
                // the per-point cost.
                long lostHp = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;

                N5GameMaster.SetDigitWithScaling(lostHp, textSkillPower3);
                N5GameMaster.SetDigitWithScaling(N5Inven.Static.GetSpellCostHeal() * lostHp, textSkill3);
            }

            while (true)
            {
                // Each frame the display moves deltaTime × 10 of the remaining gap, about one
                // sixth at 60 fps, so it eases toward the target. Once within 0.01 it snaps to the
                // exact value and fill and the loop ends. The fill is HP divided by the level
                // maximum.
                fHP = Mathf.Lerp(fHP, fLastHP, Time.deltaTime * 10);
                if (Mathf.Abs(fHP - fLastHP) < 0.01f)
                {
                    fHP = lastHP;
                    textPricessHP.text = princessHP.ToString();

                    imagePricessHP.fillAmount = princessHP / (float)N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
                    break;
                }

                textPricessHP.text = ((int)fHP).ToString();
                imagePricessHP.fillAmount = fHP / (float)N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);

                yield return null;
            }
        }
    }

    #endregion
    //============================================================

    //============================================================
    #region GUIDE

    //-----------------
    // Method
    public IEnumerator ShowSpearGuide_Coroutine()
    {
        // Waits a little over 0.2 s of scaled game time before checking the guide condition.
        float cTime = Time.time;
        while (true)
        {
            if (Time.time - cTime > 0.2f)
                break;
            yield return null;
        }

        GameSaveData saveData = N5Application.Static.saveData;
        if (currentWave == 2 && currentLine == 3 && saveData.guideUseSpearDisplay < N5Config.Static.displaySpearUseGuideCount)
        {
            rootGuideSkillSpear.SetActive(true);
            saveData.guideUseSpearDisplay++;

            N5Inven.Static.haveGem += N5Config.Static.spellCostGemSpearTrap;
            N5Application.Static.Save();
            EVENT_REFRESH_UI();
            playerScript.CancelAim();
        }
    }

    #endregion
    //============================================================

    //============================================================
    #region STORE

    //-----------------
    // Method

    private IEnumerator HideStoreGemFrontLayerAfterWhile()
    {
        // The same unscaled-time wait as the ad overlay routine, but the store overlay hides after
        // 2 seconds instead of 10.
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - startTime < 2.0f)
        {
            yield return null;
        }

        objectStoreGemFrontLayer.SetActive(false);
    }

    #endregion
    //============================================================
}
