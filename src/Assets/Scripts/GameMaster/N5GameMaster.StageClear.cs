/*
 * Runs the flow between waves and around play: a stage clear, a stage start, a scripted aiming
 * demo and the in-game loop, plus the gem-gain effect. CoroutineStageClear waits for the player to
 * settle and shows the clear panel. It then updates the best wave, reports it, pays gems and
 * swings the camera up to the idle angle. It holds there while the state is BREAK, swings back
 * down and returns to ON_GAME. CoroutineStageStart takes a shorter path to the same hand-off. Both
 * stop the two button coroutines by name, and CoroutineOnGame starts them again each time it runs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary>
/// 总管应用程序业务流程的类。
/// 处理画面顶部展示的文字，以及游戏的胜利与失败。
/// </summary>
public partial class N5GameMaster : LsState<N5GameMaster.State>
{
  //==================================================
  IEnumerator CoroutineStageClear() {
    // Holds the clear flow until the player is IDLE and no added unit is still in the field,
    // polling once per frame.
    while(playerScript.GetState() != N5UnitPlayer.State.IDLE || playerScript.IsThereAddUnitInField()) {
      yield return null;
    }
    LsEventListener.Broadcast("EVENT_STOP_SOUND_BGM", SOUND_BGM.BGM_1);
    LsEventListener.Broadcast("EVENT_PLAY_SOUND_FX", SOUND_FX.STAGE_CLEAR);

    // The string overload of StopCoroutine only stops coroutines started by name, which is how
    // CoroutineOnGame starts these two.
    StopCoroutine("CoroutineCheckSkillButton");
    StopCoroutine("CoroutineKnaightManageButton");

    // update stage recent for next stage
    N5Inven.Static.waveRecent = currentWave;
    N5Application.Static.SaveGameRecent();

    tipShoot.SetActive(false);

    // 胜利判定处理
    int showWave = (haveReachedFinalWave == false) ? (currentWave - 1) : (currentWave);
    imageClearNewRecord.gameObject.SetActive(false);
    imageClearShareIconGoogle.gameObject.SetActive(false);
    imageClearShareIconApple.gameObject.SetActive(false);
    buttonClearNext.gameObject.SetActive(true);
    buttonClearOK.gameObject.SetActive(false);
    textClearMessage.gameObject.SetActive(true);
    textClearFailMessage.gameObject.SetActive(false);

    // With saved max 7, a showWave of 3 shows best 7, while a showWave of 9 shows best 9.
    textClearStageNo.text = showWave.ToString();
    // 判断 showWave是否不大于存储的最大WAVE数
    textClearBestScore.text = (showWave <= N5Application.Static.saveData.maxWave) ?
      // 如果不大于，则显示存储的最大值（为0时显示1）
      (
          N5Application.Static.saveData.maxWave != 0 ? N5Application.Static.saveData.maxWave.ToString() : "1"
      ) : (showWave.ToString() );

    clearRoot.gameObject.SetActive(true);
    buttonClearWatchAd.interactable = true;

    //  tipClear现在仍在使用的数量  arrayTipOnClear提示的长度
    Debug.Log("dbg--tipClearCount提示长度：" + tipClearCount + "总的长度是：" + arrayTipOnClear.Length);

    // tipClearCount is a field, so on successive clears each tip is shown once in order; after
    // that a random one is shown, and Random.Range with int arguments excludes the upper bound.
    if (tipClearCount < arrayTipOnClear.Length)
    {
      // 如果当前的下标小于拥有细节的长度
      // 则开启GAMEOBJECT按序进行
      arrayTipOnClear[tipClearCount++].gameObject.SetActive(true);
    }
    else
    {
    // 如果大于，则获取随机数进行展示
      int random = UnityEngine.Random.Range(0, arrayTipOnClear.Length);
      Debug.Log("dbg--随机的下标是：" + random);
      arrayTipOnClear[random].gameObject.SetActive(true);
    }


    // A record also counts when nothing has been saved yet (max 0). The max is written and saved
    // here, so the check below sees the new value: max 4 and showWave 6 sets max to 6.
    if (showWave > N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0)
    {
      newRecord = true;
      LsEventListener.Broadcast("EVENT_FXGUI_PLAY", N5SkeletonAnimator.EVENT.NEW_RECORD);
      imageClearNewRecord.gameObject.SetActive(true);
      N5Application.Static.saveData.maxWave = showWave;
      N5Application.Static.Save();
    }

    // Google服务相关
    if (showWave >= N5Application.Static.saveData.maxWave || N5Application.Static.saveData.maxWave == 0)
    {
      int localHighScore = N5Application.Static.saveData.maxWave;
      // Report the score to Google Play Games
      if (LsGPGS.Static){
        LsGPGS.Static.ReportScore(localHighScore);
        LsGPGS.Static.ReportAchievementStage(localHighScore);
      }
      // Unity datalytics统计模块
      Analytics.CustomEvent("wave_check", new Dictionary<string, object>
      {
          { "wave", localHighScore }
      });
      
    }

    GameSaveData saveData = N5Application.Static.saveData;
    // Counted in memory here and written to storage by the Save call after the gem reward.
    saveData.clearWaveTimes += 1;


    // 弹出呼吁评价界面或者呼吁分享界面
    if (saveData.doneReview == 0            // 用户尚未评价
      && saveData.clearWaveTimes - saveData.prevReviewPopup >= N5Config.Static.gotoReviewWaveTime)
    {
      StartCoroutine("CoroutineReview");
      N5Application.Static.saveData.prevReviewPopup = N5Application.Static.saveData.clearWaveTimes;
    }
    else if (saveData.prevSharePopup < 1  &&  //有过一次分享吗
      saveData.clearWaveTimes - saveData.prevSharePopup >= N5Config.Static.gotoShareWaveTime)
    {
      Debug.Log("dbg--显示分享页面--shareRoot");
      StartCoroutine("WAIT_AND_NON_SHARE_DONE");
      N5Application.Static.saveData.prevSharePopup = N5Application.Static.saveData.clearWaveTimes;
    }

    // The effect coroutine waits 0.25 s before reading haveGem, so it sees the amount added on the
    // next line.
    int waveReward = N5Data.Static.GetWaveReward(showWave);
    textClearReward.text = waveReward.ToString();
    StartCoroutine("CoruotineEffectAddGem", waveReward);
    N5Inven.Static.haveGem += waveReward;
    N5Application.Static.Save();


    // google play share button
    imageClearShareIconGoogle.gameObject.SetActive(true);

    // The camera tilts from its current angle to the idle angle, waits out the BREAK state, then
    // tilts back to the game angle.
    OrbitCamera cameraOrbit = Camera.main.GetComponent<OrbitCamera>();
  // 当前角度 昂起 
    float flyDestitination = N5Config.Static.startCameraIdleAngle;
    while(true) {
      // _y falls by startCameraAngleSpeed per second, and the loop only ends once _y drops below
      // the idle angle.
      cameraOrbit._y -= Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
      cameraOrbit._distance = 
        N5Config.Static.startCameraGameZoom - ((N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) 
          * (1f - ((N5Config.Static.startCameraIdleAngle - cameraOrbit._y) 
            / (N5Config.Static.startCameraIdleAngle - N5Config.Static.startCameraGameAngle))));
      // Distance is a linear blend tied to _y: at startCameraGameAngle it equals
      // startCameraGameZoom, at startCameraIdleAngle it equals startCameraIdleZoom, and halfway
      // between the angles it is the mean of the two zooms.
      cameraOrbit._distance = N5Config.Static.startCameraIdleZoom 
        + ((N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) 
          * (1f - ((N5Config.Static.startCameraGameAngle - cameraOrbit._y) 
            / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle))));
      if(cameraOrbit._y < flyDestitination) {
        break;
      }
      yield return null;
    }
    // Snaps to the exact end values, since the last frame overshoots the target angle.
    cameraOrbit._y = flyDestitination;
    cameraOrbit._distance = N5Config.Static.startCameraIdleZoom;

    // Keeps the camera at the idle angle for as long as the state stays BREAK.
    while(m_State == State.BREAK) {
      yield return null;
    }

    // Tiles change while the camera rises back toward the game angle.
    StartCoroutine("CoroutineChangeTile");
    flyDestitination = N5Config.Static.startCameraGameAngle;
    while(true) {
      cameraOrbit._y += Time.deltaTime * N5Config.Static.startCameraAngleSpeed;
      cameraOrbit._distance = N5Config.Static.startCameraIdleZoom 
        + ((N5Config.Static.startCameraGameZoom - N5Config.Static.startCameraIdleZoom) 
          * (1f - ((N5Config.Static.startCameraGameAngle - cameraOrbit._y) 
            / (N5Config.Static.startCameraGameAngle - N5Config.Static.startCameraIdleAngle))));
      if(cameraOrbit._y >= flyDestitination) {
        break;
      }
      yield return null;
    }
    cameraOrbit._y = flyDestitination;
    cameraOrbit._distance = N5Config.Static.startCameraGameZoom;


    // The line counter restarts at 1 for the new wave, and the end value comes from the length of
    // currentWave.
    currentLine = 1;
    textLine.text = currentLine.ToString();
    textWaveLineCurrent.text = currentLine.ToString();
    textWaveLineEnd.text = N5Data.Static.GetWaveLength(currentWave).ToString();
    textWave.text = currentWave.ToString();

    // Hides whichever clear tip was shown above.
    foreach(Image i in arrayTipOnClear){
      i.gameObject.SetActive(false);
    }


    // Unused assets are freed and memory collected before spawning resumes.
    Resources.UnloadUnusedAssets();
    System.GC.Collect();

    yield return new WaitForSeconds(0.5f);
    LsEventListener.Broadcast("EVENT_PLAY_SOUND_BGM", SOUND_BGM.BGM_1);
    // Same hand-off as at the end of CoroutineStageStart: enemies spawn, the player goes idle, and
    // this object moves to ON_GAME.
    enemyForce.SetNextState(N5EnemyForce.State.SPAWN);
    playerScript.SetNextState(N5UnitPlayer.State.IDLE);
    SetNextState(State.ON_GAME);
    NextState();
  }


  //==================================================

  IEnumerator CoroutineStageStart() {
    // Waits on the same player condition as the clear flow, then skips the clear panel and camera
    // swing.
    while(playerScript.GetState() != N5UnitPlayer.State.IDLE || playerScript.IsThereAddUnitInField()) {
      yield return null;
    }
    StopCoroutine("CoroutineCheckSkillButton");
    StopCoroutine("CoroutineKnaightManageButton");

    StartCoroutine("CoroutineChangeTile");
    textStageQMode.text = currentStage.ToString();

    Resources.UnloadUnusedAssets();
    System.GC.Collect();

    yield return new WaitForSeconds(0.5f);

    enemyForce.SetNextState(N5EnemyForce.State.SPAWN);
    playerScript.SetNextState(N5UnitPlayer.State.IDLE);
    SetNextState(State.ON_GAME);
    NextState();
  }

  //==================================================

  IEnumerator CoroutineTouchCheckForTouch() {
    // Starts aiming from the screen centre and ends after one frame.
    Vector3 start = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
    playerScript.StartAim(start);
    yield return null;
  } // CoroutineTouchCheckForTouch

  IEnumerator CoroutineTouchWaitForUpDo() {
    // The demo touch point is at 65% of width and 35% of height; on a 1080x1920 screen that is
    // (702, 672).
    Vector3 start = new Vector3(Screen.width * 0.65f, Screen.height * 0.35f, 0f);
    Vector3 current = start;
    playerScript.StartAim(start);

    tipObject.SetActive(true);
    RectTransform rt = tipObject.GetComponent<RectTransform>();
    rt.position = current;
    imagetipFinger.gameObject.SetActive(true);
    imagetipTouch.gameObject.SetActive(true);
    imagetipDrag.gameObject.SetActive(false);
    imagetipFire.gameObject.SetActive(false);
    // The finger image shrinks from 2.5 times its size to normal over one second with ease-out.
    TweenScale tweenFinger = TweenScale.Begin(imagetipFinger.gameObject, 1f, Vector3.one);

    tweenFinger.from = Vector3.one * 2.5f;
    tweenFinger.method = UITweener.Method.EaseOut;

    float wait = 0f;
    // The touch pose is shown for about two seconds of scaled time.
    while(wait <= 2f) {
      wait += Time.deltaTime;
      yield return null;
    }
    imagetipTouch.gameObject.SetActive(false);
    imagetipDrag.gameObject.SetActive(true);

    float drag = 0f;
    while(true) {
      // Drags straight up at 250 pixels per second until a quarter of the screen height; on a
      // 1920-pixel screen that is 480 pixels, about 1.9 seconds.
      float delta = Time.deltaTime * 250f;
      drag += delta;
      current += Vector3.up * delta;
      playerScript.Drag(current);
      rt.position = current;
      if(drag > Screen.height * 0.25f) {
        break;
      }
      yield return null;
    }
    Vector3 direction = (current - start).normalized;

    Vector3 dest = Vector3.zero;
    float angle = 0f;
    // Sweeps the drag to +20 degrees at 50 degrees per second, then back past zero to -20, all at
    // the same drag length.
    while(true) {
      angle += Time.deltaTime * 50f;
      dest = Quaternion.Euler(0f, 0f, angle) * direction;
      current = start + (dest.normalized * drag);
      playerScript.Drag(current);
      rt.position = current;
      if(angle > 20f) {
        break;
      }
      yield return null;
    }

    while(true) {
      angle -= Time.deltaTime * 50f;
      dest = Quaternion.Euler(0f, 0f, angle) * direction;
      current = start + (dest.normalized * drag);
      playerScript.Drag(current);
      rt.position = current;
      if(angle < -20f) {
        break;
      }
      yield return null;
    }

    Vector3 toTarget = Vector3.zero;
    N5UnitBlock block = null;
    // Tries i from 0 to 5, with 1 as the second argument, and takes the first block GetMonster
    // returns; with none the aim is not turned toward a target.
    for(int i = 0; i < 6; ++i) {
      block = enemyForce.GetMonster(i, 1);
      if(block) {
        break;
      }
    }
    if(block) {
      Vector3 monster = block.transform.position;
      Vector3 targetScreenPosition = Camera.main.WorldToScreenPoint(monster);
      Vector3 player = playerScript.transform.position;
      Vector3 playerScreenPosition = Camera.main.WorldToScreenPoint(player);
      toTarget = (targetScreenPosition - playerScreenPosition).normalized;

      while(true) {
        angle -= Time.deltaTime * 45f;
        // Turns the drag direction at most 35 degrees per second (degrees converted to radians),
        // and the loop ends when the direction has reached the screen-space direction to the
        // monster.
        dest = Vector3.RotateTowards(dest, toTarget, 0.0174532924f * Time.deltaTime * 35f, 0.0174532924f * Time.deltaTime * 35f);
        current = start + ((dest.normalized) * drag);
        playerScript.Drag(current);
        rt.position = current;
        if(Vector3.Magnitude(toTarget - dest) < Mathf.Epsilon) {
          break;
        }
        yield return null;
      }
    }

    yield return new WaitForSeconds(0.5f);
    imagetipTouch.gameObject.SetActive(false);
    imagetipDrag.gameObject.SetActive(false);
    imagetipFire.gameObject.SetActive(true);

    // Retreat is blocked only around CancelAim, then released again.
    playerScript.SetDontRetreat(true);
    playerScript.CancelAim();

    N5Application.Static.DoneTip();

    tipObject.SetActive(false);
    imagetipFire.gameObject.SetActive(false);

    playerScript.SetDontRetreat(false);
    yield break;
  } // CoroutineTouchWaitForUpDo

  IEnumerator CoroutineOnGame() {
    buttonPause.gameObject.SetActive(true);
    enemyForce.StartGame();
    // gameStarted keeps the spell-button process to one start over this object's life, while the
    // two coroutines below are started on every entry because clear and start stop them.
    if(!gameStarted) StartCoroutine("CoroutineSpellButtonEnableProcess"); // the skill-button updater, once
    gameStarted = true;
    StartCoroutine("CoroutineCheckSkillButton");
    StartCoroutine("CoroutineKnaightManageButton");
    EVENT_PLAYER_STATE(N5UnitPlayer.State.IDLE);

    // Reads touch each frame unless testFxMode is on, and leaves when the state changes away from
    // ON_GAME.
    while(m_State == State.ON_GAME) {
      if(testFxMode == false)
        UpdateTouch();
      yield return null;
    } // while(m_State == State.ON_GAME)
    NextState();

    // An approach warning still visible at exit sets forceBreakAlert.
    if(imageWarningMobApproach.gameObject.activeSelf) { // 怪物突然袭击标志
      forceBreakAlert = true;
    }
    buttonPause.gameObject.SetActive(false);
  } // CoroutineOnGame

  //==================================================
  IEnumerator CoruotineEffectAddGem(int inAmount) {
    // Real time is used, so the 0.25 s delay passes even when the time scale is zero.
    float startTime = Time.realtimeSinceStartup;

    while(Time.realtimeSinceStartup - startTime < 0.25f) {
      yield return null;
    }

    // 主界面Gem文字的特效部分
    if (startRoot.activeSelf)
      PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGem, 1.50f, 0);
    if (gameRoot.activeSelf)
      PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.50f, 0);
    if (storeGemRoot.activeSelf)
      PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGemHaveGem, 1.50f, 0);
    if (storeGoldRoot.activeSelf)
      PlayEffectTextScaleByNGUITween(Vector3.one, textStoreGoldHaveGem, 1.50f, 0);

    // 如果激活，则显示数字特效
    if (storeGemRoot.activeSelf)
      AddDigitEffectNormal(textStoreGemHaveGem.transform, inAmount, "+");
    if (storeGoldRoot.activeSelf)
      AddDigitEffectNormal(textStoreGoldHaveGem.transform, inAmount, "+");
    if (startRoot.activeSelf)
      AddDigitEffectNormal(textHaveGem.transform, inAmount, "+");
    if (gameRoot.activeSelf)
      AddDigitEffectNormal(textHaveGemInGame.transform, inAmount, "+");

    // 显示更新数量
    SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGemHaveGem);
    SetDigitWithScaling(N5Inven.Static.haveGem, textStoreGoldHaveGem);

    EVENT_REFRESH_UI ();
  }
}
