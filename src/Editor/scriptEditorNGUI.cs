/*
 * Connects the NGUI widgets to the scene's scriptEditorController. Most button and checkbox
 * handlers only write a button code, plus a bool for checkboxes, into the controller's public
 * fields. Clear, Load and Save also act at once. Update copies the depth slider into
 * scriptEditorController.sm_depth and refreshes the background and music labels every frame. In
 * the other direction, the controller's values reach the widgets through the static setters, which
 * find the live instance through sm_this and return quietly when there is none.
 * UpdateSelectedObject shows the selected item's note and type and shows or hides the control
 * groups according to its tag.
 */
using UnityEngine;

// The editor's NGUI front-end. Buttons send OnButtonMessage<Name> when pressed and
// OnButtonMessageRelease when released (UIButtonMessage); checkboxes send OnCheckbox<Name>(bool).
// Home-made levels are saved to and loaded from slot m_levelSlot of scriptPlayerProfiles.sm_levels.
public sealed class scriptEditorNGUI : MonoBehaviour
{
	public const float DEPTH_MAX = 10f;	// the depth slider goes from 0 to DEPTH_MAX

	/// <summary>
	/// The instance the static setters use. OnDestroy clears it only if it still points at this
	/// object, so an older instance being destroyed cannot unhook a newer one.
	/// </summary>
	private static scriptEditorNGUI sm_this = null;

	public UILabel m_labelNoteTitle = null;
	public UILabel m_labelNoteText = null;
	public UILabel m_labelType = null;
	public UILabel m_labelBackground = null;
	public UILabel m_labelBGM = null;

	public GameObject m_controlsScale = null;		// Polygon, Base, PhysicsObject, Decoration
	public GameObject m_controlsRotate = null;		// Polygon, PhysicsObject, Decoration
	public GameObject m_controlsType = null;		// Polygon, Base, PhysicsObject, Decoration, SpawnPoint
	public GameObject m_controlsFlip = null;		// Polygon, Decoration
	public GameObject m_controlsDepth = null;		// Polygon, Decoration
	public GameObject m_controlsPhysics = null;		// PhysicsObject

	public UISlider m_sliderDepth = null;
	public UICheckbox m_checkboxUseGravity = null;
	public UICheckbox m_checkboxIsStatic = null;

	public Camera m_guiCamera = null;
	public Transform m_selectorSprite = null;		// gamepad pointer, used while active

	public int m_levelSlot = 0;
	public string m_levelName = "MY LEVEL";

	private scriptEditorController m_controller = null;
	private string m_selectedTag = null;
	/// <summary>
	/// Last slider value Update has seen. The starting -1 lies outside the slider's 0..1 range, so
	/// it never matches a real slider value.
	/// </summary>
	private float m_depthSliderValue = -1f;
	/// <summary>
	/// True while PushCheckbox changes a box itself. The box reports that change back through an
	/// OnCheckbox message, and Toggle must not treat it as a user click.
	/// </summary>
	private bool m_pushing = false;

	void Awake()
	{
		sm_this = this;
		// Looked up once. Update and the handlers use it without a null check, so without a
		// controller in the scene they throw.
		m_controller = (scriptEditorController)FindObjectOfType(typeof(scriptEditorController));
	}

	void Start()
	{
		// Syncs the slider to the current depth before the first Update. Otherwise Update would
		// see the slider's default value as a change and overwrite sm_depth with it.
		SetDepthSliderValue();
	}

	void OnDestroy()
	{
		if (sm_this == this)
		{
			sm_this = null;
		}
	}

	void Update()
	{
		if (m_sliderDepth.sliderValue != m_depthSliderValue)
		{
			m_depthSliderValue = m_sliderDepth.sliderValue;
			// Slider 0..1 maps to depth 0..DEPTH_MAX; for example, 0.25 gives a depth of 2.5.
			scriptEditorController.sm_depth = m_depthSliderValue * DEPTH_MAX;
		}
		// The IDs index the controller's name arrays directly. SetLabel writes only when the text
		// differs, so the per-frame calls leave unchanged labels alone.
		SetLabel(m_labelBackground, m_controller.BACKGROUND_NAMES[scriptEditorController.sm_backgroundID]);
		SetLabel(m_labelBGM, m_controller.BGM_NAMES[scriptEditorController.sm_bgmID]);
	}

