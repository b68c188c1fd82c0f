// Stand-in for Unity IAP (UnityEngine.Purchasing): no billing here, every purchase answers unpaid;
// only a test's own call (PayNext) lets one purchase succeed.
namespace UnityEngine.Purchasing
{
	public static class UnityPurchasing
	{
		static string paidProductId;

		// Test use: the next purchase of this product is paid.
		public static void PayNext(string productId)
		{
			paidProductId = productId;
		}

		// True only for the product a test set to be paid, once.
		public static bool Purchase(string productId)
		{
			bool paid = productId == paidProductId;
			paidProductId = null;
			Debug.Log("[Billing] " + productId + (paid ? ": paid" : ": unpaid"));
			return paid;
		}
	}
}
