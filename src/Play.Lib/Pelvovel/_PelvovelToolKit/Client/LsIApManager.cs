using System;
using UnityEngine.Purchasing;

// Store offers from N5Config; gem products are bought through billing, which answers unpaid here.
public class LsIApManager
{
	public static LsIApManager Static = new LsIApManager();

	// Prices of the four gem products (N5Config's notes).
	static readonly string[] gemPrices = { "$1.29", "$3.89", "$12.99", "$41.99" };
	static readonly string[] gemProductIds = { "gem_01", "gem_02", "gem_03", "gem_04" };

	// Billing needs no set-up here: the store is ready on first use.
	LsIApManager()
	{
		LsEventListener.Broadcast("EVENT_STORE_INITIALIZED");
	}

	public int GetGiveGoldFromGoldStore(int slotIndex)
	{
		N5Config config = N5Config.Static;
		return Pick(slotIndex, config.storeGoldGiveGoldForGold0, config.storeGoldGiveGoldForGold1, config.storeGoldGiveGoldForGold2, config.storeGoldGiveGoldForGold3);
	}

	public int GetUseGemFromGoldStore(int slotIndex)
	{
		N5Config config = N5Config.Static;
		return Pick(slotIndex, config.storeGoldUseGemForGold0, config.storeGoldUseGemForGold1, config.storeGoldUseGemForGold2, config.storeGoldUseGemForGold3);
	}

	public int GetGiveGemFromGemStore(int slotIndex)
	{
		N5Config config = N5Config.Static;
		return Pick(slotIndex, config.storeGemNumberProduct0, config.storeGemNumberProduct1, config.storeGemNumberProduct2, config.storeGemNumberProduct3);
	}

	// Gems of the product plus the monthly bonus while the monthly event is on.
	public int GetGiveGemFromGemStoreTotal(int slotIndex)
	{
		N5Config config = N5Config.Static;
		int total = GetGiveGemFromGemStore(slotIndex);
		if (N5Data.Static.GetConfig().isActiveMonthlyEvent)
			total += Pick(slotIndex, config.storeGemNumberProduct0_MonthlyAdd, config.storeGemNumberProduct1_MonthlyAdd, config.storeGemNumberProduct2_MonthlyAdd, config.storeGemNumberProduct3_MonthlyAdd);
		return total;
	}

	public string GetPriceFromGemStore(int slotIndex)
	{
		return (slotIndex >= 0 && slotIndex < gemPrices.Length) ? gemPrices[slotIndex] : "";
	}

	// A paid product brings its slot's gems (EVENT_STORE_BUY_GEM); anything else fails.
	public void BuyProductID(string inProductId)
	{
		if (UnityPurchasing.Purchase(inProductId))
			LsEventListener.Broadcast("EVENT_STORE_BUY_GEM", Array.IndexOf(gemProductIds, inProductId));
		else
			LsEventListener.Broadcast("EVENT_STORE_BUY_GEM_FAIL");
	}

	static int Pick(int slotIndex, params int[] values)
	{
		return (slotIndex >= 0 && slotIndex < values.Length) ? values[slotIndex] : 0;
	}
}
