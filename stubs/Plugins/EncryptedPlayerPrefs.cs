// Stand-in for the EncryptedPlayerPrefs plug-in: values kept XOR-masked and Base64 in PlayerPrefs under an MD5-hashed key,
// with a check; a changed value reads as missing (the default).
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	static readonly byte[] mask = Encoding.UTF8.GetBytes("N5-Pelvovel-EPP");

	static string Key(string key)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(key)));
	}

	static byte[] Xor(byte[] b)
	{
		for (int i = 0; i < b.Length; i++)
			b[i] ^= mask[i % mask.Length];
		return b;
	}

	static string Check(string masked)
	{
		return Key(masked + Encoding.UTF8.GetString(mask)).Substring(0, 8);
	}

	// "masked:check"
	public static void SetString(string key, string value)
	{
		string masked = Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(value ?? "")));
		PlayerPrefs.SetString(Key(key), masked + ":" + Check(masked));
	}

	public static string GetString(string key, string defaultValue)
	{
		string[] f = PlayerPrefs.GetString(Key(key), "").Split(':');
		if (f.Length != 2 || f[1] != Check(f[0]))
			return defaultValue;
		return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(f[0])));
	}

	public static void SetInt(string key, int value)
	{
		SetString(key, value.ToString());
	}

	public static int GetInt(string key, int defaultValue)
	{
		int v;
		return int.TryParse(GetString(key, null), out v) ? v : defaultValue;
	}

	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(Key(key));
	}
}
