// Store offers from N5Config; buying gems needs billing, which this build does not have.
public class LsIApManager
{
	public static LsIApManager Static = new LsIApManager();

	// Prices of the four gem products (N5Config's notes).
	static readonly string[] gemPrices = { "$1.29", "$3.89", "$12.99", "$41.99" };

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

	// No billing here: every purchase fails (issue 8 brings the purchase).
	public void BuyProductID(string inProductId)
	{
		LsEventListener.Broadcast("EVENT_STORE_BUY_GEM_FAIL");
	}

	static int Pick(int slotIndex, params int[] values)
	{
		return (slotIndex >= 0 && slotIndex < values.Length) ? values[slotIndex] : 0;
	}
}
