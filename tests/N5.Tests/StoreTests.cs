// Stores: gold bought with gems, gem products through the unpaid billing stand-in, the watch-ad reward and its wait.
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : GameTest
{
	N5GameMaster gm;

	/// <summary>
	/// The helper reaches the title screen, keeps the game master and sets the gems for the test.
	/// </summary>
	void Start(int inGem)
	{
		Host.StartToIdle();
		gm = N5GameMaster.Static;
		N5Inven.Static.haveGem = inGem;
	}

	[Fact]
	public void GoldBoughtWithGems()
	{
		Start(30);
		gm.ON_CLICK_STORE_GOLD();
		// Opening the gold store pauses time.
		Assert.Equal(0f, Time.timeScale);

		gm.ON_CLICK_STORE_GOLD_BUY1();
		StandIn.Wait(0.5f);
		// Buying the second offer turns 30 gems into 10, so it costs 20. Its 10000 gold shows as
		// "10K", and the new gem count is saved under _HAVE_GEM.
		Assert.Equal(10000, N5Inven.Static.haveGold);
		Assert.Equal(10, N5Inven.Static.haveGem);
		Assert.Equal("10K", gm.textStoreGoldHaveGold.text);
		Assert.Equal("10", gm.textStoreGoldHaveGem.text);
		Assert.Equal("10", GameSaveData.GetString("_HAVE_GEM", ""));

		gm.ON_CLICK_STORE_GOLD_CLOSE();
		Assert.False(gm.storeGoldRoot.activeSelf);
		// Closing the gold store resumes time.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TooFewGemsForGoldOpensGemStore()
	{
		Start(4);
		gm.ON_CLICK_STORE_GOLD();
		// Four gems are too few for the first offer, so the gem store replaces the gold store and
		// nothing changes hands.
		gm.ON_CLICK_STORE_GOLD_BUY0();

		Assert.True(gm.storeGemRoot.activeSelf);
		Assert.False(gm.storeGoldRoot.activeSelf);
		Assert.Equal(0, N5Inven.Static.haveGold);
		Assert.Equal(4, N5Inven.Static.haveGem);
	}

	[Fact]
	public void GemPurchaseRefusedByUnpaidBilling()
	{
		Start(3);
		gm.ON_CLICK_STORE_GEM();
		Assert.Equal("$1.29", gm.textStoreGemPrice0.text);

		// Without PayNext the billing refuses, so no message appears and the gems stay at 3.
		gm.ON_CLICK_STORE_GEM_BUY0();
		StandIn.Wait(0.5f);
		Assert.False(gm.objectStoreMessage.activeSelf);
		Assert.Equal(3, N5Inven.Static.haveGem);
		Assert.Equal("3", gm.textStoreGemHaveGem.text);
	}

	[Fact]
	public void PaidPurchaseAddsSlotGems()
	{
		Start(3);
		N5Data.Static.GetConfig().isActiveMonthlyEvent = false;
		gm.ON_CLICK_STORE_GEM();
		// PayNext makes the next purchase of gem_02 succeed. With the monthly event off, 3 gems
		// become 68, so this product adds 65.
		UnityPurchasing.PayNext("gem_02");

		gm.ON_CLICK_STORE_GEM_BUY1();
		StandIn.Wait(0.5f);
		Assert.Equal(68, N5Inven.Static.haveGem);
		Assert.Equal("68", gm.textStoreGemHaveGem.text);
	}

	[Fact]
	public void MonthlyBonusAddedWhenActive()
	{
		Start(0);
		N5Data.Static.GetConfig().isActiveMonthlyEvent = true;
		gm.ON_CLICK_STORE_GEM();
		UnityPurchasing.PayNext("gem_01");

		gm.ON_CLICK_STORE_GEM_BUY0();
		// With the monthly event on, the first product pays its own gems plus the monthly extra.
		Assert.Equal(N5Config.Static.storeGemNumberProduct0 + N5Config.Static.storeGemNumberProduct0_MonthlyAdd, N5Inven.Static.haveGem);
	}

	[Fact]
	public void FreeRewardPanelKeepsWatchCount()
	{
		Start(0);
		gm.haveAdWatch = true;
		gm.watchAdCount = 1;
		gm.StartCoroutine("CoroutineAdWatchButton");
		StandIn.Wait(0.5f);
		// Running the watch-ad button coroutine with an ad available leaves the watch count at 1.
		Assert.Equal(1, gm.watchAdCount);
	}

	[Fact]
	public void AdRewardAddsFreeGemsAndBlocksNextAdUntilIntervalPasses()
	{
		Start(0);
		gm.ON_CLICK_STORE_GEM();
		StandIn.Step();
		string tapToWatch = N5Data.Static.GetString(10081);
		// While no ad has played, the label invites a tap and the button is enabled.
		Assert.Equal(tapToWatch, gm.textStoreGemAdRemainTime.text);
		Assert.True(gm.buttonStoreGemWatchAd.interactable);

		gm.ON_CLICK_STORE_GEM_FREE();
		StandIn.Step();
		// The free ad pays storeGemNumberProductFree and disables the button. The countdown shows
		// 2:00 or 1:59, depending on whether a second has passed.
		Assert.Equal(N5Config.Static.storeGemNumberProductFree, N5Inven.Static.haveGem);
		Assert.False(gm.buttonStoreGemWatchAd.interactable);
		Assert.Matches("^(1:59|2:00)$", gm.textStoreGemAdRemainTime.text);

		// the device clock moves on past the interval
		PlayerPrefs.SetString("_LAST_AD_PLAY_TIME", DateTime.Now.AddSeconds(-N5Config.Static.adDisplayInterval - 1).ToString());
		// Closing and reopening the store reads the stored ad time again, so the countdown ends
		// and the tap label comes back.
		gm.ON_CLICK_STORE_GEM_CLOSE();
		gm.ON_CLICK_STORE_GEM();
		StandIn.Step();
		Assert.True(gm.buttonStoreGemWatchAd.interactable);
		Assert.Equal(tapToWatch, gm.textStoreGemAdRemainTime.text);
	}
}
