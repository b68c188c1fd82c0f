// Host: does Unity's part for the game and no more. Builds each scene's objects in code (Scenes.cs), loads the
// first scene, steps frames and reads a script of input from a file or stdin:
//   wait S | click NAME [ARG] | tap X Y | drag X1 Y1 X2 Y2 | key NAME | show
// Options: --scene NAME (first scene), --server DIR (a folder standing in for the studio's web server).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	static int Main(string[] args)
	{
		string scene = "Starter";
		TextReader script = Console.In;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--scene")
				scene = args[++i];
			else if (args[i] == "--server")
				StandIn.ServerFolder = args[++i];
			else
				script = File.OpenText(args[i]);
		}
		Scenes.Register();
		StandIn.LoadScene(scene);
		StandIn.Step();
		string line;
		while ((line = script.ReadLine()) != null && !StandIn.Quitting)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0 || w[0].StartsWith("#"))
				continue;
			Console.WriteLine("> " + line.Trim());
			switch (w[0])
			{
				case "wait": StandIn.Wait(F(w[1])); break;
				case "click": Click(w[1], w.Length > 2 ? string.Join(" ", w.Skip(2)) : null); break;
				case "tap": Tap(new Vector2(F(w[1]), F(w[2]))); break;
				case "drag": Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4]))); break;
				case "key": StandIn.Key(Enum.Parse<KeyCode>(w[1])); StandIn.Step(2); break;
				case "show": Show(); break;
				default: Console.WriteLine("unknown command: " + w[0]); break;
			}
		}
		return 0;
	}

	static float F(string s) { return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture); }

	// as a button wired to a public method in the scene would; of several, the innermost (a popup over its screen)
	public static void Click(string name, string arg)
	{
		MonoBehaviour mb = null;
		MethodInfo m = null;
		foreach (MonoBehaviour b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			if (!b.enabled || !b.gameObject.activeInHierarchy || (mb && Depth(b.transform) <= Depth(mb.transform)))
				continue;
			MethodInfo bm = b.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
				.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == (arg == null ? 0 : 1));
			if (bm != null)
			{
				mb = b;
				m = bm;
			}
		}
		if (m != null)
		{
			object[] a = arg == null ? null : new[] { Arg(arg, m.GetParameters()[0].ParameterType) };
			try
			{
				m.Invoke(mb, a);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
			}
			StandIn.Step();
			return;
		}
		// else the first active Button or Toggle whose path ends with NAME, pressed (a button wired in code)
		foreach (GameObject g in StandIn.AllObjects().Where(g => g.activeInHierarchy && ("/" + Path(g.transform)).EndsWith("/" + name)))
		{
			if (g.GetComponent<Selectable>() is Selectable s && !s.interactable)
				Console.WriteLine(name + " is not interactable");
			else if (g.GetComponent<Button>() is Button button && button)
				button.onClick.Invoke();
			else if (g.GetComponent<Toggle>() is Toggle toggle && toggle)
				toggle.isOn = !toggle.isOn;
			else
				continue;
			StandIn.Step();
			return;
		}
		Console.WriteLine("no active button calls " + name);
	}

	static int Depth(Transform t) { return t.parent ? Depth(t.parent) + 1 : 0; }

	static object Arg(string s, Type t)
	{
		if (t.IsEnum)
			return Enum.Parse(t, s);
		return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static void Tap(Vector2 p)
	{
		StandIn.Touch(p, TouchPhase.Began);
		StandIn.Step();
		StandIn.Touch(p, TouchPhase.Ended);
		StandIn.Step();
	}

	public static void Drag(Vector2 from, Vector2 to)
	{
		StandIn.Touch(from, TouchPhase.Began);
		StandIn.Step();
		for (int i = 1; i <= 30; i++)
		{
			StandIn.Touch(new Vector2(from.x + (to.x - from.x) * i / 30f, from.y + (to.y - from.y) * i / 30f), TouchPhase.Moved);
			StandIn.Step();
		}
		StandIn.Touch(to, TouchPhase.Ended);
		StandIn.Step();
	}

	// each active Text as `path: text` and each Toggle that is on as `path: on`, the time scale unless 1, then each state machine's state
	public static void Show()
	{
		foreach (GameObject g in StandIn.AllObjects().Where(g => g.activeInHierarchy))
		{
			Text t = g.GetComponent<Text>();
			if (t && t.enabled && !string.IsNullOrEmpty(t.text))
				Console.WriteLine(Path(g.transform) + ": " + t.text);
			Toggle o = g.GetComponent<Toggle>();
			if (o && o.isOn)
				Console.WriteLine(Path(g.transform) + ": on");
		}
		if (Time.timeScale != 1f)
			Console.WriteLine("Time.timeScale: " + Time.timeScale);
		foreach (LsStateMachine sm in UnityEngine.Object.FindObjectsOfType<LsStateMachine>())
		{
			FieldInfo f = sm.GetType().GetField("m_State");
			Console.WriteLine("[" + sm.GetType().Name + " " + sm.name + "] " + f.GetValue(sm));
		}
	}

	static string Path(Transform t) { return t.parent ? Path(t.parent) + "/" + t.name : t.name; }
}
