// Stand-in for UnityEngine's Application, Screen, SystemInfo and Debug: an offline Android phone, 720x1280, console log.
using System;
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable
	}

	public enum SystemLanguage
	{
		Arabic = 1,
		Chinese = 6,
		English = 10,
		French = 14,
		German = 15,
		Italian = 21,
		Japanese = 22,
		Korean = 23,
		Portuguese = 28,
		Spanish = 34,
		Turkish = 37
	}

	public static class Application
	{
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath { get { return Directory.CreateDirectory(StandIn.DataFolder).FullName; } }
		/// <summary>
		/// This stub always gives NotReachable, while Unity reports the device's actual network
		/// state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static void OpenURL(string url) { Console.WriteLine("OpenURL " + url); }

		/// <summary>
		/// Unity closes the application, while this stub only logs the call and sets
		/// StandIn.Quitting.
		/// </summary>
		public static void Quit()
		{
			Console.WriteLine("Application.Quit");
			StandIn.Quitting = true;
		}
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public static class SystemInfo
	{
		public static int processorCount { get { return Environment.ProcessorCount; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine(message); }
	}
}