	public void UpdateSelectedObject(Transform selected, string noteText, string noteTitle)
	{
		SetLabel(m_labelNoteTitle, noteTitle);
		SetLabel(m_labelNoteText, noteText);
		SetLabel(m_labelType, selected != null ? m_controller.GetTypeString(selected) : string.Empty);

		// Labels are refreshed on every call, but the control groups are switched only when the
		// tag changes. With nothing selected the tag is empty and every group is hidden.
		string tag = selected != null ? selected.gameObject.tag : string.Empty;
		if (tag == m_selectedTag)
		{
			return;
		}
		m_selectedTag = tag;

		// For example, a SpawnPoint shows only the type controls, and a PhysicsObject shows scale,
		// rotate, type and physics.
		bool polygonOrDecoration = tag == "Polygon" || tag == "Decoration";
		ShowControls(m_controlsScale, polygonOrDecoration || tag == "Base" || tag == "PhysicsObject");
		ShowControls(m_controlsRotate, polygonOrDecoration || tag == "PhysicsObject");
		ShowControls(m_controlsType, polygonOrDecoration || tag == "Base" || tag == "PhysicsObject" || tag == "SpawnPoint");
		ShowControls(m_controlsFlip, polygonOrDecoration);
		ShowControls(m_controlsDepth, polygonOrDecoration);
		ShowControls(m_controlsPhysics, tag == "PhysicsObject");
	}

	public bool GetSelectorSpriteScreenPosition(ref Vector3 screenPos)
	{
		// Returns false when there is no selector or it is inactive, and screenPos is then left as
		// passed in.
		if (m_selectorSprite == null || !m_selectorSprite.gameObject.active)
		{
			return false;
		}
		screenPos = m_guiCamera.WorldToScreenPoint(m_selectorSprite.position);
		return true;
	}

	public static void SetDepthSliderValue()
	{
		if (sm_this == null) return;

		// The inverse of Update's mapping: a depth of 5 gives 0.5. Reading the slider's value back
		// afterwards keeps m_depthSliderValue equal to it, so Update sees no change and does not
		// write a depth back.
		sm_this.m_sliderDepth.sliderValue = scriptEditorController.sm_depth / DEPTH_MAX;
		sm_this.m_depthSliderValue = sm_this.m_sliderDepth.sliderValue;
	}

	public static void SetUseGravityValue()
	{
		if (sm_this == null) return;

		sm_this.PushCheckbox(sm_this.m_checkboxUseGravity, scriptEditorController.sm_useGravity);
	}

	public static void SetIsStaticValue()
	{
		if (sm_this == null) return;

		sm_this.PushCheckbox(sm_this.m_checkboxIsStatic, scriptEditorController.sm_isStatic);
	}

	// buttons: held while pressed
	void OnButtonMessageMain() {Press(scriptEditorController.GUI_BUTTON_MAIN);}
	/// <summary>
	/// Besides signalling the press, Clear, Load and Save do their work here and do not wait for
	/// the controller.
	/// </summary>
	void OnButtonMessageClear() {Press(scriptEditorController.GUI_BUTTON_CLEAR); m_controller.ClearLevel(true);}
	void OnButtonMessageLoad() {Press(scriptEditorController.GUI_BUTTON_LOAD); LoadLevel();}
	void OnButtonMessageSave() {Press(scriptEditorController.GUI_BUTTON_SAVE); SaveLevel();}
	void OnButtonMessageTest() {Press(scriptEditorController.GUI_BUTTON_TEST);}
	void OnButtonMessageDelete() {Press(scriptEditorController.GUI_BUTTON_DELETE);}
	void OnButtonMessageSelect() {Press(scriptEditorController.GUI_BUTTON_SELECT);}
	void OnButtonMessageClone() {Press(scriptEditorController.GUI_BUTTON_CLONE);}
	void OnButtonMessagePolygon() {Press(scriptEditorController.GUI_BUTTON_POLYGON);}
	void OnButtonMessageSpawnPoint() {Press(scriptEditorController.GUI_BUTTON_SPAWN_POINT);}
	void OnButtonMessageBase() {Press(scriptEditorController.GUI_BUTTON_BASE);}
	void OnButtonMessagePhysics() {Press(scriptEditorController.GUI_BUTTON_PHYSICS);}
	void OnButtonMessageDecorations() {Press(scriptEditorController.GUI_BUTTON_DECORATIONS);}
	void OnButtonMessageUp() {Press(scriptEditorController.GUI_BUTTON_UP);}
	void OnButtonMessageDown() {Press(scriptEditorController.GUI_BUTTON_DOWN);}
	void OnButtonMessageLeft() {Press(scriptEditorController.GUI_BUTTON_LEFT);}
	void OnButtonMessageRight() {Press(scriptEditorController.GUI_BUTTON_RIGHT);}
	void OnButtonMessageZoomIn() {Press(scriptEditorController.GUI_BUTTON_ZOOM_IN);}
	void OnButtonMessageZoomOut() {Press(scriptEditorController.GUI_BUTTON_ZOOM_OUT);}
	void OnButtonMessageScaleUp() {Press(scriptEditorController.GUI_BUTTON_SCALE_UP);}
	void OnButtonMessageScaleDown() {Press(scriptEditorController.GUI_BUTTON_SCALE_DOWN);}
	void OnButtonMessageRotateLeft() {Press(scriptEditorController.GUI_BUTTON_ROTATE_LEFT);}
	void OnButtonMessageRotateRight() {Press(scriptEditorController.GUI_BUTTON_ROTATE_RIGHT);}
	void OnButtonMessageFlipX() {Press(scriptEditorController.GUI_BUTTON_FLIP_X);}
	void OnButtonMessageFlipY() {Press(scriptEditorController.GUI_BUTTON_FLIP_Y);}
	void OnButtonMessageTypePrev() {Press(scriptEditorController.GUI_BUTTON_TYPE_PREV);}
	void OnButtonMessageTypeNext() {Press(scriptEditorController.GUI_BUTTON_TYPE_NEXT);}
	void OnButtonMessageBackgroundPrev() {Press(scriptEditorController.GUI_BUTTON_BACKGROUND_PREV);}
	void OnButtonMessageBackgroundNext() {Press(scriptEditorController.GUI_BUTTON_BACKGROUND_NEXT);}
	void OnButtonMessageBGMPrev() {Press(scriptEditorController.GUI_BUTTON_BGM_PREV);}
	void OnButtonMessageBGMNext() {Press(scriptEditorController.GUI_BUTTON_BGM_NEXT);}
	/// <summary>
	/// Release does not go through Press, so the current button code stays set and the controller
	/// is only told that the press ended.
	/// </summary>
	void OnButtonMessageRelease() {m_controller.Release();}
	void OnButtonMessageSubmitToContest() {m_controller.SubmitToContest();}

