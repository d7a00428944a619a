// Stand-in for UnityEngine.Application, Time, Debug, Resources and SceneManagement: scene loading at
// the end of the frame, the game's clock (driven by Engine.Step), logging, and the genuine check
// (available, and false: the game's anti-piracy check stays in force).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		internal static string s_loadedLevelName = "";
		// URLs the game asked to open (stand-in-only).
		public static readonly List<string> OpenedURLs = new List<string>();

		internal static void Reset()
		{
			s_loadedLevelName = "";
			OpenedURLs.Clear();
			targetFrameRate = -1;
			platform = RuntimePlatform.LinuxPlayer;
			systemLanguage = SystemLanguage.English;
		}

		[Obsolete] public static void LoadLevel(string name) { Engine.RequestScene(name); }
		[Obsolete] public static string loadedLevelName { get { return s_loadedLevelName; } }
		public static void OpenURL(string url) { OpenedURLs.Add(url); }
		public static int targetFrameRate { get; set; } = -1;
		public static bool genuine { get { return false; } }
		public static bool genuineCheckAvailable { get { return true; } }
		// Settable by the host (stand-in-only setters); the defaults are this machine's.
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
	}

	public static class Time
	{
		internal static float s_time, s_frameDeltaTime = 1f / 60f, s_fixedAccumulator;
		internal static bool s_inFixed;
		internal static int s_frameCount;

		internal static void Reset()
		{
			s_time = s_fixedAccumulator = 0f;
			s_frameDeltaTime = 1f / 60f;
			s_frameCount = 0;
			s_inFixed = false;
		}

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_inFixed ? fixedDeltaTime : s_frameDeltaTime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		/// <summary>
		/// Here this gives the game clock, so it stops whenever the clock is not stepped; Unity's
		/// realtimeSinceStartup counts real seconds regardless of time scale.
		/// </summary>
		public static float realtimeSinceStartup { get { return s_time; } }
		public static int frameCount { get { return s_frameCount; } }
	}

	public static class Debug
	{
		private static void Write(string level, object message)
		{
			string line = level + message;
			Engine.Log.Add(line);
			if (Engine.EchoLog)
				Console.WriteLine(line);
		}
		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogException(Exception exception)
		{
			Engine.RecordException(exception);
			Write("Exception: ", exception);
		}
		/// <summary>
		/// Draws nothing in this stub; in the Unity editor it shows the ray in the Scene view.
		/// </summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Resources
	{
		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.FindObjects(type, true); }
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get { return Application.s_loadedLevelName; } }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}
