// Stand-in for the Unity engine (UnityEngine): Debug, Input, KeyCode, Screen, Application, PlayerPrefs, JsonUtility, written for this project's scripts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class Debug
	{
		// Lines drawn with DrawLine that are still on screen (a line lasts its frame, or its duration).
		public static readonly List<(Vector3 start, Vector3 end, Color color, float until)> Lines = new List<(Vector3, Vector3, Color, float)>();
		public static int LinesDrawn { get; private set; }
		static string Text(object m) => m?.ToString() ?? "Null";
		public static void Log(object message) => Host.Log?.Invoke(Text(message));
		public static void LogWarning(object message) => Log("Warning: " + Text(message));
		public static void LogError(object message) => Log("Error: " + Text(message));
		public static void LogException(Exception e) => Log("Exception: " + e);
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) { LinesDrawn++; Lines.Add((start, end, color, Time.time + duration)); }
		internal static void Reset() { Lines.Clear(); LinesDrawn = 0; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Mouse0 = 323, Mouse1, Mouse2
	}

	// The host feeds the mouse and keys between frames; a press or release shows for the next frame.
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>(), released = new HashSet<KeyCode>();
		static bool reset;
		public static Vector3 mousePosition { get; private set; }
		public static void SetMouse(Vector3 position, bool down) { mousePosition = position; SetKey(KeyCode.Mouse0, down); }
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && held.Add(key)) pressed.Add(key);
			if (!down && held.Remove(key)) released.Add(key);
		}
		public static bool GetKey(KeyCode key) => !reset && held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => !reset && pressed.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !reset && released.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		public static void ResetInputAxes() => reset = true;
		internal static void EndFrame() { pressed.Clear(); released.Clear(); reset = false; }
		internal static void Reset() { held.Clear(); EndFrame(); mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1080 by 1920 until SetResolution is called, whereas Unity reports the real
		/// display or window size.
		/// </summary>
		public static int width { get; private set; } = 1080;
		public static int height { get; private set; } = 1920;
		/// <summary>
		/// The fullscreen argument is ignored here.
		/// </summary>
		public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

	public static class Application
	{
		/// <summary>
		/// Always Android in this stub, whatever machine it runs on, unlike Unity, which reports
		/// the platform the player actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "HiddenScenes");
		public static event Action quitting;
		/// <summary>
		/// Only logs the address, whereas Unity opens it with the system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
		/// <summary>
		/// Logs and raises quitting but does not end the process, unlike a Unity player, which
		/// shuts down.
		/// </summary>
		public static void Quit() { Debug.Log("Application.Quit"); quitting?.Invoke(); }
	}

	// Kept as JSON in persistentDataPath/playerprefs.json, read when first used and written on every change.
	public static class PlayerPrefs
	{
		class Store { public Dictionary<string, int> ints = new(); public Dictionary<string, string> strings = new(); }
		static Store store;
		static string loadedFrom;
		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");
		static Store Data
		{
			get
			{
				if (store != null && loadedFrom == FilePath) return store;
				loadedFrom = FilePath;
				return store = File.Exists(loadedFrom) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(loadedFrom), JsonUtility.Options) : new Store();
			}
		}
		static void Set<T>(Dictionary<string, T> d, string key, T value)
		{
			DeleteKey(key);
			d[key] = value;
			Save();
		}
		public static void SetInt(string key, int value) => Set(Data.ints, key, value);
		public static void SetString(string key, string value) => Set(Data.strings, key, value);
		public static int GetInt(string key, int defaultValue = 0) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
		/// <summary>
		/// Private here, while Unity's PlayerPrefs.DeleteKey is public; this stub also has no float
		/// storage and no DeleteAll.
		/// </summary>
		static void DeleteKey(string key) { Data.ints.Remove(key); Data.strings.Remove(key); }
		public static void Save()
		{
			var d = Data;
			Directory.CreateDirectory(Application.persistentDataPath);
			File.WriteAllText(loadedFrom, JsonSerializer.Serialize(d, JsonUtility.Options));
		}
		internal static void Reset() => store = null;
	}

	// Unity's JsonUtility: public fields and [SerializeField] fields, no properties.
	public static class JsonUtility
	{
		/// <summary>
		/// Dictionaries still serialize here, because only object contracts are cut down to fields,
		/// whereas Unity's JsonUtility skips them.
		/// </summary>
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } } };
		static readonly JsonSerializerOptions pretty = new JsonSerializerOptions(Options) { WriteIndented = true };
		static void FieldsOnly(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object) return;
			info.Properties.Clear();
			for (var t = info.Type; t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute)) || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
					var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
					p.Get = f.GetValue;
					p.Set = f.SetValue;
					info.Properties.Add(p);
				}
		}
		public static string ToJson(object obj, bool prettyPrint = false) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : Options);
		public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
	}
}