	// checkboxes
	void OnCheckboxUseGravity(bool isChecked) {Toggle(scriptEditorController.GUI_BUTTON_USE_GRAVITY, isChecked);}
	void OnCheckboxIsStatic(bool isChecked) {Toggle(scriptEditorController.GUI_BUTTON_IS_STATIC, isChecked);}
	void OnCheckboxAddVertices(bool isChecked) {Toggle(scriptEditorController.GUI_BUTTON_ADD_VERTICES, isChecked);}

	// slot and name from a selection box (string[] { slot, name })
	void OnMessageLevelSlot(string[] vals)
	{
		// vals[0] must parse as an int, or int.Parse throws. An empty name keeps the previous
		// m_levelName.
		m_levelSlot = int.Parse(vals[0]);
		if (vals[1] != string.Empty)
		{
			m_levelName = vals[1];
		}
	}

	private void Press(int button)
	{
		// Also flags the pointer as inside a GUI button. Toggle leaves that flag alone.
		m_controller.m_guiButtonPressed = button;
		m_controller.m_mouseInsideGUIButton = true;
	}

	private void Toggle(int button, bool value)
	{
		// Drops messages caused by PushCheckbox, so a value coming from the controller is not sent
		// back to it as a new toggle.
		if (m_pushing) return;

		m_controller.m_guiButtonBool = value;
		m_controller.m_guiButtonPressed = button;
	}

	private void PushCheckbox(UICheckbox box, bool value)
	{
		// When the box already shows the value, nothing is set and no message is sent.
		if (box.isChecked == value) return;

		m_pushing = true;
		box.isChecked = value;
		m_pushing = false;
	}

	private void SaveLevel()
	{
		// Overwrites the slot's level and name, then writes the save game.
		scriptPlayerProfiles.sm_levels[m_levelSlot] = scriptEditorController.GetLevelAsString(m_controller.m_levelItemPrefabs);
		scriptPlayerProfiles.sm_levelNames[m_levelSlot] = m_levelName;
		scriptSaveGameManager.NNUKE_SaveGame(false);
	}

	private void LoadLevel()
	{
		string level = scriptPlayerProfiles.sm_levels[m_levelSlot];
		// An empty slot leaves the current level as it is; the clear happens only after this
		// check.
		if (level == string.Empty)
		{
			return;
		}
		m_controller.ClearLevel(true);
		scriptEditorController.LoadLevelFromString(level, m_controller.m_levelItemPrefabs);
		scriptBackgroundManager.RepositionAll();
	}

	private static void SetLabel(UILabel label, string text)
	{
		if (label.text != text)
		{
			label.text = text;
		}
	}

	private static void ShowControls(GameObject root, bool show)
	{
		// Sets both the root and its children, so the whole group shows or hides together.
		NGUITools.SetActive(root, show);
		NGUITools.SetActiveChildren(root, show);
	}
}
