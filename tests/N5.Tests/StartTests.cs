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
		Assert.Equal(N5GameMaster.State.IDLE, gm.GetState());
		Assert.True(gm.startRoot.activeSelf);
		// The title texts mirror the inventory, and the wave label starts at "1".
		Assert.Equal(N5Inven.Static.haveGold.ToString(), gm.textGold.text);
		Assert.Equal(N5Inven.Static.haveGem.ToString(), gm.textHaveGem.text);
		Assert.Equal(N5Inven.Static.princessLevel.ToString(), gm.textPrincessLevel.text);
		Assert.Equal("1", gm.textWave.text);
		// The camera starts at the configured idle angle.
		Assert.Equal(N5Config.Static.startCameraIdleAngle, Camera.main.GetComponent<OrbitCamera>()._y);
		// Exactly one N5Application exists after the scene loads.
		Assert.Single(Object.FindObjectsOfType<N5Application>());
	}
}
