/*
 * Decides once in Awake whether real-time shadows are on, using a saved preference or, when none
 * is saved, the processor count. It applies that choice to the main light's shadow mode and, in
 * Start, to every tile's shadow receiving. EnableRTShadow changes the choice at runtime, saves it
 * and broadcasts it. The most recent instance is reachable through Static.
 */
using UnityEngine;

public class N5LightControl : MonoBehaviour
{
	//
	//  환경
	//

	public Light lightMain;
	public MeshRenderer[] arrayTiles;
	public static N5LightControl Static = null;

	private bool enableRTShadow = true;

	//
	//  기본 루틴
	//

	// Use this for initialization
	void Awake () 
	{
		//
		//	RT 쉐도우 사용 여부 체크
		//

		bool conLoadRTShadow = PlayerPrefs.HasKey("ENABLE_RT_SHADOW");

		Debug.LogWarning("Processor Count - " + SystemInfo.processorCount);

		if (conLoadRTShadow)
		{
			// A stored 1 means on, and any other stored integer means off.
			enableRTShadow = (PlayerPrefs.GetInt("ENABLE_RT_SHADOW", 1) == 1) ? true : false;
		}
		else
		{
			// With no saved choice, four or more cores or a reported count of zero turn shadows
			// on, and one to three cores turn them off. Nothing is saved here, so this check runs
			// again on each launch until EnableRTShadow stores a choice.
			if (SystemInfo.processorCount >= 4 || SystemInfo.processorCount == 0)
			{
				enableRTShadow = true;
			}
			else
			{
				enableRTShadow = false;	// (ES6510 - processorCount: 0)
			}
		}

		if (enableRTShadow)
		{
			lightMain.shadows = LightShadows.Hard;
		}
		else
		{
			lightMain.shadows = LightShadows.None;
		}

		Static = this;
	}

	void Start()
	{
		foreach (var tile in arrayTiles)
		{
			tile.receiveShadows = enableRTShadow;
		}
	}

	// OnDestroy
	void OnDestroy () 
	{
		Static = null;
	}

	//
	//  인게임 루틴
	//

	public void EnableRTShadow(bool inEnable)
	{
		// Only a real change is saved, applied and broadcast, so calling this with the current
		// value sends no events.
		if (inEnable != enableRTShadow)
		{
			PlayerPrefs.SetInt("ENABLE_RT_SHADOW", (inEnable == true) ? 1 : 0);
			enableRTShadow = inEnable;

			if (inEnable)
			{
				lightMain.shadows = LightShadows.Hard;
			}
			else
			{
				lightMain.shadows = LightShadows.None;
			}

			LsEventListener.Broadcast("EVENT_ENABLE_RT_SHADOW", new object[] {inEnable});
			LsEventListener.Broadcast("EVENT_CHANGED_RTSHADOW_OPTION", inEnable);

			foreach (var tile in arrayTiles)
			{
				tile.receiveShadows = enableRTShadow;
			}
		}
	}

	public bool IsEnableRTShadow()
	{
		return enableRTShadow;
	}
}
