// Host: the game's scenes, built in code in place of Unity's scene and prefab files.
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		StandIn.RegisterScene("Starter", Starter);
		StandIn.RegisterScene("S0_Lobby", Lobby.Build);
		StandIn.RegisterScene("S2_Play", Play);
	}

	// a new object, under parent if given
	public static GameObject Make(string name, Transform parent = null)
	{
		GameObject g = new GameObject(name);
		if (parent)
			g.transform.SetParent(parent, false);
		return g;
	}

	// the parts under a parent, on or off
	public static void Under(Transform parent, bool active, params Component[] parts)
	{
		foreach (Component c in parts)
		{
			c.transform.SetParent(parent, false);
			c.gameObject.SetActive(active);
		}
	}

	// blank music and sounds, one for each id
	static AudioClip[] Clips(System.Type ids)
	{
		return System.Array.ConvertAll(System.Enum.GetNames(ids), n => Resources.Load<AudioClip>("Sound/" + n));
	}

	// the singletons every scene uses; N5SceneStarter instantiates it once
	public static GameObject Global()
	{
		GameObject g = Make("Global");
		g.AddComponent<N5Config>();
		g.GetComponent<N5Config>().arrayFont = new[] { Resources.Load<Font>("Font/Default"), Resources.Load<Font>("Font/Korean") };
		g.AddComponent<N5Inven>();
		g.AddComponent<N5Data>();
		g.AddComponent<N5Application>();
		N5SoundManager sound = g.AddComponent<N5SoundManager>();
		sound.arrayBGM = Clips(typeof(SOUND_BGM));
		sound.arrayFx = Clips(typeof(SOUND_FX));
		g.AddComponent<LsObjectPool>().prefabs = Prefabs.All();
		g.AddComponent<LsAdHelper>();
		g.AddComponent<LsGPGS>();
		g.AddComponent<N5SceneManager>().imageFade = Make("Fade", g.transform).AddComponent<Image>();
		StandIn.FillReferences(g);
		StandIn.MakePrefab(g);
		return g;
	}

	// the play dialog that the lobby's and the title's start buttons open
	public static GameObject PlayDialog()
	{
		GameObject play = Make("CanvasPlay");
		play.AddComponent<N5UIDialogPlay>();
		StandIn.FillReferences(play);
		StandIn.MakePrefab(play);
		return play;
	}

	// first scene: the starter and the loading screen
	static void Starter()
	{
		N5SceneStarter starter = Make("Starter").AddComponent<N5SceneStarter>();
		starter.prefabGlobal = Global();
		N5Loading loading = Make("Loading").AddComponent<N5Loading>();
		loading.canvasUpdate = Make("canvasUpdate", loading.transform);
		loading.canvasDeactive = Make("canvasDeactive", loading.transform);
		loading.canvasUpdate.SetActive(false);
		loading.canvasDeactive.SetActive(false);
	}

	// the play scene: game master and its screens, camera, enemy force with the spells, light, princess
	static void Play()
	{
		// looks at the middle of the field, from the castle's side
		GameObject camera = Make("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().fieldOfView = 12;
		camera.AddComponent<OrbitCamera>().target = Make("CameraTarget").transform;
		camera.GetComponent<OrbitCamera>().target.position = new Vector3(0, 0, 9);
		camera.AddComponent<N5DeadCameraAction>();
		Field();

		GameObject force = Make("EnemyForce");
		N5EnemyForce enemyForce = force.AddComponent<N5EnemyForce>();
		enemyForce.leftTop = Make("leftTop", force.transform).transform;
		enemyForce.leftTop.position = new Vector3(-12, 0, 36);
		N5SpellManager spellManager = force.AddComponent<N5SpellManager>();
		force.AddComponent<N5SpellThunder>().typeSpell = N5Spell.Type.METHO;
		force.AddComponent<N5SpellSpearTrap>().typeSpell = N5Spell.Type.SPEAR_TRAP;
		force.AddComponent<N5SpellHeal>().typeSpell = N5Spell.Type.HEAL;
		force.AddComponent<N5SpellFireball>().typeSpell = N5Spell.Type.FIREBALL;

		Make("Light").AddComponent<N5LightControl>().arrayTiles = new MeshRenderer[0];
		// the princess's model: its material shows the ending texture
		Make("Body", Make("Princess").AddComponent<N5UIAnimationPrincess>().transform).AddComponent<SkinnedMeshRenderer>();

		GameObject master = Make("GameMaster");
		master.AddComponent<AudioSource>();
		N5GameMaster gm = master.AddComponent<N5GameMaster>();
		gm.enemyForce = enemyForce;
		gm.spellManager = spellManager;
		gm.transformSpawnPlayer = Make("SpawnPlayer", master.transform).transform;
		gm.transformSpawnPlayer.position = new Vector3(0, 0, -10);
		gm.pauseRoot = Make("pauseRoot", master.transform);
		gm.pauseRoot.AddComponent<N5UIPopupPause>();
		gm.prefabCanvasPlay = PlayDialog();
		Arrays(gm, 5);
		StandIn.FillReferences(master);
		foreach (System.Reflection.FieldInfo f in typeof(N5GameMaster).GetFields())
			if (f.FieldType == typeof(GameObject) && f.GetValue(gm) is GameObject g && g.transform.parent == master.transform)
				g.SetActive(false);
		foreach (string path in paths)
		{
			string[] p = path.Split(':');
			Transform t = ((GameObject)typeof(N5GameMaster).GetField(p[0]).GetValue(gm)).transform;
			foreach (string name in p[1].Split('/'))
				t = t.Find(name) ?? Make(name, t).transform;
			if (p.Length > 2)
				t.gameObject.AddComponent<TweenScale>();
			else
				t.gameObject.AddComponent<Text>();
		}
		gm.imageTileChange.gameObject.SetActive(false);
		gm.imageGameStart.gameObject.AddComponent<LsUIFadein>();
		gm.tipObject.AddComponent<RectTransform>();
		gm.imageGameStart.gameObject.SetActive(false);
		gm.topRoot.SetActive(true);
		gm.bottomRoot.SetActive(true);
		gm.canvasRoot.SetActive(true);
		SceneUi.Place(gm);
		ChallengeUi.Place(gm);
		SceneFx.Place(gm);
		Knights.Place(gm);
		SceneSpells.Place(gm);
	}

	// the field: 6 x 10 tiles of 4 x 4 from leftTop (-12, 36) down to the castle at z -4; the player stands at z -10
	static void Field()
	{
		Wall("WallLeft", "wall", new Vector3(-14, 0, 10), new Vector3(4, 10, 64)).AddComponent<N5CollideWall>();
		Wall("WallRight", "wall", new Vector3(14, 0, 10), new Vector3(4, 10, 64)).AddComponent<N5CollideWall>();
		Wall("WallTop", "wall_far", new Vector3(0, 0, 38), new Vector3(32, 10, 4)).AddComponent<N5CollideWall>();
		// layer 13: a knight that touches it is back (N5UnitMyBase.OnCollisionStay)
		Wall("RetreatLine", null, new Vector3(0, 0, -20), new Vector3(32, 10, 4)).layer = 13;
		// under the knights (y 0..2): the player's touches are cast onto it
		Wall("Ground", "ground_touch", new Vector3(0, -2, 10), new Vector3(400, 2, 400));
	}

	static GameObject Wall(string name, string layer, Vector3 position, Vector3 size)
	{
		GameObject g = Make(name);
		g.transform.position = position;
		g.AddComponent<BoxCollider>().size = size;
		if (layer != null)
			g.layer = LayerMask.NameToLayer(layer);
		return g;
	}

	// children of the screens that the game looks up by path
	static readonly string[] paths = {
		"backupMessageRoot:root/02.title", "backupMessageRoot:root/04.message", "canvasRestart:root/04.message",
		"canvasSetting:root/00.image_bg/06.button_language", "canvasSetting:root/00.image_bg/07.button_logout",
		"canvasSetting:root/00.image_bg/backup", "canvasSetting:root/Panel_Caution", "clearRoot:root/01.button/share",
		"clearRoot:root/Fail", "knightObject:root/00.image_bg/00.image_bg_Line/Bt_Share:TweenScale",
		"knightObject:root/Panel_Special/Panel_Box/Image_Panel_Bg/Image_Panel_Title/Text_Title",
		"levelupRoot:root/00.image_bg/00.image_HP/Text_Hp_Fix", "levelupRoot:root/00.image_bg/00.image_Princess_Bg/Text_Lv_fix",
		"levelupRoot:root/00.image_bg/01.image_title/01.Title", "resultRoot:root/01.button/LeaderBoard",
		"resultRoot:root/01.button/share", "resultRoot:root/GAMEOVER", "resultRoot:root/stage_title",
		"rootSettingASMessage:00.image_bg/Text_Message", "rootSettingASMessage:00.image_bg/Title_Bg/Text_Title",
		"rootSettingASMessage:CANCEL/Text", "rootSettingASMessage:OK/Text", "startRoot:button_applink",
		"startRoot:button_challenge", "startRoot:button_share" };

	// arrays set in the Inspector: n blank objects each
	static void Arrays(Component c, int n)
	{
		foreach (System.Reflection.FieldInfo f in c.GetType().GetFields())
		{
			System.Type t = f.FieldType.GetElementType();
			if (!f.FieldType.IsArray || !typeof(Object).IsAssignableFrom(t) || f.GetValue(c) != null)
				continue;
			System.Array a = System.Array.CreateInstance(t, n);
			for (int i = 0; i < n; i++)
			{
				if (t == typeof(GameObject))
					a.SetValue(Make(f.Name + i, c.transform), i);
				else if (typeof(Component).IsAssignableFrom(t))
					a.SetValue(Make(f.Name + i, c.transform).AddComponent(t), i);
				else
					a.SetValue(Resources.Load(f.Name + i, t), i);
			}
			f.SetValue(c, a);
		}
	}
}
