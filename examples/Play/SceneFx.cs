// Host: what the play scene carries for the battle's extras in place of Unity's scene file: the cannon slots, the
// electric pet, the rampart, the knight on the HUD, the score manager, the spine FX over buttons and screens, and the
// boss alert, good/nice messages, knight arrival and recall tips (labels stand in for their art).
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class SceneFx
{
	public static void Place(N5GameMaster gm)
	{
		// cannon slots along the castle wall, left to right
		for (int i = 0; i < gm.arrayTransformCannon.Length; i++)
			gm.arrayTransformCannon[i].position = new Vector3(-10 + 5 * i, 0, -6);

		// the electric pet beside the player; its bolt flies on its own
		N5UnitPetEletric pet = Make("PetEletric").AddComponent<N5UnitPetEletric>();
		pet.transform.position = new Vector3(6, 0, -10);
		pet.eletricBolt = Make("EletricBolt").AddComponent<N5UnitEletricBolt>();
		pet.eletricBolt.gameObject.AddComponent<ParticleSystem>();
		pet.eletricBolt.gameObject.SetActive(false);

		Make("Rampart").AddComponent<N5RampartShake>().transform.position = new Vector3(0, 0, -4);
		N5UIAnimationKnight knight = Make("KnightUI", gm.canvasRoot.transform).AddComponent<N5UIAnimationKnight>();
		knight.animControl = knight.gameObject.AddComponent<Animator>();
		gm.canvasRoot.AddComponent<N5UIScoreManager>();

		Skeleton(gm.levelupRoot, N5SkeletonAnimator.EVENT.LEVEL_UP);
		Skeleton(gm.clearRoot, N5SkeletonAnimator.EVENT.NEW_RECORD);
		Skeleton(gm.buttonSkill1.gameObject, N5SkeletonAnimator.EVENT.ENABLE_BUTTON_THUNDER);
		Skeleton(gm.buttonSkill2.gameObject, N5SkeletonAnimator.EVENT.ENABLE_BUTTON_SPEAR_TRAP);
		Skeleton(gm.buttonSkill3.gameObject, N5SkeletonAnimator.EVENT.ENABLE_BUTTON_HEAL);

		gm.imageBossAlert.transform.SetParent(gm.bossAlertRoot.transform, false);
		Label(gm.imageBossAlert, "BOSS");
		Label(gm.imageMsgGood, "GOOD").gameObject.SetActive(false);
		Label(gm.imageMsgNice, "NICE").gameObject.SetActive(false);
		gm.knightArriveTip.AddComponent<TweenPosition>();
		Under(gm.knightArriveTip.transform, true, gm.knightArriveIcon, gm.knightArrivePower);
		StandIn.FillReferences(gm.tipRecall.AddComponent<N5UITipRecall>().gameObject);
	}

	// a spine animation over the object, played on its event
	static void Skeleton(GameObject on, N5SkeletonAnimator.EVENT e)
	{
		N5SkeletonAnimator fx = Make("FxGui", on.transform).AddComponent<N5SkeletonAnimator>();
		fx.eventSelected = e;
		fx.arrayAnimation = new[] { Make("Skeleton", fx.transform).AddComponent<SkeletonAnimation>() };
		fx.arrayAnimation[0].gameObject.SetActive(false);
	}

	static Image Label(Image image, string text)
	{
		Make("Text", image.transform).AddComponent<Text>().text = text;
		return image;
	}
}
