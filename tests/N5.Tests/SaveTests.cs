// Save, load, backup and restore, clear, the XML save and the AS data, then the rules of the save formats.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : GameTest
{
	/// <summary>
	/// Both properties read the static instance on every access instead of caching it, so after
	/// Restart they follow whichever instance is current.
	/// </summary>
	static N5Inven Inv { get { return N5Inven.Static; } }
	static N5Application App { get { return N5Application.Static; } }

	static int[] Units()
	{
		// Active and reserve units are merged and sorted by table id, so the result does not
		// depend on insertion order. Moving a unit between the two lists does not change it
		// either. With the default unit 10001 plus Change's 20011 and 10002 it reads
		// 10001,10002,20011.
		return Inv.GetUnitList().Concat(Inv.GetUnitListReserve()).Select(u => u.tableID).OrderBy(id => id).ToArray();
	}

	static string Cannons()
	{
		// Each cannon becomes "slot:ballLevel,ballLevel", and cannons are joined by ";". An empty
		// cannon list yields an empty string, which is why the old-backup expectation ends in "/".
		return string.Join(";", Inv.GetCannonList().Select(c => c.cannonSlot + ":" + string.Join(",", c.GetBallList().Select(b => b.level))));
	}

	// level, exp, gold, gem, wave, units, levels, cannons
	static string Inventory()
	{
		// One string holds every saved field, so a single Assert.Equal compares the whole
		// inventory. Level pairs are ordered by key and print through KeyValuePair's ToString,
		// e.g. "[10001, 2],[20011, 4]".
		return Inv.princessLevel + "/" + Inv.princessExp + "/" + Inv.haveGold + "/" + Inv.haveGem + "/" + Inv.waveRecent + "/" + string.Join(",", Units())
			+ "/" + string.Join(",", Inv.GetUnitLevelDictionary().OrderBy(p => p.Key)) + "/" + Cannons();
	}

	static void Change()
	{
		// These values differ from the start values the clear test checks (level 1, goldDefault,
		// one unit, no cannons). A round trip that drops one of them therefore changes the
		// snapshot.
		Inv.princessLevel = 7;
		Inv.princessExp = 890;
		Inv.haveGold = 1234;
		Inv.haveGem = 56;
		Inv.waveRecent = 6;
		Inv.AddUnitDirect(20011);
		Inv.AddUnitReserveDirect(10002);
		Inv.GetUnitLevelDictionary()[20011] = 3;
		Inv.AddDefaultCannon(1);
		Inv.AddCannonball(1).level = 2;
	}

	static void SignIn()
	{
		// Frames are polled for at most 600 steps, so a sign-in that never comes fails the assert
		// instead of hanging the test.
		for (int i = 0; i < 600 && !LsGPGS.Static.isLogined; i++)
			StandIn.Step();
		Assert.True(LsGPGS.Static.isLogined);
	}

	static string CloudFile()
	{
		// The cloud backup lives under persistentDataPath/cloud/<local user id>/ with the save
		// file's name. The corrupt-restore test writes its bad data at this path.
		return Application.persistentDataPath + "/cloud/" + Social.localUser.id + "/" + GameSaveData.saveFileName;
	}

	[Fact]
	public void ProgressSurvivesRestart()
	{
		Host.StartToIdle();
		Change();
		// maxWave lives in saveData rather than the inventory, so it is checked separately after
		// the restart.
		App.saveData.maxWave = 9;
		// Both saves run before the snapshot, so Restart has to rebuild everything from storage.
		App.Save();
		App.SaveGameRecent();
		string saved = Inventory();

		Restart();

		Assert.Equal(saved, Inventory());
		Assert.Equal(9, App.saveData.maxWave);
	}

	[Fact]
	public void SaveOfOneLocaleLoadsInAnother()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			// Saving under ko-KR and loading under en-US shows that the stored text does not
			// depend on the current culture's number or date formatting.
			CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
			Host.StartToIdle();
			Change();
			App.Save();
			App.SaveGameRecent();
			string saved = Inventory();

			CultureInfo.CurrentCulture = new CultureInfo("en-US");
			Restart();

			Assert.Equal(saved, Inventory());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void BackupThenRestoreReplacesInventory()
	{
		Host.StartToIdle();
		SignIn();
		Change();
		string backedUp = Inventory();

		Gm.ON_CLICK_SETTING_BACKUP();
		StandIn.Step();
		// String 10106 is the success message of a backup, and the backup button stays disabled
		// afterwards.
		Assert.Equal(N5Data.Static.GetString(10106), Gm.textBackupMessage.text);
		Assert.False(Gm.buttonBackup.interactable);

		// The inventory is changed after the backup so that only a real restore can bring the
		// snapshot back.
		Inv.haveGold = 1;
		Inv.GetUnitLevelDictionary().Clear();
		Inv.GetCannonList().Clear();
		Gm.ON_CLICK_SETTING_RESTORE();
		// Restore is confirmed through the warning popup's OK, and one Step lets the restore
		// complete.
		Gm.ON_CLICK_SETTING_BACKUP_WARN_OK();
		StandIn.Step();

		Assert.Equal(N5Data.Static.GetString(10107), Gm.textBackupMessage.text);
		Assert.False(Gm.backupWarnRoot.activeSelf);
		Assert.Equal(backedUp, Inventory());
		// The gold label uses a thousands separator: 1234 shows as "1,234".
		Assert.Equal("1,234", Gm.textGold.text);
	}

	[Fact]
	public void RestoreOfNothingFailsCleanly()
	{
		Host.StartToIdle();
		SignIn();
		Change();
		string before = Inventory();

		// Nothing was backed up for this user, so the restore reports message 10108 and the
		// inventory is left as it was.
		Gm.ON_CLICK_SETTING_RESTORE();
		Gm.ON_CLICK_SETTING_BACKUP_WARN_OK();
		StandIn.Step();

		Assert.Equal(N5Data.Static.GetString(10108), Gm.textBackupMessage.text);
		Assert.Equal(before, Inventory());
	}

	[Fact]
	public void ClearPlayerPrefStartsWithDefaults()
	{
		Host.StartToIdle();
		Change();
		App.Save();
		App.SaveGameRecent();

		// Reset drops the running game. The starter then clears the stored preferences before
		// loading, so the save made above must not come back.
		StandIn.Reset();
		StandIn.RegisterScene("Starter", () =>
		{
			N5SceneStarter starter = new GameObject("Starter").AddComponent<N5SceneStarter>();
			starter.prefabGlobal = Scenes.Global();
			starter.clearPlayerPref = true;
		});
		StandIn.LoadScene("Starter");
		StandIn.Step(2);

		Assert.Equal(1, Inv.princessLevel);
		Assert.Equal(Inv.goldDefault, Inv.haveGold);
		Assert.Equal(new[] { N5Config.Static.defaultKnightId }, Units());
		Assert.Empty(Inv.GetCannonList());
	}

	[Fact]
	public void XmlSaveWritesUnits()
	{
		Host.StartToIdle();
		Change();
		string file = Application.persistentDataPath + "/save_game_xml.xml";

		N5GameSaveXML.Save();
		string xml = File.ReadAllText(file);
		// The file is deleted as soon as it is read so that it cannot leak into other tests.
		File.Delete(file);

		Assert.Contains("<UNIT TABLE_ID=\"20011\" LEVEL=\"3\" />", xml);
		// The reserve unit shows LEVEL 0 because Change sets a level only for 20011.
		Assert.Contains("<UNIT_RESERVE TABLE_ID=\"10002\" LEVEL=\"0\" />", xml);
		Assert.Contains("HAVE_GOLD=\"1234\"", xml);
	}

	[Fact]
	public void AsItemAppliedOnceBySeq()
	{
		Host.StartToIdle();
		int gem = Inv.haveGem;
		// The item is keyed by the signed-in user's id, and seq 3 marks this particular grant.
		N5DataConfig.CSItem item = new N5DataConfig.CSItem { id = Social.localUser.id, seq = 3, gem_add = 5, princess_exp = 120, princess_level = 4 };
		N5Data.Static.GetConfig().dictionaryCS[item.id] = item;

		Gm.ON_CLICK_SETTING_AS();
		Gm.ON_CLICK_SETTING_AS_CONFIRM_YES();
		StandIn.Step(2);
		Assert.Equal(gem + 5, Inv.haveGem);
		Assert.Equal(4, Inv.princessLevel);
		Assert.False(Gm.rootSettingASMessage.activeSelf);

		// the next launch downloads the same item again
		Restart();
		N5Data.Static.GetConfig().dictionaryCS[item.id] = item;
		Gm.ON_CLICK_SETTING_AS_CONFIRM_YES();
		Assert.Equal(gem + 5, Inv.haveGem);
	}

	[Fact]
	public void OldBackupWithoutTagsKeepsLevelsAndDropsCannons()
	{
		Host.StartToIdle();
		Change();

		// The old string has no cannon field. Loading it empties the cannon Change added and
		// replaces its unit and level data, for example 20011 goes from level 3 to 4.
		Assert.True(App.Load("3@#40@#500@#7@#4@#10001@@20011@#10002@T#10001@@20011@#2@@4"));

		Assert.Equal("3/40/500/7/4/10001,10002,20011/[10001, 2],[20011, 4]/", Inventory());
	}

	[Fact]
	public void SettingsStringWithFewerFieldsKeepsTheRest()
	{
		Host.StartToIdle();
		App.saveData.doneTip = 1;
		// The stored settings hold only three fields: maxWave 12, playTime 34 and doneReview 1.
		// doneTip, set just before, must keep its value of 1.
		GameSaveData.SetString(GameSaveData.saveFileName, "12@#34@#1");

		App.Load(null);

		Assert.Equal(12, App.saveData.maxWave);
		Assert.Equal(34, App.saveData.playTime);
		Assert.Equal(1, App.saveData.doneReview);
		Assert.Equal(1, App.saveData.doneTip);
	}

	[Fact]
	public void CorruptUnitIdRejectedAndInventoryKept()
	{
		Host.StartToIdle();
		SignIn();
		Change();
		string before = Inventory();
		Directory.CreateDirectory(Path.GetDirectoryName(CloudFile()));
		// "x1" is not a number where a unit id belongs, so the whole file is rejected. Confirming
		// the warning directly, without the restore button, goes straight to the restore.
		File.WriteAllText(CloudFile(), "9@#50@#999@#9@#3@#10001@@x1@#");

		Gm.ON_CLICK_SETTING_BACKUP_WARN_OK();
		StandIn.Step();

		// The failed restore shows message 10108 and leaves the inventory unchanged.
		Assert.Equal(N5Data.Static.GetString(10108), Gm.textBackupMessage.text);
		Assert.Equal(before, Inventory());
	}
}
