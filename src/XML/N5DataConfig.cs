/*
 * Downloads data.xml from the game server, checks the server's Android version against the local
 * build number, and copies global settings, knight costs, event and banner flags, per-id AS items
 * and an app-link setting into public fields and shared static data. Load is the entry point and
 * sets readDone whether or not the download worked. ReadGameData sets isActiveCross and
 * crossImageURL, so DownloadCrossImage only does something after Load has finished. The app-link
 * image download is started from ReadGameData on the N5Application.Static coroutine host.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class N5DataConfig : XMLParserIf
{
	/// <summary>
	/// Set by Load after any download attempt, even a failed one, so it means the attempt is over,
	/// not that data was read.
	/// </summary>
	public bool readDone = false;

	public String version;
	/// <summary>
	/// Local build number, set by CheckVersion only when both version strings parse; it stays 0
	/// otherwise.
	/// </summary>
	public int versionINT = 0;
	public bool isActivePopup = false;
	public String popupImageURL;
	public String eventTargetURL;
	public String eventFbTargetURL;
	public bool isActiveCross = false;
	public String crossImageURL;
	public String crossTargetURL;
	public String crossImageURL_IOS;
	public String crossTargetURL_IOS;
	public Texture2D textureCross = null;

	public bool isActiveGame = true;

	// new arrive banner active info
	public bool isActiveMonthlyEvent = false;
	public bool isActiveNewArrive01 = false;
	public bool isActiveNewArrive02 = false;
	public bool isActiveNewArrive03 = false;

	/// <summary>
	/// Keyed by CSItem.id; ReadGameData keeps the first item for each id and never removes entries.
	/// </summary>
	public Dictionary<String, CSItem> dictionaryCS = new Dictionary<string, CSItem>();

	public class CSItem
	{
		public String id;
		public int seq;
		public int gem_replace;		// 0보다 크면 보석 치환
		public int gem_add;			// 0보다 크면 추가-중복구입에 대한 추가 보상
		public Int64 princess_exp;
		public int princess_level;
		public int wave = 0;
	}

	public bool isActiveAppLink = false;
	public String appLink;
	public String appLinkImageUrl = null;
	public Texture2D textureAppLink = null;

	// the studio's server
	const String serverURL = "https://www.studio.example/root/p007/";

	// data.xml: server version and game data; without it the defaults stay
	public IEnumerator Load()
	{
		WWW www = new WWW(serverURL + "data.xml");
		yield return www;
		// On a download error nothing is parsed, so every field keeps its default.
		if (String.IsNullOrEmpty(www.error))
		{
			document.LoadXml(www.text);
			version = GetAttributeSTRING("GLOBAL", "version_android");
			// the local build number is the one in brackets, e.g. "9.4 (104)"
			CheckVersion(N5Config.constVersion.Split('(', ')')[1], version);
			// Runs after the version check, so an update popup can be broadcast even when reading
			// the game data fails later.
			ReadGameData();
		}
		readDone = true;
	}

	public IEnumerator DownloadCrossImage()
	{
		if (isActiveCross == true && (Application.internetReachability != NetworkReachability.NotReachable))
		{
			String imageURL = crossImageURL;
			float fromTime = Time.realtimeSinceStartup;
			WWW www = new WWW(imageURL);
			while (!www.isDone && (Time.realtimeSinceStartup - fromTime) <= 5.0f) yield return null;
			if (!www.isDone) yield break;
			if (String.IsNullOrEmpty(www.error))
				textureCross = www.texture;
		}
		yield return null;
	}

	void CheckVersion(String versionLocal, String versionServer)
	{
		try
		{
			int versionLocalInt = int.Parse(versionLocal);
			int versionServerInt = int.Parse(versionServer);

			versionINT = versionLocalInt;
			// Example: local "104", server "105" gives 105 > 104, so the update event fires; equal
			// or lower versions do nothing.
			if (versionServerInt > versionLocalInt)
			{
				// 로컬 버전이 낮으면 갱신링크 팝업을 표시하고 게임은 계속진행
				LsEventListener.Broadcast("EVENT_UPDATE_APP", new object[0]);
			}
			Debug.Log("N5DataConfig download success.. - " + this.version);
		}
		catch (System.Exception)
		{
			Debug.LogError("N5DataConfig.CheckVersion");
			Debug.LogError("N5DataConfig.CheckVersion");
			Debug.LogError("N5DataConfig.CheckVersion");
			Debug.LogError("N5DataConfig.CheckVersion");
			Debug.LogError("N5DataConfig.CheckVersion");
		}
	}

	IEnumerator CoroutineDownloadApplinkImage(Texture2D textureGet, String imageURL)
	{
		String url = imageURL;
		float fromTime = Time.realtimeSinceStartup;
		WWW www = new WWW(url);
		while (!www.isDone && (Time.realtimeSinceStartup - fromTime) <= 5.0f) yield return null;
		// A download still running after 5 seconds is abandoned and textureAppLink is left
		// unchanged.
		if (!www.isDone) yield break;
		if (String.IsNullOrEmpty(www.error))
			textureAppLink = www.texture;
	}

	void ReadGameData()
	{
		try
		{
			N5Config.Static.knightGCCost = GetAttributeINT("GLOBAL", "knight_gc_cost");
			Debug.Log("knight_gc_cost - " + N5Config.Static.knightGCCost);

			List<XMLAttribute> listAttr = GetAttributeList("KNIGHT_GC");
			Dictionary<int, float> dic = N5Data.Static.GetKnightGC();

			List<int> keys = new List<int>(dic.Keys);
			// Every known rarity is zeroed first, so a rarity missing from KNIGHT_GC ends with
			// cost 0 rather than a stale value.
			foreach (int key in keys) dic[key] = 0.0f;

			foreach (XMLAttribute attr in listAttr)
			{
				// Attribute names like "p3" become rarity 3, and "12.5" becomes dic[3] = 12.5;
				// rarities not already in the dictionary are ignored.
				String rarityString = attr.name.Replace("p", String.Empty);
				int rarity = int.Parse(rarityString);
				// A parse failure jumps to the catch, and every setting read after this point
				// keeps its previous value.
				float costSec = float.Parse(attr.value);

				if (dic.ContainsKey(rarity)) dic[rarity] = costSec;
			}

			// 팝업이벤트 설정
			this.isActivePopup = GetAttributeINT("EVENT/POPUP01", "active") > 0;
			this.popupImageURL = GetAttributeSTRING("EVENT/POPUP01", "image_url");
			this.eventTargetURL = GetAttributeSTRING("EVENT/POPUP01", "target_url");
			this.eventFbTargetURL = GetAttributeSTRING("EVENT/POPUP01", "target_fb_url");


			// CROSS 배너 이벤트 설정
			this.isActiveCross = GetAttributeINT("CROSS/CROSS01", "active") > 0;
			this.crossImageURL = GetAttributeSTRING("CROSS/CROSS01", "image_url");
			this.crossTargetURL = GetAttributeSTRING("CROSS/CROSS01", "target_url");

			// NEW ARRIVE 배너 이벤트 설정
			this.isActiveNewArrive01 = GetAttributeINT("NEW_ARRIVE/POPUP01_ANDROID", "active") > 0;
			this.isActiveNewArrive02 = GetAttributeINT("NEW_ARRIVE/POPUP02_ANDROID", "active") > 0;
			this.isActiveNewArrive03 = GetAttributeINT("NEW_ARRIVE/POPUP03_ANDROID", "active") > 0;
			this.isActiveMonthlyEvent = GetAttributeINT("GEM_BONUS_EVENT/ANDROID", "active") > 0;

			// AndroidSignal 정보
			XMLElement eAS = this.GetElement("AS");
			if (eAS != null)
			{
				foreach (IXMLNode node in eAS.Children)
				{
					CSItem item = new CSItem();
					// Each child's value is used as the element name under AS when its attributes
					// are read.
					String path = "AS/" + node.value;

					item.id = GetAttributeSTRING(path, "id");
					item.seq = GetAttributeINT(path, "seq");
					item.gem_replace = GetAttributeINT(path, "gem_replace");
					item.gem_add = GetAttributeINT(path, "gem_add");
					item.princess_exp = GetAttributeLONG(path, "princess_exp");
					item.princess_level = GetAttributeINT(path, "princess_level");
					item.wave = GetAttributeINT(path, "wave");

					if(!dictionaryCS.ContainsKey(item.id) )
						dictionaryCS.Add(item.id, item);
				}
			}

			// Applied after the XML flag, so the cross banner stays off for any language other
			// than Korean.
			if (N5Data.Static.languageSelected != SystemLanguage.Korean) isActiveCross = false;

			// app update link
			isActiveAppLink = GetAttributeINT("APP_LINK", "active") > 0;
			appLink = GetAttributeSTRING("APP_LINK", "link_android");
			appLinkImageUrl = GetAttributeSTRING("APP_LINK", "url_image");

			if (string.IsNullOrEmpty(appLink))
			{
				isActiveAppLink = false;
			}

			if (isActiveAppLink)
			{
				if (!string.IsNullOrEmpty(appLinkImageUrl))
				{
					// Example: "banner" becomes "banner_kor.jpg" for Korean and "banner.jpg" for
					// any other language.
					if (N5Data.Static.languageSelected == SystemLanguage.Korean) appLinkImageUrl += "_kor";

					appLinkImageUrl += ".jpg";
					N5Application.Static.StartCoroutine(CoroutineDownloadApplinkImage(textureAppLink, appLinkImageUrl));
				}
			}

			// Reached only when every read above succeeded.
			readDone = true;
			Debug.Log("data.xml read complete...");
		}
		catch (System.Exception)
		{
			Debug.LogError("N5DataConfig.ReadGameData");
			Debug.LogError("N5DataConfig.ReadGameData");
			Debug.LogError("N5DataConfig.ReadGameData");
			Debug.LogError("N5DataConfig.ReadGameData");
			Debug.LogError("N5DataConfig.ReadGameData");
		}
	}
}
