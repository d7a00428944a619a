// Stand-in for NGUI 2.x's controls: UIButton, UIButtonKeys, UIButtonMessage, UIButtonKeyBinding,
// UIInput, UICheckbox, UISlider. They react to the events UICamera hands out (OnPress, OnClick,
// OnSelect, OnKey) and send the messages the game's scripts receive.
using UnityEngine;

// The game finds its buttons by this type; taps reach them through UICamera.
public class UIButton : MonoBehaviour
{
}

// Keyboard/gamepad navigation: the arrow keys move the focus to the linked buttons.
public class UIButtonKeys : MonoBehaviour
{
	public UIButtonKeys selectOnUp;
	public UIButtonKeys selectOnDown;
	public UIButtonKeys selectOnLeft;
	public UIButtonKeys selectOnRight;

	void OnKey(KeyCode key)
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		switch (key)
		{
			case KeyCode.LeftArrow: Select(selectOnLeft); break;
			case KeyCode.RightArrow: Select(selectOnRight); break;
			case KeyCode.UpArrow: Select(selectOnUp); break;
			case KeyCode.DownArrow: Select(selectOnDown); break;
			case KeyCode.Tab: Select(selectOnRight != null ? selectOnRight : selectOnDown); break;
		}
	}

	static void Select(UIButtonKeys target)
	{
		if (target != null)
			UICamera.selectedObject = target.gameObject;
	}
}

// Sends functionName (with this button's GameObject as argument) to target on its trigger event.
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnPress, OnRelease }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;

	void OnClick() { if (trigger == Trigger.OnClick) Send(); }
	void OnPress(bool isPressed) { if (trigger == (isPressed ? Trigger.OnPress : Trigger.OnRelease)) Send(); }

	void Send()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
			return;
		if (target == null)
			target = gameObject;
		target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

// Pressing keyCode (Input state) acts as a tap on this object: OnPress(true) on key down,
// OnPress(false) and OnClick on key up. Ignored while a text input has focus.
public class UIButtonKeyBinding : MonoBehaviour
{
	public KeyCode keyCode = KeyCode.None;

	void Update()
	{
		if (keyCode == KeyCode.None || UICamera.inputHasFocus)
			return;
		if (Input.GetKeyDown(keyCode))
			SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		if (Input.GetKeyUp(keyCode))
		{
			SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
			SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}

// A text field. It has focus while it is UICamera.selectedObject; its label shows the text (or the
// label's original text as a hint while the text is empty and the field is not focused). Host:
// focus it (selected = true, or UICamera.Click), set text, then either unfocus it
// (selected = false) or Submit().
public class UIInput : MonoBehaviour
{
	public UILabel label;
	public GameObject eventReceiver;
	public string functionName = "OnSubmit";

	string m_text = "";
	string m_defaultText;
	bool m_init;

	void Awake() { Init(); }

	void Init()
	{
		if (m_init)
			return;
		if (label == null)
			label = GetComponentInChildren<UILabel>();
		if (label == null)
			return;
		m_init = true;
		m_defaultText = label.text;
	}

	public string text
	{
		get { return m_text; }
		set
		{
			Init();
			m_text = value ?? "";
			UpdateLabel();
		}
	}

	// Stand-in-only setter: gives or takes the focus.
	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value)
				UICamera.selectedObject = gameObject;
			else if (UICamera.selectedObject == gameObject)
				UICamera.selectedObject = null;
		}
	}

	void OnSelect(bool isSelected)
	{
		Init();
		UpdateLabel();
	}

	void UpdateLabel()
	{
		if (label != null)
			label.text = m_text.Length == 0 && !selected && m_defaultText != null ? m_defaultText : m_text;
	}

	// Stand-in-only: the Return key while typing. Sends functionName with the text to eventReceiver
	// (default: this object), then drops the focus.
	public void Submit()
	{
		if (!string.IsNullOrEmpty(functionName))
			(eventReceiver != null ? eventReceiver : gameObject).SendMessage(functionName, m_text, SendMessageOptions.DontRequireReceiver);
		selected = false;
	}
}

// A check box: a tap toggles isChecked. Setting isChecked before the box has started only sets its
// starting state; at Start, and on every later change, functionName is sent with the new bool to
// eventReceiver (default: this object).
public class UICheckbox : MonoBehaviour
{
	public bool startsChecked = true;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	bool m_checked;

	// (m_started is the engine's flag, set as Start is called.)
	public bool isChecked
	{
		get { return m_started ? m_checked : startsChecked; }
		set { Set(value); }
	}

	void Start()
	{
		if (eventReceiver == null)
			eventReceiver = gameObject;
		m_checked = !startsChecked;
		Set(startsChecked);
	}

	void OnClick()
	{
		if (enabled)
			isChecked = !isChecked;
	}

	void Set(bool state)
	{
		if (!m_started)
		{
			startsChecked = state;
			return;
		}
		if (m_checked == state)
			return;
		m_checked = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, state, SendMessageOptions.DontRequireReceiver);
	}
}

// A slider; the game polls sliderValue (0..1). The host moves it by setting sliderValue.
public class UISlider : MonoBehaviour
{
	[SerializeField] float m_value = 1f;

	public float sliderValue { get { return m_value; } set { m_value = Mathf.Clamp01(value); } }
}
