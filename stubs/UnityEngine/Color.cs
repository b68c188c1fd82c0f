// Stand-in for UnityEngine's Color, Rect and LayerMask: plain values; layer names from a fixed table.
using System;

namespace UnityEngine
{
	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color red { get { return new Color(1f, 0f, 0f); } }
		public static Color white { get { return new Color(1f, 1f, 1f); } }
		public static Color gray { get { return new Color(0.5f, 0.5f, 0.5f); } }
	}

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"unit", "enemy", "wall", "wall_far", "level", "effect", "cam_action", "ground_touch" };

		/// <summary>
		/// Names come from this fixed 16-entry table in this stub; Unity reads them from the
		/// project's layer settings.
		/// </summary>
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
	}
}
