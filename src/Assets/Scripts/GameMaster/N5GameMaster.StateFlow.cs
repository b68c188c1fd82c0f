/*
 * Runs the game's screen flow as Unity coroutines: startup popups, the idle menu, the camera and
 * UI moves into and out of play, and the ready intro. Helper coroutines animate gold pickups and
 * princess HP, show the spear tutorial, and swap the level tiles when the wave theme changes. Each
 * flow coroutine hands off to the next: CoroutineInit queues GOTO_IDLE, CoroutineGotoIdle goes to
 * IDLE, CoroutineIdle calls NextState once the state leaves IDLE, CoroutineGotoGame goes to READY,
 * and CoroutineReady queues ON_GAME. They share playerScript, princessHP, currentWave,
 * currentTileSet and the main camera's OrbitCamera.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
    /// <summary>
    /// After inDelay, makes eight FlyGold calls 0.1 s apart with the third argument false, then one
    /// last call with it true, so the burst lasts about 0.8 s after the delay.
    /// </summary>
    private IEnumerator CoroutineFlyGold(float inDelay, N5UnitBlock inMob)
    {
        yield return new WaitForSeconds(inDelay);
        for (int i = 0; i < 8; i++)
        {
            FlyGold(inMob, true, false);
            yield return new WaitForSeconds(0.1f);
        }
        FlyGold(inMob, true, true);
    }

    /// <summary>
    /// Clamps the new HP to the range 0 to the max HP for the princess level, e.g. HP 80, addHp 50,
    /// max 100 gives 100. princessHP takes the final value at once, so other code reads it while
    /// the bar is still animating.
    /// </summary>
    private IEnumerator CoroutineAddPrincessHP(int addHp)
    {
        int targetHp = princessHP + addHp;
        if (targetHp > N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel))
        {
            targetHp = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
        }
        if (targetHp < 0)
        {
            targetHp = 0;
        }
        float displayHp = princessHP;
        float goalHp = targetHp;
        princessHP = targetHp;
        // Missing HP drives the heal skill display, e.g. max 100 and HP 70 show 30 points. The
        // cost is heal cost per point times that, done in 64 bits.
        int lostHp = N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) - princessHP;
        SetDigitWithScaling(lostHp, textSkillPower3);
        SetDigitWithScaling((long)N5Inven.Static.GetSpellCostHeal() * lostHp, textSkill3);
        while (true)
        {
            // Each frame moves the shown value a deltaTime*10 share of the remaining gap, about a
            // sixth at 60 fps. The loop stops within 0.01 of the goal, so the lines after it write
            // the exact final text and fill. With addHp 0 it breaks at once.
            displayHp = Mathf.Lerp(displayHp, goalHp, Time.deltaTime * 10f);
            if (Mathf.Abs(displayHp - goalHp) < 0.01f)
            {
                break;
            }
            textPricessHP.text = ((int)displayHp).ToString();
            imagePricessHP.fillAmount = displayHp / N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
            yield return null;
        }
        textPricessHP.text = princessHP.ToString();
        imagePricessHP.fillAmount = (float)princessHP / N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel);
    }

    private IEnumerator CoroutineGuideSpear()
    {
        // Waits in real time, so the 0.2 s delay is unaffected by Time.timeScale.
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 0.2f)
        {
            yield return null;
        }
        GameSaveData saveData = N5Application.Static.saveData;
        if (currentWave == 2 && currentLine == 3 && saveData.guideUseSpearDisplay < N5Config.Static.displaySpearUseGuideCount)
        {
            rootGuideSkillSpear.SetActive(true);
            saveData.guideUseSpearDisplay++;
            // Grants the gems for one spear trap cast, so the guided use costs the player nothing.
            N5Inven.Static.haveGem += N5Config.Static.spellCostGemSpearTrap;
            N5Application.Static.Save();
            EVENT_REFRESH_UI();
            playerScript.CancelAim();
        }
    }

    private IEnumerator CoroutineHideStoreGemFrontLayer()
    {
        // Real-time wait, so the front layer hides after 2 s even if time scale is changed.
        float startTime = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup - startTime < 2f)
        {
            yield return null;
        }
        objectStoreGemFrontLayer.SetActive(false);
    }

    private IEnumerator CoroutineChangeTile()
    {
        // Acts only when the wave's theme differs from currentTileSet. The theme indexes both
        // arrayLevelGrahpic and arrayLevelFoothold.
        int theme = N5Data.Static.GetWaveTheme(currentWave);
        if (theme != currentTileSet)
        {
            // Bonus waves use the tileChangeBonus overlay, swapping after 0.75 s. They never
            // activate imageTileChange, so CoroutineGotoGame's wait on that image does not hold
            // for this path.
            if (N5Data.Static.GetWaveType(currentWave) == N5CSVParserStage.Wave_Type.BONUS)
            {
                tileChangeBonus.SetActive(true);
                yield return new WaitForSeconds(0.75f);
                foreach (GameObject graphic in arrayLevelGrahpic)
                {
                    if (graphic.activeSelf)
                    {
                        graphic.SetActive(false);
                    }
                }
                LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", new object[] { arrayLevelFoothold[theme] });
                // isStatic is cleared while the graphic is moved to the origin and activated, then
                // set again.
                arrayLevelGrahpic[theme].isStatic = false;
                arrayLevelGrahpic[theme].transform.localPosition = Vector3.zero;
                arrayLevelGrahpic[theme].SetActive(true);
                arrayLevelGrahpic[theme].isStatic = true;
                yield return new WaitForSeconds(1f);
                tileChangeBonus.SetActive(false);
            }
            else
            {
                // The normal path fades imageTileChange to full alpha over 1 s. It swaps graphics
                // behind it after 2 s, then fades it out and hides it 1 s later.
                imageTileChange.gameObject.SetActive(true);
                TweenAlpha.Begin(imageTileChange.gameObject, 1f, 1f);
                yield return new WaitForSeconds(2f);
                foreach (GameObject graphic in arrayLevelGrahpic)
                {
                    if (graphic.activeSelf)
                    {
                        graphic.SetActive(false);
                    }
                }
                LsEventListener.Broadcast("EVENT_APPLY_FOOTHOLD_MATERIAL", new object[] { arrayLevelFoothold[theme] });
                arrayLevelGrahpic[theme].isStatic = false;
                arrayLevelGrahpic[theme].transform.localPosition = Vector3.zero;
                arrayLevelGrahpic[theme].SetActive(true);
                arrayLevelGrahpic[theme].isStatic = true;
                TweenAlpha.Begin(imageTileChange.gameObject, 1f, 0f);
                yield return new WaitForSeconds(1f);
                imageTileChange.gameObject.SetActive(false);
            }
            // Recorded only after the transition, so a later call for the same theme does nothing.
            currentTileSet = theme;
        }
        yield return null;
    }

    private IEnumerator CoroutineInit()
    {
        GameObject player = LsObjectPool.Static.Take("PLAYER");
        playerScript = player.GetComponent<N5UnitPlayer>();
        playerScript.transform.position = transformSpawnPlayer.position;
        player.SetActive(true);
        playerScript.PlaceCannon();
        playerScript.HideCannonDamageDigit(true);
        Camera mainCamera = Camera.main;
        // The main camera stays off while the startup popups are open and is turned back on once
        // the loop below ends.
        mainCamera.enabled = false;
        topRoot.transform.localPosition = new Vector3(0f, N5Config.Static.startUIIdlePositionTop, 0f);
        bottomRoot.transform.localPosition = new Vector3(0f, N5Config.Static.startUIIdlePositionBottom, 0f);
        StartCoroutine("CoroutineAddGoldEffect");
        N5Data.Static.PopupEvent(rawImagePopup, eventPopupRoot);
        N5Data.Static.PopupNewArrive(rootArrivePopup, arrayArrivePopup);
        N5Data.Static.PopupApplink(imageApplinkPopup, rootApplinkPopup);
        // Ends when all three popup roots are inactive. It can also break early once every arrive
        // popup is closed and the app-link popup is closed; it then hides the arrive root itself,
        // even if the event popup is still open.
        while (eventPopupRoot.activeSelf || rootArrivePopup.activeSelf || rootApplinkPopup.activeSelf)
        {
            bool allClosed = true;
            foreach (GameObject popup in arrayArrivePopup)
            {
                if (popup.activeSelf)
                {
                    allClosed = false;
                }
            }
            if (allClosed && !rootApplinkPopup.activeSelf)
            {
                rootArrivePopup.SetActive(false);
                break;
            }
            yield return null;
        }
        mainCamera.enabled = true;
        Destroy(rootArrivePopup);
        // The banner ad is shown only when the app-link feature is off; the idle screen shows the
        // app-link button instead.
        if (!N5Data.Static.GetConfig().isActiveAppLink)
        {
            LsAdHelper.Static.ShowBanner();
        }
        SetNextState(State.GOTO_IDLE);
        NextState();
        yield return null;
    }

    private IEnumerator CoroutineIdle()
    {
        // The start UI stays hidden while the result screen is up.
        if (!resultRoot.activeSelf)
        {
            startRoot.SetActive(true);
        }
        playerScript.transform.position = transformSpawnPlayer.position;
        if (N5Data.Static.GetConfig().isActiveAppLink)
        {
            buttonAppLink.gameObject.SetActive(true);
        }
        // Keeps the continue button active every frame until something outside this coroutine
        // changes the state away from IDLE.
        while (m_State == State.IDLE)
        {
            if (!buttonContinue.gameObject.activeSelf)
            {
                buttonContinue.gameObject.SetActive(true);
            }
            yield return null;
        }
        buttonAppLink.gameObject.SetActive(false);
        // Puts the app-link button back at its resting spot, y = -690.
        buttonAppLink.transform.localPosition = new Vector3(0f, -690f, 0f);
        NextState();
    }

    private IEnumerator CoroutineGotoIdle()
    {
        gameMode = GameMode.NORMAL;
        rootWaveNormal.SetActive(true);
        rootWaveQuick.SetActive(false);
        N5Application.Static.Save();
        buttonPause.gameObject.SetActive(false);
        buttonQuickChallengeRecall.gameObject.SetActive(false);
        Reset();
        tipShoot.SetActive(false);
        RefreshUIQuickMode();
        TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIIdlePositionTop, 0f));
        TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIIdlePositionBottom, 0f));
        foreach (Graphic graphic in imageGoldBG.GetComponentsInChildren<Graphic>())
        {
            // Fades every Graphic under the gold background from 1 to 0 over the UI transition
            // time.
            TweenAlpha.Begin(graphic.gameObject, N5Config.Static.startUITransitionTime, 0f).from = 1f;
        }
        OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
        float targetAngle = N5Config.Static.startCameraIdleAngle;
        while (true)
        {
            orbitCamera._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
            // Zoom tracks the angle: t = 1 - (gameAngle - y)/(gameAngle - idleAngle), so y at the
            // game angle gives game zoom and y at the idle angle gives idle zoom. With idle 10,
            // game 40, y 25, t is 0.5, halfway between.
            orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
            if (orbitCamera._y < targetAngle)
            {
                break;
            }
            yield return null;
        }
        // Snaps to the exact idle angle and zoom, since the last frame's step can overshoot.
        orbitCamera._y = targetAngle;
        orbitCamera._distance = N5Config.Static.startCameraIdleZoom;
        gameRoot.SetActive(false);
        textVersion.gameObject.SetActive(true);
        if (!N5Data.Static.GetConfig().isActiveAppLink)
        {
            LsAdHelper.Static.ShowBanner();
        }
        // Unused assets are unloaded and a GC runs after the game root is turned off, so the
        // left-over game objects can be freed.
        Resources.UnloadUnusedAssets();
        GC.Collect();
        playerScript.HideCannonDamageDigit(true);
        Goto(State.IDLE);
    }

    private IEnumerator CoroutineGotoGame()
    {
        LsAdHelper.Static.HideBanner();
        gameRoot.SetActive(true);
        textVersion.gameObject.SetActive(false);
        rootTimeLineText.SetActive(gameMode == GameMode.NORMAL);
        textTimeLineRemain.gameObject.SetActive(!rootTimeLineText.activeSelf);
        textTimeLineRemain.text = string.Empty;
        TweenPosition.Begin(topRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIGamePositionTop, 0f));
        TweenPosition.Begin(bottomRoot, N5Config.Static.startUITransitionTime, new Vector3(0f, N5Config.Static.startUIGamePositionBottom, 0f));
        foreach (Graphic graphic in imageGoldBG.GetComponentsInChildren<Graphic>())
        {
            TweenAlpha.Begin(graphic.gameObject, N5Config.Static.startUITransitionTime, 1f).from = 0f;
        }
        startRoot.SetActive(false);
        Reset();
        // Enemies spawn here only if the tutorial is done. Otherwise CoroutineReady spawns them
        // after the touch tutorial.
        if (N5Application.Static.IsDoneTip())
        {
            enemyForce.FirstSpawn();
        }
        listAddGold.Clear();
        // The tile change runs alongside the camera move. The wait below on imageTileChange keeps
        // READY from starting mid-fade on the normal path.
        StartCoroutine("CoroutineChangeTile");
        OrbitCamera orbitCamera = Camera.main.GetComponent<OrbitCamera>();
        float targetAngle = N5Config.Static.startCameraGameAngle;
        while (true)
        {
            orbitCamera._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
            // Same angle-to-zoom mapping as in CoroutineGotoIdle, run toward the game angle.
            orbitCamera._distance = N5Config.Static.startCameraIdleZoom + (N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) * (1f - (N5Config.Static.startCameraGameAngle - orbitCamera._y) / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle));
            if (orbitCamera._y >= targetAngle)
            {
                break;
            }
            yield return null;
        }
        orbitCamera._y = targetAngle;
        orbitCamera._distance = N5Config.Static.startCameraGameZoom;
        while (imageTileChange.gameObject.activeSelf)
        {
            yield return null;
        }
        // Play count goes up only once the camera and tile fade are done, just before READY.
        N5Application.Static.saveData.playTime++;
        playerScript.HideCannonDamageDigit(false);
        Goto(State.READY);
    }

    private IEnumerator CoroutineReady()
    {
        // SetNextState runs before the tutorial and intro, so the NextState call at the end moves
        // on to ON_GAME.
        yield return new WaitForSeconds(0.5f);
        SetNextState(State.ON_GAME);
        playerScript.StartGame();
        if (!N5Application.Static.IsDoneTip())
        {
            // First-time players run the touch tutorial first. Enemies are then reset and spawned
            // after 0.5 s, which replaces the spawn skipped in CoroutineGotoGame.
            yield return StartCoroutine("CoroutineTouchWaitForUpDo");
            enemyForce.Reset();
            yield return new WaitForSeconds(0.5f);
            enemyForce.FirstSpawn();
        }
        imageGameStart.gameObject.SetActive(true);
        // The "game start" image scales in from a tenth of its size over 0.5 s with an elastic
        // ease. It is shown for 1 s, then fades out before the state advances.
        Hashtable hash = LsUtiliTween.AddHash_scale(null, imageGameStart.transform.localScale * 0.1f);
        hash = LsUtiliTween.AddHash_time(hash, 0.5f);
        hash = LsUtiliTween.AddHash_easetype(hash, iTween.EaseType.easeOutElastic);
        iTween.ScaleFrom(imageGameStart.gameObject, hash);
        yield return new WaitForSeconds(1f);
        LsAdHelper.Static.HideBanner();
        imageGameStart.GetComponent<LsUIFadein>().FadeoutDeactive();
        NextState();
    }
}
