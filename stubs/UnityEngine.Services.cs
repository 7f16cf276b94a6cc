// Stand-in of the Unity engine's static services: Debug, Time, Input, PlayerPrefs (kept in a file under
// persistentDataPath), Application (platform, level loading, OpenURL/Quit recorded), Screen, SystemInfo,
// Resources, GUIUtility, and the enums the scripts name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public static class Debug
	{
		/// <summary>
		/// Output goes to standard output only, with a prefix for warnings and errors; Unity writes
		/// to its Console and log file with a stack trace.
		/// </summary>
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public static class Time
	{
		static float s_TimeScale = 1f;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		// Real time (wall clock since the world was reset), as the engine has it: the game times its
		// waits on outside replies (web requests, purchase checks) with it.
		static readonly System.Diagnostics.Stopwatch s_RealTime = System.Diagnostics.Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float)s_RealTime.Elapsed.TotalSeconds; } }
		public static int frameCount { get; private set; }
		/// <summary>
		/// Fixed at 0.02 and read-only here; in Unity the default is the same, but games can set
		/// it.
		/// </summary>
		public static float fixedDeltaTime { get; } = 0.02f;
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = Math.Max(0f, value); } }

		internal static void Advance(float frameTime)
		{
			frameCount++;
			unscaledDeltaTime = frameTime;
			deltaTime = frameTime * s_TimeScale;
			time += deltaTime;
		}
		internal static void ResetState()
		{
			time = deltaTime = unscaledDeltaTime = 0f;
			s_RealTime.Restart();
			frameCount = 0; s_TimeScale = 1f;
		}
	}

	/// <summary>
	/// Only Escape exists here; Unity's KeyCode names every key and button.
	/// </summary>
	public enum KeyCode { Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Pressed = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>();
		/// <summary>Makes GetKeyDown true for key during the next frame.</summary>
		public static void PressKey(KeyCode key) { s_Pressed.Add(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		internal static void BeginFrame() { s_Down.Clear(); s_Down.UnionWith(s_Pressed); s_Pressed.Clear(); }
		internal static void EndFrame() { s_Down.Clear(); }
		internal static void ResetState() { s_Pressed.Clear(); s_Down.Clear(); }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		public static bool HasKey(string key) { return s_Values.ContainsKey(key); }
		public static void DeleteKey(string key) { s_Values.Remove(key); }
		public static void SetInt(string key, int value) { s_Values[key] = value; }
		public static void SetString(string key, string value) { s_Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return s_Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return s_Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }

		/// <summary>Writes every key to PlayerPrefs.txt under persistentDataPath.</summary>
		public static void Save()
		{
			var sb = new StringBuilder();
			foreach (var kv in s_Values)
			{
				sb.Append(kv.Value is int ? 'i' : 's').Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(kv.Value.ToString())).Append('\n');
			}
			File.WriteAllText(FilePath, sb.ToString());
		}

		internal static void Load()
		{
			s_Values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				string[] p = line.Split('\t');
				if (p.Length != 3) continue;
				string key = Uri.UnescapeDataString(p[1]), value = Uri.UnescapeDataString(p[2]);
				if (p[0] == "i") s_Values[key] = int.Parse(value);
				else s_Values[key] = value;
			}
		}
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, IPhonePlayer, Android }
	public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified
	}

	public static class Application
	{
		internal static string s_DataPath;
		internal static bool s_QuitRequested;
		internal static string s_LevelName = "";
		internal static int s_LevelIndex;

		/// <summary>URLs the game asked to open, in order (printed as well).</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		/// <summary>How many times the game called Quit.</summary>
		public static int QuitCount;

		/// <summary>
		/// False even when platform is set to OSXEditor; Unity reports true exactly when running
		/// inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Platform, language and reachability are settable here with fixed defaults; in Unity they
		/// are read-only and come from the device.
		/// </summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string loadedLevelName { get { return s_LevelName; } }
		public static int loadedLevel { get { return s_LevelIndex; } }

		/// <summary>The env var PERSISTENT_DATA_PATH, else a folder under the system temp dir.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_DataPath == null)
				{
					s_DataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
					if (string.IsNullOrEmpty(s_DataPath)) s_DataPath = Path.Combine(Path.GetTempPath(), "game-data");
					Directory.CreateDirectory(s_DataPath);
					PlayerPrefs.Load();
				}
				return s_DataPath;
			}
		}

		public static void OpenURL(string url) { OpenedURLs.Add(url); Console.WriteLine("Application.OpenURL: " + url); }
		/// <summary>Recorded and printed; at the end of the frame scripts get OnApplicationQuit and PlayerPrefs are saved.</summary>
		public static void Quit() { QuitCount++; s_QuitRequested = true; Console.WriteLine("Application.Quit"); }

		public static void LoadLevel(int index) { FrameLoop.LoadLevel(null, index); }
		public static void LoadLevel(string name) { FrameLoop.LoadLevel(name, -1); }
		public static AsyncOperation LoadLevelAsync(int index) { return FrameLoop.LoadLevel(null, index); }
		public static AsyncOperation LoadLevelAsync(string name) { return FrameLoop.LoadLevel(name, -1); }

		internal static void ResetState()
		{
			OpenedURLs.Clear(); QuitCount = 0; s_QuitRequested = false; s_LevelName = ""; s_LevelIndex = 0;
			platform = RuntimePlatform.Android; systemLanguage = SystemLanguage.English;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Settable, 1280 by 720 by default; Unity's Screen.width and Screen.height are read-only
		/// and report the real display.
		/// </summary>
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		internal static void ResetState() { width = 1280; height = 720; }
	}

	public static class SystemInfo
	{
		public static string deviceModel { get; set; } = "Stand-in Phone";
		public static string operatingSystem { get; set; } = "Android OS (stand-in)";
	}

	public static class Resources
	{
		/// <summary>
		/// Unloads nothing; Unity frees the assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	public static class GUIUtility
	{
		/// <summary>The clipboard.</summary>
		public static string systemCopyBuffer { get; set; } = "";
		internal static void ResetState() { systemCopyBuffer = ""; }
	}

	public class AudioClip : Object { }
}
