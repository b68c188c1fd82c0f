using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.UI;

/// <summary>
/// Central game-data access point: Awake creates the config and CSV table parsers, and the other
/// methods read them to answer stage, wave, level, upgrade, knight, boss and localized-text queries
/// and to decide which promotional popups to show.
/// </summary>
public class N5Data: MonoBehaviour
{
    private N5DataConfig dataConfig;
    private N5CSVParserStage dataStageTable;
    /// <summary>
    /// Last stage row that GetStageDataFrom or GetWaveFromStage found; it is returned in place of a
    /// missing row, and stays null until one lookup succeeds.
    /// </summary>
    private N5CSVParserStage.Data dataStageTableRecent;
    private N5CSVParserLevel dataLevelTable;
    private N5CSVParserLanguage dataLanguage;
    private N5CSVParserKnight dataKnightTable;
    private N5CSVParserBoss dataBossTable;
    private N5CSVParserPet dataPetTable;
    private N5CSVParserUpgrade dataUpgradeTable;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; several methods below call through Static rather than
    /// this, so they rely on it pointing at this instance.
    /// </summary>
    public static N5Data Static;


    /// <summary>
    /// The inspector value is only the default; Awake replaces it with the saved "LANGUAGE"
    /// preference, and its enum name is the column used for localized lookups and popup image
    /// names.
    /// </summary>
    public SystemLanguage languageSelected = SystemLanguage.English;

    // -----------------------------------------
    void Awake()
    {
        // Assigned before any table is created so that other scripts reaching Static during the
        // same frame find the instance.
        Static = this;
        // The enum is stored as its integer value, so the same cast is needed in both directions.
        languageSelected = (SystemLanguage)PlayerPrefs.GetInt("LANGUAGE", (int)languageSelected); // the settings' choice
        
        dataConfig = new N5DataConfig();

        dataStageTable = new N5CSVParserStage();
        // The stage parser's Load is a coroutine and is started here, while every other parser
        // below loads synchronously; the stage rows are later filled by Read through
        // CoroutineReadData.
        StartCoroutine(dataStageTable.Load());
        //
        dataUpgradeTable = new N5CSVParserUpgrade();
        dataUpgradeTable.Load();
        //
        dataLevelTable = new N5CSVParserLevel();
        dataLevelTable.Load();
        //
        dataLanguage = new N5CSVParserLanguage();
        dataLanguage.Load();
        //
        dataKnightTable = new N5CSVParserKnight();
        dataKnightTable.Load();
        //
        dataBossTable = new N5CSVParserBoss();
        dataBossTable.Load();
        //
        dataPetTable = new N5CSVParserPet();
        dataPetTable.Load();
    }

    void OnDestroy()
    {
        // Clears the singleton so that callers cannot keep using a destroyed component.
        Static = null;
    }

    /// <summary>
    /// Callers can yield on this to wait until the stage table has been read; immediately skips the
    /// extra frame that lets a progress display appear.
    /// </summary>
    public IEnumerator CoroutineReadData(bool immediately = false)
    {
        yield return StartCoroutine(CoroutineRead(dataStageTable, immediately));
    }

    IEnumerator CoroutineRead(N5CSVParserStage parser, bool immediately)
    {
        // When not immediate, progress 0 is broadcast and one frame passes, so listeners can draw
        // it before the blocking Read; progress 1 is always broadcast afterwards.
        if (!immediately)
        {
            LsEventListener.Broadcast("EVENT_READ_TABLE", 0f);
            yield return null;
        }
        parser.Read();
        LsEventListener.Broadcast("EVENT_READ_TABLE", 1f);
    }

    

    public void PopupEvent(RawImage targetImage, GameObject objectPopup)
    {
        // The popup object is shown at once, while its image arrives later from
        // CoroutinePopupImage.
        if (dataConfig.isActivePopup)
        {
            string imageURL = dataConfig.popupImageURL + Static.languageSelected.ToString();
            StartCoroutine(CoroutinePopupImage(targetImage, imageURL, objectPopup));
            objectPopup.SetActive(true);
        }
    }

