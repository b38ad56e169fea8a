// Stand-in for Unity's core services: Time (simulated), Application (paths and platform from the
// Player's settings), PlayerPrefs (kept in a file under persistentDataPath), RemoteSettings (the remote
// config's answer, read from remotesettings.json in that folder), Debug (standard output),
// Screen, Input, SystemInfo, the yield instructions and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	/// <summary>
	/// Values come from the simulated frame clock, fixed defaults and local files rather than a
	/// device or network, so timing, input and platform queries give set or constant answers.
	/// </summary>
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; internal set; } = Engine.FrameStep;
		public static float unscaledDeltaTime { get; internal set; } = Engine.FrameStep;
		public static float fixedDeltaTime { get { return Engine.FrameStep; } }
		public static float time { get { return Engine.ScaledTime; } }
		public static float unscaledTime { get { return Engine.UnscaledTime; } }
		/// <summary>
		/// Simulated unscaled time, not wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get { return Engine.UnscaledTime; } }
		/// <summary>
		/// Never resets on a scene load, unlike Unity: it is the scaled time since start.
		/// </summary>
		public static float timeSinceLevelLoad { get { return Engine.ScaledTime; } }
		public static int frameCount { get { return Engine.FrameCount; } }
	}

	public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		static string dataPath;
		/// <summary>The Player's --data folder; a fresh folder per run when not set.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N").Substring(0, 8));
				return dataPath;
			}
			set { dataPath = Path.GetFullPath(value); Directory.CreateDirectory(dataPath); PlayerPrefs.Reload(); }
		}
		public static string streamingAssetsPath { get { return Path.Combine(Engine.ProjectRoot, "StreamingAssets"); } }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		/// <summary>The build's version (the project's bundle version).</summary>
		public static string version { get; set; } = "2.5";
		public static string identifier { get; set; } = "com.example.readinggame";
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// OpenURL and Quit only log, so no browser opens and the process keeps running, unlike
		/// Unity.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[OpenURL] " + url); }
		public static void Quit() { Debug.Log("[Application] Quit"); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }
		internal static void Reload() { prefs = null; }
		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs == null)
					prefs = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
				return prefs;
			}
		}
		/// <summary>
		/// Every change is written to the file at once, whereas Unity writes to disk on Save or at
		/// quit.
		/// </summary>
		static void Set(string key, object value) { Prefs[key] = value; Save(); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Prefs, Formatting.Indented)); }
		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static int GetInt(string key, int defaultValue = 0) { return Prefs.TryGetValue(key, out object v) && !(v is string) ? Convert.ToInt32(v) : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { return Prefs.TryGetValue(key, out object v) && !(v is string) ? Convert.ToSingle(v) : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
	}

	/// <summary>The remote config service is not reached: its answer is the JSON object in remotesettings.json
	/// under persistentDataPath, when there is one.</summary>
	public static class RemoteSettings
	{
		static object Get(string key)
		{
			string path = Path.Combine(Application.persistentDataPath, "remotesettings.json");
			var values = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : null;
			return values != null && values.TryGetValue(key, out object v) ? v : null;
		}
		public static bool GetBool(string key, bool defaultValue = false) { return Get(key) is bool b ? b : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { return Get(key) is string s ? s : defaultValue; }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>
		/// Always true, unlike a Unity release build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		/// <summary>Every line logged, for the tests.</summary>
		public static event Action<LogType, string> Logged;
		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			Console.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			Logged?.Invoke(type, text);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogFormat(string format, params object[] args) { Write(LogType.Log, string.Format(format, args)); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogErrorFormat(string format, params object[] args) { Write(LogType.Error, string.Format(format, args)); }
		public static void LogException(Exception e) { Write(LogType.Exception, e); }
		public static void Assert(bool condition, object message = null) { if (!condition) Write(LogType.Assert, message ?? "Assertion failed"); }
		public static void DrawLine(Vector3 a, Vector3 b, Color c = default(Color), float d = 0f) { }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1920;
		public static int height { get; set; } = 1080;
		public static int sleepTimeout { get; set; }
		public static float dpi { get { return 326f; } }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public static class Input
	{
		/// <summary>The device's acceleration; the Player's shake sets it for a few frames.</summary>
		public static Vector3 acceleration { get; set; } = new Vector3(0, -1, 0);
		public static Vector3 mousePosition { get; set; }
		public static bool multiTouchEnabled { get; set; }
		/// <summary>
		/// Always zero touches, and GetKeyDown is always false; only mouse button 0 reports input.
		/// </summary>
		public static int touchCount { get { return 0; } }
		internal static bool mouseHeld, mouseDown, mouseUp;
		/// <summary>The finger (mouse button 0) goes down or up at a point; Down/Up last until the frame's end.</summary>
		public static void SetMouseButton(bool held, Vector3 position)
		{
			mousePosition = position;
			mouseDown = held && !mouseHeld;
			mouseUp = !held && mouseHeld;
			mouseHeld = held;
		}
		public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public enum KeyCode { None = 0, Escape = 27, Space = 32 }

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Player"; } }
		public static string deviceUniqueIdentifier { get { return "player-device"; } }
	}

	public class YieldInstruction { }
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public abstract class CustomYieldInstruction : System.Collections.IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
	public class WaitForSecondsRealtime : CustomYieldInstruction
	{
		internal readonly float seconds;
		readonly float until;
		/// <summary>
		/// Counts simulated unscaled time rather than real time, unlike Unity.
		/// </summary>
		public WaitForSecondsRealtime(float time) { seconds = time; until = Time.unscaledTime + time; }
		public override bool keepWaiting { get { return Time.unscaledTime < until; } }
	}
	public sealed class WaitUntil : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
	public sealed class WaitWhile : CustomYieldInstruction
	{
		readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Operations start done, so a coroutine waiting on one resumes at once, unlike Unity,
		/// where work such as UnloadUnusedAssets takes frames.
		/// </summary>
		public bool isDone { get; internal set; } = true;
		public float progress { get { return isDone ? 1f : 0f; } }
		public bool allowSceneActivation { get; set; } = true;
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	public class PropertyAttribute : Attribute { }
	public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height = 8) { } }
	public sealed class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute(int a = 3, int b = 3) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type t0) { m_Type0 = t0; }
		public RequireComponent(Type t0, Type t1) { m_Type0 = t0; m_Type1 = t1; }
		public RequireComponent(Type t0, Type t1, Type t2) { m_Type0 = t0; m_Type1 = t1; m_Type2 = t2; }
	}
	public sealed class DisallowMultipleComponent : Attribute { }
	public sealed class ExecuteInEditMode : Attribute { }
	public sealed class ContextMenu : Attribute { public ContextMenu(string name) { } }
}
