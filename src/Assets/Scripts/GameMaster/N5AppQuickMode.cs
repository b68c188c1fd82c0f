using UnityEngine;

// Whether the app was started in quick mode: off unless the PlayerPrefs flag says so.
public class N5AppQuickMode
{
	public static N5AppQuickMode Static = new N5AppQuickMode();

	public bool isQuickMode;

	public void Load()
	{
		// Only a stored 1 enables quick mode; a missing key reads as 0.
		isQuickMode = PlayerPrefs.GetInt("QUICK_MODE", 0) == 1;
	}
}
