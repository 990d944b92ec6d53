// Stand-in for Unity's runtime services (Unity 4): Time, Application, Screen, Debug, PlayerPrefs
// (kept in a file), Input set by the host for a frame, Handheld and iPhoneSettings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		/// <summary>
		/// The frame time is fixed by Engine and scaled here, unlike Unity, which measures the real
		/// length of each frame.
		/// </summary>
		public static float deltaTime { get { return Engine.FrameTime * Engine.timeScale; } }
		public static float time { get { return Engine.time; } }
		public static float timeSinceLevelLoad { get { return Engine.time - Engine.levelLoadTime; } }
		public static float realtimeSinceStartup { get { return Engine.unscaledTime; } }
		public static int frameCount { get { return Engine.frameCount; } }
		public static float timeScale { get { return Engine.timeScale; } set { Engine.timeScale = Math.Max(0f, value); } }
	}

	public static class Application
	{
		static string data = Path.Combine(Environment.CurrentDirectory, "Data");

		public static int targetFrameRate { get; set; } = -1;
		public static string loadedLevelName { get { return Engine.loadedLevelName; } }
		public static int loadedLevel { get { return Engine.loadedLevel; } }
		public static bool isLoadingLevel { get { return Engine.isLoadingLevel; } }

		/// <summary>The game's data folder; the host may point it elsewhere.</summary>
		public static string dataPath { get { return data; } set { data = value; } }

		public static void LoadLevel(string name) { Engine.RequestLoad(name); }
		/// <summary>
		/// Only recorded here; Unity opens the URL in the system browser.
		/// </summary>
		public static void OpenURL(string url) { Engine.Record("OpenURL " + url); }
		public static void Quit() { Engine.Quit(); }

		public static void CaptureScreenshot(string filename)
		{
			File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height).EncodeToPNG());
			Engine.Record("CaptureScreenshot " + filename);
		}

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logHandler;
		public static void RegisterLogCallback(LogCallback handler) { logHandler = handler; }
	}

	public enum LogType { Error, Warning, Log, Exception }

	public static class Debug
	{
		static void Write(object message, LogType type, string stackTrace = "")
		{
			// With no handler registered, the message is dropped, unlike Unity, which also writes
			// it to its own log.
			Application.logHandler?.Invoke(message == null ? "Null" : message.ToString(), stackTrace, type);
		}

		public static void Log(object message) { Write(message, LogType.Log); }
		public static void LogWarning(object message) { Write(message, LogType.Warning); }
		public static void LogError(object message) { Write(message, LogType.Error); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// The size is fixed at 800 by 480 here, unlike Unity, which reports the real screen or
		/// window size.
		/// </summary>
		public static int width { get { return 800; } }
		public static int height { get { return 480; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	/// <summary>Saved to a JSON file at the end of every frame that changed a key.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		static string file;
		static bool changed;

		sealed class Entry
		{
			public string Type { get; set; }
			public string Value { get; set; }
		}

		internal static void UseFile(string path)
		{
			file = path;
			values = new Dictionary<string, object>();
			changed = false;
			if (path == null || !File.Exists(path) || new FileInfo(path).Length == 0) return;
			foreach (var p in JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(path)))
				values[p.Key] = p.Value.Type == "int" ? int.Parse(p.Value.Value, CultureInfo.InvariantCulture)
					: p.Value.Type == "float" ? float.Parse(p.Value.Value, CultureInfo.InvariantCulture) : (object)p.Value.Value;
		}

		internal static void SaveIfChanged()
		{
			if (!changed || file == null) return;
			var entries = values.ToDictionary(p => p.Key, p => new Entry
			{
				Type = p.Value is int ? "int" : p.Value is float ? "float" : "string",
				Value = Convert.ToString(p.Value, CultureInfo.InvariantCulture)
			});
			File.WriteAllText(file, JsonSerializer.Serialize(entries, new JsonSerializerOptions { WriteIndented = true }));
			changed = false;
		}

		static void Set(string key, object value)
		{
			values[key] = value;
			changed = true;
		}

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }

		public static int GetInt(string key, int defaultValue = 0)
		{
			return values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
		}

		public static float GetFloat(string key, float defaultValue = 0f)
		{
			return values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
		}

		public static string GetString(string key, string defaultValue = "")
		{
			return values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void Save() { changed = true; SaveIfChanged(); }

		/// <summary>Every key with its value, for the host's prefs command.</summary>
		public static IEnumerable<KeyValuePair<string, string>> All()
		{
			return values.OrderBy(p => p.Key, StringComparer.Ordinal)
				.Select(p => new KeyValuePair<string, string>(p.Key, Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
		}
	}

	public enum KeyCode { Escape, F1 }

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>The host presses keys and touches for a frame; Engine.Step releases them.</summary>
	public static class Input
	{
		static readonly HashSet<string> down = new HashSet<string>(), up = new HashSet<string>();
		static readonly List<string> releaseNext = new List<string>();
		static Touch? touch;

		public static Vector3 acceleration { get; set; }

		/// <summary>
		/// An unknown key name just gives false here, unlike Unity, which throws an
		/// ArgumentException for it.
		/// </summary>
		public static bool GetKeyDown(string name) { return down.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyUp(string name) { return up.Contains(name.ToLowerInvariant()); }
		public static bool GetKeyUp(KeyCode key) { return GetKeyUp(key.ToString()); }

		public static int touchCount { get { return touch.HasValue ? 1 : 0; } }
		public static Touch[] touches { get { return touch.HasValue ? new[] { touch.Value } : new Touch[0]; } }

		/// <summary>Pressed for the next frame, released (GetKeyUp) the frame after.</summary>
		public static void PressKey(string name)
		{
			name = name.ToLowerInvariant();
			down.Add(name);
			releaseNext.Add(name);
		}

		/// <summary>A finger down at a screen point until Untouch; it began on the next frame.</summary>
		public static void Touch(float x, float y)
		{
			touch = new Touch { position = new Vector2(x, y), phase = TouchPhase.Began };
		}

		public static void Untouch()
		{
			if (touch.HasValue) touch = new Touch { position = touch.Value.position, phase = TouchPhase.Ended };
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			up.UnionWith(releaseNext);
			releaseNext.Clear();
			if (touch.HasValue)
			{
				var t = touch.Value;
				if (t.phase == TouchPhase.Ended) touch = null;
				else if (t.phase == TouchPhase.Began) touch = new Touch { position = t.position, phase = TouchPhase.Stationary };
			}
		}

		internal static void Clear()
		{
			down.Clear(); up.Clear(); releaseNext.Clear();
			touch = null;
			acceleration = Vector3.zero;
		}
	}

	public enum AndroidActivityIndicatorStyle { DontShow = -1, Large = 0, InversedLarge = 1, Small = 2, InversedSmall = 3 }

	public static class Handheld
	{
		static AndroidActivityIndicatorStyle style = AndroidActivityIndicatorStyle.DontShow;
		public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle s) { style = s; }
		public static void StartActivityIndicator() { Engine.Record("ActivityIndicator " + style); }
	}

	public enum iPhoneNetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaWiFiNetwork }

	public static class iPhoneSettings
	{
		/// <summary>
		/// Always NotReachable in this stub, unlike Unity, which reports the device's real network
		/// state.
		/// </summary>
		public static iPhoneNetworkReachability internetReachability { get { return iPhoneNetworkReachability.NotReachable; } }
	}
}
