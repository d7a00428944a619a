// Stand-in for UnityEngine.Input, Touch, Screen and QualitySettings. Input state is set by the host
// through stand-in-only setters (axes, keys, mouse buttons and position, touches); a key's Down/Up
// answers true only in the frame in which the host changed it. Screen and quality are state only.
using System.Collections.Generic;

namespace UnityEngine
{
	// The game reads a touch's phase only.
	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();
		private static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>();
		private static readonly Dictionary<KeyCode, int> s_downFrame = new Dictionary<KeyCode, int>();
		private static readonly Dictionary<KeyCode, int> s_upFrame = new Dictionary<KeyCode, int>();
		private static Touch[] s_touches = new Touch[0];

		static Input() { Engine.AddResetHook(Reset); }

		private static void Reset()
		{
			s_axes.Clear();
			s_held.Clear();
			s_downFrame.Clear();
			s_upFrame.Clear();
			s_touches = new Touch[0];
			mousePosition = Vector3.zero;
		}

		// ---- host API (stand-in-only) ----

		public static void SetAxis(string name, float value) { s_axes[name] = value; }

		// Pressing or releasing a key counts for the frame that runs next (or the one running now).
		public static void SetKey(KeyCode key, bool down)
		{
			if (down && s_held.Add(key))
				s_downFrame[key] = Time.frameCount;
			else if (!down && s_held.Remove(key))
				s_upFrame[key] = Time.frameCount;
		}

		// Mouse buttons are the keys Mouse0.. as in Unity.
		public static void SetMouseButton(int button, bool down) { SetKey(KeyCode.Mouse0 + button, down); }
		public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }

		// ---- Unity API ----

		// Every axis name counts as defined; one the host never set is at rest.
		public static float GetAxis(string axisName)
		{
			float value;
			return s_axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return InFrame(s_downFrame, key); }
		public static bool GetKeyUp(KeyCode key) { return InFrame(s_upFrame, key); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		// In pixels; settable by the host (stand-in-only setter).
		public static Vector3 mousePosition { get; set; }

		public static int touchCount { get { return s_touches.Length; } }
		public static Touch GetTouch(int index) { return s_touches[index]; }

		private static bool InFrame(Dictionary<KeyCode, int> frames, KeyCode key)
		{
			int frame;
			return frames.TryGetValue(key, out frame) && frame == Time.frameCount;
		}
	}

	public static class Screen
	{
		private static ScreenOrientation s_orientation = ScreenOrientation.LandscapeLeft;

		static Screen() { Engine.AddResetHook(Reset); }

		private static void Reset()
		{
			width = 1280;
			height = 720;
			fullScreen = false;
			s_orientation = ScreenOrientation.LandscapeLeft;
		}

		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		// AutoRotation lets the device choose; the screen keeps its current orientation here.
		public static ScreenOrientation orientation
		{
			get { return s_orientation; }
			set
			{
				if (value != ScreenOrientation.AutoRotation && value != ScreenOrientation.Unknown)
					s_orientation = value;
			}
		}
	}

	public static class QualitySettings
	{
		private static int s_level;

		static QualitySettings() { Engine.AddResetHook(Reset); }

		private static void Reset()
		{
			s_level = 0;
			vSyncCount = 1;
		}

		public static void SetQualityLevel(int index) { s_level = index; }
		public static int GetQualityLevel() { return s_level; }
		public static int vSyncCount { get; set; } = 1;
	}
}
