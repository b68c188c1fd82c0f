// Knight management: the knight screen's list, buy, sell, gacha, special knights, upgrade, the close that applies the
// lineup, cannons and cannonballs; then the price, maximum, gacha and upgrade rules.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class KnightTests : GameTest
{
	N5GameMaster gm;
	N5Inven inven;

	// a game at this level with gold and gems, the knight screen open and listed
	void Open(int level = 20, long gold = 100000, int gem = 100)
	{
		// Level, gold and gems are set after the game starts but before the screen opens, so the
		// list built on opening sees them; every test except the gacha-weights one starts through
		// Host.StartGame.
		gm = Host.StartGame();
		inven = N5Inven.Static;
		inven.princessLevel = level;
		inven.haveGold = gold;
		inven.haveGem = gem;
		Program.Click("ON_CLICK_KNIGHT_MANAGE", null);
		StandIn.Wait(1f);
	}

	void Tab(Toggle tab)
	{
		// Setting isOn fires the toggle's change handler, which lists the tab again; the wait lets
		// that finish.
		tab.isOn = true;
		StandIn.Wait(1f);
	}

	int Owned(int id)
	{
		// This counts copies of one table id across both the fighting list and the reserve.
		return inven.GetUnitList().Concat(inven.GetUnitListReserve()).Count(u => u.tableID == id);
	}

	[Fact]
	public void ScreenPausesAndListsKnights()
	{
		Open();
		// The open screen holds timeScale at 0, and CloseAppliesTheLineupToTheNextShot checks that
		// closing it restores 1.
		Assert.Equal(0f, Time.timeScale);
		// A fresh game owns one 10001 knight, fighting with none in reserve, so the total power
		// starts at 2.
		N5UIListItemKnight squire = gm.dicListItemKnight[10001];
		Assert.Equal("1", squire.textHave.text);
		Assert.Equal("(0)", squire.textHaveReserve.text);
		Assert.Equal("Swordsman", gm.dicListItemKnight[10002].textName.text);
		Assert.Equal("3", gm.dicListItemKnight[10002].textPower.text);
		Assert.Equal("300", gm.dicListItemKnight[10002].textPriceBuy.text);
		Assert.Equal("2", gm.textKnightPower.text);
		Assert.Equal("13", gm.textKnightNumberTotal.text);

		Tab(gm.toggleKnightDisplaySpecial);
		Assert.Equal(N5GameMaster.KnightDisplay.SPECIAL, gm.knightDisplay);
		Assert.False(gm.toggleKnightDisplayNormal.isOn);
		Assert.True(gm.dicListItemKnight.Keys.All(id => N5Data.Static.IsTypeFromKnightTable("sp", id)));
	}

	[Fact]
	public void BuyPaysAndAddsTheKnight()
	{
		Open();
		// Buying 10002 takes 300 gold, leaving 99,700, shown as "99.7K"; the knight count becomes
		// 2 and the power 2 + 3 = 5.
		gm.ON_CLICK_KNIGHT_BUY(10002);

		Assert.Equal(100000 - 300, inven.haveGold);
		Assert.Equal(1, Owned(10002));
		Assert.Equal("1", gm.dicListItemKnight[10002].textHave.text);
		Assert.Equal("2", gm.textKnightNumber.text);
		Assert.Equal("5", gm.textKnightPower.text);
		Assert.Equal("99.7K", gm.textKnightManageGoldHave.text);
	}

	[Fact]
	public void SellGivesATenthBack()
	{
		Open();
		gm.ON_CLICK_KNIGHT_BUY(10003);
		gm.ON_CLICK_KNIGHT_DELETE(10003);

		// 10003 costs 800 and sells for 80, a tenth of the price.
		Assert.Equal(100000 - 800 + 80, inven.haveGold);
		Assert.Equal(0, gm.dicKnightHaveID[10003] + gm.dicKnightHaveIDReserve[10003]);
		Assert.Equal("1", gm.textKnightNumber.text);
		Assert.Equal(0, Owned(10003));
		// a tab change lists the inventory again: the sold knight stays gone
		Tab(gm.toggleKnightDisplaySpecial);
		Tab(gm.toggleKnightDisplayNormal);
		Assert.Equal("0", gm.dicListItemKnight[10003].textHave.text);
		gm.ON_CLICK_KNIGHT_CONFIRM();
		Assert.Equal(0, Owned(10003));
	}

	[Fact]
	public void GachaSpendsGemsAndAddsTheThrownKnight()
	{
		Open();
		gm.ON_CLICK_KNIGHT_GC();
		StandIn.Wait(3f);

		// 30 gems are spent, and the thrown id gains one copy; the starting 10001 is subtracted in
		// case the throw is that id.
		int id = gm.kinghtGetRecentID;
		Assert.Equal(100 - 30, inven.haveGem);
		Assert.Equal(1, Owned(id) - (id == 10001 ? 1 : 0));
		Assert.Equal(N5Data.Static.GetPowerFromKnightTable(id).ToString(), gm.textGCKnightPower.text);
		Assert.True(gm.animGCEnd.gameObject.activeInHierarchy);

		gm.ON_CLICK_KNIGHT_GC_CONFIRM();
		StandIn.Wait(2f);
		Assert.False(gm.rootGC.activeSelf);
		Assert.True(gm.knightObject.activeSelf);
	}

	[Fact]
	public void SpecialKnightPopupDetailAndJoinWar()
	{
		Open();
		Tab(gm.toggleKnightDisplaySpecial);
		gm.ON_CLICK_KNIGHT_BUY(20011);
		StandIn.Wait(0.5f);
		// The special knight 20011 costs 20000 gold and opens its own get-popup, which is
		// confirmed before the detail opens.
		Assert.Equal(100000 - 20000, inven.haveGold);
		Assert.True(gm.animGetSpecial.gameObject.activeInHierarchy);
		Assert.Equal("Duelist", gm.textGetSpecialName.text);
		gm.ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM();
		StandIn.Wait(1f);

		gm.ON_CLICK_KNIGHT_SPECIAL_DETAIL(20011);
		Assert.Equal("Duelist", gm.textKnightSpecialDetailName.text);
		Assert.Equal("6", gm.textKnightSpecialDetailPower.text);
		Assert.Equal("Critical 20%: 200% damage", gm.textKnightSpecialDetail.text);
		Assert.True(gm.toggleJoinWar.isOn);

		// Turning join-war off puts 20011 on the exclude list and the power drops back to 2, the
		// starting knight alone; turning it on again gives 2 + 6 = 8.
		gm.toggleJoinWar.isOn = false;
		Assert.Contains(20011, inven.GetUnitIdListExclude());
		Assert.Equal("2", gm.textKnightPower.text);
		gm.toggleJoinWar.isOn = true;
		Assert.DoesNotContain(20011, inven.GetUnitIdListExclude());
		Assert.Equal("8", gm.textKnightPower.text);
	}

	[Fact]
	public void SpecialKnightSoldRightAfterItsPurchase()
	{
		Open();
		Tab(gm.toggleKnightDisplaySpecial);
		gm.ON_CLICK_KNIGHT_BUY(20011);
		// The sale happens while the get-popup is still open and refunds 2000, a tenth; the
		// starting knight is left in place.
		gm.ON_CLICK_KNIGHT_DELETE(20011);

		Assert.Equal(100000 - 20000 + 2000, inven.haveGold);
		Assert.Equal(0, Owned(20011));
		Assert.Equal(1, Owned(10001));
	}

	[Fact]
	public void UpgradeRaisesLevelAndPower()
	{
		Open();
		Tab(gm.toggleKnightDisplaySpecial);
		gm.ON_CLICK_KNIGHT_BUY(20011);
		gm.ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM();
		StandIn.Wait(1f);

		// The first upgrade costs 10 gems (100 → 90) and lifts attack from 6 to 7 and the skill
		// from 20%/200% to 22%/220%; after confirming, the dialog's before-text carries the new 7.
		gm.ON_CLICK_KNIGHT_UPGRADE(20011);
		Assert.Equal("10", gm.dialogUpgrade.textCostGem.text);
		Program.Click("dialogUpgrade/buttonUpgrade", null);
		StandIn.Wait(3f);

		Assert.Equal(1, inven.GetKnightLevel(20011));
		Assert.Equal(90, inven.haveGem);
		Assert.Equal("7", gm.textUpgradeDoneAttack.text);
		Assert.Equal("Critical 22%: 220% damage", gm.textUpgradeDoneDesc.text);
		gm.ON_CLICK_KNIGHT_UPGRADE_DONE_CONFIRM();
		Assert.False(gm.rootGC.activeSelf);
		Assert.Equal("攻击力.7", gm.dialogUpgrade.textBefore0.text);
	}

	[Fact]
	public void CloseAppliesTheLineupToTheNextShot()
	{
		Open();
		gm.ON_CLICK_KNIGHT_BUY(20005);
		gm.ON_CLICK_KNIGHT_BUY(20004);
		// Selling the only 10001 before confirming leaves exactly the two bought knights fighting
		// and none in reserve, and the next drag shot fires both.
		gm.ON_CLICK_KNIGHT_DELETE(10001);
		gm.ON_CLICK_KNIGHT_CONFIRM();

		Assert.False(gm.knightObject.activeSelf);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(new[] { 20004, 20005 }, inven.GetUnitList().Select(u => u.tableID).OrderBy(id => id));
		Assert.Empty(inven.GetUnitListReserve());

		Program.Drag(new Vector2(360, 262), new Vector2(400, 562));
		Assert.Equal(new[] { 20004, 20005 }, gm.playerScript.listUnitAll.Select(u => u.GetTableId()).OrderBy(id => id));
	}

	[Fact]
	public void CannonBoughtWithOneBall()
	{
		Open();
		Tab(gm.toggleKnightDisplayCannon);
		// Slot 0's cannon costs 100 gold and comes with one ball, which alone gives power 1; the
		// ball list always shows cannonballHaveMax rows.
		gm.ON_CLICK_CANNON_SELECT(0);
		Assert.True(gm.cannonBuyConfirm.activeSelf);
		Assert.Equal("100", gm.textCannonBuyPrice.text);

		gm.ON_CLICK_CANNON_BUY_CONFIRM();
		StandIn.Wait(1f);
		Assert.Equal(100000 - 100, inven.haveGold);
		N5Inven.Cannon cannon = inven.GetCannonFromSlot(0);
		Assert.Single(cannon.GetBallList());
		Assert.Equal(N5Config.Static.cannonCannonballHaveMax, gm.listListItemCannonball.Count);
		Assert.Equal("1", gm.textKnightPower.text);

		gm.ON_CLICK_KNIGHT_CONFIRM();
		// Once the screen is closed, the single cannon unit stands at slot 0's transform.
		Assert.Equal(gm.arrayTransformCannon[0].position, Object.FindObjectsOfType<N5UnitCannon>().Single().transform.position);
	}

	[Fact]
	public void CannonballBoughtAndUpgraded()
	{
		Open();
		// Slot 0 starts with a default cannon; the buy on row 1 adds a ball at level 0 and the
		// upgrade on row 0 raises the first ball to level 1. Gold falls by the ball price plus
		// cost[0], and power becomes damage[1] + damage[0].
		inven.AddDefaultCannon(0);
		Tab(gm.toggleKnightDisplayCannon);

		gm.listListItemCannonball[1].buttonBuy.onClick.Invoke();
		gm.listListItemCannonball[0].buttonUpgrade.onClick.Invoke();

		int[] cost = N5Config.Static.arrayCannonBallUpgradeCost, damage = N5Config.Static.arrayCannonBallDamageFromLevel;
		Assert.Equal(100000 - N5Config.Static.cannonCannonballBuyPrice - cost[0], inven.haveGold);
		Assert.Equal(new[] { 1, 0 }, inven.GetCannonFromSlot(0).GetBallList().Select(b => b.level));
		Assert.Equal((damage[1] + damage[0]).ToString(), gm.textKnightPower.text);
		Assert.Equal((damage[1] + damage[0]).ToString(), gm.arrayButtonCannonSlot[0].GetComponentInChildren<Text>().text);
		Assert.Equal("98.9K", gm.textKnightManageGoldHave.text);
	}

	[Fact]
	public void GuidesShowUpToTheirCounts()
	{
		gm = Host.StartGame();
		inven = N5Inven.Static;
		inven.princessLevel = 20;
		inven.haveGold = 100000;
		inven.AddUnitDirect(20011);
		GameSaveData save = N5Application.Static.saveData;
		save.guideKnightManageCannon = N5Config.Static.displayCannonGuideCount;
		// The upgrade tip is shown before opening; the test expects the screen to move it onto the
		// special knight's tipKnightUpgrade1, because 20011 is still at level 0.
		gm.tipKnightUpgrade.SetActive(true);
		Program.Click("ON_CLICK_KNIGHT_MANAGE", null);
		StandIn.Wait(2f);

		// the manage guide once; the upgrade tip moves onto the special knight at level 0
		Assert.True(gm.rootGuideKnightManage.activeSelf);
		Assert.Equal(1, save.guideKnightManageRemoveDisplay);
		Assert.Equal(N5GameMaster.KnightDisplay.SPECIAL, gm.knightDisplay);
		Assert.False(gm.tipKnightUpgrade.activeSelf);
		Assert.True(gm.tipKnightUpgrade1.activeSelf);

		// no cannon yet: the purchase guide; a cannon bought: the upgrade guide; a touch hides them
		Tab(gm.toggleKnightDisplayCannon);
		Assert.True(gm.rootGuideCannonPurchase.activeSelf);
		gm.ON_CLICK_CANNON_SELECT(0);
		gm.ON_CLICK_CANNON_BUY_CONFIRM();
		Assert.True(gm.rootGuideCannonUpgrade.activeSelf);
		Program.Tap(new Vector2(360, 640));
		Assert.False(gm.rootGuideCannonPurchase.activeSelf);
		Assert.False(gm.rootGuideCannonUpgrade.activeSelf);

		// The manage guide appears only once: after closing and reopening it stays hidden, with
		// guideKnightManageRemoveDisplay at 1.
		gm.ON_CLICK_KNIGHT_CONFIRM();
		Assert.False(gm.rootGuideKnightManage.activeSelf);
		gm.ON_CLICK_KNIGHT_MANAGE();
		Assert.False(gm.rootGuideKnightManage.activeSelf);
	}

	// rules

	[Fact]
	public void PriceInGemsBelowSecondRequiredLevelElseGold()
	{
		Open(level: 1, gold: 1000, gem: 100);
		// At level 1, 10002 is priced at 10 gems; at level 2 the same buy takes 300 gold and no
		// gems.
		Assert.Equal("10", gm.dicListItemKnight[10002].textPriceBuy.text);
		gm.ON_CLICK_KNIGHT_BUY(10002);
		Assert.Equal(90, inven.haveGem);
		Assert.Equal(1000, inven.haveGold);

		inven.princessLevel = 2;
		gm.ON_CLICK_KNIGHT_BUY(10002);
		Assert.Equal(90, inven.haveGem);
		Assert.Equal(700, inven.haveGold);
	}

	[Fact]
	public void WithoutTheMoneyTheStoreOpens()
	{
		Open(level: 1, gold: 0, gem: 0);
		// With neither gold nor gems the buy closes the knight screen, opens the gold store and
		// adds nothing.
		gm.ON_CLICK_KNIGHT_BUY(10002);
		Assert.False(gm.knightObject.activeSelf);
		Assert.True(gm.storeGoldRoot.activeSelf);
		Assert.Equal(0, Owned(10002));
	}

	[Fact]
	public void OverTheLevelsMaximumTheWeakestWaitsInReserve()
	{
		Open(level: 1);
		// Level 1 lets three knights fight and disables the 10003 buy; three 10002 purchases fill
		// the slots and push the weaker 10001 into reserve, while the shown count of 4 includes
		// the reserve.
		Assert.False(gm.dicListItemKnight[10003].buttonBuy.interactable);
		for (int i = 0; i < 3; i++)
			gm.ON_CLICK_KNIGHT_BUY(10002);
		Assert.Equal(3, gm.dicKnightHaveID.Values.Sum());
		Assert.Equal(1, gm.dicKnightHaveIDReserve[10001]);
		Assert.Equal("4", gm.textKnightNumber.text);

		gm.ON_CLICK_KNIGHT_CONFIRM();
		Assert.Equal(3, inven.GetUnitList().Count);
		Assert.All(inven.GetUnitList(), u => Assert.Equal(10002, u.tableID));
		Assert.Equal(10001, inven.GetUnitListReserve().Single().tableID);

		// three more in reserve; a level that lets five fight: two of the reserve join
		gm.ON_CLICK_KNIGHT_MANAGE();
		StandIn.Wait(1f);
		gm.ON_CLICK_KNIGHT_BUY(10002);
		gm.ON_CLICK_KNIGHT_BUY(10002);
		gm.ON_CLICK_KNIGHT_CONFIRM();
		Assert.Equal(3, inven.GetUnitListReserve().Count);
		// At level 4, five may fight, so reopening the screen moves two 10002 from reserve into
		// the lineup and leaves the 10001 behind.
		inven.princessLevel = 4;
		gm.ON_CLICK_KNIGHT_MANAGE();
		Assert.Equal(5, inven.GetUnitList().Count);
		Assert.Equal(10001, inven.GetUnitListReserve().Single().tableID);
	}

	[Fact]
	public void GachaFollowsTheWeightsAndNeverThrowsAZeroWeight()
	{
		Host.StartToIdle();
		var weights = N5Data.Static.GetKnightGC();
		// 2000 throws are made: the zero-weight 10001 must never appear, every thrown id must have
		// a positive weight, and 10002 must land between 400 and 600 times and more often than
		// 20001.
		var thrown = Enumerable.Range(0, 2000).Select(i => N5Data.Static.ThrowKnightGC()).GroupBy(id => id).ToDictionary(g => g.Key, g => g.Count());

		Assert.Equal(0f, weights[10001]);
		Assert.DoesNotContain(10001, thrown.Keys);
		Assert.All(thrown.Keys, id => Assert.True(weights[id] > 0));
		Assert.InRange(thrown[10002], 400, 600);
		Assert.True(thrown[10002] > thrown[20001]);
	}

	[Fact]
	public void UpgradeDialogShowsASecondSkillAfterAKnightWithout()
	{
		Open(level: 30);
		inven.AddUnitDirect(20011);
		inven.AddUnitDirect(20025);
		Tab(gm.toggleKnightDisplaySpecial);
		// 20011's dialog hides the second-skill line; after cancelling, 20025's dialog must show
		// both its before and after lines, so the dialog turns back on the fields it hid.
		gm.dicListItemKnight[20011].buttonUpgrade.onClick.Invoke();
		Assert.False(gm.dialogUpgrade.textBefore2.enabled);
		Program.Click("dialogUpgrade/buttonCancel", null);
		StandIn.Wait(1f);

		gm.dicListItemKnight[20025].buttonUpgrade.onClick.Invoke();
		Assert.True(gm.dialogUpgrade.textBefore2.enabled);
		Assert.True(gm.dialogUpgrade.textAfter2.enabled);
	}

	[Fact]
	public void UpgradeRefusedAtMaxUpgradeOrWithoutGems()
	{
		Open(gem: 5);
		Tab(gm.toggleKnightDisplaySpecial);
		gm.ON_CLICK_KNIGHT_BUY(20011);
		gm.ON_CLICK_KNIGHT_GET_SPECIAL_CONFIRM();
		StandIn.Wait(1f);
		gm.ON_CLICK_KNIGHT_UPGRADE(20011);
		// Five gems are below the 10-gem price, so the level stays 0 and the gem store opens
		// instead.
		Program.Click("dialogUpgrade/buttonUpgrade", null);
		Assert.Equal(0, inven.GetKnightLevel(20011));
		Assert.True(gm.storeGemRoot.activeSelf);
		gm.ON_CLICK_STORE_GEM_CLOSE();

		// Once the knight is at its table's upgrade maximum, the upgrade click opens no dialog,
		// takes no gems, and leaves the knight's upgrade button disabled.
		inven.SetKnightLevel(20011, N5Data.Static.GetUpgradeMax(N5Data.Static.GetUpgradeFromKnightTable(20011)));
		inven.haveGem = 1000;
		gm.ON_CLICK_KNIGHT_UPGRADE(20011);
		StandIn.Wait(1f);
		Assert.False(gm.dialogUpgrade.gameObject.activeSelf);
		Assert.Equal(1000, inven.haveGem);
		Assert.False(gm.dicListItemKnight[20011].buttonUpgrade.interactable);
	}
}
