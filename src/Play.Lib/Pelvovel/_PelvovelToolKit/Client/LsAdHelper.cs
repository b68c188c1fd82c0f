using System;
using UnityEngine;
using UnityEngine.Advertisements;

// Ads: rewarded videos and the banner through Unity Ads (AdMob calls take the same path).
public class LsAdHelper : MonoBehaviour
{
	public static LsAdHelper Static;

	void Awake()
	{
		Static = this;
	}

	public bool IsThereAds()
	{
		return Advertisement.IsReady(N5Config.Static.unityAdsRewardPlachmentId);
	}

	// Shows a rewarded ad; the callback gets true when it was watched to the end.
	public void PlayAds(Action<bool> inCallback)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = result =>
		{
			if (inCallback != null)
				inCallback(result == ShowResult.Finished);
		};
		Advertisement.Show(N5Config.Static.unityAdsRewardPlachmentId, options);
	}

	public void PlayAdsAdMob(Action<bool> inCallback)
	{
		PlayAds(inCallback);
	}

	public void ShowAdmob(Action<bool> inCallback)
	{
		PlayAds(inCallback);
	}

	public void ShowBanner()
	{
		Advertisement.Banner.Show("banner");
	}

	public void HideBanner()
	{
		Advertisement.Banner.Hide();
	}

	public void DestroyBanner()
	{
		Advertisement.Banner.Hide(true);
	}
}