    public void PopupApplink(RawImage targetImage, GameObject objectPopup)
    {
        // textureAppLink is a Unity object used as a bool, which is true only when a texture is
        // assigned and not destroyed.
        bool isValidApplink = dataConfig.isActiveAppLink && dataConfig.textureAppLink;
        // Holds the time the user chose to hide this popup, stored as a string; if no time is
        // stored, only the config flag and the texture decide.
        string sTime = PlayerPrefs.GetString("_APPLINK_NO_POPUP_24HOURS01", null);
        if (!string.IsNullOrEmpty(sTime))
        {
            DateTime curTime = DateTime.Parse(sTime, CultureInfo.InvariantCulture);
            TimeSpan tTime = DateTime.Now - curTime;
            // The popup returns only after more than 86400 seconds (24 hours); a time stored 10
            // hours ago gives 36000 seconds, which keeps it hidden.
            isValidApplink = isValidApplink && (tTime.TotalSeconds > 60 * 60 * 24);
            Debug.Log("_APPLINK_NO_POPUP_24HOURS01 - " + tTime.TotalSeconds + "(86400) - " + curTime);
        }

        if (isValidApplink)
        {
            // The close handler is registered only when the popup is actually shown.
            N5SceneManager.Static.RegisterClose(
                N5GameMaster.Static.ON_CLICK_APPLINK_CLOSE);
            targetImage.texture = dataConfig.textureAppLink;
            objectPopup.SetActive(true);
        }
    }

