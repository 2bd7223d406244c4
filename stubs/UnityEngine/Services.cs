// Stand-in for the Unity engine (UnityEngine): PlayerPrefs, JsonUtility, Resources, Input, Application, Debug, Screen and enums, written from the game's callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }
	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Japanese = 22, Unknown = 43 }

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine("Debug: " + message);
	}

	public static class Application
	{
		/// <summary>
		/// Always Android, whatever the machine.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.Android;
		/// <summary>
		/// Comes from the LANG environment variable: a value starting with ja gives Japanese, and
		/// anything else, unset included, gives English; Unity asks the operating system.
		/// </summary>
		public static SystemLanguage systemLanguage =>
			(Environment.GetEnvironmentVariable("LANG") ?? "").StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.English;
		public static string dataPath
		{
			get
			{
				// Comes from the DATA_PATH environment variable, else a data folder under the
				// working directory, and the folder is created on each read.
				var p = Path.GetFullPath(Environment.GetEnvironmentVariable("DATA_PATH") ?? "data");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static int targetFrameRate = -1;
		public static void Quit() => EngineHost.QuitRequested = true;
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size of 1080 by 1920, not the real screen.
		/// </summary>
		public static int width => 1080;
		public static int height => 1920;
	}

	public static class Input
	{
		internal static bool nextHeld, held, down, up;
		internal static Vector3 nextPos, pos;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		internal static void NextFrame()
		{
			down = nextHeld && !held;
			up = !nextHeld && held;
			held = nextHeld;
			pos = nextPos;
		}
		public static Vector3 mousePosition => pos;
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKey(KeyCode key) => keys.Contains(key);
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object => EngineHost.resources.TryGetValue(path, out var o) ? o as T : null;
		public static T[] LoadAll<T>(string path) where T : Object =>
			EngineHost.resourceLists.TryGetValue(path, out var a) ? a.OfType<T>().ToArray() : new T[0];
	}

	public static class PlayerPrefs
	{
		static JObject data;
		/// <summary>
		/// Kept as JSON in the file named by PLAYERPREFS_FILE, else playerprefs.json in the working
		/// directory, instead of the platform's own store.
		/// </summary>
		static string File => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
		static JObject Data => data ??= System.IO.File.Exists(File) ? JObject.Parse(System.IO.File.ReadAllText(File)) : new JObject();
		static T Get<T>(string key, T def, JTokenType type) => Data.TryGetValue(key, out var v) && v.Type == type ? v.ToObject<T>() : def;
		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue, JTokenType.Integer);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue, JTokenType.Float);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue, JTokenType.String);
		public static void SetInt(string key, int value) => Data[key] = value;
		public static void SetFloat(string key, float value) => Data[key] = new JValue((double)value);
		public static void SetString(string key, string value) => Data[key] = value ?? "";
		public static bool HasKey(string key) => Data.ContainsKey(key);
		public static void DeleteKey(string key) => Data.Remove(key);
		public static void Save()
		{
			if (data == null) return;
			var dir = Path.GetDirectoryName(Path.GetFullPath(File));
			Directory.CreateDirectory(dir);
			System.IO.File.WriteAllText(File, data.ToString());
		}
	}

	// Unity's rules: public and [SerializeField] fields of [Serializable] types, no properties, enums as numbers;
	// null strings, arrays, lists and objects are written as "", [] and objects with default values.
	public static class JsonUtility
	{
		public static string ToJson(object obj, bool prettyPrint = false) =>
			obj == null ? "" : Write(obj, obj.GetType()).ToString(prettyPrint ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None);
		public static T FromJson<T>(string json) => (T)Read(JToken.Parse(json), typeof(T));

		internal static object Create(Type t) =>
			t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		static Type Element(Type t) => t.IsArray ? t.GetElementType()
			: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		static bool Serializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string)
			|| (Element(t) is Type e ? Element(e) == null && Serializable(e) : Plain(t));
		// A [Serializable] class or struct of the game or the engine (not System's own serializable types).
		internal static bool Plain(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(object).Assembly
			&& !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t);
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
			return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly && Serializable(f.FieldType));
		}
		static JToken Write(object v, Type t)
		{
			if (t == typeof(string)) return (string)v ?? "";
			if (t.IsEnum) return Convert.ToInt64(v);
			if (t.IsPrimitive) return JToken.FromObject(v);
			if (Element(t) is Type e)
			{
				var a = new JArray();
				if (v != null) foreach (var x in (IEnumerable)v) a.Add(Write(x, e));
				return a;
			}
			var o = new JObject();
			v ??= Create(t);
			foreach (var f in Fields(t)) o[f.Name] = Write(f.GetValue(v), f.FieldType);
			return o;
		}
		static object Read(JToken j, Type t)
		{
			if (j.Type == JTokenType.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t.IsEnum) return Enum.ToObject(t, j.Value<long>());
			if (t.IsPrimitive || t == typeof(string)) return j.ToObject(t);
			if (Element(t) is Type e)
			{
				var items = ((JArray)j).Select(x => Read(x, e)).ToList();
				if (t.IsArray) { var a = Array.CreateInstance(e, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
				var l = (IList)Activator.CreateInstance(t);
				foreach (var x in items) l.Add(x);
				return l;
			}
			var o = Create(t);
			var jo = (JObject)j;
			foreach (var f in Fields(t)) if (jo.TryGetValue(f.Name, out var fj)) f.SetValue(o, Read(fj, f.FieldType));
			return o;
		}
	}
}
