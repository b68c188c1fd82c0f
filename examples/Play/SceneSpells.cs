// Host: what the spells carry in place of Unity's scene file: the meteors, the spear trap's spears, the guides' message.
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

public static class SceneSpells
{
	public static void Place(N5GameMaster gm)
	{
		N5SpellThunder thunder = gm.enemyForce.GetComponent<N5SpellThunder>();
		thunder.fireMeteor = Meteor("FireMeteor");
		thunder.fireMeteorSub = Meteor("FireMeteorSub");

		// spears that rise out of the ground along the lane
		GameObject trap = Make("SpearTrap", gm.enemyForce.transform);
		for (int i = 0; i < 3; i++)
		{
			TweenPosition tween = Make("Spear" + i, trap.transform).AddComponent<TweenPosition>();
			tween.from = new Vector3(0, -4, i * -12);
			tween.to = new Vector3(0, 0, i * -12);
			tween.duration = 0.3f;
		}
		trap.SetActive(false);
		gm.enemyForce.GetComponent<N5SpellSpearTrap>().objectTrap = trap;

		foreach (GameObject guide in new[] { gm.rootGuideSkillMetho, gm.rootGuideSkillSpear })
		{
			GameObject label = Make("Text_Guide", guide.transform);
			label.AddComponent<Text>();
			label.AddComponent<N5UITextFromTable>().tableId = 10032;
		}
	}

	// a meteor's effect, gone after its time
	static GameObject Meteor(string name)
	{
		GameObject g = new GameObject(name);
		g.AddComponent<N5EffectAutoDestruct>().duration = 3;
		StandIn.MakePrefab(g);
		return g;
	}
}
