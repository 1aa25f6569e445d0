// Stand-in for the Unity engine's platform services (PlayerPrefs, Application, Screen, SystemInfo, the Android bridge): only what the game's scripts and the host call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	// Kept in memory; loaded from <persistentDataPath>/PlayerPrefs.txt on first use, written there by Save.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		/// <summary>
		/// Prefs live in a tab-separated text file under persistentDataPath, where Unity keeps them
		/// in the platform's own store (registry, plist or shared preferences).
		/// </summary>
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		internal static void Clear() { prefs = null; }
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (File.Exists(FilePath))
					foreach (string line in File.ReadAllLines(FilePath))
					{
						string[] p = line.Split('\t');
						if (p.Length < 3) continue;
						string k = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
						if (p[0] == "i") prefs[k] = int.Parse(v, CultureInfo.InvariantCulture);
						else if (p[0] == "f") prefs[k] = float.Parse(v, CultureInfo.InvariantCulture);
						else prefs[k] = v;
					}
				return prefs;
			}
		}
		static T Get<T>(string key, T def) { object v; return Prefs.TryGetValue(key, out v) && v is T ? (T)v : def; }

		public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue = 0f) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void DeleteKey(string key) { Prefs.Remove(key); }
		public static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, object> p in Prefs)
			{
				string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
				string v = p.Value is float ? ((float)p.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(p.Value, CultureInfo.InvariantCulture);
				lines.Add(type + "\t" + Uri.EscapeDataString(p.Key) + "\t" + Uri.EscapeDataString(v));
			}
			File.WriteAllLines(FilePath, lines.ToArray());
		}
	}

	public static class Application
	{
		static string dataPath;
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) dataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
				Directory.CreateDirectory(dataPath);
				return dataPath;
			}
			set { dataPath = value; }
		}
		/// <summary>
		/// Always true here; in Unity it is false in the editor outside Play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Only raises Engine.QuitRequested, where Unity's Quit shuts the player down.
		/// </summary>
		public static void Quit() { Engine.QuitRequested = true; }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1, SystemSetting = -2;
	}

	public static class Screen
	{
		public static int width = 960, height = 640;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
		/// <summary>
		/// The full-screen flag is ignored, unlike Unity.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// The machine name, not Unity's per-device identifier.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
	}

	public class AndroidCall
	{
		public string Method;
		public object[] Args;
		public override string ToString() { return Method + "(" + string.Join(", ", Array.ConvertAll(Args, a => a == null ? "null" : Convert.ToString(a, CultureInfo.InvariantCulture))) + ")"; }
	}

	// The agent plug-in's stand-in: records each call to the current activity and answers nothing.
	public class AndroidJavaObject
	{
		public static readonly List<AndroidCall> Calls = new List<AndroidCall>();
		internal static readonly AndroidJavaObject activity = new AndroidJavaObject();
		internal AndroidJavaObject() { }
		/// <summary>
		/// Nothing reaches Java: calls on the current activity are only recorded in Calls, and
		/// calls on any other object are dropped.
		/// </summary>
		public void Call(string methodName, params object[] args)
		{
			if (this == activity) Calls.Add(new AndroidCall { Method = methodName, Args = args ?? new object[0] });
		}
		public T GetStatic<T>(string fieldName)
		{
			object r = this is AndroidJavaClass && ((AndroidJavaClass)this).className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity" ? activity : null;
			return r is T ? (T)r : default(T);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		internal readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
