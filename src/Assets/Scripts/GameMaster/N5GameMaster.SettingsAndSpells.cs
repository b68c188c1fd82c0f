/*
 * Gates, casts and pays for the in-game spells, and handles the settings, language, share, review,
 * pause and knight-management panels of the game master. Two polling coroutines re-evaluate the
 * spell and knight buttons every quarter second and pulse them through TweenEnableButton. The
 * spell buttons are refreshed only when needUpdateSkillButton is set or gems are low, and casting
 * code sets that flag after spending. Panels opened here register a close callback with the scene
 * manager, and their close handlers unregister the same callback. The knight panel is rebuilt by
 * destroying its list items and restarting coroutines by name, which is why they are stopped by
 * name first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.IO;

public partial class N5GameMaster : LsState<N5GameMaster.State>
{
    /// <summary>
    /// Decides whether the meteor button looks usable, without checking gems. While the meteor
    /// guide is showing it returns true before any other check, so the tutorial button pulses even
    /// with no monsters or gems. Otherwise monsters must be present, the application must allow
    /// meteor use, the once-per-wave flag must still be set, and the spell manager must allow the
    /// cast.
    /// </summary>
    bool CanSpellMethoEnableButton()
    {
        if (rootGuideSkillMetho.activeSelf)
            return true;

        if (!enemyForce.IsThereAnyMonster())
            return false;

        if (!N5Application.Static.CanUseMetho())
            return false;

        if (!canSkillMeteoPerWave)
            return false;

        if (!spellManager.CanSpell(N5Spell.Type.METHO))
            return false;

        return true;
    }

    /// <summary>
    /// Same idea as the meteor check, but the spear trap also needs a monster in the player's
    /// column and a player in the IDLE state. The guide being visible again short-circuits to true.
    /// </summary>
    bool CanSpellSpearTrapEnableButton()
    {
        if (rootGuideSkillSpear.activeSelf)
            return true;

        Vector3 v = objectSpearMark.transform.position;
        // Column index from the player's x offset to the grid's left edge, in steps of 4 world
        // units. For example, player x 10 and left edge x 2 give (10 - 2) / 4 = 2, so column 2;
        // player x 1 gives -0.25, which floors to -1.
        int indexColumn = Mathf.FloorToInt((playerScript.transform.position.x - enemyForce.leftTop.position.x) / 4f);

        if (!enemyForce.IsThereAnyMonsterOnSpearTrap(indexColumn))
            return false;

        if (!canSkillSpearPerWave)
            return false;

        if (!N5Application.Static.CanUseSpear())
            return false;

        if (playerScript.GetState() != N5UnitPlayer.State.IDLE)
            return false;

        if (!spellManager.CanSpell(N5Spell.Type.SPEAR_TRAP))
            return false;

        return true;
    }

    /// <summary>
    /// Full meteor check: the button conditions plus enough gems to pay spellCostGemMetho. The gems
    /// are deducted by the caller after the cast, not here.
    /// </summary>
    bool CanSpellMetho()
    {
        if (!CanSpellMethoEnableButton())
            return false;

        //meteo
        if (N5Inven.Static.haveGem < N5Config.Static.spellCostGemMetho)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Full spear trap check: the button conditions plus enough gems for spellCostGemSpearTrap.
    /// SpellSpearTrap deducts the gems itself.
    /// </summary>
    bool CanSpellSpearTrap()
    {
        if (!CanSpellSpearTrapEnableButton())
            return false;

        //spear
        if (N5Inven.Static.haveGem < N5Config.Static.spellCostGemSpearTrap)
        {
            return false;
        }

        return true;
    }

    /*
     * True:  knight 레벨업 가능
     * False: knight 레벨업 불가능
     */
    bool CanManageKnight()
    {
        // Every condition must hold. The player is idle, the mode is not challenge, the
        // application allows knight management, no tip is open, the game is in ON_GAME, and no
        // spell is in progress.
        if (playerScript.GetState() != N5UnitPlayer.State.IDLE)
            return false;

        if (gameMode == GameMode.CHALLENGE)
            return false;

        if (!N5Application.Static.CanUseManageKnight())
            return false;

        if (tipObject.activeSelf)
            return false;

        if (m_State != N5GameMaster.State.ON_GAME)
            return false;

        if (spellManager.OnSpell())
            return false;

        return true;
    }

    /// <summary>
    /// Heal cost is gold per missing HP point, where the target HP is the level table value for the
    /// princess level. For example, a table HP of 100, a current HP of 70 and a per-point cost of 2
    /// give (100 - 70) * 2 = 60 gold. The cast also requires HP below the table value, so a
    /// full-health princess cannot be healed even when the cost works out to 0.
    /// </summary>
    bool CanSpellHeal()
    {
        int level = N5Inven.Static.princessLevel;
        int healTo = N5Data.Static.GetHpFromLevelTable(level);
        int healFrom = princessHP;

        int cost = (healTo - healFrom) * N5Inven.Static.GetSpellCostHeal();

        return N5Inven.Static.haveGold >= cost && princessHP < N5Data.Static.GetHpFromLevelTable(N5Inven.Static.princessLevel) && spellManager.CanSpell(N5Spell.Type.HEAL);
    }

    /// <summary>
    /// Runs for the lifetime of the coroutine and refreshes the meteor and spear buttons at most
    /// four times a second. The refresh happens only when something has set needUpdateSkillButton.
    /// </summary>
    IEnumerator CoroutineCheckSkillButton()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.25f);

            // Below 10 gems the refresh is forced on every tick, so the buttons follow gem changes
            // that did not raise the flag.
            if (N5Inven.Static.haveGem < 10)
                needUpdateSkillButton = true;

            if (needUpdateSkillButton)
            {
                // The flag is cleared before evaluating, so a cast that sets it again during this
                // tick causes another refresh on the next tick.
                needUpdateSkillButton = false;

                {
                    bool enable = CanSpellMetho();
                    TweenEnableButton(buttonSkillMetoInGame, enable);
                }

                {
                    bool enable = CanSpellSpearTrap();
                    TweenEnableButton(buttonSkillSpearInGame, enable);
                }
            }
        }
    }

    /// <summary>
    /// Polls knight management permission every 0.25 seconds. If management becomes disallowed
    /// while the knight panel is open, the panel is closed through its confirm handler so it cannot
    /// stay open in a blocked state, for example once the player leaves IDLE.
    /// </summary>
    IEnumerator CoroutineKnaightManageButton()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.25f);

            bool enable = CanManageKnight();
            if (!enable)
            {
                if (knightObject.activeSelf)
                    ON_CLICK_KNIGHT_CONFIRM();
            }

            TweenEnableButton(buttonKnightManage.gameObject, enable);
        }
    }

    /// <summary>
    /// Uses the target's TweenScale, if it has one, as an enable indicator: enabled buttons
    /// ping-pong toward targetScale, which defaults to 1.025, with each leg taking 0.2 seconds.
    /// Targets without a TweenScale are left untouched.
    /// </summary>
    void TweenEnableButton(GameObject inTarget, bool inEnable, float targetScale = 1.025f)
    {
        TweenScale ts = inTarget.GetComponent<TweenScale>();
        if (ts)
        {
            ts.to = Vector3.one * targetScale;
            ts.enabled = inEnable;// enable the button to tween
            ts.style = TweenScale.Style.PingPong;
            ts.duration = 0.2f;
            // Disabling the tween stops it mid-pulse, so the scale is forced back to 1 to avoid
            // leaving the button slightly enlarged.
            if (!inEnable) inTarget.transform.localScale = Vector3.one;
            ts.ResetToBeginning();
        }
    }

    /// <summary>
    /// Casts the meteor and then clears canSkillMeteoPerWave, so the button checks fail until that
    /// flag is set true again. It checks only the button conditions, not gems, because the gem-paid
    /// path in ON_CLICK_Skill1 and the ad reward path in CallbackAdsFinished both reach it.
    /// </summary>
    void SpellThunder()
    {
        if (CanSpellMethoEnableButton())
        {
            if (spellManager)
            {
                spellManager.Spell_Thunder();
            }

            EVENT_REFRESH_UI();
            needUpdateSkillButton = true;

            canSkillMeteoPerWave = false;
        }
    }

    /// <summary>
    /// Casts the spear trap after the full check including gems, deducts the gem cost here, and
    /// blocks a second spear for the wave. The refresh flag makes the button state catch up on the
    /// next poll.
    /// </summary>
    void SpellSpearTrap()
    {
        if (CanSpellSpearTrap())
        {
            if (spellManager)
            {
                spellManager.Spell_SpearTrap();
            }

            N5Inven.Static.haveGem -= N5Config.Static.spellCostGemSpearTrap;
            EVENT_REFRESH_UI();
            canSkillSpearPerWave = false;
            needUpdateSkillButton = true;
        }
    }

    /// <summary>
    /// Casts the heal when CanSpellHeal allows it. No gold is deducted in this method.
    /// </summary>
    void SpellHeal()
    {
        if (CanSpellHeal())
        {
            if (spellManager)
            {
                spellManager.Spell_Heal();
            }

            EVENT_REFRESH_UI();
            needUpdateSkillButton = true;
        }
    }

    public void ON_CLICK_START()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_START");

        GameObject.Instantiate(prefabCanvasPlay);

        startRoot.SetActive(false);
    }

    /// <summary>
    /// Leaves the game: adjusts the ad displays, hides the pause panel, then plays an ad whose
    /// callback loads the next scene.
    /// </summary>
    public void ON_CLICK_EXIT()
    {
        Debug.Log("lordetec--N5GameMaster--游戏结束进入主界面");

        MyAdvertisementManager.OnShowNativeAds(2);
        MyAdvertisementManager.OnHideBannerAds();
        MyAdvertisementManager.OnShowBannerAds(false);

        pauseRoot.SetActive(false);

        LsAdHelper.Static.PlayAdsAdMob(CallbackAdsFinishedGameOver);

    }

    /// <summary>
    /// Waits one frame at a time until the scene manager is not busy, then starts a load and stops,
    /// so a load is never requested while another is in progress.
    /// </summary>
    IEnumerator CoroutineAdsFinished()
    {
        while (true)
        {
            if (!N5SceneManager.Static.isBusy)
            {
                N5SceneManager.Static.Load();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Ignores isComplete: the scene loads whether or not the ad was watched to the end. The
    /// coroutine is started by name, which also allows it to be stopped by name.
    /// </summary>
    public void CallbackAdsFinishedGameOver(bool isComplete)
    {
        StartCoroutine("CoroutineAdsFinished");
    }

    /// <summary>
    /// Shows the leaderboard when the player is logged in; otherwise it starts the sign-in
    /// coroutine instead.
    /// </summary>
    public void ON_CLICK_LEADERBOARD()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_LEADERBOARD");

        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.ShowLeaderboard();
        }
        else
        {
            StartCoroutine(Signin());
        }
    }

    public void ON_CLICK_ACHIEVEMENT()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_ACHIEVEMENT");

        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.ShowAchievement();
        }
        else
        {
            StartCoroutine(Signin());
        }

    }

    /// <summary>
    /// The coroutine is stopped before it is restarted, so repeated taps leave at most one share
    /// running. Stopping by name works only because it is also started by name.
    /// </summary>
    public void ON_CLICK_SHARE()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_SHARE");

        StopCoroutine("CoroutineShareScreenShot");
        StartCoroutine("CoroutineShareScreenShot");
    }

    /// <summary>
    /// Waits for the end of the frame so the rendered image is complete before ReadPixels copies
    /// the full screen into an RGB24 texture. The texture is then encoded as PNG, written to
    /// savePath, and destroyed so it does not leak.
    /// </summary>
    IEnumerator CoroutineCapture(string savePath)
    {
        yield return new WaitForEndOfFrame();

        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

        Rect rectReadPicture = new Rect(0, 0, width - 0, height - 0);

        tex.ReadPixels(rectReadPicture, 0, 0);

        tex.Apply();

        byte[] datas = tex.EncodeToPNG();
        File.WriteAllBytes(savePath, datas);

        Texture2D.Destroy(tex);
    }

    /// <summary>
    /// Captures the screen as a PNG under a unique file name in the persistent data folder, then
    /// opens the Android share chooser. The intent it sends is plain text built from findTheCatStr
    /// and fixed lines; the image path is only logged.
    /// </summary>
    IEnumerator CoroutineShareScreenShot()
    {
        yield return new WaitForEndOfFrame();

        string savePath;

        { //save graphic
            string FileName = N5Utility.UniqueFileName("ScreenShot", "png");
            string ImagePath = Application.persistentDataPath + "/" + FileName;

            int width = Screen.width;
            int height = Screen.height;
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);

            Rect rectReadPicture = new Rect(0, 0, width - 0, height - 0);

            Vector3 copyCurPos = playerScript.transform.position;

            tex.ReadPixels(rectReadPicture, 0, 0);

            tex.Apply();

            byte[] datas = tex.EncodeToPNG();
            File.WriteAllBytes(ImagePath, datas);

            Texture2D.Destroy(tex);

            {
                savePath = "content://" + ImagePath;
                File.WriteAllBytes(ImagePath, datas);
            }

        }

        {
            Debug.Log("savePath - " + savePath);

            // The chooser wraps the send intent so the user picks the target app, and it is
            // launched from the current Unity activity through the Java bridge.
            using (AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent"))
            using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent"))
            {
                intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), findTheCatStr + "\n"
                                                                  + "https://play.google.com/store/apps/details?id=com.pelvovel.p007"
                                                                  + "\n" + "@norionstudio");
                intentObject.Call<AndroidJavaObject>("setType", "text/plain");

                AndroidJavaClass UJO = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = UJO.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject jChooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
                currentActivity.Call("startActivity", jChooser);
            }
        }


    }

    /// <summary>
    /// Opens settings and syncs every toggle pair to the current stored state so that the On and
    /// Off toggles disagree. The dropdown indices set below must match the mapping in
    /// ON_CLICK_SETTING_LANGUAGE.
    /// </summary>
    public void ON_CLICK_SETTING()
    {
        Debug.Log("lordetec--N5GameMaster--点击设置按钮");

        if (MyAdvertisementManager.OnGetMediaFlag() != 0)
        {
            MyAdvertisementManager.OnShowNativeAds(5);
        }

        canvasSetting.SetActive(true);

        bool enableMusic = N5SoundManager.Static.IsEnableMusic();
        toggleBGM_On.isOn = enableMusic;
        toggleBGM_Off.isOn = !enableMusic;

        bool enableEffect = N5SoundManager.Static.IsEnableEffect();
        toggleFxSound_On.isOn = enableEffect;
        toggleFxSound_Off.isOn = !enableEffect;

        bool enableHighQuality = N5LightControl.Static.IsEnableRTShadow();
        toggleQuality_High.isOn = enableHighQuality;
        toggleQuality_Low.isOn = !enableHighQuality;

        // Logout and the nickname apply only while logged in; otherwise the nickname is blank.
        buttonLogout.interactable = LsGPGS.Static.isLogined;
        textSettingNick.text = LsGPGS.Static.isLogined ? Social.localUser.userName : "";
        Debug.LogWarning("buttonLogout.interactable - " + buttonLogout.interactable);

        if (N5Data.Static.languageSelected == SystemLanguage.Korean)
        {
            dropDownLanguage.value = 0;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.English)
        {
            dropDownLanguage.value = 1;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Chinese)
        {
            dropDownLanguage.value = 2;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
        {
            dropDownLanguage.value = 3;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Spanish)
        {
            dropDownLanguage.value = 4;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.French)
        {
            dropDownLanguage.value = 5;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Italian)
        {
            dropDownLanguage.value = 6;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.German)
        {
            dropDownLanguage.value = 7;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Portuguese)
        {
            dropDownLanguage.value = 8;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Turkish)
        {
            dropDownLanguage.value = 9;
        }
        else if (N5Data.Static.languageSelected == SystemLanguage.Arabic)
        {
            dropDownLanguage.value = 10;
        }
        else
        {
            // Any language outside the eleven handled ones shows as index 1, the English entry.
            dropDownLanguage.value = 1;
        }

        // Registers the settings close handler, which ON_CLICK_SETTING_CLOSE later unregisters.
        N5SceneManager.Static.RegisterClose(ON_CLICK_SETTING_CLOSE);
    }

    /// <summary>
    /// Records the logout in PlayerPrefs even if the player was not logged in, and disables the
    /// logout and result leaderboard buttons.
    /// </summary>
    public void ON_CLICK_SETTING_LOGOUT()
    {
        if (LsGPGS.Static.isLogined)
        {
            LsGPGS.Static.Logout();
        }

        PlayerPrefs.SetInt("STATE_LOG_OUT", 1); //1 = true, 0 = false
        buttonLogout.interactable = false; //false

        buttonLeaderboardResult.interactable = false;
    }

    public void ON_CHECK_BGM_ON()
    {
        N5SoundManager.Static.EnableMusic(true);
    }

    public void ON_CHECK_BGM_OFF()
    {
        N5SoundManager.Static.EnableMusic(false);
    }

    public void ON_CHECK_FXSOUND_ON()
    {
        N5SoundManager.Static.EnableEffect(true);
    }

    public void ON_CHECK_FXSOUND_OFF()
    {
        N5SoundManager.Static.EnableEffect(false);
    }

    public void ON_CHECK_QUALITY_HIGH()
    {
        N5LightControl.Static.EnableRTShadow(true);
    }

    public void ON_CHECK_QUALITY_LOW()
    {
        N5LightControl.Static.EnableRTShadow(false);
    }

    /// <summary>
    /// Maps the dropdown index back to a language using the same 0 to 10 order as ON_CLICK_SETTING,
    /// with any other index treated as English. Choosing the language already in use returns early,
    /// so no reload happens.
    /// </summary>
    public void ON_CLICK_SETTING_LANGUAGE()
    {
        if (dropDownLanguage.value == 0)//korean
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Korean)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Korean;
        }
        else if (dropDownLanguage.value == 1)//english
        {
            if (N5Data.Static.languageSelected == SystemLanguage.English)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.English;
        }
        else if (dropDownLanguage.value == 2)//chinese
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Chinese)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Chinese;
        }
        else if (dropDownLanguage.value == 3)//japanese
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Japanese)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Japanese;
        }
        else if (dropDownLanguage.value == 4)//spanish
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Spanish)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Spanish;
        }
        else if (dropDownLanguage.value == 5)//french
        {
            if (N5Data.Static.languageSelected == SystemLanguage.French)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.French;
        }
        else if (dropDownLanguage.value == 6)//italian
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Italian)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Italian;
        }
        else if (dropDownLanguage.value == 7)//german
        {
            if (N5Data.Static.languageSelected == SystemLanguage.German)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.German;
        }
        else if (dropDownLanguage.value == 8)//portuguese
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Portuguese)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Portuguese;
        }
        else if (dropDownLanguage.value == 9)//turkish
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Turkish)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Turkish;
        }
        else if (dropDownLanguage.value == 10)//arabic
        {
            if (N5Data.Static.languageSelected == SystemLanguage.Arabic)
            {
                return;
            }
            N5Data.Static.languageSelected = SystemLanguage.Arabic;
        }
        else
        {
            if (N5Data.Static.languageSelected == SystemLanguage.English)
            {
                return;
            }

            N5Data.Static.languageSelected = SystemLanguage.English;
        }

        // The dropdown is locked so a second choice cannot start another reload. The language is
        // then stored as its enum integer and the scene is reloaded to apply it.
        dropDownLanguage.interactable = false;

        PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);

        N5SceneManager.Static.Load();
    }

    public void ON_CLICK_SETTING_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_SETTING_CLOSE);
        canvasSetting.SetActive(false); //꺼야함!
    }

    public void ON_CLICK_LANGUAGE_CLOSE()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_LANGUAGE_CLOSE);
        canvasLanguage.SetActive(false);
    }

    /// <summary>
    /// Handles only the two parameters ENGLISH and KOREAN, each of which stores the language and
    /// reloads the scene. Any other string does nothing.
    /// </summary>
    public void ON_CLICK_LANGUAGE_SELECT(string inParam)
    {
        if (inParam == "ENGLISH")
        {
            N5Data.Static.languageSelected = SystemLanguage.English;

            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);

            N5SceneManager.Static.Load();
        }

        if (inParam == "KOREAN")
        {
            N5Data.Static.languageSelected = SystemLanguage.Korean;

            PlayerPrefs.SetInt("LANGUAGE", (int)N5Data.Static.languageSelected);

            N5SceneManager.Static.Load();
        }
    }

    public void ON_CLICK_NEXT_WAVE()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_NEXT_WAVE");

        clearRoot.SetActive(false);

        SetNextState(State.ON_GAME);
    }

    /// <summary>
    /// Plays a rewarded ad; what is granted is decided by CallbackAdsFinishedClear.
    /// </summary>
    public void ON_CLICK_CLEAR_GEM_FREE() // 보석 무료 충전
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_CLEAR_GEM_FREE");
           
        LsAdHelper.Static.PlayAds(CallbackAdsFinishedClear);
    }

    public void ON_CLICK_RECALL_IMMEDIATE()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_RECALL_IMMEDIATE");

        LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
    }



    /// <summary>
    /// Without enough gems the tap opens the gem store. With enough gems the meteor is cast only if
    /// every other condition holds, and the cost is deducted after SpellThunder. The UI refresh and
    /// button update run whenever gems were sufficient, even if the cast was refused.
    /// </summary>
    public void ON_CLICK_Skill1() //플레이 중 1번째 마법
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_Skill1");

        if (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemMetho)
        {
            if (CanSpellMetho())
            {
                SpellThunder();
                N5Inven.Static.haveGem -= N5Config.Static.spellCostGemMetho;
                PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);
            }

            EVENT_REFRESH_UI();
            needUpdateSkillButton = true;
        }
        else
        {
            ON_CLICK_STORE_GEM();
        }

        // The first tap hides the meteor guide whatever the outcome, which also ends the guide's
        // forced-enable in CanSpellMethoEnableButton.
        if (rootGuideSkillMetho.activeSelf)
        {
            rootGuideSkillMetho.SetActive(false);
            
        }
    }

    /// <summary>
    /// Gems are checked here only to choose between casting and opening the store; SpellSpearTrap
    /// rechecks them and deducts the cost.
    /// </summary>
    public void ON_CLICK_Skill2() //2번째 마법
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_Skill2");

        if (N5Inven.Static.haveGem >= N5Config.Static.spellCostGemSpearTrap)
        {
            SpellSpearTrap();
        }
        else
        {
            ON_CLICK_STORE_GEM();
        }

        if (rootGuideSkillSpear.activeSelf)
        {
            rootGuideSkillSpear.SetActive(false);
        }
    }

    public void ON_CLICK_Skill3()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_Skill3");

        SpellHeal();
    }

    /// <summary>
    /// Ad route to a meteor: CallbackAdsFinished casts it without deducting gems.
    /// </summary>
    public void ON_CLICK_AD() //마법무료
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_AD");
        needUpdateSkillButton = true;
        LsAdHelper.Static.PlayAds(CallbackAdsFinished);
    }

    public void ON_CLICK_UPGRADE() //一键回城
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_UPGRADE");
        LsEventListener.Broadcast("EVENT_UNIT_RETREAT");
    }

    /// <summary>
    /// Pausing stores the current wave as the recent wave except in challenge mode, then saves.
    /// This lets a non-challenge game resume from this wave.
    /// </summary>
    public void ON_CLICK_PAUSE() //临停
    {
        Debug.Log("lordetec--N5GameMaster--点击暂停按钮");
        
        MyAdvertisementManager.OnShowBannerAds(false);

        if (MyAdvertisementManager.OnGetMediaFlag() != 0)
        {
            MyAdvertisementManager.OnShowVideoAds();
        }

        pauseRoot.SetActive(true);

        if (gameMode != GameMode.CHALLENGE)
            N5Inven.Static.waveRecent = currentWave;

        N5Application.Static.SaveGameRecent();

    }

    /// <summary>
    /// Marks the review as done and saves before opening the store page. It then grants
    /// reviewRewardGem and saves again, so the gem reward is persisted as well.
    /// </summary>
    public void ON_CLICK_REVIEW_GOTO()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_REVIEW_GOTO");

        N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
        reviewRoot.SetActive(false);

        N5Application.Static.saveData.doneReview = 1; //0 no, 1 done,
        N5Application.Static.Save();

        string appname = "com.pelvovel.p007";

        Application.OpenURL("market://details?id=" + appname);

        N5Inven.Static.haveGem += N5Config.Static.reviewRewardGem;
        N5Application.Static.Save();

        StartCoroutine("CoroutineEffectAddGold", N5Config.Static.reviewRewardGem);
        PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);

        EVENT_REFRESH_UI();
    }

    public void ON_CLICK_REVIEW_NEXTTIME()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_REVIEW_NEXTTIME");

        N5SceneManager.Static.UnregisterClose(ON_CLICK_REVIEW_NEXTTIME);
        reviewRoot.SetActive(false);
    }

    /// <summary>
    /// On a completed ad, casts the meteor for free and counts the reward in tipSkillDisplay1. An
    /// incomplete ad grants nothing.
    /// </summary>
    public void CallbackAdsFinished(bool isComplete)
    {
        if (isComplete)
        {
            SpellThunder();

            N5Application.Static.saveData.tipSkillDisplay1 += 1;
            N5Application.Static.Save();
        }
    }

    /// <summary>
    /// Dismisses the level-up screens. Time scale returns to the value saved before level-up when
    /// that value is at least 1, otherwise to 1. For example, a saved 0.5 restores 1 and a saved 2
    /// restores 2.
    /// </summary>
    public void ON_CLICK_TOUCH_EMPTY_SPACE()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_TOUCH_EMPTY_SPACE");

        StopCoroutine("CoroutineLevelupUnlockKnight");
        levelupRoot.SetActive(false);
        rootLevelupUnlock.SetActive(false);
        Time.timeScale = (timeScaleOldLevelup >= 1f) ? timeScaleOldLevelup : 1f;


        StopCoroutine("CoroutineLevelup");
        LevelupMainUI();
    }

    IEnumerator CoroutineShareIOS(string defaultTxt, string subject, string url, string img)
    {

        yield return 0;
    }

    /// <summary>
    /// Opens the Android text share chooser with a localized subject and message. Each Java handle
    /// is disposed right after launch. It then closes the invite panel and grants shareRewardGem;
    /// launching the chooser is the only condition for the reward.
    /// </summary>
    public void ON_CLICK_INVITE_YES()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_INVITE_YES");


        //share text
        string urlTxt = "https://www.facebook.com/PelvovelMBH";
        string messgage = N5Data.Static.GetString(10060);
        string subjectStr = N5Data.Static.GetString(10061);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subjectStr);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), messgage + "\n" + urlTxt);

        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        currentActivity.Call("startActivity", jChooser);
        jChooser.Dispose();
        currentActivity.Dispose();
        jclass.Dispose();
        intentObject.Dispose();
        intentClass.Dispose();

        N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
        shareRoot.SetActive(false);

        N5Inven.Static.haveGem += N5Config.Static.shareRewardGem;
        N5Application.Static.Save();

        StartCoroutine("CoroutineEffectAddGold", N5Config.Static.shareRewardGem);
        PlayEffectTextScaleByNGUITween(Vector3.one, textHaveGemInGame, 1.35f, 0.25f);

        EVENT_REFRESH_UI();
    }

    public void ON_CLICK_INVITE_NO()
    {
        N5SceneManager.Static.UnregisterClose(ON_CLICK_INVITE_NO);
        shareRoot.SetActive(false);
    }

    /// <summary>
    /// Same share intent as the invite, but with no panel to close and no gem reward.
    /// </summary>
    public void ON_CLICK_SHARE_GAME_START()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_SHARE_GAME_START");

        //share text
        string urlTxt = "https://www.facebook.com/PelvovelMBH";
        string messgage = N5Data.Static.GetString(10060);
        string subjectStr = N5Data.Static.GetString(10061);

        AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
        intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
        intentObject.Call<AndroidJavaObject>("setType", "text/plain");
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subjectStr);
        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), messgage + "\n" + urlTxt);

        AndroidJavaClass jclass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jclass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject jChooser = intentObject.CallStatic<AndroidJavaObject>("createChooser", intentObject, "Share Game");
        currentActivity.Call("startActivity", jChooser);
        jChooser.Dispose();
        currentActivity.Dispose();
        jclass.Dispose();
        intentObject.Dispose();
        intentClass.Dispose();
    }

    /// <summary>
    /// Opens the knight panel once. The inventory is recalculated before the unit list is read so
    /// the list reflects current levels, and the display coroutine is restarted by name.
    /// </summary>
    public void ON_CLICK_KNIGHT_MANAGE()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_KNIGHT_MANAGE--点击底部攻击力按钮");

        //중복터치방지
        if (knightObject.activeSelf == true)
            return;

        knightObject.SetActive(true); //<- 켜면서 up
        N5SceneManager.Static.RegisterClose(ON_CLICK_KNIGHT_CONFIRM); //<- 닫기버튼 누르면 down

        textKnightNew.gameObject.SetActive(false);

        N5Inven.Static.RecalculateKnightInven();

        var list = N5Inven.Static.GetUnitList();

        if (rootGuideKnightManageButton.activeSelf)
        {
            rootGuideKnightManageButton.SetActive(false);
        }

        StopCoroutine("CoroutineShowKnight");
        StartCoroutine("CoroutineShowKnight", list);

        GameSaveData dataInGame = N5Application.Static.saveData;
        // The knight-manage guide is shown until its saved counter reaches
        // displayKnightManageGuideCount. The counter is saved right away so the limit holds across
        // sessions.
        if (dataInGame.guideKnightManageRemoveDisplay < N5Config.Static.displayKnightManageGuideCount)
        {
            rootGuideKnightManage.SetActive(true);
            //보여줬다 체크 연산
            dataInGame.guideKnightManageRemoveDisplay += 1;
            N5Application.Static.Save();
        }

        if (rootGuideCannonManage.activeSelf)
        {
            rootGuideCannonManage.SetActive(false);
        }

        // When the upgrade tip is visible, the panel is switched to the special-knight view after
        // the display coroutine has been started.
        if (tipKnightUpgrade.activeSelf)
        {
            knightDisplay = KnightDisplay.SPECIAL;
        }
    }

    /// <summary>
    /// Scrolls the knight list toward the strongest knight before sharing. The offset is 108 per
    /// row minus 400, clamped at 0. For example, knightStrongestOnManage 6 gives 108 * 5 - 400 =
    /// 140, while 3 gives -184, which clamps to 0. The screenshot is taken at the end of the frame,
    /// after this scroll.
    /// </summary>
    public void ON_CLICK_SHARE_KNIHGT_MANAGE()
    {
        Debug.Log("lordetec--N5GameMaster--ON_CLICK_SHARE_KNIHGT_MANAGE");

        {
            Vector3 v = scrollRectKnightManage.content.anchoredPosition;
            float y = 108f * (knightStrongestOnManage - 1) - 400f;
            v.y = Mathf.Clamp(y, 0, float.MaxValue);
            scrollRectKnightManage.content.anchoredPosition = v;
        }

        ON_CLICK_SHARE();
    }

    /// <summary>
    /// Hides the remove tip as soon as the list scrolls with a velocity magnitude above 0.1.
    /// </summary>
    public void ON_VALUE_CHANGED_KNIGHT_MANAGE()
    {
        if (tipKnightManageRemove.activeSelf)
        {
            if (scrollRectKnightManage.velocity.magnitude > 0.1f)
            {
                tipKnightManageRemove.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The bool parameter is replaced by the toggle's own isOn, so only the toggle that ends up on
    /// rebuilds the list. Both cannon and knight items are destroyed before the display coroutine
    /// restarts with the normal view.
    /// </summary>
    public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT(bool isOn)
    {
        isOn = toggleKnightDisplayNormal.isOn;
        if (isOn)
        {
            knightDisplay = KnightDisplay.NORMAL;

            StopCoroutine("CoroutineShowKnight");
            StopCoroutine("CoroutineSetRecentGCKnightSlot");

            foreach (var iter in listListItemCannonball)
            {
                Destroy(iter.gameObject);
            }

            foreach (var iter in dicListItemKnight.Values)
            {
                Destroy(iter.gameObject);
            }
            var list = N5Inven.Static.GetUnitList();
            StartCoroutine("CoroutineShowKnight", list);

        }

        Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT - " + isOn);
    }

    /// <summary>
    /// Same rebuild as the knight tab, selecting the special-knight view.
    /// </summary>
    public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL(bool isOn)
    {
        isOn = toggleKnightDisplaySpecial.isOn;
        if (isOn)
        {
            knightDisplay = KnightDisplay.SPECIAL;

            StopCoroutine("CoroutineShowKnight");
            StopCoroutine("CoroutineSetRecentGCKnightSlot");

            foreach (var iter in listListItemCannonball)
            {
                Destroy(iter.gameObject);
            }

            foreach (var iter in dicListItemKnight.Values)
            {
                Destroy(iter.gameObject);
            }
            var list = N5Inven.Static.GetUnitList();
            StartCoroutine("CoroutineShowKnight", list);
        }

        Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL - " + isOn);
    }

    /// <summary>
    /// Same rebuild, selecting the cannon view, in which IsDisplayByType rejects every knight.
    /// </summary>
    public void ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON(bool isOn)
    {
        isOn = toggleKnightDisplayCannon.isOn;
        if (isOn)
        {
            knightDisplay = KnightDisplay.CANNON;

            StopCoroutine("CoroutineShowKnight");
            StopCoroutine("CoroutineSetRecentGCKnightSlot");

            foreach (var iter in listListItemCannonball)
            {
                Destroy(iter.gameObject);
            }

            foreach (var iter in dicListItemKnight.Values)
            {
                Destroy(iter.gameObject);
            }

            var list = N5Inven.Static.GetUnitList();
            StartCoroutine("CoroutineShowKnight", list);
        }

        Debug.Log("ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON - " + isOn);
    }

    /// <summary>
    /// Special view shows units of table type sp, and the normal view shows all others. Any other
    /// view, the cannon view among them, gets false, so no knight is listed there.
    /// </summary>
    bool IsDisplayByType(KnightDisplay inType, int unitId)
    {
        if (inType == KnightDisplay.SPECIAL)
        {
            return N5Data.Static.IsTypeFromKnightTable("sp", unitId);
        }
        else if (inType == KnightDisplay.NORMAL)
        {
            return !N5Data.Static.IsTypeFromKnightTable("sp", unitId);
        }

        return false;//대포는 falcase를 반환해서 켈 수 있도록 함
    }

    /// <summary>
    /// Returns the table id of the first unit that has a skill type above 0 and a knight level
    /// below 1, or -1 when there is none.
    /// </summary>
    int GetKnightLevelZeroForTutorial()
    {
        int ret = -1;

        var list = N5Inven.Static.GetUnitList();
        foreach (var iter in list)
        {
            if (N5Data.Static.GetSkillType(iter.tableID) <= 0)
                continue;

            if (N5Inven.Static.GetKnightLevel(iter.tableID) < 1)
            {
                ret = iter.tableID;
                break;
            }
        }

        return ret;
    }

    /// <summary>
    /// Each cannon slot's label shows the sum of its balls' damage, looked up by ball level. For
    /// example, balls at levels 1 and 3 show arrayCannonBallDamageFromLevel[1] +
    /// arrayCannonBallDamageFromLevel[3]. A hidden label is enabled once it has a value.
    /// </summary>
    void RefreshCannonDamage()
    {
        foreach (var iter in N5Inven.Static.GetCannonList())
        {
            Text tx = arrayButtonCannonSlot[iter.cannonSlot].GetComponentInChildren<Text>();
            if (tx)
            {
                int damage = 0;
                foreach (var iter2 in iter.GetBallList())
                {
                    damage += N5Config.Static.arrayCannonBallDamageFromLevel[iter2.level];
                }

                tx.text = damage.ToString();

                if (tx.enabled == false)
                {
                    tx.enabled = true;
                }
            }
        }
    }

    /// <summary>
    /// Hides up to maxContentCannonballInManage cannon items and maxContentListInManage knight
    /// items, and fills cannon items immediately in the cannon view. It then snaps the panel to
    /// knightDisplayTo and slides its x to knightDisplayFrom over 0.2 seconds. Matching units with
    /// no skill are revealed one per configured wait, followed by a second pass for cannons.
    /// </summary>
    IEnumerator CoroutineDelayKnightsPanel(List<N5Inven.Unit> listInven)
    {
        {
            int countList = 0;
            for (int i = 0; i < Mathf.Min(listListItemCannonball.Count, maxContentCannonballInManage); ++i)
            {
                listListItemCannonball[i].gameObject.SetActive(false);
            }

            if (!(knightDisplay == KnightDisplay.SPECIAL || knightDisplay == KnightDisplay.NORMAL))
            {
                foreach (var iterCannon in N5Inven.Static.GetCannonList())
                {
                    listListItemCannonball[countList].Setup(iterCannon.cannonSlot);
                    listListItemCannonball[countList].CallbackDisplay = ON_CLICK_BUTTON_CANNON;
                    countList++;
                }

            }
        }

        {
            {
                // Knight items are hidden by integer keys 0 to maxContentListInManage - 1. Later
                // items are looked up by table id in the same dictionary.
                for (int i = 0; i < maxContentListInManage; ++i)
                {
                    dicListItemKnight[i].gameObject.SetActive(false);
                }
            }
        }

        {
            var rectPos = knightObject.GetComponent<RectTransform>().anchoredPosition;
            rectPos.x = knightDisplayTo.x;
            rectPos.y = knightDisplayTo.y;
            knightObject.GetComponent<RectTransform>().anchoredPosition = rectPos;

            LeanTween.moveLocalX(knightObject, knightDisplayFrom.x, 0.2f).setEase(LeanTweenType.easeOutQuart);
        }

        {
            SetRecentGameCenterKnightSlot();

            foreach (var iter in N5Inven.Static.GetUnitList())
            {
                // Only units without a skill are listed here, and they must also match the current
                // view.
                if (N5Data.Static.GetSkillType(iter.tableID) != (int)N5Skill.Type.NONE)
                    continue;
                if (!IsDisplayByType(knightDisplay, iter.tableID))
                    continue;

                dicListItemKnight[iter.tableID].Setup(iter.tableID);
                dicListItemKnight[iter.tableID].gameObject.SetActive(true);

                yield return N5Config.Static.waitForSecondsEarlyManageKnight;
            }

            yield return N5Config.Static.waitForSecondsBeforeCannonDisplay;
            StartCoroutine(CoroutineCannonDisplay());
        }
    }

    /// <summary>
    /// After an extra delay, sets up cannon items one per configured wait. This runs only in a view
    /// other than normal or special, with the first list item taking the first cannon.
    /// </summary>
    IEnumerator CoroutineCannonDisplay()
    {
        yield return N5Config.Static.waitForSecondsBeforeCannonDisplay2;

        {
            int countList = 0;
            if (!(knightDisplay == KnightDisplay.SPECIAL || knightDisplay == KnightDisplay.NORMAL))
            {
                foreach (var iterCannon in N5Inven.Static.GetCannonList())
                {
                    listListItemCannonball[countList].Setup(iterCannon.cannonSlot);
                    listListItemCannonball[countList].CallbackDisplay = ON_CLICK_BUTTON_CANNON;
                    countList++;

                    yield return N5Config.Static.waitForSecondsManageCannon;
                }

            }
        }
    }
}
