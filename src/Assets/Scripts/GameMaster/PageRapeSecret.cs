// Page ids passed to MyAdvertisementManager.OnShowNativeAds.
public static class PageRapeSecret
{
	public const int PageKnightInfo = 2;
}
