// Host: the challenge screen's slot buttons and texts, its cost popup's texts and the quick HUD's stage, each under its
// screen as in the scene file (so they show only while it is open).
using UnityEngine;

public static class ChallengeUi
{
	public static void Place(N5GameMaster gm)
	{
		foreach (Component c in new Component[] { gm.buttonQuickChallenge1, gm.buttonQuickChallenge2, gm.buttonQuickChallenge3,
			gm.buttonQuickChallenge4, gm.buttonQuickChallenge5, gm.textQuickReqRevel1, gm.textQuickReqRevel2, gm.textQuickReqRevel3,
			gm.textQuickReqRevel4, gm.textQuickReqRevel5, gm.textQuickKnightMax1, gm.textQuickKnightMax2, gm.textQuickKnightMax3,
			gm.textQuickKnightMax4, gm.textQuickKnightMax5 })
			c.transform.SetParent(gm.rootChallenge.transform, false);
		foreach (Component c in new Component[] { gm.textChallengeCostGem, gm.textChallengeCostTime, gm.textChallengeFreeTryResetTime })
			c.transform.SetParent(gm.rootChallengeCost.transform, false);
		gm.textStageQMode.transform.SetParent(gm.rootWaveQuick.transform, false);
		gm.rootWaveQuick.transform.SetParent(gm.gameRoot.transform, false);
	}
}
