// The start: from the Starter scene through loading to the play scene's title screen.
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartReachesTitleScreenWithInventoryTexts()
	{
		Host.StartToIdle();

		N5GameMaster gm = N5GameMaster.Static;
		Assert.Equal(N5GameMaster.cu.IDLE, gm.GetState());
		Assert.True(gm.startRoot.activeSelf);
		Assert.Equal(N5Inven.Static.haveGold.ToString(), gm.textGold.text);
		Assert.Equal(N5Inven.Static.haveGem.ToString(), gm.textHaveGem.text);
		Assert.Equal(N5Inven.Static.princessLevel.ToString(), gm.textPrincessLevel.text);
		Assert.Equal("1", gm.textWave.text);
		Assert.Equal(N5Config.Static.startCameraIdleAngle, Camera.main.GetComponent<OrbitCamera>()._y);
		Assert.Single(Object.FindObjectsOfType<N5Application>());
	}

	[Fact]
	public void TablesAnswerByLevelAndLanguage()
	{
		Host.StartToIdle();
		N5Data data = N5Data.Static;

		Assert.Equal(data.GetPowerFromKnightTable(10001), data.GetPowerFromKnightTable(10001, 0));
		Assert.True(data.GetPowerFromKnightTable(20011, 3) > data.GetPowerFromKnightTable(20011, 0));
		Assert.Equal("Squire", data.GetString(20001));
		data.languageSelected = SystemLanguage.Korean;
		Assert.Equal("견습 기사", data.GetString(20001));
	}

	[Fact]
	public void NothingSavedLeavesInventoryDefaults()
	{
		Host.StartToIdle();

		Assert.Equal(1, N5Inven.Static.princessLevel);
		Assert.Equal(0, N5Inven.Static.haveGold);
		Assert.Contains(N5Inven.Static.GetUnitList(), u => u.tableID == N5Config.Static.defaultKnightId);
	}
}
