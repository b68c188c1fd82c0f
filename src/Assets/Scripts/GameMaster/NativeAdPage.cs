// Page ids passed to MyAdvertisementManager.OnShowNativeAds.
public static class NativeAdPage
{
	/// <summary>
	/// Passed as-is to OnShowNativeAds, so keep this id unchanged.
	/// </summary>
	public const int PageKnightInfo = 2;
}
