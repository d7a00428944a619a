// Stand-in for NGUI 2.x's NGUITools (activation rule, UI sound volume) and UICamera (focus, touch
// state and event dispatch). Nothing is drawn or raycast: the host hands the events to the widgets
// through UICamera's stand-in-only methods (Click, Press, Submit, Key).
using UnityEngine;

public static class NGUITools
{
	static bool s_volumeLoaded;
	static float s_volume = 1f;

	static NGUITools() { Engine.AddResetHook(() => s_volumeLoaded = false); }

	// NGUI keeps the UI sound volume in PlayerPrefs under "Sound".
	public static float soundVolume
	{
		get
		{
			if (!s_volumeLoaded)
			{
				s_volumeLoaded = true;
				s_volume = PlayerPrefs.GetFloat("Sound", 1f);
			}
			return s_volume;
		}
		set
		{
			if (s_volumeLoaded && s_volume == value)
				return;
			s_volumeLoaded = true;
			s_volume = value;
			PlayerPrefs.SetFloat("Sound", value);
		}
	}

	// Activating turns the object on and, only when all its direct children are off, its children
	// too (by the same rule); deactivating turns off the object alone.
	public static void SetActive(GameObject go, bool state)
	{
		if (state)
			Activate(go.transform);
		else
			go.SetActive(false);
	}

	public static void SetActiveChildren(GameObject go, bool state)
	{
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			if (state)
				Activate(t.GetChild(i));
			else
				t.GetChild(i).gameObject.SetActive(false);
		}
	}

	static void Activate(Transform t)
	{
		t.gameObject.SetActive(true);
		for (int i = 0; i < t.childCount; i++)
			if (t.GetChild(i).gameObject.activeSelf)
				return;
		for (int i = 0; i < t.childCount; i++)
			Activate(t.GetChild(i));
	}
}

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
	/// <summary>
	/// This stub never reads these keys or axis names. NGUI's UICamera polls them each frame, but
	/// here the host calls Submit and Key itself.
	/// </summary>
	public KeyCode submitKey0 = KeyCode.Return;
	public KeyCode submitKey1 = KeyCode.JoystickButton0;
	public KeyCode cancelKey0 = KeyCode.Escape;
	public KeyCode cancelKey1 = KeyCode.JoystickButton1;
	public string horizontalAxisName = "Horizontal";
	public string verticalAxisName = "Vertical";

	static GameObject s_selected;

	// Where the last touch or mouse event was, in screen pixels, and how many touches are down.
	// Both are set by the host (stand-in-only setters).
	public static Vector2 lastTouchPosition;
	public static int touchCount { get; set; }

	static UICamera()
	{
		Engine.AddResetHook(() =>
		{
			s_selected = null;
			lastTouchPosition = Vector2.zero;
			touchCount = 0;
		});
	}

	// The object with keyboard/gamepad focus; changing it sends OnSelect(false) to the old one and
	// OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return s_selected; }
		set
		{
			if (s_selected == value)
				return;
			GameObject old = s_selected;
			s_selected = value;
			if (old != null)
				old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
			if (value != null && s_selected == value)
				value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	// True while a text input has focus (key bindings are ignored then).
	public static bool inputHasFocus { get { return s_selected != null && s_selected.GetComponent<UIInput>() != null; } }

	// Forgets the touches in progress.
	public static void ClearTouchCaches() { touchCount = 0; }

	// ---- stand-in-only host API ----

	// Whether a tap could hit the object: it is active and its collider (if it has one) is enabled.
	static bool IsHittable(GameObject go)
	{
		if (go == null || !go.activeInHierarchy)
			return false;
		Collider c = go.GetComponent<Collider>();
		return c == null || c.enabled;
	}

	// A tap on the object: OnPress(true) (which also gives it focus), OnPress(false), OnClick.
	// Returns false, sending nothing, when the object can't be hit.
	public static bool Click(GameObject go)
	{
		if (!Press(go, true))
			return false;
		Press(go, false);
		if (IsHittable(go))
			go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	// A finger or mouse button going down on (true) or up from (false) the object, without a click.
	public static bool Press(GameObject go, bool pressed)
	{
		if (pressed)
		{
			if (!IsHittable(go))
				return false;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
			selectedObject = go;
			return true;
		}
		if (go == null || !go.activeInHierarchy)
			return false;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		return true;
	}

	// A submit key on the focused object: a text input submits its text, anything else gets
	// OnPress(true), OnPress(false), OnClick.
	public static bool Submit()
	{
		GameObject go = s_selected;
		if (go == null || !go.activeInHierarchy)
			return false;
		UIInput input = go.GetComponent<UIInput>();
		if (input != null)
		{
			input.Submit();
			return true;
		}
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	// A navigation key on the focused object: OnKey(key). Arrows (and Tab) move the focus along the
	// UIButtonKeys links; Escape is what the cancel keys send.
	public static bool Key(KeyCode key)
	{
		GameObject go = s_selected;
		if (go == null || !go.activeInHierarchy)
			return false;
		go.SendMessage("OnKey", key, SendMessageOptions.DontRequireReceiver);
		return true;
	}
}
