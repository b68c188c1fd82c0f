// Host: the knight screen in place of its part of the scene file: its parts under it, the three tabs as one toggle
// group, the upgrade dialog, and the list-item templates (knight, special knight, cannonball) as prefabs.
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class Knights
{
	public static void Place(N5GameMaster gm)
	{
		Transform screen = gm.knightObject.transform;
		Under(screen, true, gm.textKnightManageGoldHave, gm.textKnightManageGemHave, gm.textGCKnightCost, gm.textKnightPower,
			gm.textKnightNumber, gm.textKnightNumberTotal, gm.textKnightDisplayNormalNewArrive, gm.textKnightDisplaySpecialNewArrive,
			gm.imageKnightManageHeroIcon, gm.imageKnightManageCannonIcon, gm.buttonKnightManageDelete, gm.scrollRectKnightManage,
			gm.toggleKnightDisplayNormal, gm.toggleKnightDisplaySpecial, gm.toggleKnightDisplayCannon);
		// views and popups the game turns on and off
		Under(screen, false, gm.rootKnightView.transform, gm.rootCannonballView.transform, gm.cannonBuyConfirm.transform,
			gm.knightSpecialDetail.transform, gm.rootGC.transform, gm.tipKnightManageRemove.transform, gm.tipKnightUpgrade1.transform,
			gm.rootGuideKnightManage.transform, gm.rootGuideCannonPurchase.transform, gm.rootGuideCannonUpgrade.transform);
		// a word on each guide of the screen, so that `show` tells when it is up
		foreach (GameObject guide in new[] { gm.tipKnightManageRemove, gm.tipKnightUpgrade1, gm.rootGuideKnightManage,
			gm.rootGuideCannonPurchase, gm.rootGuideCannonUpgrade })
			Make("Text", guide.transform).AddComponent<Text>().text = "guide";
		Under(gm.rootKnightView.transform, true, gm.knightContents.transform);
		Under(gm.rootCannonballView.transform, true, gm.cannonBallContents.transform, gm.textCannonNonActiveMessage);
		Under(gm.rootCannonballView.transform, true, gm.arrayButtonCannonSlot);
		Under(gm.rootCannonballView.transform, true, gm.arrayImageCannonSlot);
		// the damage of each cannon slot
		foreach (Button slot in gm.arrayButtonCannonSlot)
			Make("Damage", slot.transform).AddComponent<Text>().enabled = false;
		Under(gm.cannonBuyConfirm.transform, true, gm.textCannonBuyPrice);
		Under(gm.knightSpecialDetail.transform, true, gm.textKnightSpecialDetail, gm.textKnightSpecialDetail2, gm.textKnightSpecialDetailName,
			gm.textKnightSpecialDetailPower, gm.textKnightSpecialDetailPowerUp, gm.imageKnightSpecialDetail, gm.imageKnightSpecialDetailLevel,
			gm.imageKnightSpecialDetailPowerup, gm.toggleJoinWar, gm.transformKnightSpecialDetail);
		Under(gm.rootGC.transform, false, gm.animGCStart, gm.animGCEnd, gm.animGetSpecial, gm.animUpgradeDone);
		Under(gm.animGCEnd.transform, true, gm.imageGCKnight, gm.textGCKnightPower);
		Under(gm.animGetSpecial.transform, true, gm.imageGetSpecialKnightIcon, gm.textGetSpecialName, gm.textGetSpecialAttack,
			gm.textGetSpecialDesc, gm.textGetSpecialDesc2);
		Under(gm.animUpgradeDone.transform, true, gm.imageUpgradeDoneIcon, gm.imageStarBefore, gm.imageStarAfter, gm.imageSecondArrow,
			gm.textUpgradeDoneTitle, gm.textUpgradeDoneAttackPrev, gm.textUpgradeDoneAttack, gm.textUpgradeDoneDescPrev,
			gm.textUpgradeDoneDesc, gm.textUpgradeDoneDesc2Prev, gm.textUpgradeDoneDesc2, gm.buttonCloseUpgradeDone);

		// the normal tab is on when the screen first opens; turning a tab on turns the others off
		gm.knightDisplay = N5GameMaster.KnightDisplay.NORMAL;
		gm.toggleKnightDisplayNormal.isOn = true;
		Toggle[] tabs = { gm.toggleKnightDisplayNormal, gm.toggleKnightDisplaySpecial, gm.toggleKnightDisplayCannon };
		foreach (Toggle tab in tabs)
			tab.onValueChanged.AddListener(on => { if (on) foreach (Toggle other in tabs) if (other != tab) other.isOn = false; });
		gm.toggleKnightDisplayNormal.onValueChanged.AddListener(gm.ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_KNIGHT);
		gm.toggleKnightDisplaySpecial.onValueChanged.AddListener(gm.ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_SPECIAL);
		gm.toggleKnightDisplayCannon.onValueChanged.AddListener(gm.ON_VALUE_CHANGED_KNIGHT_MANAGED_TAB_CANNON);

		gm.dialogUpgrade = Make("dialogUpgrade", screen).AddComponent<N5UIDialogUpgrade>();
		gm.dialogUpgrade.gameObject.SetActive(false);

		gm.knightTemplate = Knight("knightTemplate");
		gm.knightTemplateSpecial = Knight("knightTemplateSpecial");
		gm.cannonBallTemplate = Cannonball();
	}

	// a knight of the list: icon, power, owned and reserve counts, price, buy/sell/upgrade/ability buttons
	static GameObject Knight(string name)
	{
		GameObject g = new GameObject(name);
		N5UIListItemKnight item = g.AddComponent<N5UIListItemKnight>();
		StandIn.FillReferences(g);
		item.knightIconTemp.gameObject.AddComponent<TweenScale>();
		item.imageNewArrived.gameObject.SetActive(false);
		item.buttonUpgrade.gameObject.SetActive(false);
		StandIn.MakePrefab(g);
		return g;
	}

	// a cannonball slot: buy (empty slot) or upgrade (a ball), with its power and prices
	static GameObject Cannonball()
	{
		GameObject g = new GameObject("cannonBallTemplate");
		N5UIListItemCannonball item = g.AddComponent<N5UIListItemCannonball>();
		item.rootBuy = Make("rootBuy", g.transform);
		item.rootUpgrade = Make("rootUpgrade", g.transform);
		item.rootUpgradeUpperBox = Make("rootUpgradeUpperBox", item.rootUpgrade.transform);
		item.buttonBuy = Make("buttonBuy", item.rootBuy.transform).AddComponent<Button>();
		item.textBuyPrice = Make("textBuyPrice", item.rootBuy.transform).AddComponent<Text>();
		item.buttonUpgrade = Make("buttonUpgrade", item.rootUpgrade.transform).AddComponent<Button>();
		item.textUpgradePrice = Make("textUpgradePrice", item.rootUpgrade.transform).AddComponent<Text>();
		item.textPowerCurrent = Make("textPowerCurrent", item.rootUpgradeUpperBox.transform).AddComponent<Text>();
		item.textPowerAfter = Make("textPowerAfter", item.rootUpgradeUpperBox.transform).AddComponent<Text>();
		StandIn.FillReferences(g);
		StandIn.MakePrefab(g);
		return g;
	}
}
