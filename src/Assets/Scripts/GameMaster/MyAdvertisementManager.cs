using UnityEngine;

// Ads facade: banner and video go to LsAdHelper; native ads show nothing here.
public static class MyAdvertisementManager
{
	// != 0: the network is up
	public static int OnGetMediaFlag()
	{
		// Returns 1 for any reachable network type; only NotReachable gives 0.
		return Application.internetReachability == NetworkReachability.NotReachable ? 0 : 1;
	}

	/// <summary>
	/// inFlag is not read; the banner is shown whenever LsAdHelper.Static exists.
	/// </summary>
	public static void OnShowBannerAds(bool inFlag)
	{
		if (LsAdHelper.Static)
			LsAdHelper.Static.ShowBanner();
	}

	public static void OnHideBannerAds()
	{
		if (LsAdHelper.Static)
			LsAdHelper.Static.HideBanner();
	}

	public static void OnShowNativeAds(int inPage)
	{
	}

	public static void OnShowVideoAds()
	{
		if (LsAdHelper.Static)
			LsAdHelper.Static.PlayAds(isDone => { });
	}
}
