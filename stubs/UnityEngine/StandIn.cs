// Stand-in's own host API (Unity has no such class): runs frames, builds scenes, feeds input, keeps the object lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class StandIn
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> routines = new List<Coroutine>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static readonly List<AsyncOperation> loads = new List<AsyncOperation>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static bool building;
		static float fixedTime;
		static string prefsFile = "PlayerPrefs.txt";

		// set by the physics stand-in; run after each FixedUpdate round
		internal static Action<float> PhysicsStep;

		public static string ResourcesFolder { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources");
		public static string PrefsFile
		{
			get { return prefsFile; }
			set
			{
				prefsFile = value;
				PlayerPrefs.Reload();
			}
		}
		// Application.persistentDataPath (the cloud-save folder lives in it)
		public static string DataFolder { get; set; } = "PersistentData";
		// stands in for the studio's web server: WWW answers with its files (null: no server)
		public static string ServerFolder { get; set; }
		public static int Frame { get; private set; }
		public static bool Quitting { get; internal set; }

		public static void Reset()
		{
			foreach (GameObject g in objects.ToArray())
				if (g.transform.m_Parent is null)
					Kill(g);
			objects.Clear();
			behaviours.Clear();
			routines.Clear();
			doomed.Clear();
			loads.Clear();
			scenes.Clear();
			Input.next = null;
			Input.pressed.Clear();
			Input.NextFrame();
			Input.NextFrame();
			Time.m_Time = Time.m_Real = fixedTime = 0f;
			Time.timeScale = 1f;
			Frame = 0;
			Quitting = false;
			ServerFolder = null;
			// The seed is fixed at 1 here, so each run after Reset draws the same numbers, unlike
			// the seed Unity picks at start-up.
			Random.InitState(1);
			PlayerPrefs.Reload();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// a prefab: no messages, not found, survives loads; only its copies live
		public static void MakePrefab(GameObject go)
		{
			go.m_Asset = true;
			foreach (Transform child in go.transform.m_Children)
				MakePrefab(child.gameObject);
			Sync(go);
		}

		public static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.m_Dead && !g.m_Asset).ToArray(); }

		public static void Touch(Vector2 pos, TouchPhase phase) { Input.next = new[] { new UnityEngine.Touch { position = pos, phase = phase } }; }

		public static void Key(KeyCode key) { Input.pressed.Add(key); }

		// destroys the scene's objects, runs its builder, fills its empty references, then Awake/OnEnable
		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.ToArray())
				if (!g.m_Dead && g.transform.m_Parent is null && !g.m_Asset && !g.m_Keep)
					Kill(g);
			if (!scenes.TryGetValue(name, out Action build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			int first = Object.Serial;
			building = true;
			try
			{
				build();
				foreach (Component c in Built(first))
					Fill(c);
			}
			finally
			{
				building = false;
			}
			foreach (Component c in Built(first))
				c.Sync();
		}

		static List<Component> Built(int first)
		{
			var list = objects.SelectMany(g => g.comps).Where(c => c.m_Id > first && !c.m_GameObject.m_Asset).ToList();
			list.Sort((a, b) => a.m_Id - b.m_Id);
			return list;
		}

		public static void FillReferences(GameObject root)
		{
			foreach (Component c in root.comps.ToArray())
				Fill(c);
			foreach (Transform child in root.transform.m_Children.ToArray())
				FillReferences(child.gameObject);
		}

		// null public fields of engine object types get a blank named after the field (game behaviours are the scene's to set)
		static void Fill(Component c)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
				{
					Type ft = f.FieldType;
					if (f.IsInitOnly || ft.IsAbstract || !typeof(Object).IsAssignableFrom(ft) || ft.Assembly != typeof(Object).Assembly || !(f.GetValue(c) is null))
						continue;
					Object v;
					if (ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft))
					{
						var g = new GameObject(f.Name) { m_Asset = c.m_GameObject.m_Asset };
						g.transform.SetParent(c.transform, false);
						v = ft == typeof(GameObject) ? g : g.AddComponent(ft);
					}
					else
						v = Blank(ft, f.Name);
					f.SetValue(c, v);
				}
		}

		internal static Object Blank(Type type, string name)
		{
			Object o;
			try
			{
				o = (Object)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				o = (Object)RuntimeHelpers.GetUninitializedObject(type);
			}
			o.name = name;
			return o;
		}

		public static void Wait(float seconds) { Step((int)Math.Ceiling(seconds / Time.frame - 1e-3)); }

		public static void Step(int frames = 1)
		{
			for (int i = 0; i < frames; i++)
				Frame1();
		}

		static void Frame1()
		{
			// Both clocks move by the fixed Time.frame each step, so every frame lasts the same,
			// where Unity's frame times follow the real clock.
			Time.m_Real += Time.frame;
			Time.m_Time += Time.deltaTime;
			Input.NextFrame();
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.m_Live && !mb.m_Started)
				{
					mb.m_Started = true;
					if (mb.Message("Start") is IEnumerator e)
						Run(mb, e, null);
				}
			fixedTime += Time.deltaTime;
			while (fixedTime >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
			{
				fixedTime -= Time.fixedDeltaTime;
				Time.inFixed = true;
				Call("FixedUpdate");
				PhysicsStep?.Invoke(Time.fixedDeltaTime);
				Time.inFixed = false;
				Resume(1);
			}
			Call("Update");
			Resume(0);
			Call("LateUpdate");
			foreach (AsyncOperation op in loads.ToArray())
			{
				// Progress climbs 0.45 a frame here, so 0 becomes 0.45 and then 0.9 after two
				// frames, and the scene switches in the first frame it is allowed.
				op.progress = Math.Min(0.9f, op.progress + 0.45f);
				if (op.progress >= 0.9f && op.allowSceneActivation)
				{
					loads.Remove(op);
					LoadScene(op.scene);
					op.progress = 1f;
					op.done = true;
				}
			}
			Resume(2);
			while (doomed.Count > 0)
			{
				Object[] list = doomed.ToArray();
				doomed.Clear();
				foreach (Object o in list)
					Kill(o);
			}
			Frame++;
		}

		static void Call(string message)
		{
			foreach (MonoBehaviour mb in behaviours.ToArray())
				if (mb.m_Live && mb.m_Started)
					mb.Message(message);
		}

		static void Resume(int phase)
		{
			foreach (Coroutine c in routines.ToArray())
				if (!c.done && c.Ready(phase))
					c.Step();
			routines.RemoveAll(c => c.done);
		}

		internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine, string method)
		{
			var c = new Coroutine { owner = owner, routine = routine, method = method, done = true };
			if (routine == null)
				return c;
			if (!owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return c;
			}
			c.done = false;
			routines.Add(c);
			c.Step();
			return c;
		}

		// stops the owner's coroutines of that method, or all of them
		internal static void Stop(MonoBehaviour owner, string method)
		{
			foreach (Coroutine c in routines)
				if (c.owner == owner && (method == null || c.method == method))
					c.done = true;
		}

		// Awake/OnEnable/OnDisable on a hierarchy after its activity changed
		internal static void Sync(GameObject g)
		{
			if (building)
				return;
			foreach (Component c in g.comps.ToArray())
				c.Sync();
			foreach (Transform child in g.transform.m_Children.ToArray())
				Sync(child.gameObject);
		}

		internal static void Kill(Object o)
		{
			if (o.m_Dead)
				return;
			if (o is GameObject g)
			{
				foreach (Component c in g.comps.ToArray())
					Kill(c);
				foreach (Transform child in g.transform.m_Children.ToArray())
					Kill(child.gameObject);
				Transform p = g.transform.m_Parent;
				if (!(p is null))
					p.m_Children.Remove(g.transform);
				objects.Remove(g);
				g.transform.m_Dead = true;
			}
			else if (o is Transform)
				return;
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Stop(mb, null);
					if (mb.m_Live)
					{
						mb.m_Live = false;
						mb.Message("OnDisable");
					}
					if (mb.m_Awoken)
						mb.Message("OnDestroy");
					behaviours.Remove(mb);
				}
				c.m_GameObject.comps.Remove(c);
			}
			o.m_Dead = true;
		}
	}
}
