// Stand-in for Unity's services and platform bridges: ads, analytics, Social sign-in, WWW/UnityWebRequest
// (no network here: they answer at once with an error; WWW serves the host's server folder) and the Android Java bridge
// (prints what it is asked).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	// One ad is always ready and plays to its end at once.
	public static class Advertisement
	{
		public static bool IsReady(string placementId)
		{
			// This is always true, unlike Unity, where a placement is ready only once its ad has
			// loaded.
			return true;
		}

		public static void Show(string placementId, ShowOptions options)
		{
			// The callback runs at once, inside Show, with Finished. In Unity it comes only after
			// the ad closes.
			if (options != null && options.resultCallback != null)
				options.resultCallback(ShowResult.Finished);
		}

		// a banner at the bottom of the screen: nothing is drawn, it says when it comes and goes
		public static class Banner
		{
			public static void Show(string placementId) { Debug.Log("[Ads] banner shown"); }
			public static void Hide(bool destroyBanner = false) { Debug.Log("[Ads] banner hidden"); }
		}
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}
}

namespace UnityEngine
{
	// A local player signs in; reported scores and achievements are kept in Reports.
	public static class Social
	{
		public static List<string> Reports = new List<string>();
		public static ILocalUser localUser = new LocalUser();

		class LocalUser : ILocalUser
		{
			public string userName { get { return "Player"; } }
			public string id { get { return "local"; } }
			public bool authenticated { get; private set; }

			public void Authenticate(Action<bool> callback)
			{
				authenticated = true;
				if (callback != null)
					callback(true);
			}
		}

		static void Report(string what, Action<bool> callback)
		{
			if (localUser.authenticated)
			{
				Reports.Add(what);
				Debug.Log("[Social] reported " + what);
			}
			if (callback != null)
				callback(localUser.authenticated);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Report("score " + board + " " + score, callback);
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Report("achievement " + achievementID + " " + progress, callback);
		}

		public static void ShowLeaderboardUI()
		{
			Debug.Log("[Social] leaderboard shown");
		}

		public static void ShowAchievementsUI()
		{
			Debug.Log("[Social] achievements shown");
		}
	}

	// Done at once: a file of the server folder (StandIn.ServerFolder/<host>/<path>) if there is one,
	// else an error and no data (no network here).
	public class WWW : IEnumerator
	{
		public string error;
		public string text;
		public Texture2D texture;

		public WWW(string url)
		{
			Uri uri;
			string file = StandIn.ServerFolder != null && Uri.TryCreate(url, UriKind.Absolute, out uri) ? System.IO.Path.Combine(StandIn.ServerFolder, uri.Host + uri.AbsolutePath) : null;
			if (file == null || !System.IO.File.Exists(file))
			{
				error = "Cannot connect to " + url + ": no network";
				return;
			}
			text = System.IO.File.ReadAllText(file);
			// This gives an empty texture named by the URL, whatever the file holds. Unity's WWW
			// decodes the downloaded bytes.
			texture = new Texture2D(0, 0, TextureFormat.RGB24, false) { name = url };
		}

		public bool isDone { get { return true; } }
		public void Dispose() { }

		public object Current { get { return null; } }
		public bool MoveNext() { return false; }
		public void Reset() { }
	}

	public class AndroidJavaObject : IDisposable
	{
		string name;

		public AndroidJavaObject(string className, params object[] args)
		{
			name = className;
		}

		// Java objects answer with a proxy, strings with "", the rest with their default.
		T Answer<T>(string member, object[] args)
		{
			Debug.Log("[Android] " + name + "." + member + (args == null ? "" : "(" + string.Join(", ", args) + ")"));
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(name + "." + member);
			if (typeof(T) == typeof(string))
				return (T)(object)"";
			return default(T);
		}

		public void Call(string methodName, params object[] args)
		{
			Answer<object>(methodName, args);
		}

		public T Call<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName, args);
		}

		public void CallStatic(string methodName, params object[] args)
		{
			Answer<object>(methodName, args);
		}

		public T CallStatic<T>(string methodName, params object[] args)
		{
			return Answer<T>(methodName, args);
		}

		public T Get<T>(string fieldName)
		{
			return Answer<T>(fieldName, null);
		}

		public T GetStatic<T>(string fieldName)
		{
			return Answer<T>(fieldName, null);
		}

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}

namespace UnityEngine.Experimental.Networking
{
	public class UnityWebRequest
	{
		public string error;
		string url;

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			UnityWebRequest r = new UnityWebRequest();
			r.url = uri;
			return r;
		}

		public AsyncOperation Send()
		{
			error = "Cannot connect to " + url + ": no network";
			return new AsyncOperation { done = true, progress = 1f };
		}

		public void Dispose() { }
	}
}
