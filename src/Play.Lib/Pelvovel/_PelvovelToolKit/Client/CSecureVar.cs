using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PelvovelGuard
{
	// Keeps a value XOR-masked with a random key in memory, so it can't be found and edited there; Get() hands it back unchanged.
	public class CSecureVar<T> where T : unmanaged
	{
		byte[] masked = new byte[Unsafe.SizeOf<T>()];
		byte[] key = new byte[Unsafe.SizeOf<T>()];

		public CSecureVar()
		{
			Set(default(T));
		}

		public CSecureVar(T value)
		{
			Set(value);
		}

		public T Get()
		{
			byte[] bytes = new byte[masked.Length];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = (byte)(masked[i] ^ key[i]);
			return MemoryMarshal.Read<T>(bytes);
		}

		public void Set(T inValue)
		{
			Random.Shared.NextBytes(key);
			MemoryMarshal.Write(masked, in inValue);
			for (int i = 0; i < masked.Length; i++)
				masked[i] ^= key[i];
		}
	}
}
