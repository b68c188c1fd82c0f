// Host: the challenge screen's slot buttons (each wired to its slot) and texts, its cost popup's texts and the quick HUD's
// stage, each under its screen as in the scene file (so they show only while it is open).
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class ChallengeUi
{
	public static void Place(N5GameMaster gm)
	{
		Under(gm.rootChallenge.transform, true, gm.buttonQuickChallenge1, gm.buttonQuickChallenge2, gm.buttonQuickChallenge3,
			gm.buttonQuickChallenge4, gm.buttonQuickChallenge5, gm.textQuickReqRevel1, gm.textQuickReqRevel2, gm.textQuickReqRevel3,
			gm.textQuickReqRevel4, gm.textQuickReqRevel5, gm.textQuickKnightMax1, gm.textQuickKnightMax2, gm.textQuickKnightMax3,
			gm.textQuickKnightMax4, gm.textQuickKnightMax5);
		Button[] slots = { gm.buttonQuickChallenge1, gm.buttonQuickChallenge2, gm.buttonQuickChallenge3, gm.buttonQuickChallenge4,
			gm.buttonQuickChallenge5 };
		for (int i = 0; i < slots.Length; i++)
		{
			int slot = i;
			slots[i].onClick.AddListener(() => gm.ON_CLICK_CONTINUE_QUICK(slot));
		}
		Under(gm.rootChallengeCost.transform, true, gm.textChallengeCostGem, gm.textChallengeCostTime, gm.textChallengeFreeTryResetTime);
		gm.textStageQMode.transform.SetParent(gm.rootWaveQuick.transform, false);
		gm.rootWaveQuick.transform.SetParent(gm.gameRoot.transform, false);
	}
}
