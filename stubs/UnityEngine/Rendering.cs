// Stand-in for UnityEngine's renderers, materials, textures, sprites, fonts and lights: they keep what is set; nothing is drawn.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public bool receiveShadows = true;
		public Rendering.ShadowCastingMode shadowCastingMode = Rendering.ShadowCastingMode.On;
		Material mat;

		// This renderer's own material: a copy made by Instantiate gets its own on first use, as in Unity.
		public Material material
		{
			get
			{
				if (mat == null)
					mat = new Material();
				else if (!ReferenceEquals(mat.owner, this))
					mat = Instantiate(mat);
				mat.owner = this;
				return mat;
			}
			set
			{
				mat = value;
				if (value != null)
					value.owner = this;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[2];

		public void SetPosition(int index, Vector3 position)
		{
			// An index past the end grows the array here; Unity expects positionCount to be set
			// first and reports an out-of-bounds index instead.
			if (index >= positions.Length)
				Array.Resize(ref positions, index + 1);
			positions[index] = position;
		}
	}

	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		internal Renderer owner;

		// Only the main texture is kept.
		public void SetTexture(string name, Texture value)
		{
			if (name == "_MainTex")
				mainTexture = value;
		}
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public enum TextureFormat { RGB24 = 3 }

	public class Texture2D : Texture
	{
		/// <summary>
		/// Format and mipChain are ignored: only the size is kept, and EncodeToPNG always writes
		/// 8-bit RGB.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain)
		{
			this.width = width;
			this.height = height;
		}

		// No frame buffer here: the pixels stay blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		public void Apply()
		{
		}

		// A valid PNG of the texture's size, all pixels black (RGB, 8 bits).
		public byte[] EncodeToPNG()
		{
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 3];
				for (int y = 0; y < height; y++)
					z.Write(row, 0, row.Length);
			}
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BE(ihdr, 0, (uint)width);
			BE(ihdr, 4, (uint)height);
			ihdr[8] = 8;
			ihdr[9] = 2;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] b = new byte[12 + data.Length];
			BE(b, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++)
				b[4 + i] = (byte)type[i];
			data.CopyTo(b, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= b[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BE(b, 8 + data.Length, ~crc);
			s.Write(b, 0, b.Length);
		}

		static void BE(byte[] b, int at, uint v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}
	}

	public class Sprite : Object
	{
	}

	public class Font : Object
	{
	}

	public enum LightShadows { None, Hard }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}
}