    public void PopupNewArrive(GameObject objectNewArrivePopupRoot, GameObject[] arrayNewArrivePopup)
    {
        bool isValidNewArrive = false;
        string sTime = null;

        // Every slot is hidden first, so only the slots that pass their checks below end up
        // visible; the array needs at least three entries.
        foreach (var arrayObject in arrayNewArrivePopup)
        {
            arrayObject.SetActive(false);
        }

        { //3
            // Slot 3 maps to array index 2, slot 2 to index 1 and slot 1 to index 0; each slot has
            // its own flag, its own 24-hour key and its own close handler, and they are checked
            // independently, so any mix of them may show.
            isValidNewArrive = dataConfig.isActiveNewArrive03;
            sTime = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS03", null);
            if (!string.IsNullOrEmpty(sTime))
            {
                DateTime curTime = DateTime.Parse(sTime, CultureInfo.InvariantCulture);
                TimeSpan tTime = DateTime.Now - curTime;
                isValidNewArrive = isValidNewArrive && (tTime.TotalSeconds > 60 * 60 * 24);
                Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS03 - " + tTime.TotalSeconds + "(86400) - " + curTime);                
            }

            if (isValidNewArrive)
            {
                N5SceneManager.Static.RegisterClose(
                    N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE03);
                arrayNewArrivePopup[2].SetActive(true);  
                // The shared root is switched on by the first slot that passes, and later slots
                // leave it as it is.
                if (!objectNewArrivePopupRoot.activeSelf)
                {
                    objectNewArrivePopupRoot.SetActive(true);
                }
            }
        }

        { //2
            isValidNewArrive = dataConfig.isActiveNewArrive02;
            sTime = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS02", null);
            if (!string.IsNullOrEmpty(sTime))
            {
                DateTime curTime = DateTime.Parse(sTime, CultureInfo.InvariantCulture);
                TimeSpan tTime = DateTime.Now - curTime;
                isValidNewArrive = isValidNewArrive && (tTime.TotalSeconds > 60 * 60 * 24);
                Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS02 - " + tTime.TotalSeconds + "(86400) - " + curTime);
            }

            if (isValidNewArrive)
            {
                N5SceneManager.Static.RegisterClose(
                    N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE02);
                arrayNewArrivePopup[1].SetActive(true);
                if (!objectNewArrivePopupRoot.activeSelf)
                {
                    objectNewArrivePopupRoot.SetActive(true);
                }                
            }
        }

        { //1
            isValidNewArrive = dataConfig.isActiveNewArrive01;
            sTime = PlayerPrefs.GetString("_NEW_ARRIVE_NO_POPUP_24HOURS01", null);
            if (!string.IsNullOrEmpty(sTime))
            {
                DateTime curTime = DateTime.Parse(sTime, CultureInfo.InvariantCulture);
                TimeSpan tTime = DateTime.Now - curTime;
                isValidNewArrive = isValidNewArrive && (tTime.TotalSeconds > 60 * 60 * 24);
                Debug.Log("_NEW_ARRIVE_NO_POPUP_24HOURS01 - " + tTime.TotalSeconds + "(86400) - " + curTime);
            }

            if (isValidNewArrive)
            {
                N5SceneManager.Static.RegisterClose(
                    N5GameMaster.Static.ON_CLICK_NEW_ARRIVE_CLOSE01);
                arrayNewArrivePopup[0].SetActive(true);
                if (!objectNewArrivePopupRoot.activeSelf)
                {
                    objectNewArrivePopupRoot.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// The URL is built from the config base URL plus the language name plus ".jpg", so English
    /// yields a name ending in "English.jpg".
    /// </summary>
    IEnumerator CoroutinePopupImage(RawImage targetImage, string imageURL, GameObject objectPopup)
    {
        string path = dataConfig.popupImageURL + N5Data.Static.languageSelected.ToString() + ".jpg";

        // Real time is used so the 5-second limit still runs when Time.timeScale is 0 or slowed.
        float realtime_start = Time.realtimeSinceStartup;
        WWW www = new WWW(path);
        while (!www.isDone && Time.realtimeSinceStartup - realtime_start <= 5f)
            yield return null;
        // On timeout or a download error nothing is assigned and no close handler is registered,
        // but the popup shown by PopupEvent stays active.
        if (www.isDone)
        {
            if (string.IsNullOrEmpty(www.error))
            {
                targetImage.texture = www.texture;
                objectPopup.SetActive(true);
                N5SceneManager.Static.RegisterClose(
                    N5GameMaster.Static.ON_CLICK_GOTO_EVENT_PAGE_CLOSE);
            }
        }
        // Reached on every path that leaves the wait loop, so the request is always released.
        www.Dispose();
        yield break;
    }

    public void GotoEventPage()
    {
        // Opens the alternative event URL only when an installed app with this exact package name
        // is found; otherwise it opens the general event URL.
        if (CheckPackageAppIsPresent("com.facebook.katana"))
        {
            Application.OpenURL(dataConfig.eventFbTargetURL);
        }
        else
        {
            Application.OpenURL(dataConfig.eventTargetURL);
        }
    }

    public bool IsValidCrossPopup()
    {
        // All three must hold: the cross promotion is enabled in the config, its texture exists,
        // and some network connection is available.
        return dataConfig.isActiveCross && 
            dataConfig.textureCross != null &&
            Application.internetReachability != NetworkReachability.NotReachable;
    }
    public void PopupCross(RawImage targetImage, GameObject objectPopup)
    {
        targetImage.texture = dataConfig.textureCross;
        objectPopup.SetActive(true);
    }
    public void GotoCrossPage()
    {
        Application.OpenURL(dataConfig.crossTargetURL);
    }


    /// <summary>
    /// Uses the Android Java bridge to fetch the installed package list from the current activity's
    /// PackageManager and scans it one entry at a time, returning on the first name that compares
    /// equal.
    /// </summary>
    private bool CheckPackageAppIsPresent(string package)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject pm = activity.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject infos = pm.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int count = infos.Call<int>("size");

        for (int i = 0; i < count; i++)
        {
            AndroidJavaObject info = infos.Call<AndroidJavaObject>("get", i);
            string pname = info.Get<string>("packageName");
            // Each element's Java reference is released right after its name has been read.
            info.Dispose();

            if (pname.CompareTo(package) == 0)
            {
                return true;
            }
        }
        return false;
    }


    //Load Game Data -------------------------------------
    public N5CSVParserStage.Data GetStageDataFrom(int stageNo) // START Stage No. = 1
    {
        // A stage number without a row returns the last stage found earlier, so requests beyond
        // the table repeat the last known stage.
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stageNo);
        if (data == null)
        {
            data = dataStageTableRecent;
        }
        else
        {
            dataStageTableRecent = data;
        }

        return data;
    }

    // START Wave No. = 1
    public int GetWaveFromStage(int stageNo) // START Stage No. = 1
    {
        // Uses the same fallback and cache update as GetStageDataFrom, then returns only the wave
        // number.
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stageNo);
        if (data == null)
        {
            data = dataStageTableRecent;
        }
        else
        {
            dataStageTableRecent = data;
        }

        return data.waveNo;
    }
    
    public IEnumerator LoadGameData()
    {
        // The config must finish loading before the cross image is downloaded, so the two
        // coroutines run one after the other.
        yield return StartCoroutine(dataConfig.Load());
        Debug.LogWarning("StartCoroutine(dataConfig.Load()) - Done");

        yield return StartCoroutine(dataConfig.DownloadCrossImage());
        Debug.LogWarning("dataConfig.DownloadCrossImage() - Done");
    }

    public int GetFinalWaveNumber()
    {
        return dataStageTable.GetFinalWaveNumber();
    }

    // START Wave No. = 1
    public int GetStartSpawnCount(int waveNo)
    {
        // Each wave getter below maps the wave to its first stage and reads that stage's row; when
        // no row exists it returns the default set here.
        int result = 1;
        int stage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stage);
        if (data != null)
        {
            result = data.startSpawnCount;
        }
        return result;
    }

