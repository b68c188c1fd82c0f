// Stand-in for UnityEngine's Time and Input: simulated 60 fps clock; touches and keys fed by the host.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		internal const float frame = 1f / 60f;
		internal static float m_Time, m_Real;
		internal static bool inFixed;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Each frame lasts exactly 1/60 s times timeScale here, while Unity measures the real
		/// frame time.
		/// </summary>
		public static float deltaTime { get { return inFixed ? fixedDeltaTime : frame * timeScale; } }
		public static float unscaledDeltaTime { get { return frame; } }
		public static float time { get { return m_Time; } }
		public static float realtimeSinceStartup { get { return m_Real; } }
	}

	public enum TouchPhase
	{
		/// <summary>
		/// Unity also has Stationary and Canceled phases, which never occur here.
		/// </summary>
		Began,
		Moved,
		Ended
	}

	public enum KeyCode
	{
		Escape = 27,
		Space = 32
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static Touch[] m_Touches = new Touch[0], next;
		internal static List<KeyCode> held = new List<KeyCode>(), up = new List<KeyCode>(), pressed = new List<KeyCode>();

		public static Touch[] touches { get { return (Touch[])m_Touches.Clone(); } }
		public static int touchCount { get { return m_Touches.Length; } }
		public static bool anyKey { get { return held.Count > 0 || m_Touches.Length > 0; } }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

		// what the host fed becomes this frame's input
		internal static void NextFrame()
		{
			m_Touches = next ?? new Touch[0];
			next = null;
			up = held;
			held = pressed;
			pressed = new List<KeyCode>();
		}
	}
}
