/*
 * Drives the in-game HUD over time through coroutines. An endless poller turns the three skill
 * buttons and the knight-manage button on and off, and shows tips and guides whose display counts
 * are kept in save data and saved at once. Other coroutines tint the knight-manage image once a
 * second, lay a row of lane tiles for a fireball, share a screenshot on Android, return to the
 * start screen, wait one real-time second, and fill the knight management panel while the game is
 * paused. State is shared through fields such as onFireballMark, knightDisplay, the permission
 * flags and timeScaleOldKnightManage.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
    /// <summary>
    /// Endless loop that spreads its checks over frames, yielding after each section, so a full
    /// pass takes five frames. Each button is touched only when its interactable flag differs from
    /// the newly computed value, so effect broadcasts, tweens and tip changes happen only on
    /// transitions, not every pass.
    /// </summary>
    private IEnumerator CoroutineSpellButtonEnableProcess()
    {
        // Cached once; the tip and guide counters below are incremented on this object and
        // persisted by calling Save right after each change.
        var saveData = N5Application.Static.saveData;

        while (true)
        {
            needUpdateSkillButton = false;
            var canSpellMetho = CanSpellMethoEnableButton();
            if (buttonSkill1.interactable != canSpellMetho)
            {
                buttonSkill1.interactable = canSpellMetho;

                if (canSpellMetho)
                    LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
                else
                    LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);

                TweenEnableButton(buttonSkill1.gameObject, canSpellMetho);

                // The tip uses CanSpellMetho while the button uses CanSpellMethoEnableButton. The
                // tip is shown only while its stored count is below the configured limit and it is
                // not already visible, and each showing raises the count by one.
                if (CanSpellMetho())
                {
                    if (saveData.tipSkillDisplay1 < N5Config.Static.displaySkillTipCount1)
                    {
                        if (!tipSkill1.activeSelf)
                        {
                            tipSkill1.SetActive(true);
                            saveData.tipSkillDisplay1++;
                            N5Application.Static.Save();
                        }
                    }
                }
                else
                {
                    if (tipSkill1.activeSelf)
                        tipSkill1.SetActive(false);
                }
            }

            yield return null;

            var canSpellSpearTrap = CanSpellSpearTrapEnableButton();
            if (buttonSkill2.interactable != canSpellSpearTrap)
            {
                buttonSkill2.interactable = canSpellSpearTrap;

                if (canSpellSpearTrap)
                    LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
                else
                    LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);

                TweenEnableButton(buttonSkill2.gameObject, canSpellSpearTrap);

                // The mark is placed only when it turns on, so it stays at that lane until the
                // button is disabled and enabled again.
                if (canSpellSpearTrap && !objectSpearMark.activeSelf)
                {
                    objectSpearMark.SetActive(true);

                    var markPos = objectSpearMark.transform.position;

                    // Lane index is floor((player x − grid left x) / tile width); for example
                    // player x 9, left x 1 and width 4 give floor(2.0) = 2, and the mark lands at
                    // x = 1 + 2·4 + 2 = 11.
                    var lane = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / N5EnemyForce.constTileWidth);
                    markPos.x = enemyForce.leftTop.position.x + lane * N5EnemyForce.constTileWidth + 2.0f;

                    objectSpearMark.transform.position = markPos;

                    // Broadcasts the lane index, not the world x of the mark.
                    LsEventListener.Broadcast("EVENT_RECENT_SPEAR_POSITION_X", lane);
                }

                if (CanSpellSpearTrap())
                {
                    if (saveData.tipSkillDisplay2 < N5Config.Static.displaySkillTipCount2)
                    {
                        if (!tipSkill2.activeSelf)
                        {
                            tipSkill2.SetActive(true);
                            saveData.tipSkillDisplay2++;
                            N5Application.Static.Save();
                        }
                    }
                }
                else
                {
                    // On disable both the tip and the spear mark are hidden, so the mark is
                    // positioned afresh on the next enable.
                    if (tipSkill2.activeSelf)
                        tipSkill2.SetActive(false);

                    if (objectSpearMark.activeSelf)
                        objectSpearMark.SetActive(false);
                }
            }

            yield return null;

            var canSpellHeal = CanSpellHeal();
            if (buttonSkill3.interactable != canSpellHeal)
            {
                buttonSkill3.interactable = canSpellHeal;

                if (canSpellHeal)
                    LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);
                else
                    LsEventListener.Broadcast("EVENT_FXGUI_STOP", N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);

                TweenEnableButton(buttonSkill3.gameObject, canSpellHeal);

                // Unlike the first two skills, heal uses one value for both the button and the
                // tip.
                if (canSpellHeal)
                {
                    if (saveData.tipSkillDisplay3 < N5Config.Static.displaySkillTipCount3)
                    {
                        if (!tipSkill3.activeSelf)
                        {
                            tipSkill3.SetActive(true);
                            saveData.tipSkillDisplay3++;
                            N5Application.Static.Save();
                        }
                    }
                }
                else
                {
                    if (tipSkill3.activeSelf)
                        tipSkill3.SetActive(false);
                }
            }

            yield return null;

            var canManageKnight = CanManageKnight();
            if (buttonKnightManage.interactable != canManageKnight)
            {
                buttonKnightManage.interactable = canManageKnight;

                TweenEnableButton(buttonKnightManage.gameObject, canManageKnight);

                if (canManageKnight)
                {
                    // If more knights are active than the maximum the table gives for the current
                    // princess level, the knight-manage tip is forced on, with no count limit.
                    var activeKnightCount = N5Inven.Static.GetHaveKnightActive();
                    var maxKnightLevel = N5Data.Static.GetMaxKnightLevelTable(N5Inven.Static.princessLevel);
                    if (activeKnightCount > maxKnightLevel)
                    {
                        if (!tipKnightManage.activeSelf)
                            tipKnightManage.SetActive(true);
                    }

                    // Guides are considered only when no tip, knight object or spear guide is
                    // visible and the spear-use guide has already been shown its configured number
                    // of times, so they appear one after another rather than together.
                    if (!tipKnightManage.activeSelf &&
                        !knightObject.activeSelf &&
                        !rootGuideSkillSpear.activeSelf &&
                        saveData.guideUseSpearDisplay >= N5Config.Static.displaySpearUseGuideCount)
                    {
                        if (saveData.guideKnightUpgrade < N5Config.Static.displayKnightUpgradeGuideCount &&
                            GetKnightLevelZeroForTutorial() > 0 &&
                            !tipKnightUpgrade.activeSelf)
                        {
                            saveData.guideKnightUpgrade++;
                            tipKnightUpgrade.SetActive(true);
                            N5Application.Static.Save();
                        }

                        // Because this checks tipKnightUpgrade again, an upgrade tip shown just
                        // above in this same pass holds back the cannon guide until a later
                        // transition.
                        if (!tipKnightUpgrade.activeSelf &&
                            saveData.guideKnightManageCannon < N5Config.Static.displayCannonGuideCount &&
                            N5Inven.Static.princessLevel >= N5Config.Static.cannonActiveLevel &&
                            !rootGuideCannonManage.activeSelf)
                        {
                            saveData.guideKnightManageCannon++;
                            rootGuideCannonManage.SetActive(true);
                            N5Application.Static.Save();

                            // Makes the next knight management opening start in the cannonball
                            // view.
                            knightDisplay = KnightDisplay.CANNON;
                        }
                    }
                }
            }

            yield return null;

            // Called on every pass; their return values are not used here.
            enemyForce.GetState();
            playerScript.GetState();

            yield return null;
        }
    }

    /// <summary>
    /// Checked once per real second of game time; through wave 5 nothing is changed and the images
    /// keep their current state.
    /// </summary>
    private IEnumerator CoroutineKnightManageImageEffect()
    {
        while (true)
        {
            if (currentWave <= 5)
            {
                yield return new WaitForSeconds(1.0f);
                continue;
            }

            var atk = N5Inven.Static.GetAttackPower();
            // Percent by which currentStage exceeds attack power: stage 150 with attack 100 gives
            // 150 − 100 = 50, while a stage below attack gives a negative value that is clamped to
            // 0 next.
            int percent = (int)(currentStage / (float)atk * 100.0f) - 100;
            if (percent < 0)
                percent = 0;
            // Normalised by the span between the image-2 and image-0 thresholds and clamped to
            // 0..1; with thresholds 0 and 100, percent 50 gives 0.5, so green and blue drop to 0.5
            // and the tint leans toward red.
            float percentRatio = percent / (float)(N5Config.Static.percentKnightManageImage2 - N5Config.Static.percentKnightManageImage0);
            percentRatio = Mathf.Clamp01(percentRatio);

            Color tweenColor = Color.white;
            tweenColor.g = 1.0f - percentRatio;
            tweenColor.b = 1.0f - percentRatio;

            GameObject imageOn;
            GameObject imageOff0;
            GameObject imageOff1;
            // Exactly one of the three images is chosen to be on, by the first threshold that
            // percent falls below, and the other two are switched off.
            if (percent < N5Config.Static.percentKnightManageImage0)
            {
                imageOn = imageKnightManage0.gameObject;
                imageOff0 = imageKnightManage1.gameObject;
                imageOff1 = imageKnightManage2.gameObject;
            }
            else if (percent < N5Config.Static.percentKnightManageImage1)
            {
                imageOn = imageKnightManage1.gameObject;
                imageOff0 = imageKnightManage0.gameObject;
                imageOff1 = imageKnightManage2.gameObject;
            }
            else
            {
                imageOn = imageKnightManage2.gameObject;
                imageOff0 = imageKnightManage0.gameObject;
                imageOff1 = imageKnightManage1.gameObject;
            }

            // The tween target colour is set only when the image turns on, so while the same image
            // stays active, later changes in percentRatio do not reach it.
            if (imageOn && !imageOn.activeSelf)
            {
                imageOn.SetActive(true);

                var tweenOn = imageOn.GetComponent<TweenColor>();

                if (tweenOn)
                    tweenOn.to = tweenColor;
            }
            if (imageOff0 && imageOff0.activeSelf)
                imageOff0.SetActive(false);
            if (imageOff1 && imageOff1.activeSelf)
                imageOff1.SetActive(false);

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Raises onFireballMark, then lays pooled tiles along the player's lane one every 0.025
    /// seconds, holds them until onFireballMark goes false, and returns each one to the pool.
    /// </summary>
    private IEnumerator CoroutineFireballMarkProcess()
    {
        onFireballMark = true;

        // Same lane formula as the spear mark, taken once at start; later player movement does not
        // shift the row.
        int enemyLane = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / N5EnemyForce.constTileWidth);
        Vector3 offsetYPos = new Vector3(0.0f, 0.1f, 0.0f);

        listFireballMarkTemp.Clear();

        // Runs i from 10 down to 0, which gives 11 tiles.
        for (int i = 10; i >= 0; i--)
        {
            var objTile = LsObjectPool.Static.Take("tile_over");

            // Depth offset is −i·depth + 2, so the first tile goes farthest along negative z and
            // the row grows back toward the grid origin; with depth 2, i = 10 gives −18. The 0.1 y
            // offset lifts the tiles just above the ground.
            Vector3 offsetPos = new Vector3(enemyLane * N5EnemyForce.constTileWidth + 2.0f, 0.0f, -i * N5EnemyForce.constTileDepth + 2.0f);
            objTile.transform.position = enemyForce.leftTop.position + offsetPos + offsetYPos;
            objTile.SetActive(true);

            listFireballMarkTemp.Add(objTile);

            yield return new WaitForSeconds(0.025f);
        }

        while (onFireballMark)
            yield return null;

        foreach (var obj in listFireballMarkTemp)
            LsObjectPool.Static.Return(obj);
    }

    /// <summary>
    /// Android share flow: waits on the permission flags after CheckStoragePermission and stops if
    /// permission is denied, captures the screen to a file in external storage, then sends it
    /// through a share chooser.
    /// </summary>
    private IEnumerator CoroutineScreenshotSocial()
    {
        const string linkToShare = "https://www.facebook.com/EvdaVan";
        const string shareMessage = "";

        string picPath = string.Empty;
        string fileName = string.Empty;

        permissionGranted = false;
        permissionDenied = false;

        CheckStoragePermission();

        // Waits one frame at a time until permissionGranted or permissionDenied becomes true; a
        // denial ends the coroutine with nothing shared.
        while (!permissionGranted)
        {
            if (permissionDenied)
                yield break;

            yield return null;
        }

        // Five extra frames pass before the storage path is read and the capture starts.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        yield return null;

        using (var androidClass = new AndroidJavaClass("android.os.Environment"))
        using (var androidFile = androidClass.CallStatic<AndroidJavaObject>("getExternalStorageDirectory"))
            picPath = androidFile.Call<String>("toString");

        // A path shorter than 5 characters ends the share before any capture is taken.
        if (picPath.Length < 5)
            yield break;

        var textShare = N5Data.Static.GetString(10060);

        fileName = System.IO.Path.Combine(picPath, "share_image.png");

        yield return null;

        // Blocks until CoroutineCapture has written fileName.
        yield return StartCoroutine("CoroutineCapture", fileName);

        yield return null;

        var intentClass = new AndroidJavaClass("android.content.Intent");
        var intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction",
            intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "image/*");
        intentObject.Call<AndroidJavaObject>("putExtra",
            intentClass.GetStatic<string>("EXTRA_SUBJECT"),
            shareMessage);
        intentObject.Call<AndroidJavaObject>("putExtra",
            intentClass.GetStatic<string>("EXTRA_TEXT"),
            linkToShare);

        var fileProvClass = new AndroidJavaClass("android.support.v4.content.FileProvider");
        var fileObj = new AndroidJavaObject("java.io.File", fileName);
        // uriObj holds the current Unity activity; it serves as the context for getUriForFile and
        // also launches the chooser.
        var uriObj = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                        .GetStatic<AndroidJavaObject>("currentActivity");
        var packageObj = new AndroidJavaObject("java.lang.String", "com.pelvovel.p007.fileprovider");
        // Wraps the file in a content URI through FileProvider using the authority string above.
        var uriObject = fileProvClass.CallStatic<AndroidJavaObject>("getUriForFile", uriObj, packageObj, fileObj);

        bool fileExist = fileObj.Call<bool>("exists");
        Debug.Log("File exist : " + fileExist.ToString());
        // The image stream is attached only if the file exists; otherwise the chooser still opens
        // with just the subject and text extras.
        if (fileExist)
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
        var chooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        uriObj.Call("startActivity", chooser);

        yield return null;
    }

    private IEnumerator CoroutineGotoMainMenu()
    {
        // Waits one frame before broadcasting idle and swapping the result panel for the start
        // panel, then starts BGM_1.
        yield return null;
        LsEventListener.Broadcast("EVENT_GOTO_IDLE");
        resultRoot.SetActive(false);
        objectSmokeRoot.SetActive(false);
        startRoot.SetActive(true);
        LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
    }

    private IEnumerator CoroutineWaitRealtimeOneSecond()
    {
        // Uses realtimeSinceStartup, so the wait still ends while Time.timeScale is 0, where
        // WaitForSeconds would stall.
        float startTime = Time.realtimeSinceStartup;

        while (Time.realtimeSinceStartup - startTime < 1.0f)
            yield return null;
    }

    /// <summary>
    /// Blocks ESC and the tab toggles, pauses the game after storing the old time scale, counts
    /// owned knights per table ID, then runs the knight or cannon display coroutine to completion
    /// before unblocking input.
    /// </summary>
    private IEnumerator CoroutineShowKnight(List<N5Inven.Unit> listInven)
    {
        N5SceneManager.Static.protectESC = true;

        toggleKnightDisplayNormal.interactable = false;
        toggleKnightDisplaySpecial.interactable = false;
        toggleKnightDisplayCannon.interactable = false;

        onArrangeKnightItem = true;

        timeScaleOldKnightManage = Time.timeScale;
        Time.timeScale = 0.0f;

        N5GameMaster.SetDigitWithScaling(N5Inven.Static.haveGold, textKnightManageGoldHave);
        N5GameMaster.SetDigitWithScaling(N5Inven.Static.haveGem, textKnightManageGemHave);

        N5GameMaster.SetDigitWithScaling(N5Config.Static.knightGCCost, textGCKnightCost);

        listKnightHaveID.Clear();
        dicKnightHaveID.Clear();
        dicKnightHaveIDReserve.Clear();

        dicListItemKnight.Clear();
        listListItemCannonball.Clear();

        // NORMAL or SPECIAL opens the knight view and any other mode opens the cannonball view;
        // the delete button works only in NORMAL.
        var useKnight = knightDisplay == KnightDisplay.NORMAL || knightDisplay == KnightDisplay.SPECIAL;

        buttonKnightManageDelete.interactable = knightDisplay == KnightDisplay.NORMAL;

        rootCannonballView.SetActive(!useKnight);
        rootKnightView.SetActive(useKnight);

        // Stops earlier runs started by name, so two display fills never overlap.
        StopCoroutine("CoroutineKnightDisplay");
        StopCoroutine("UpdateCannonList");

        RefreshKnightManagePowerSection();

        // Counts active units per table ID. A new ID gets a key in both dictionaries, so lookups
        // in either are safe for every ID in listKnightHaveID; for example IDs [3, 1, 3] give
        // {3:2, 1:1}, reserve {3:0, 1:0} and list [3, 1].
        foreach (var knight in listInven)
        {
            var knightHaveCount = 0;
            if (dicKnightHaveID.ContainsKey(knight.tableID))
                knightHaveCount = dicKnightHaveID[knight.tableID];
            else
            {
                dicKnightHaveID.Add(knight.tableID, 0);
                dicKnightHaveIDReserve.Add(knight.tableID, 0);
            }
            knightHaveCount++;
            dicKnightHaveID[knight.tableID] = knightHaveCount;
            if (!listKnightHaveID.Contains(knight.tableID))
                listKnightHaveID.Add(knight.tableID);
        }

        // Same counting for reserve units, again adding a zero entry to the other dictionary for
        // IDs seen only here.
        foreach (var knight in N5Inven.Static.GetUnitListReserve())
        {
            var knightHaveCount = 0;
            if (dicKnightHaveIDReserve.ContainsKey(knight.tableID))
                knightHaveCount = dicKnightHaveIDReserve[knight.tableID];
            else
            {
                dicKnightHaveIDReserve.Add(knight.tableID, 0);
                dicKnightHaveID.Add(knight.tableID, 0);
            }
            knightHaveCount++;
            dicKnightHaveIDReserve[knight.tableID] = knightHaveCount;
            if (!listKnightHaveID.Contains(knight.tableID))
                listKnightHaveID.Add(knight.tableID);
        }

        // Sorts the IDs in ascending order.
        listKnightHaveID.Sort((int a, int b) => { return a - b; });

        if (useKnight)
            yield return StartCoroutine("CoroutineKnightDisplay");
        else
            yield return StartCoroutine("UpdateCannonList");

        // Reset only after the display coroutine has finished.
        onArrangeKnightItem = false;
        listNewKnightId.Clear();

        N5SceneManager.Static.protectESC = false;

        toggleKnightDisplayNormal.interactable = true;
        toggleKnightDisplaySpecial.interactable = true;
        toggleKnightDisplayCannon.interactable = true;

        // If the upgrade tip is visible, the ID from GetKnightLevelZeroForTutorial is stored and
        // passed to CoroutineSetRecentGCKnightSlot.
        if (tipKnightUpgrade.activeSelf)
        {
            kinghtGetRecentID = GetKnightLevelZeroForTutorial();
            StartCoroutine("CoroutineSetRecentGCKnightSlot", kinghtGetRecentID);
        }
    }
}