    public int GetWaveReward(int waveNo)
    {
        int result = 1;
        int stage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stage);
        if (data != null)
        {
            result = data.waveReward;
        }
        return result;
    }

    // START Wave No. = 1
    public int GetWaveTheme(int waveNo)
    {
        int result = 0;
        int stage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stage);
        if (data != null)
        {
            result = data.theme;
        }
        return result;
    }

    public N5CSVParserStage.Wave_Type GetWaveType(int waveNo)
    {
        int result = 0;
        int stage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stage);
        if (data != null)
        {
            result = data.type;
        }
        // A missing row gives 0, which is then cast to the enum.
        return (N5CSVParserStage.Wave_Type)(result);
    }

    // START Wave No. = 1
    public int GetBombCountByWave(int waveNo)
    {
        int result = 0;
        int stage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stage);
        if (data != null)
        {
            result = data.bombCount;
        }
        return result;
    }

    // START Wave No. = 1
    public string GetBombPrefabName(int waveNo)
    {
        string result = null;
        int stage = GetStartStageFromWave(waveNo);
        N5CSVParserStage.Data data = null;
        data = dataStageTable.GetData(stage);
        if (data != null)
        {
            result = data.bombPrefab;
        }
        return result;
    }

    // START Wave No. = 1
    public int GetStartStageFromWave(int waveNo)
    {
        // The list holds the stage numbers that belong to the wave, and its first entry is taken
        // as the wave's starting stage.
        List<int> stageList = dataStageTable.GetWaveList(waveNo);
        if (stageList.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }

        return stageList[0];
    }

    public int GetWaveLength(int waveNo)
    {
        List<int> stageList = dataStageTable.GetWaveList(waveNo);
        if (stageList.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo);
        }

        // Counts the span from the first to the last stage, so a wave with stages 11, 12, 13 and
        // 14 has length 14 - 11 + 1 = 4; stages missing between the two ends are still counted.
        return stageList[stageList.Count - 1] - stageList[0] + 1;
    }

    // START Wave No. = 1
    // Stage No. = 1
    public bool IsThereStageInWave(int waveNo, int stageNo)
    {
        List<int> stageList = dataStageTable.GetWaveList(waveNo);
        if (stageList.Count < 1)
        {
            Debug.LogError("GetStartStageFromWave - no stage data - " + waveNo + " - " + stageNo);
        }

        return stageList.Contains(stageNo);
    }
    //-----------------------------------------------

    public N5DataConfig GetConfig()
    {
        return dataConfig;
    }

    // Level Table -------------------------------------
    public long GetExpFromLevelTable(int inLevel)
    {
        // GetString returns null for a level or column that does not exist, and that case becomes
        // -1; a value that is present but not numeric makes Parse throw.
        string result = dataLevelTable.GetString(inLevel, "exp");
        return (result == null)?-1:long.Parse(result);
    }

    public int GetHpFromLevelTable(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "HP");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetPowerFromLevelTable_Skill1(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "skill_1_Power");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetCostFromLevelTable_Skill1(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "skill_1_Cost");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetPowerFromLevelTable_Skill2(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "skill_2_Power");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetCostFromLevelTable_Skill2(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "skill_2_Cost");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetPowerFromLevelTable_Skill3(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "skill_3_Power");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetCostFromLevelTable_Skill3(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "skill_3_Cost");
        return (result == null) ? -1 : int.Parse(result);
    }



    public int GetAdRewardLevelTable(int inLevel)
    {
        string result = dataLevelTable.GetString(inLevel, "ad_reward");
        return (result == null) ? -1 : int.Parse(result);
    }

    // Knight Table ------------------------------------
    public int GetMaxKnightLevelTable(int inLevel)
    {
        // Reads the level table, not the knight table, so the maximum knight count depends on the
        // player level.
        string result = dataLevelTable.GetString(inLevel, "Knight_Max");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetUpgradeMax(int inId)
    {
        string result = dataUpgradeTable.GetString(inId, "max_upgrade");
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetUpgradePower(int inId, int inLevel)
    {
        // A level below 1 means not upgraded and gives 0 without a table lookup.
        if (inLevel < 1) return 0;
        
        // The level is padded to two digits: level 3 reads column "p_03" and level 12 reads
        // "p_12".
        string result = dataUpgradeTable.GetString(inId, "p_" + string.Format("{0:D2}", inLevel));
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetUpgradeSkillValue_P1(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        // Skill columns take the level unpadded, so level 3 reads "s1_p1_l3".
        string result = dataUpgradeTable.GetString(inId, "s1_p1_l" + string.Format("{0}", inLevel));
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetUpgradeSkillValue_P2(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        string result = dataUpgradeTable.GetString(inId, "s1_p2_l" + string.Format("{0}", inLevel));
        return (result == null) ? -1 : int.Parse(result);
    }


    public int GetUpgradeSkillValue_P1_2(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        string result = dataUpgradeTable.GetString(inId, "s2_p1_l" + string.Format("{0}", inLevel));
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetUpgradeSkillValue_P2_2(int inId, int inLevel)
    {
        if (inLevel < 1) return 0;

        string result = dataUpgradeTable.GetString(inId, "s2_p2_l" + string.Format("{0}", inLevel));
        return (result == null) ? -1 : int.Parse(result);
    }

    public int GetUpgradeCost(int inId, int inLevel)
    {
        // There is no level guard here, so level 0 reads column "cost_00" and gets -1 if that
        // column is missing.
        string result = dataUpgradeTable.GetString(inId, "cost_" + string.Format("{0:D2}", inLevel));
        return (result == null) ? -1 : int.Parse(result);
    }

    public string GetString(int inID)
    {
        // The selected language's enum name picks the column, so changing languageSelected
        // switches every later lookup.
        return dataLanguage.GetString(inID, languageSelected.ToString());
    }

    public string GetString(int inID, params object[] args)
    {
        string textOrigin = GetString(inID);
        string textResult = string.Format(textOrigin, args); // ex: 현재 스테이지 {0}/{1}

        return textResult;
    }

    public string GetStringWithSkillValue1(int knightId, int inLevel)
    {
        int valOrigin = GetSkillValue1(knightId, 0);
        int valUpgraded = GetSkillValue1(knightId, inLevel);
        int delta = valUpgraded - valOrigin;

        // Shows the base value, and adds the gain in brackets only when the upgrade raised it: a
        // base of 40 that becomes 46 shows "40(+6)".
        return (delta <= 0) ? valOrigin.ToString() : valOrigin.ToString() + "(+" + delta.ToString() + ")";
    }

    public string GetStringWithSkillValue2(int knightId, int inLevel)
    {
        int valOrigin = GetSkillValue2(knightId, 0);
        int valUpgraded = GetSkillValue2(knightId, inLevel);
        int delta = valUpgraded - valOrigin;

        return (delta <= 0) ? valOrigin.ToString() : valOrigin.ToString() + "(+" + delta.ToString() + ")";
    }

    public string GetStringWithSkillValue1_2(int knightId, int inLevel)
    {
        int valOrigin = GetSkillValue1_2(knightId, 0);
        int valUpgraded = GetSkillValue1_2(knightId, inLevel);
        int delta = valUpgraded - valOrigin;

        return (delta <= 0) ? valOrigin.ToString() : valOrigin.ToString() + "(+" + delta.ToString() + ")";
    }

    public string GetStringWithSkillValue2_2(int knightId, int inLevel)
    {
        int valOrigin = GetSkillValue2_2(knightId, 0);
        int valUpgraded = GetSkillValue2_2(knightId, inLevel);
        int delta = valUpgraded - valOrigin;

        return (delta <= 0) ? valOrigin.ToString() : valOrigin.ToString() + "(+" + delta.ToString() + ")";
    }

    public List<string> GetKeyColumnListFromKnightTable()
    {
        return dataKnightTable.GetKeyColumnList();
    }

    public string GetPrefabFromKnightTable(int inID)
    {
        return dataKnightTable.GetString(inID, "Prefabs");
    }

    public int GetPowerFromKnightTable(int inID)
    {
        // Unlike the guarded knight getters below, a missing or non-numeric value throws here.
        return int.Parse(dataKnightTable.GetString(inID, "Power"));
    }

    public int GetPowerFromKnightTable(int inID, int inLevel)
    {
        int finalValue = 0;
        // The knight's Upgrade column picks the row of the upgrade table whose percentage is
        // applied.
        int upgrade = Static.GetUpgradeFromKnightTable(inID);
        int originValue = GetPowerFromKnightTable(inID);
        // The upgrade value is a percentage of the base: base power 200 with 15 at this level
        // gives 200 + round(30) = 230; level 0 gives the base because GetUpgradePower returns 0.
        finalValue = originValue + Mathf.RoundToInt(Static.GetUpgradePower(upgrade, inLevel) * originValue * 0.01f);
        
        
        return finalValue;
    }

    public int GetDeltaPowerFromKnightTable(int inID, int inLevel)
    {
        // Gives only the gain over the unupgraded power, such as 230 - 200 = 30.
        return GetPowerFromKnightTable(inID, inLevel) - GetPowerFromKnightTable(inID, 0);
    }

    public int GetUpgradeFromKnightTable(int inID)
    {
        return int.Parse(dataKnightTable.GetString(inID, "Upgrade"));
    }

    public string GetIconFromKnightTable(int inID)
    {
        return dataKnightTable.GetString(inID, "icon");
    }

    public int GetColorIDFromKnightTable(int inID)
    {
        int result = -1;
        // A missing value or a value that does not parse is caught, logged with the knight id, and
        // returned as -1; the getters below follow the same pattern.
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Color"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetPriceTypeGoldFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Type"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetPriceGoldFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Gold"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetReqLevelFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "req_level"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetReqLevelFromKnightTable2(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "req_level2"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public List<string> GetKnightListFromType(string inType)
    {
        // Keys stay strings here, and a knight is kept only when its Type column equals inType
        // exactly.
        List<string> keyList = GetKeyColumnListFromKnightTable();
        List<string> returnList = new List<string>();

        foreach(string key in keyList)
        {
            string type = dataKnightTable.GetString(key, "Type");
            if (inType == type)
            {
                returnList.Add(key);
            }
        }

        return returnList;
    }

    public List<int> GetUnlockKnightList(int inLevelCurrent)
    {
        List<int> returnList = new List<int>();

        List<string> keyList = Static.GetKeyColumnListFromKnightTable();
        foreach (string key in keyList)
        {
            // Every key of the knight table must parse as an integer, or this throws.
            int myKey = int.Parse(key);
            // A knight is kept only when it is of type "sp", needs exactly the current level, and
            // has a display value above 0; these are the same three checks as in
            // IsNewUnlockedSpecial.
            if (!IsTypeFromKnightTable("sp", myKey)) continue;
            if (inLevelCurrent != GetReqLevelFromKnightTable(myKey)) continue;
            if (GetDisplayLevelKnight(myKey) <= 0) continue;

            returnList.Add(myKey);
        }

        return returnList;
    }

    public bool IsTypeFromKnightTable(string inType, int inID)
    {
        string type = dataKnightTable.GetString(inID, "Type");
        return inType == type;
    }

    /// <summary>
    /// Shared reader for the skill columns: -1 with an error log when the column is missing or does
    /// not parse.
    /// </summary>
    private int GetSkillValue(int inID, string textSkillColumn)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, textSkillColumn));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    

    public int GetSkillType(int inID)
    {
        return Static.GetSkillValue(inID, "skill_type");
    }

    public int GetSkillValue1(int inID, int inLevel)
    {
        int finalValue = 0;
        int upgrade = Static.GetUpgradeFromKnightTable(inID);
        int originValue = Static.GetSkillValue(inID, "skill_value1");
        // The 0.001 offset lifts a product that is exactly one half, such as 10% of 5 = 0.5, so it
        // rounds to 1 rather than to 0, because Mathf.RoundToInt rounds halves to even.
        finalValue = originValue + Mathf.RoundToInt(0.001f + Static.GetUpgradeSkillValue_P1(upgrade, inLevel) * originValue * 0.01f);
        return finalValue;
    }

    public int GetSkillValue2(int inID, int inLevel)
    {
        int finalValue = 0;
        int upgrade = Static.GetUpgradeFromKnightTable(inID);
        int originValue = Static.GetSkillValue(inID, "skill_value2");
        finalValue = originValue + Mathf.RoundToInt(0.001f + Static.GetUpgradeSkillValue_P2(upgrade, inLevel) * originValue * 0.01f);
        return finalValue;
    }

    public int GetSkillType_2(int inID)
    {
        return Static.GetSkillValue(inID, "skill_type_2");
    }

    public int GetSkillValue1_2(int inID, int inLevel)
    {
        int finalValue = 0;
        int upgrade = Static.GetUpgradeFromKnightTable(inID);
        int originValue = Static.GetSkillValue(inID, "skill_value1_2");
        // Rounds with no offset, so a product of exactly one half rounds to the nearest even
        // integer.
        finalValue = originValue + Mathf.RoundToInt(Static.GetUpgradeSkillValue_P1_2(upgrade, inLevel) * originValue * 0.01f);
        return finalValue;
    }

    public int GetSkillValue2_2(int inID, int inLevel)
    {
        int finalValue = 0;
        int upgrade = Static.GetUpgradeFromKnightTable(inID);
        int originValue = Static.GetSkillValue(inID, "skill_value2_2");
        finalValue = originValue + Mathf.RoundToInt(Static.GetUpgradeSkillValue_P2_2(upgrade, inLevel) * originValue * 0.01f);
        return finalValue;
    }

    public int GetNameFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "name"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetSkillDescFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_text"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetSkillDescFromKnightTable2(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "skill_text2"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public int GetDisplayLevelKnight(int inID)
    {
        int result = 0;
        try
        {
            // A missing or non-numeric display value quietly becomes 0, which callers treat as not
            // displayed.
            result = int.Parse(dataKnightTable.GetString(inID, "display"));
        }
        catch (System.Exception ex)
        {
        }
        return result;
    }

    public bool IsNewArriveKnight(int inID)
    {
      bool result = false;
      try {
          // Only a value of exactly 1 counts as new; anything else, including a missing column,
          // gives false.
          result = (1 == int.Parse(dataKnightTable.GetString(inID, "new")));
      }
      catch (System.Exception ex) {
      }
      return result;
    }

    public bool IsNewUnlockedSpecial(int inID, int inLevelCurrent) {
      if (GetDisplayLevelKnight(inID) <=0) return false;
      if (!IsTypeFromKnightTable("sp", inID)) return false;
      if (inLevelCurrent != GetReqLevelFromKnightTable(inID)) return false;

      return true;
    }

    public int GetSellPriceGoldFromKnightTable(int inID)
    {
        // Sells for 10% of the buy price, rounded and clamped to at least 1: a price of 250 sells
        // for 25, and a failed lookup of -1 also sells for 1.
        return Mathf.Clamp(Mathf.RoundToInt(Static.GetPriceGoldFromKnightTable(inID) * 0.1f), 1, int.MaxValue);
    }

    public int GetSellPriceGemFromKnightTable(int inID)
    {
        return Mathf.Clamp(Mathf.RoundToInt(Static.GetPriceGemFromKnightTable(inID) * 0.1f), 1, int.MaxValue);
    }

    public int GetPriceGemFromKnightTable(int inID)
    {
        int result = -1;
        try
        {
            result = int.Parse(dataKnightTable.GetString(inID, "Price_Gem"));
        }
        catch (System.Exception ex)
        {
            Debug.LogError(inID);
        }
        return result;
    }

    public Dictionary<int, float> GetKnightGC()
    {
        return dataKnightTable.GetKnightGC();
    }

    public int ThrowKnightGC()
    {
        // Returned when the roll falls past the sum of all weights.
        int id = 10001;

        // The roll lies in 0..9999, which gives each weight two decimal places of precision.
        int indexRandom = UnityEngine.Random.Range(0, Int32.MaxValue) % 10000;

        Dictionary<int, float> dic = dataKnightTable.GetKnightGC();
        int indexPrev = 0;

        foreach (int eachId in dic.Keys)
        {
            // Weights are scaled by 100 and summed, and the truncating cast drops anything finer.
            // With weights 50, 30 and 20 the limits are 5000, 8000 and 10000, so a roll of 6234
            // picks the second entry in the dictionary's enumeration order.
            indexPrev = (int)(dic[eachId] * 100) + indexPrev;
            if (indexRandom < indexPrev)
            {
                id = eachId;
                break;
            }
        }

        return id;
    }

    public long CalculateGold(int toStage)
    {
        int jump_gold = 0;
        // Walks down from toStage until a stage has a positive jump_gold or stage 1 has been
        // passed: if stages 7 and 6 have 0 and stage 5 has 300, asking for 7 returns 300; if no
        // stage has any, it returns 0.
        while (jump_gold < 1 && toStage >= 1)
        {
            N5CSVParserStage.Data data = dataStageTable.GetData(toStage);
            if (data != null)
                jump_gold = data.jump_gold;
            toStage--;
        }

        return jump_gold;
    }

    public N5CSVParserBoss.Data GetBossData(int inStage)
    {
        return dataBossTable.GetData(inStage);
    }

    public bool IsThereBossStage(int inStage)
    {
        N5CSVParserBoss.Data data = GetBossData(inStage);
        // A stage counts as a boss stage only when the boss table has a row for it.
        return (data != null);
    }

    public int GetSortLevelKnight(int inID)
    {
        // The display value is used as the sort key, so knights whose display is missing sort as
        // 0.
        return GetDisplayLevelKnight(inID);
    }

}
