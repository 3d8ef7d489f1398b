// Stand-in for Unity's application, time, input and log classes (Unity engine).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform { LinuxPlayer = 13 }
	public enum SystemLanguage { English = 10, Japanese = 22 }
	public enum KeyCode { Escape = 27, Mouse0 = 323 }

	public static class Application
	{
		public static string dataPath { get; set; }
		public static string persistentDataPath { get; set; }
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		/// <summary>
		/// Always LinuxPlayer here, while Unity reports the platform actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; }

		public static void Quit() { Player.QuitRequested = true; }
		/// <summary>
		/// Only prints the URL, whereas Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("[OpenURL] " + url); }

		// The scene is loaded at the start of the next frame (Player.SceneLoader builds it).
		public static AsyncOperation LoadLevelAsync(string levelName) { return Load(levelName, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Load(levelName, true); }

		static AsyncOperation Load(string name, bool additive)
		{
			var op = new AsyncOperation();
			Player.loads.Add((name, additive, op));
			return op;
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280, unlike Unity's real screen width.
		/// </summary>
		public static int width { get { return 1280; } }
	}

	public static class Caching
	{
		public static bool CleanCache() { return true; }
	}

	// Virtual time: each frame is Player.FrameTime long.
	public static class Time
	{
		/// <summary>
		/// A fixed frame length here, while Unity's value varies per frame.
		/// </summary>
		public static float deltaTime { get { return Player.FrameTime; } }
		public static float realtimeSinceStartup { get { return (float)Player.time; } }
	}

	public static class Input
	{
		public static int touchCount { get { return Player.TouchCount; } }
		public static bool GetKey(KeyCode key) { return Player.HeldKeys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Player.HeldKeys.Contains(key) && !Player.lastKeys.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(message); }
		public static void LogWarning(object message) { Console.Out.WriteLine("[warning] " + message); }
		public static void LogError(object message) { Console.Out.WriteLine("[error] " + message); }
		public static void LogException(Exception exception) { Console.Out.WriteLine("[exception] " + exception); }
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) {}
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) {}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute {}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute {}
}
