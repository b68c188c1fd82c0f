using System.Collections;
using System.IO;
using UnityEngine;

// The app's lasting singleton on the Global prefab: save data, tips, skill unlocks, slow motion, cloud backup.
public class N5Application : MonoBehaviour
{
	public static N5Application Static;

	public GameSaveData saveData = new GameSaveData();

	void Awake()
	{
		Static = this;
		// DontDestroyOnLoad acts on a root object, so the whole Global prefab is kept across scene
		// loads.
		DontDestroyOnLoad(transform.root.gameObject);
	}

	// after the Awakes of the Global prefab (N5Inven, N5Data, N5Config)
	void Start()
	{
		Load(null);
	}

	// null: from PlayerPrefs; else from a backup string (false if it is bad)
	public bool Load(string inBackup)
	{
		// A backup replaces the data only through StringToData, and the recent-game state is not
		// reloaded. Any exception counts as a bad backup.
		if (inBackup != null)
		{
			try
			{
				return saveData.StringToData(inBackup);
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		saveData.LoadFromPlayerPrefs();
		saveData.LoadGameRecent();
		return true;
	}

	public void Save()
	{
		saveData.SaveToPlayerPrefs();
	}

	public void SaveGameRecent()
	{
		saveData.SaveGameRecent();
	}

	public void DoneTip()
	{
		saveData.doneTip = 1;
		Save();
	}

	public bool IsDoneTip()
	{
		return saveData.doneTip > 0;
	}

	// the knight manager opens once the first tutorial is done
	public bool CanUseManageKnight()
	{
		return IsDoneTip();
	}

	// a skill is usable once its guide has been shown
	public bool CanUseMetho()
	{
		return saveData.guideUseMethoDisplay >= N5Config.Static.displayMethoUseGuideCount;
	}

	public bool CanUseSpear()
	{
		return saveData.guideUseSpearDisplay >= N5Config.Static.displaySpearUseGuideCount;
	}

	// time runs at inScale for inDuration real seconds (callers: SlowTime(1, 0.2f))
	public void SlowTime(float inDuration, float inScale)
	{
		StartCoroutine(CoroutineSlowTime(inDuration, inScale));
	}

	IEnumerator CoroutineSlowTime(float inDuration, float inScale)
	{
		float timeScaleOld = Time.timeScale;
		Time.timeScale = inScale;
		// The wait is realtime, so the slow scale does not stretch it. SlowTime(1, 0.2f) lasts one
		// real second, which is 0.2 seconds of game time.
		yield return new WaitForSecondsRealtime(inDuration);

		// unless a pause changed it meanwhile
		if (Time.timeScale == inScale)
			Time.timeScale = timeScaleOld;
	}

	public IEnumerator WaitforSecondUnscaled(float inSeconds)
	{
		yield return new WaitForSecondsRealtime(inSeconds);
	}

	// the cloud is a folder on this machine, a file per signed-in player
	string CloudPath()
	{
		return Application.persistentDataPath + "/cloud/" + Social.localUser.id + "/" + GameSaveData.saveFileName;
	}

	public void BackupToCloud()
	{
		bool isSuccess = true;
		try
		{
			Directory.CreateDirectory(Path.GetDirectoryName(CloudPath()));
			// Any IO or conversion error is reported as false through the event, not thrown.
			File.WriteAllText(CloudPath(), saveData.DataToString());
		}
		catch (System.Exception)
		{
			isSuccess = false;
		}
		LsEventListener.Broadcast("EVENT_BACKUP_SAVE", isSuccess);
	}

	public void RestoreFromCloud()
	{
		// With no backup file, the event reports false and the data is untouched.
		bool isSuccess = false;
		if (File.Exists(CloudPath()))
		{
			// a bad backup puts the inventory back as it was
			string current = saveData.DataToString();
			isSuccess = Load(File.ReadAllText(CloudPath()));
			if (!isSuccess)
				Load(current);
		}
		LsEventListener.Broadcast("EVENT_BACKUP_LOAD", isSuccess);
	}
}
