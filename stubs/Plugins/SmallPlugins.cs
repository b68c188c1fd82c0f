// Stand-in for small plug-ins: UniClipboard, CFX_AutoDestructShuriken, StuckPixel.SPAndroidShare and AndroidPermission
// (no clipboard, share sheet or permission dialog here: they print what they were asked).
using System;
using UnityEngine;

public static class UniClipboard
{
	public static void SetText(string str)
	{
		Debug.Log("[Clipboard] " + str);
	}
}

public class CFX_AutoDestructShuriken : MonoBehaviour
{
	public bool OnlyDeactivate;
}

namespace StuckPixel
{
	public static class SPAndroidShare
	{
		static bool granted;

		public static void AskPermission()
		{
			Debug.Log("[Share] storage permission asked: granted");
			granted = true;
		}

		public static bool CheckPermissions()
		{
			return granted;
		}

		public static void ShareScreenBytes(string subject, string text, bool p2, bool p3)
		{
			Debug.Log("[Share] screen shot: " + subject + " / " + text);
		}
	}
}

// Runtime storage permission: it is granted here, so Init answers OnCheckAlreadyAction at once.
public class AndroidPermission
{
	public Action OnCheckExplainAction, OnCheckNonExplainAction, OnCheckAlreadyAction, OnCheckFailedAction, OnResultAction;

	public void Init()
	{
		Debug.Log("[Permission] storage: already granted");
		if (OnCheckAlreadyAction != null)
			OnCheckAlreadyAction();
	}
}
