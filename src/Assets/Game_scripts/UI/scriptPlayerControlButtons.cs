/*
 * Runs one local player's on-screen HUD and touch controls. Awake picks the weapon and turning
 * panels by the profile's handedness, caches widgets by name under the UI root, and fills the
 * lists that visibility switching works on. Each frame Update turns axis input into flags on
 * m_player, applies in-flight control visibility and keeps kill labels alive; other scripts push
 * state in through the public Update* methods (meters, landed state, off-screen indicators,
 * labels, score and info boxes, weapon icons). NGUI button callbacks write press and release flags
 * on m_player, mostly skipped when m_player.m_ai is set. World positions are mapped into a UI
 * space centred on the screen using sizes computed in Start, so Start must run before any
 * positioning call.
 */
using System.Collections.Generic;
using Obfuscar;
using UnityEngine;

public sealed class scriptPlayerControlButtons : MonoBehaviour
{
	/// <summary>
	/// Which screen edge the line from the own ship to an off-screen ship crosses; None means no
	/// edge was crossed and the indicator stays hidden.
	/// </summary>
	private enum IntersectionSide
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		Bottom = 4,
	}

	/// <summary>
	/// Set in the Inspector; Awake dereferences it at once, so it must not be left empty.
	/// </summary>
	public scriptPlayer m_player;

	private scriptPlayerInput m_playerInput;

	public GameObject PrefabShipIndicator;

	public GameObject PrefabShipLabel;

	public GameObject PrefabDistanceLabel;

	public Transform m_loadingScreen;

	/// <summary>
	/// Controls shown only while landed (ship switch, weapon change, checkbox parts, zoom parts);
	/// SetLandedButtonsState switches them all together and skips null entries.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_landingSwitchControls = new List<GameObject>();

	/// <summary>
	/// The player's preferred in-flight control visibility, from the profile or the checkbox;
	/// Update applies it through UpdateInFlightGUIVisibility.
	/// </summary>
	[SerializeField]
	private bool m_wantedInFlightGUIVisiblity;

	/// <summary>
	/// When true, in-flight controls are forced hidden and UpdatePlayerLanded treats the ship as
	/// not landed.
	/// </summary>
	[SerializeField]
	public bool m_hideGUIOverride;

	private GameObject m_healthBox;

	private GameObject m_fuelBox;

	private GameObject m_gunOverheatBox1;

	private GameObject m_gunOverheatBox2;

	private GameObject m_scoreBoxPanel;

	private GameObject m_scoreBoxBox;

	private UILabel m_scoreBoxPlayers;

	private UILabel m_scoreBoxScores;

	private GameObject m_infoBoxPanel;

	private UILabel m_infoBoxText;

	private UILabel m_infoBoxTitle;

	private UICheckbox m_checkBoxInFlightGUI;

	private GameObject m_weapon1;

	private GameObject m_weapon2;

	private UISprite m_weaponIcon1;

	private UISprite m_weaponIcon2;

	private GameObject m_shipLeftButton;

	private GameObject m_shipRightButton;

	private GameObject m_spriteWarningHealthLow;

	private GameObject m_spriteWarningFuelLow;

	/// <summary>
	/// Fuel box x scale taken in Awake, used as the full-length scale for both the health and the
	/// fuel meter.
	/// </summary>
	private float m_originalScale;

	/// <summary>
	/// Full length of the first overheat box, read from y because that meter grows vertically; the
	/// second box grows horizontally, so its length is read from x.
	/// </summary>
	private float m_originalScaleGunOverheat1;

	private float m_originalScaleGunOverheat2;

	private GameObject m_cameraObject;

	private Camera m_camera;

	/// <summary>
	/// Elements whose children are toggled when the applied in-flight visibility changes.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_inFlightGUIElements = new List<GameObject>();

	/// <summary>
	/// Subset of in-flight controls that also stays visible while the landed buttons are shown.
	/// </summary>
	[SerializeField]
	private List<GameObject> m_inFlightVisibleWhenLanded = new List<GameObject>();

	/// <summary>
	/// Last applied visibility; starting at true means a first call with false does hide the
	/// elements.
	/// </summary>
	[SerializeField]
	private bool m_currentInFlightGUIVisiblity = true;

	/// <summary>
	/// Mirrors whether the landed controls are shown; Update also uses it to choose between landed
	/// and in-flight input handling.
	/// </summary>
	[SerializeField]
	private bool m_landedButtonsVisible;

	/// <summary>
	/// UI-space screen size: height is UIRoot.manualHeight and width is height times the UI camera
	/// aspect, set in Start.
	/// </summary>
	private float m_screenHeight;

	private float m_screenWidth;

	private float m_halfScreenHeight;

	private float m_halfScreenWidth;

	/// <summary>
	/// Corners of the UI-space screen rectangle centred on the origin; their pairs are the four
	/// edges tested for indicator intersections.
	/// </summary>
	private Vector2 m_screenTopLeft;

	private Vector2 m_screenTopRight;

	private Vector2 m_screenBottomLeft;

	private Vector2 m_screenBottomRight;

	/// <summary>
	/// Radians, ±π/2 after RotateButtonsNinetyDegrees and 0 before; it rotates new labels and the
	/// label offset and picks the distance-text offsets.
	/// </summary>
	private float m_uiRotatedAngle;

	/// <summary>
	/// Local y of the "label" child in PrefabShipLabel, scaled in UpdateLabelOffset to lift labels
	/// above ships.
	/// </summary>
	private float m_labelLocalOffsetY;

	/// <summary>
	/// Anchor side remaps for a quarter turn each way, filled in the static constructor.
	/// </summary>
	private static Dictionary<UIAnchor.Side, UIAnchor.Side> sm_anchorMapClockWise90;

	private static Dictionary<UIAnchor.Side, UIAnchor.Side> sm_anchorMapCounterClockWise90;

	/// <summary>
	/// Blink timers for the low-health and low-fuel warnings, advanced by deltaTime.
	/// </summary>
	private float m_warningTimerHealth;

	private float m_warningTimerFuel;

	/// <summary>
	/// Pools reused by index: indicators are only hidden when unneeded, while surplus ship labels
	/// are destroyed.
	/// </summary>
	private List<GameObject> m_shipIndicators = new List<GameObject>();

	private List<GameObject> m_shipLabels = new List<GameObject>();

	/// <summary>
	/// Sprite names indexed by gun number; Awake fills entries 0 to 13.
	/// </summary>
	private string[] m_gunIconMappings = new string[scriptGameController.GUNS_MAX];

	private List<GameObject> m_ouyaButtonImages = new List<GameObject>();

	/// <summary>
	/// Horizontal distance in UI units from the landed ship's point to each ship-switch button.
	/// </summary>
	private static Vector3 sm_shipButtonOffset;

	/// <summary>
	/// Overheat meters fade from this yellow at 0 toward the red below at 1.
	/// </summary>
	private Color m_gunOverheatColor0 = new Color(1f, 1f, 0f);

	private Color m_gunOverheatColor1 = new Color(1f, 0f, 0f);

	/// <summary>
	/// One distance label per remote player, created on first need in SetIndicatorLabel and reused
	/// afterwards.
	/// </summary>
	private Dictionary<scriptRemotePlayer, GameObject> m_distanceLabels = new Dictionary<scriptRemotePlayer, GameObject>();

	/// <summary>
	/// Per remote player: Key is the Time.time at which the kill label expires, Value is the label
	/// object.
	/// </summary>
	private Dictionary<scriptRemotePlayer, KeyValuePair<float, GameObject>> m_killLabels = new Dictionary<scriptRemotePlayer, KeyValuePair<float, GameObject>>();

	/// <summary>
	/// Offset added to kill and ship label positions, recomputed by UpdateLabelOffset before they
	/// are placed.
	/// </summary>
	private Vector3 m_labelOffset = Vector3.zero;

	private void Awake()
	{
		// The UI root is this object's parent; every widget lookup below searches under it.
		GameObject uiRoot = base.gameObject.transform.parent.gameObject;
		// These links on m_player are made before the profile check, so they exist even when the
		// rest of setup is skipped.
		m_player.m_playerButtons = this;
		m_player.m_uiRoot = uiRoot.transform;
		m_playerInput = m_player.GetComponent<scriptPlayerInput>();
		// Only profile ids 0 to 9 get the rest of the setup; otherwise the cached widgets stay
		// null and the null checks in UpdateHealthAndFuelAndGunOverheat, UpdateScoreBox and
		// UpdateWeaponIcons return without work.
		if (m_player.m_usedPlayerProfileID >= 10 || m_player.m_usedPlayerProfileID < 0)
		{
			return;
		}
		GameObject turningRight = scriptMisc.FindChildRecursive(uiRoot, "Panel, Turning - Right", true);
		GameObject turningLeft = scriptMisc.FindChildRecursive(uiRoot, "Panel, Turning - Left", true);
		GameObject weaponsLeft = scriptMisc.FindChildRecursive(uiRoot, "Panel, Weapons - Left", true);
		GameObject weaponsRight = scriptMisc.FindChildRecursive(uiRoot, "Panel, Weapons - Right", true);
		GameObject activePanel = null;
		GameObject inactivePanel = null;
		Debug.Log("m_player.m_usedPlayerProfileID = " + m_player.m_usedPlayerProfileID);
		// Left-handed puts weapons on the left and turning on the right; the two unused panels are
		// deactivated with their children. activePanel holds thrust, weapon and overheat widgets,
		// inactivePanel holds the turning and suicide buttons.
		if (scriptPlayerProfiles.sm_handedness[m_player.m_usedPlayerProfileID] == scriptPlayerProfiles.Handedness.Left)
		{
			activePanel = weaponsLeft;
			inactivePanel = turningRight;
			NGUITools.SetActiveChildren(weaponsRight, false);
			NGUITools.SetActiveChildren(turningLeft, false);
			NGUITools.SetActive(weaponsRight, false);
			NGUITools.SetActive(turningLeft, false);
		}
		else
		{
			activePanel = weaponsRight;
			inactivePanel = turningLeft;
			NGUITools.SetActiveChildren(weaponsLeft, false);
			NGUITools.SetActiveChildren(turningRight, false);
			NGUITools.SetActive(weaponsLeft, false);
			NGUITools.SetActive(turningRight, false);
		}
		// UpdateWeaponIcons looks these names up by the gun numbers returned by m_player.
		m_gunIconMappings[0] = "NetThrust-WeaponIcons-07-02";
		m_gunIconMappings[1] = "NetThrust-WeaponIcons-05-00";
		m_gunIconMappings[2] = "NetThrust-WeaponIcons-07-05";
		m_gunIconMappings[3] = "NetThrust-WeaponIcons-05-01";
		m_gunIconMappings[4] = "NetThrust-WeaponIcons-04-00";
		m_gunIconMappings[5] = "NetThrust-WeaponIcons-03-05";
		m_gunIconMappings[6] = "NetThrust-WeaponIcons-05-06";
		m_gunIconMappings[7] = "NetThrust-WeaponIcons-08-07";
		m_gunIconMappings[8] = "NetThrust-WeaponIcons-07-03";
		m_gunIconMappings[9] = "NetThrust-WeaponIcons-08-00";
		m_gunIconMappings[10] = "NetThrust-WeaponIcons-08-04";
		m_gunIconMappings[11] = "NetThrust-WeaponIcons-04-06";
		m_gunIconMappings[12] = "NetThrust-WeaponIcons-04-05";
		m_gunIconMappings[13] = "NetThrust-WeaponIcons-07-04";
		m_shipLeftButton = scriptMisc.FindChildRecursive(uiRoot, "buttonShip_down", false);
		m_shipRightButton = scriptMisc.FindChildRecursive(uiRoot, "buttonShip_up", false);
		// The preference is stored per local player index, and the checkbox is set to match it.
		m_wantedInFlightGUIVisiblity = scriptPlayerProfiles.sm_showInFlightHUD[m_player.m_localPlayerIndex];
		m_checkBoxInFlightGUI = scriptMisc.FindChildRecursive(uiRoot, "CheckBoxInFlightGUI", true).GetComponent<UICheckbox>();
		m_checkBoxInFlightGUI.isChecked = m_wantedInFlightGUIVisiblity;
		// The landed-only controls: ship switching, weapon changing, the checkbox's parts and both
		// zoom buttons' parts.
		m_landingSwitchControls.Add(m_shipLeftButton);
		m_landingSwitchControls.Add(m_shipRightButton);
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon1_down", false));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon1_up", false));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon2_down", false));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon2_up", false));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(m_checkBoxInFlightGUI.gameObject, "UILabel", false));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(m_checkBoxInFlightGUI.gameObject, "UISlicedSprite", false));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(m_checkBoxInFlightGUI.gameObject, "UISprite", false));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(m_checkBoxInFlightGUI.gameObject, "ouyaRoot", false));
		GameObject zoomButton = scriptMisc.FindChildRecursive(uiRoot, "buttonZoomOut", true);
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(zoomButton, "Background", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(zoomButton, "Image", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(zoomButton, "ouyaRoot", true));
		zoomButton = scriptMisc.FindChildRecursive(uiRoot, "buttonZoomIn", true);
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(zoomButton, "Background", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(zoomButton, "Image", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(zoomButton, "ouyaRoot", true));
		// Controls that follow the in-flight visibility setting; the next list repeats the ones
		// that also stay up while landed.
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(inactivePanel, "buttonSuicide", false));
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(inactivePanel, "buttonTurnLeft", false));
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(inactivePanel, "buttonTurnRight", false));
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(activePanel, "buttonThrust", false));
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon1", false));
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon2", false));
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(activePanel, "gunOverheatBox1", false));
		m_inFlightGUIElements.Add(scriptMisc.FindChildRecursive(activePanel, "gunOverheatBox2", false));
		m_inFlightVisibleWhenLanded.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon1", false));
		m_inFlightVisibleWhenLanded.Add(scriptMisc.FindChildRecursive(activePanel, "buttonWeapon2", false));
		m_inFlightVisibleWhenLanded.Add(scriptMisc.FindChildRecursive(inactivePanel, "buttonTurnLeft", false));
		m_inFlightVisibleWhenLanded.Add(scriptMisc.FindChildRecursive(inactivePanel, "buttonTurnRight", false));
		m_inFlightVisibleWhenLanded.Add(scriptMisc.FindChildRecursive(activePanel, "buttonThrust", false));
		m_inFlightVisibleWhenLanded.Add(scriptMisc.FindChildRecursive(inactivePanel, "buttonSuicide", false));
		m_fuelBox = scriptMisc.FindChildRecursive(uiRoot, "fuelBox", true);
		m_healthBox = scriptMisc.FindChildRecursive(uiRoot, "healthBox", true);
		m_gunOverheatBox1 = scriptMisc.FindChildRecursive(activePanel, "gunOverheatBox1", false);
		m_gunOverheatBox2 = scriptMisc.FindChildRecursive(activePanel, "gunOverheatBox2", false);
		// Full scales are captured before RunBoxMeter first rewrites them, since it always scales
		// from these values, not from the current scale.
		m_originalScale = m_fuelBox.transform.localScale.x;
		m_originalScaleGunOverheat1 = m_gunOverheatBox1.transform.localScale.y;
		m_originalScaleGunOverheat2 = m_gunOverheatBox2.transform.localScale.x;
		m_spriteWarningFuelLow = scriptMisc.FindChildRecursive(uiRoot, "SpriteWarningFuelLow", true);
		m_spriteWarningHealthLow = scriptMisc.FindChildRecursive(uiRoot, "SpriteWarningHealthLow", true);
		m_scoreBoxPanel = scriptMisc.FindChildRecursive(uiRoot, "scoreBoxPanel", true);
		m_scoreBoxBox = scriptMisc.FindChildRecursive(uiRoot, "scoreBoxBox", true);
		m_infoBoxPanel = scriptMisc.FindChildRecursive(uiRoot, "infoBoxPanel", true);
		m_scoreBoxPlayers = scriptMisc.FindChildRecursive(uiRoot, "scoreBoxPlayers", true).GetComponent<UILabel>();
		m_scoreBoxScores = scriptMisc.FindChildRecursive(uiRoot, "scoreBoxScores", true).GetComponent<UILabel>();
		m_infoBoxText = scriptMisc.FindChildRecursive(uiRoot, "infoBoxText", true).GetComponent<UILabel>();
		m_infoBoxTitle = scriptMisc.FindChildRecursive(uiRoot, "infoBoxTitle", true).GetComponent<UILabel>();
		m_weapon1 = scriptMisc.FindChildRecursive(activePanel, "iconWeapon1", false);
		m_weapon2 = scriptMisc.FindChildRecursive(activePanel, "iconWeapon2", false);
		m_weaponIcon1 = m_weapon1.GetComponent<UISprite>();
		m_weaponIcon2 = m_weapon2.GetComponent<UISprite>();
		// NGUI navigation on this UI camera uses this player's submit, cancel and axis bindings
		// from scriptPlayerInput.
		m_cameraObject = scriptMisc.FindChildRecursive(uiRoot, "Camera", true);
		m_camera = m_cameraObject.GetComponent<Camera>();
		UICamera uiCamera = m_cameraObject.GetComponent<UICamera>();
		uiCamera.submitKey0 = m_playerInput.NGUISubmitKey0;
		uiCamera.submitKey1 = m_playerInput.NGUISubmitKey1;
		uiCamera.cancelKey0 = m_playerInput.NGUICancelKey0;
		uiCamera.cancelKey1 = m_playerInput.NGUICancelKey1;
		uiCamera.horizontalAxisName = m_playerInput.NGUIAxisNameHorizontal;
		uiCamera.verticalAxisName = m_playerInput.NGUIAxisNameVertical;
		// Collects every object in the scene with this tag at Awake time, not only those under
		// this UI root.
		GameObject[] ouyaButtons = GameObject.FindGameObjectsWithTag("OuyaButton");
		foreach (GameObject ouyaButton in ouyaButtons)
		{
			m_ouyaButtonImages.Add(ouyaButton);
		}
		// If the prefab has no "label" child, the offset stays 0 and labels sit on the ship's
		// point.
		GameObject labelChild = scriptMisc.FindChildRecursive(PrefabShipLabel, "label", true);
		if (labelChild != null)
		{
			m_labelLocalOffsetY = labelChild.transform.localPosition.y;
		}
	}

	/// <summary>
	/// Rotates every UIAnchor under the UI root a quarter turn about z and remaps its side so each
	/// element follows the rotated edge; clockwise, for example, turns Bottom into Left.
	/// m_uiRotatedAngle keeps only the latest angle, so later labels rotate by one quarter turn.
	/// </summary>
	public void RotateButtonsNinetyDegrees(bool clockWise)
	{
		float angle = (clockWise ? (-Mathf.PI / 2f) : (Mathf.PI / 2f));
		Dictionary<UIAnchor.Side, UIAnchor.Side> anchorMap = ((!clockWise) ? sm_anchorMapCounterClockWise90 : sm_anchorMapClockWise90);
		m_uiRotatedAngle = angle;
		UIAnchor[] anchors = base.gameObject.transform.parent.GetComponentsInChildren<UIAnchor>();
		foreach (UIAnchor anchor in anchors)
		{
			anchor.side = anchorMap[anchor.side];
			anchor.transform.RotateAround(Vector3.forward, angle);
		}
	}

	/// <summary>
	/// Uses the override first, toggles the in-flight elements only when the applied state changes,
	/// then sets the landed subset on every call: visible if landed buttons are shown or in-flight
	/// controls are visible.
	/// </summary>
	private void UpdateInFlightGUIVisibility(bool wanted)
	{
		if (m_hideGUIOverride)
		{
			wanted = false;
		}
		if (m_currentInFlightGUIVisiblity != wanted)
		{
			foreach (GameObject inFlightGUIElement in m_inFlightGUIElements)
			{
				NGUITools.SetActiveChildren(inFlightGUIElement, wanted);
			}
			m_currentInFlightGUIVisiblity = wanted;
		}
		foreach (GameObject landedElement in m_inFlightVisibleWhenLanded)
		{
			NGUITools.SetActiveChildren(landedElement, m_landedButtonsVisible || m_currentInFlightGUIVisiblity);
		}
	}

	/// <summary>
	/// For each name-to-KeyCode pair in the gamepad map, finds the button under the UI root and
	/// sets its UIButtonKeyBinding key; missing buttons or components are skipped.
	/// </summary>
	private void AssignGamepadMappingsToButtons()
	{
		GameObject uiRoot = base.gameObject.transform.parent.gameObject;
		foreach (KeyValuePair<string, KeyCode> mapping in m_playerInput.m_gamepadButtonMap)
		{
			GameObject button = scriptMisc.FindChildRecursive(uiRoot, mapping.Key, false);
			if (button != null)
			{
				UIButtonKeyBinding keyBinding = button.GetComponent<UIButtonKeyBinding>();
				if (keyBinding != null)
				{
					keyBinding.keyCode = mapping.Value;
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides the images collected in m_ouyaButtonImages together with their children.
	/// </summary>
	private void SetOuyaButtonVisiblity(bool visible)
	{
		foreach (GameObject ouyaButtonImage in m_ouyaButtonImages)
		{
			NGUITools.SetActiveChildren(ouyaButtonImage, visible);
			NGUITools.SetActive(ouyaButtonImage, visible);
		}
	}

	/// <summary>
	/// Called once after Awake; it computes the UI-space screen size the positioning methods depend
	/// on. For manualHeight 720 and aspect 16/9 the width is 1280, the halves 640 and 360, and the
	/// top-left corner (-640, 360).
	/// </summary>
	private void Start()
	{
		AssignGamepadMappingsToButtons();
		UIRoot uiRoot = base.gameObject.transform.parent.GetComponent<UIRoot>();
		m_screenHeight = uiRoot.manualHeight;
		m_screenWidth = m_screenHeight * m_camera.aspect;
		m_halfScreenWidth = 0.5f * m_screenWidth;
		m_halfScreenHeight = 0.5f * m_screenHeight;
		m_screenTopLeft = new Vector2(0f - m_halfScreenWidth, m_halfScreenHeight);
		m_screenTopRight = new Vector2(m_halfScreenWidth, m_halfScreenHeight);
		m_screenBottomLeft = new Vector2(0f - m_halfScreenWidth, 0f - m_halfScreenHeight);
		m_screenBottomRight = new Vector2(m_halfScreenWidth, 0f - m_halfScreenHeight);
		UpdateWeaponIcons();
		// Set to true first so the following UpdatePlayerLanded(false) takes its hide branch,
		// which only runs when the buttons count as visible; this hides the landed controls at
		// start.
		m_landedButtonsVisible = true;
		UpdatePlayerLanded(false, Vector3.zero, null);
	}

	/// <summary>
	/// Turns axis input into flags on m_player; this method only sets them to true and never clears
	/// them.
	/// </summary>
	public void Update()
	{
		if (m_playerInput.GetPositiveActivation(m_playerInput.AxisThrusting, false) || m_playerInput.GetPositiveActivation(m_playerInput.AxisThrustingAlt, false))
		{
			m_player.m_buttonThrustEnabled = true;
		}
		// Landed state also counts as wanting in-flight controls, so they stay shown while landed.
		UpdateInFlightGUIVisibility(m_wantedInFlightGUIVisiblity || m_landedButtonsVisible);
		SetOuyaButtonVisiblity(false);
		// While landed, axes change ship and weapons; the negative direction is checked first, so
		// at most one change per axis per frame.
		if (m_landedButtonsVisible)
		{
			if (m_playerInput.GetNegativeActivation(m_playerInput.AxisChangingShips, true))
			{
				m_player.m_buttonChangeShipLeftEnabled = true;
			}
			else if (m_playerInput.GetPositiveActivation(m_playerInput.AxisChangingShips, true))
			{
				m_player.m_buttonChangeShipRightEnabled = true;
			}
			if (m_playerInput.GetNegativeActivation(m_playerInput.AxisChangingWeapon1, true))
			{
				m_player.m_buttonChangeGun1MinusEnabled = true;
			}
			else if (m_playerInput.GetPositiveActivation(m_playerInput.AxisChangingWeapon1, true))
			{
				m_player.m_buttonChangeGun1PlusEnabled = true;
			}
			if (m_playerInput.GetNegativeActivation(m_playerInput.AxisChangingWeapon2, true))
			{
				m_player.m_buttonChangeGun2MinusEnabled = true;
			}
			else if (m_playerInput.GetPositiveActivation(m_playerInput.AxisChangingWeapon2, true))
			{
				m_player.m_buttonChangeGun2PlusEnabled = true;
			}
		}
		else
		{
			// In flight, turning sets one direction and clears the other; the main and alternate
			// turning axes are both read.
			if (m_playerInput.GetNegativeActivation(m_playerInput.AxisTurning, false) || m_playerInput.GetNegativeActivation(m_playerInput.AxisTurningAlt, false))
			{
				m_player.m_buttonRightEnabled = false;
				m_player.m_buttonLeftEnabled = true;
			}
			else if (m_playerInput.GetPositiveActivation(m_playerInput.AxisTurning, false) || m_playerInput.GetPositiveActivation(m_playerInput.AxisTurningAlt, false))
			{
				m_player.m_buttonRightEnabled = true;
				m_player.m_buttonLeftEnabled = false;
			}
			if (m_playerInput.GetPositiveActivation(m_playerInput.AxisShooting1, false))
			{
				m_player.m_buttonFire1Enabled = true;
			}
			if (m_playerInput.GetNegativeActivation(m_playerInput.AxisShooting2, false))
			{
				m_player.m_buttonFire2Enabled = true;
			}
		}
		// Expired labels are removed before new ones are made, so a player whose label expired but
		// still has kill text gets a fresh one-second label in the same frame.
		RemoveExpiredKillLabels();
		MakeNewKillLabels();
	}

	/// <summary>
	/// Returns the pooled indicator at index or creates one; callers ask for indices in order from
	/// 0, so a new one is always the next slot. Returns null when no prefab is set.
	/// </summary>
	[Obfuscate]
	private GameObject GetIndicator(int index)
	{
		if ((bool)PrefabShipIndicator)
		{
			if (index < m_shipIndicators.Count)
			{
				return m_shipIndicators[index];
			}
			GameObject indicator = Object.Instantiate(PrefabShipIndicator, Vector3.zero, Quaternion.identity);
			indicator.transform.parent = m_cameraObject.transform;
			// Scales down for split screen: a UI camera rect of 1 by 0.5 gives scale 0.5.
			float scale = Mathf.Min(m_camera.rect.height, m_camera.rect.width);
			indicator.transform.localScale = scale * Vector3.one;
			// New indicators start hidden; UpdateShipIndicators shows them when needed.
			NGUITools.SetActiveChildren(indicator, false);
			NGUITools.SetActive(indicator, false);
			m_shipIndicators.Add(indicator);
			return indicator;
		}
		return null;
	}

	/// <summary>
	/// Scales a sliced-sprite meter along one axis to pct of originalScale and colours it by
	/// lerping c1 to c2 by pct. Values above 1 are clamped; 0 or below give a tiny nonzero scale
	/// and alpha 0, so the meter vanishes. For pct 0.5 and originalScale 200 on a horizontal meter,
	/// x becomes 100 and the colour is the midpoint.
	/// </summary>
	[Obfuscate]
	private void RunBoxMeter(GameObject meter, float pct, float originalScale, bool horizontal, Color c1, Color c2)
	{
		float alpha = 1f;
		if (pct > 1f)
		{
			pct = 1f;
		}
		if (pct <= 0f)
		{
			pct = 0.0001f;
			alpha = 0f;
		}
		Vector3 localScale = meter.transform.localScale;
		Vector3 newScale = new Vector3(localScale.x, localScale.y, localScale.z);
		if (horizontal)
		{
			newScale.x = originalScale * pct;
		}
		else
		{
			newScale.y = originalScale * pct;
		}
		// Scale and colour are written only when they change.
		if (newScale != localScale)
		{
			meter.transform.localScale = newScale;
		}
		UISlicedSprite sprite = meter.GetComponent<UISlicedSprite>();
		Color color = Color.Lerp(c1, c2, pct);
		color.a = alpha;
		if (sprite.color != color)
		{
			sprite.color = color;
		}
	}

	/// <summary>
	/// Health and fuel pass their current colour as both ends, so only their length and alpha
	/// change.
	/// </summary>
	[Obfuscate]
	public void UpdateHealthAndFuelAndGunOverheat(float healthPct, float fuelPct, float gunOverheatPct1, float gunOverheatPct2, float deltaTime)
	{
		if (m_healthBox == null || m_fuelBox == null)
		{
			return;
		}
		UISlicedSprite sprite = m_healthBox.GetComponent<UISlicedSprite>();
		RunBoxMeter(m_healthBox, healthPct, m_originalScale, true, sprite.color, sprite.color);
		sprite = m_fuelBox.GetComponent<UISlicedSprite>();
		RunBoxMeter(m_fuelBox, fuelPct, m_originalScale, true, sprite.color, sprite.color);
		// While in-flight controls are hidden, both overheat values become negative, which hides
		// those meters through RunBoxMeter.
		if (!m_currentInFlightGUIVisiblity)
		{
			gunOverheatPct1 = -0.1f;
			gunOverheatPct2 = -0.1f;
		}
		RunBoxMeter(m_gunOverheatBox1, gunOverheatPct1, m_originalScaleGunOverheat1, false, m_gunOverheatColor0, m_gunOverheatColor1);
		RunBoxMeter(m_gunOverheatBox2, gunOverheatPct2, m_originalScaleGunOverheat2, true, m_gunOverheatColor0, m_gunOverheatColor1);
		// Blinks while health is below the warning level and above zero: shown while the timer is
		// under 1 s, hidden until it passes 1.5 s, then 1.5 is subtracted. A timer of 1.6 becomes
		// 0.1 and the sprite shows again. The timer is not reset when the warning ends.
		if (healthPct < scriptRocketShip.WARNING_PCT_HEALTH && healthPct > 0f)
		{
			m_warningTimerHealth += deltaTime;
			if (m_warningTimerHealth < 1f)
			{
				if (!m_spriteWarningHealthLow.active)
				{
					m_spriteWarningHealthLow.active = true;
				}
			}
			else
			{
				if (m_spriteWarningHealthLow.active)
				{
					m_spriteWarningHealthLow.active = false;
				}
				if (m_warningTimerHealth > 1.5f)
				{
					m_warningTimerHealth -= 1.5f;
				}
			}
		}
		else if (m_spriteWarningHealthLow.active)
		{
			m_spriteWarningHealthLow.active = false;
		}
		// The fuel warning blinks the same way, and it too needs health above zero.
		if (fuelPct < scriptRocketShip.WARNING_PCT_FUEL && healthPct > 0f)
		{
			m_warningTimerFuel += deltaTime;
			if (m_warningTimerFuel < 1f)
			{
				if (!m_spriteWarningFuelLow.active)
				{
					m_spriteWarningFuelLow.active = true;
				}
			}
			else
			{
				if (m_spriteWarningFuelLow.active)
				{
					m_spriteWarningFuelLow.active = false;
				}
				if (m_warningTimerFuel > 1.5f)
				{
					m_warningTimerFuel -= 1.5f;
				}
			}
		}
		else if (m_spriteWarningFuelLow.active)
		{
			m_spriteWarningFuelLow.active = false;
		}
	}

	/// <summary>
	/// When landed with a world camera, places the ship-switch buttons 75 units either side of the
	/// ship's UI point and shows the landed controls if hidden. When not landed it hides them if
	/// shown. Landed with a null camera changes nothing.
	/// </summary>
	[Obfuscate]
	public void UpdatePlayerLanded(bool landed, Vector3 pos, Camera worldCam)
	{
		if (m_hideGUIOverride)
		{
			landed = false;
		}
		if (worldCam != null && landed)
		{
			Vector3 worldPointInGUI = GetWorldPointInGUI(pos, worldCam);
			m_shipLeftButton.transform.localPosition = worldPointInGUI - sm_shipButtonOffset;
			m_shipRightButton.transform.localPosition = worldPointInGUI + sm_shipButtonOffset;
			if (!m_landedButtonsVisible)
			{
				SetLandedButtonsState(true);
			}
		}
		else if (!landed && m_landedButtonsVisible)
		{
			SetLandedButtonsState(false);
		}
	}

	/// <summary>
	/// World to screen pixels through the world camera, then to the UI camera's viewport, then
	/// recentred and scaled to UI units. Viewport (0.75, 0.5) on a 1280 by 720 UI gives (320, 0).
	/// </summary>
	[Obfuscate]
	private Vector3 GetWorldPointInGUI(Vector3 worldPos, Camera cam)
	{
		Vector3 screenPoint = cam.WorldToScreenPoint(worldPos);
		Vector3 viewportPoint = m_camera.ScreenToViewportPoint(screenPoint);
		return new Vector3(m_screenWidth * (viewportPoint.x - 0.5f), m_screenHeight * (viewportPoint.y - 0.5f), 0f);
	}

	/// <summary>
	/// Inverse of GetWorldPointInGUI; the screen point's z stays 0, so callers replace z on the
	/// result.
	/// </summary>
	[Obfuscate]
	private Vector3 GetGUIPointinWorld(Vector3 guiPos, Camera cam)
	{
		Vector3 viewportPoint = new Vector3(guiPos.x / m_screenWidth + 0.5f, guiPos.y / m_screenHeight + 0.5f, 0f);
		Vector3 screenPoint = m_camera.ViewportToScreenPoint(viewportPoint);
		return cam.ScreenToWorldPoint(screenPoint);
	}

	/// <summary>
	/// Points exactly on an edge count as on screen.
	/// </summary>
	[Obfuscate]
	private bool IsOutOfScreen(Vector3 pos)
	{
		return pos.x < 0f - m_halfScreenWidth || pos.x > m_halfScreenWidth || pos.y < 0f - m_halfScreenHeight || pos.y > m_halfScreenHeight;
	}

	/// <summary>
	/// Shows, hides and fills the distance label for a ship's remote player; ships without one get
	/// none. The label sits on the indicator, and its text is pushed toward the screen centre from
	/// the crossed edge.
	/// </summary>
	[Obfuscate]
	private void SetIndicatorLabel(scriptRocketShip rs, bool visible, Vector3 indicatorLocalPosition, IntersectionSide side)
	{
		scriptRemotePlayer remotePlayer = rs.m_remotePlayer;
		if (remotePlayer == null)
		{
			return;
		}
		if (!m_distanceLabels.ContainsKey(remotePlayer))
		{
			Camera camera = m_player.m_camera.gameObject.GetComponent<Camera>();
			GameObject body = MakeLabel(m_cameraObject.transform, PrefabDistanceLabel, true);
			UILabel newLabel = body.GetComponentInChildren<UILabel>();
			newLabel.pivot = UIWidget.Pivot.Center;
			m_distanceLabels.Add(remotePlayer, body);
		}
		GameObject distanceLabel = m_distanceLabels[remotePlayer];
		NGUITools.SetActiveChildren(distanceLabel, visible);
		NGUITools.SetActive(distanceLabel, visible);
		if (!visible)
		{
			return;
		}
		UILabel distanceText = distanceLabel.GetComponentInChildren<UILabel>();
		Vector3 textOffset = Vector3.zero;
		// With the UI rotated, the edge offsets move to the other axis and the sign depends on the
		// direction of rotation; unrotated, a Right edge moves the text 0.16 to the left, toward
		// the centre.
		if (m_uiRotatedAngle > 0.1f)
		{
			switch (side)
			{
			case IntersectionSide.Bottom:
				textOffset.x = 0.16f;
				break;
			case IntersectionSide.Top:
				textOffset.x = -0.16f;
				break;
			case IntersectionSide.Right:
				textOffset.y = 0.12f;
				break;
			case IntersectionSide.Left:
				textOffset.y = -0.12f;
				break;
			}
		}
		else if (m_uiRotatedAngle < -0.1f)
		{
			switch (side)
			{
			case IntersectionSide.Bottom:
				textOffset.x = -0.16f;
				break;
			case IntersectionSide.Top:
				textOffset.x = 0.16f;
				break;
			case IntersectionSide.Right:
				textOffset.y = -0.12f;
				break;
			case IntersectionSide.Left:
				textOffset.y = 0.12f;
				break;
			}
		}
		else
		{
			switch (side)
			{
			case IntersectionSide.Bottom:
				textOffset.y = 0.12f;
				break;
			case IntersectionSide.Top:
				textOffset.y = -0.12f;
				break;
			case IntersectionSide.Right:
				textOffset.x = -0.16f;
				break;
			case IntersectionSide.Left:
				textOffset.x = 0.16f;
				break;
			}
		}
		distanceLabel.transform.localPosition = indicatorLocalPosition;
		distanceText.transform.localPosition = textOffset;
		// The indicator's UI point is mapped back into the world at the ship's depth, so the
		// distance is from the screen edge to the ship. It is scaled by 0.05 and shown with no
		// decimals: 400 world units read "20 m".
		Vector3 worldPoint = GetGUIPointinWorld(indicatorLocalPosition, m_player.m_camera.GetComponent<Camera>());
		worldPoint.z = rs.transform.position.z;
		float distance = (rs.transform.position - worldPoint).magnitude * 0.05f;
		distanceText.text = scriptMisc.ColorCodeString(string.Format("{0:0} m", distance), remotePlayer.m_color);
	}

	/// <summary>
	/// For each other ship, takes the next pooled indicator and shows it only if the ship is off
	/// screen and the warp special is not active. The line from the own ship's UI point to the
	/// ship's point is clipped to the screen edge and the indicator is placed there. Unused pooled
	/// indicators are hidden afterwards.
	/// </summary>
	[Obfuscate]
	public void UpdateShipIndicators(Transform me, Camera worldCamera)
	{
		if (PrefabShipIndicator == null || me == null)
		{
			return;
		}
		List<Transform> instances = scriptRocketShip.sm_instances;
		Vector3 worldPointInGUI = GetWorldPointInGUI(me.position, worldCamera);
		Vector2 myPoint = new Vector2(worldPointInGUI.x, worldPointInGUI.y);
		int indicatorCount = 0;
		foreach (Transform ship in instances)
		{
			if (ship == me)
			{
				continue;
			}
			GameObject indicator = GetIndicator(indicatorCount);
			if (indicator == null)
			{
				break;
			}
			Vector3 shipPointInGUI = GetWorldPointInGUI(ship.position, worldCamera);
			bool showIndicator = IsOutOfScreen(shipPointInGUI);
			scriptRocketShip rocketShip = ship.GetComponent<scriptRocketShip>();
			if (rocketShip.NNUKE_IsSpecialWeaponActivated(scriptGameController.GUN_WARP) >= 0)
			{
				showIndicator = false;
			}
			IntersectionSide side = IntersectionSide.None;
			if (showIndicator)
			{
				Vector2 shipPoint = new Vector2(shipPointInGUI.x, shipPointInGUI.y);
				Vector2 intersection = Vector2.zero;
				// Edges are tested Top, Bottom, Left, Right and the first hit wins, so a line
				// through a corner is reported as top or bottom.
				side = GetIntersectionToViewPort(myPoint, shipPoint, out intersection, m_screenTopLeft, m_screenTopRight, m_screenBottomLeft, m_screenBottomRight);
				showIndicator = side != IntersectionSide.None;
				if (showIndicator)
				{
					// z of -8 is kept on every placed indicator.
					indicator.transform.localPosition = new Vector3(intersection.x, intersection.y, -8f);
				}
				Transform icon = indicator.transform.Find("Icon");
				UISprite iconSprite = icon.GetComponent<UISprite>();
				iconSprite.color = scriptRocketShip.NNUKE_GetColorFromShip(rocketShip);
			}
			// When no edge is found, visible is false, so the stale indicator position passed here
			// is not shown.
			SetIndicatorLabel(rocketShip, showIndicator, indicator.transform.localPosition, side);
			NGUITools.SetActiveChildren(indicator, showIndicator);
			NGUITools.SetActive(indicator, showIndicator);
			indicatorCount++;
		}
		for (int i = indicatorCount; i < m_shipIndicators.Count; i++)
		{
			NGUITools.SetActiveChildren(m_shipIndicators[i], false);
			NGUITools.SetActive(m_shipIndicators[i], false);
		}
	}

	/// <summary>
	/// The offset is computed first because both label placements add it. When player names are
	/// off, the pooled ship labels are not touched.
	/// </summary>
	[Obfuscate]
	public void UpdateLabels()
	{
		UpdateLabelOffset();
		UpdateKillLabelPositions();
		if (scriptSaveGameManager.sm_showPlayersNames)
		{
			UpdateShipLabels();
		}
	}

	/// <summary>
	/// Parents a new label and sizes it for the world camera's rect: a rect 1 wide and 0.5 high
	/// doubles the scale. scaleDown also multiplies by the UI camera rect's smaller side, and the
	/// label is rotated by m_uiRotatedAngle to match the UI.
	/// </summary>
	[Obfuscate]
	private GameObject MakeLabel(Transform parent, GameObject prefab, bool scaleDown = false)
	{
		GameObject label = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Camera camera = m_player.m_camera.gameObject.GetComponent<Camera>();
		label.transform.parent = parent;
		if (camera.rect.width > camera.rect.height + 0.1f)
		{
			label.transform.localScale *= camera.rect.width / camera.rect.height;
		}
		if (scaleDown)
		{
			float scale = Mathf.Min(m_camera.rect.width, m_camera.rect.height);
			label.transform.localScale *= scale;
		}
		label.transform.RotateAround(Vector3.forward, m_uiRotatedAngle);
		return label;
	}

	[Obfuscate]
	private void RemoveExpiredKillLabels()
	{
		// Keys are gathered first because removing entries while enumerating a Dictionary throws.
		List<scriptRemotePlayer> expired = new List<scriptRemotePlayer>();
		foreach (KeyValuePair<scriptRemotePlayer, KeyValuePair<float, GameObject>> killLabel in m_killLabels)
		{
			if (killLabel.Value.Key < Time.time)
			{
				expired.Add(killLabel.Key);
			}
		}
		foreach (scriptRemotePlayer remotePlayer in expired)
		{
			Object.DestroyObject(m_killLabels[remotePlayer].Value);
			m_killLabels.Remove(remotePlayer);
		}
	}

	/// <summary>
	/// Pins each kill label to its player's last kill position every frame, raised by the label
	/// offset.
	/// </summary>
	[Obfuscate]
	private void UpdateKillLabelPositions()
	{
		Camera camera = m_player.m_camera.gameObject.GetComponent<Camera>();
		foreach (KeyValuePair<scriptRemotePlayer, KeyValuePair<float, GameObject>> killLabel in m_killLabels)
		{
			Vector3 worldPointInGUI = GetWorldPointInGUI(killLabel.Key.m_lastKilledPosition, camera);
			killLabel.Value.Value.transform.localPosition = worldPointInGUI + m_labelOffset;
		}
	}

	/// <summary>
	/// Makes one label for each remote player with kill text and no current label; it expires one
	/// second later.
	/// </summary>
	[Obfuscate]
	private void MakeNewKillLabels()
	{
		foreach (scriptRemotePlayer remotePlayer in scriptMatchData.sm_playerList)
		{
			if (!string.IsNullOrEmpty(remotePlayer.m_lastKilledByWithColor) && !m_killLabels.ContainsKey(remotePlayer))
			{
				Camera camera = m_player.m_camera.gameObject.GetComponent<Camera>();
				GameObject killLabel = MakeLabel(m_cameraObject.transform, PrefabShipLabel);
				UILabel label = killLabel.GetComponentInChildren<UILabel>();
				label.text = remotePlayer.m_lastKilledByWithColor;
				m_killLabels.Add(remotePlayer, new KeyValuePair<float, GameObject>(Time.time + 1f, killLabel));
			}
		}
	}

	[Obfuscate]
	private void UpdateLabelOffset()
	{
		Camera camera = m_player.m_camera.gameObject.GetComponent<Camera>();
		// 57.29578 converts the radian angle to degrees, so the offset points up in the rotated
		// UI.
		Quaternion rotation = Quaternion.AngleAxis(57.29578f * m_uiRotatedAngle, Vector3.forward);
		// Offset length is labelY × (500 / orthographicSize) × screenHeight: labelY 0.1, size 50
		// and height 720 give 720. A larger orthographic size gives a smaller offset.
		float offsetLength = m_labelLocalOffsetY * (500f / camera.orthographicSize) * m_screenHeight;
		m_labelOffset = rotation * (offsetLength * Vector3.up);
	}

	/// <summary>
	/// Places a pooled label over each other ship whose remote player allows labels, creating
	/// labels as needed. Text and colour are refreshed only for live ships, so a dead ship's label
	/// keeps its last text. Labels past the count used this frame are destroyed and cut from the
	/// pool.
	/// </summary>
	[Obfuscate]
	private void UpdateShipLabels()
	{
		Transform myShip = m_player.m_rocketShip;
		int labelCount = 0;
		List<Transform> instances = scriptRocketShip.sm_instances;
		for (int i = 0; i < instances.Count; i++)
		{
			Transform ship = instances[i];
			if (ship == myShip)
			{
				continue;
			}
			scriptRocketShip rocketShip = ship.GetComponent<scriptRocketShip>();
			if (rocketShip != null && rocketShip.m_remotePlayer != null && !rocketShip.m_remotePlayer.m_labelVisibility)
			{
				continue;
			}
			GameObject shipLabel = null;
			if (m_shipLabels.Count > labelCount)
			{
				shipLabel = m_shipLabels[labelCount];
			}
			else
			{
				shipLabel = MakeLabel(m_cameraObject.transform, PrefabShipLabel);
				m_shipLabels.Add(shipLabel);
			}
			UILabel label = shipLabel.GetComponentInChildren<UILabel>();
			Camera camera = m_player.m_camera.gameObject.GetComponent<Camera>();
			Vector3 worldPointInGUI = GetWorldPointInGUI(ship.position, camera);
			shipLabel.transform.localPosition = worldPointInGUI + m_labelOffset;
			if (label != null && rocketShip != null && !rocketShip.m_dead)
			{
				label.text = scriptRocketShip.NNUKE_GetNameFromShip(rocketShip);
				label.color = scriptRocketShip.NNUKE_GetColorFromShip(rocketShip);
			}
			labelCount++;
		}
		for (int j = labelCount; j < m_shipLabels.Count; j++)
		{
			Object.DestroyObject(m_shipLabels[j].gameObject);
		}
		if (labelCount < m_shipLabels.Count)
		{
			m_shipLabels.RemoveRange(labelCount, m_shipLabels.Count - labelCount);
		}
	}

	/// <summary>
	/// Returns the first screen edge, in the order Top, Bottom, Left, Right, that the segment from
	/// start to end crosses, with the crossing point in intersection.
	/// </summary>
	[Obfuscate]
	private static IntersectionSide GetIntersectionToViewPort(Vector2 start, Vector2 end, out Vector2 intersection, Vector2 screenTopLeft, Vector2 screenTopRight, Vector2 screenBottomLeft, Vector2 screenBottomRight)
	{
		if (Intersects(ref screenTopLeft, ref screenTopRight, ref start, ref end, out intersection))
		{
			return IntersectionSide.Top;
		}
		if (Intersects(ref screenBottomLeft, ref screenBottomRight, ref start, ref end, out intersection))
		{
			return IntersectionSide.Bottom;
		}
		if (Intersects(ref screenTopLeft, ref screenBottomLeft, ref start, ref end, out intersection))
		{
			return IntersectionSide.Left;
		}
		if (Intersects(ref screenTopRight, ref screenBottomRight, ref start, ref end, out intersection))
		{
			return IntersectionSide.Right;
		}
		return IntersectionSide.None;
	}

	/// <summary>
	/// Segment crossing by 2D cross products; parallel or collinear segments report no crossing.
	/// fractionA is the position along a and fractionB along b, and both must be in 0 to 1. Edge
	/// (-640,360)-(640,360) and segment (0,0)-(0,720) give 0.5 for both, so the crossing is (0,
	/// 360).
	/// </summary>
	[Obfuscate]
	private static bool Intersects(ref Vector2 a1, ref Vector2 a2, ref Vector2 b1, ref Vector2 b2, out Vector2 intersection)
	{
		intersection = Vector2.zero;
		Vector2 directionA = a2 - a1;
		Vector2 directionB = b2 - b1;
		float cross = directionA.x * directionB.y - directionA.y * directionB.x;
		if (cross == 0f)
		{
			return false;
		}
		Vector2 startOffset = b1 - a1;
		float fractionA = (startOffset.x * directionB.y - startOffset.y * directionB.x) / cross;
		if (fractionA < 0f || fractionA > 1f)
		{
			return false;
		}
		float fractionB = (startOffset.x * directionA.y - startOffset.y * directionA.x) / cross;
		if (fractionB < 0f || fractionB > 1f)
		{
			return false;
		}
		intersection = a1 + fractionA * directionA;
		return true;
	}

	/// <summary>
	/// Both calls share one panel, so the description decides visibility: a title with an empty
	/// description leaves the panel hidden. Off passes null, which hides it.
	/// </summary>
	[Obfuscate]
	public void UpdateInfoBox(bool isOn)
	{
		UpdateText(m_infoBoxPanel, m_infoBoxTitle, isOn ? m_player.m_infoBoxInfoTitle : null);
		UpdateText(m_infoBoxPanel, m_infoBoxText, isOn ? m_player.m_infoBoxInfoDescription : null);
	}

	/// <summary>
	/// Box height is 111 for up to two players plus 30 per extra player: four players give 171. The
	/// scores text, set second, decides the shared panel's visibility.
	/// </summary>
	[Obfuscate]
	public void UpdateScoreBox(string players, string scores, int playersN)
	{
		if (m_scoreBoxBox == null)
		{
			return;
		}
		UpdateText(m_scoreBoxPanel, m_scoreBoxPlayers, players);
		UpdateText(m_scoreBoxPanel, m_scoreBoxScores, scores);
		float height = 111f;
		if (playersN > 2)
		{
			height += (float)(playersN - 2) * 30f;
		}
		Vector3 localScale = m_scoreBoxBox.transform.localScale;
		if (localScale.y != height)
		{
			m_scoreBoxBox.transform.localScale = new Vector3(localScale.x, height, localScale.z);
		}
	}

	/// <summary>
	/// Gun numbers outside 0 to GUNS_MAX-1 get an empty sprite name. Each icon is sized to its
	/// atlas sprite's inner rect times the atlas texture size, at a quarter: 0.125 of a 512 texture
	/// gives 64, scaled to 16.
	/// </summary>
	[Obfuscate]
	public void UpdateWeaponIcons()
	{
		int gun1 = m_player.GetGun1();
		int gun2 = m_player.GetGun2();
		if (!(m_weaponIcon1 == null) && !(m_weaponIcon2 == null))
		{
			m_weaponIcon1.spriteName = ((gun1 > -1 && gun1 < scriptGameController.GUNS_MAX) ? m_gunIconMappings[gun1] : string.Empty);
			m_weaponIcon2.spriteName = ((gun2 > -1 && gun2 < scriptGameController.GUNS_MAX) ? m_gunIconMappings[gun2] : string.Empty);
			float iconScale = 0.25f;
			UIAtlas.Sprite atlasSprite = m_weaponIcon1.GetAtlasSprite();
			UIAtlas.Sprite atlasSprite2 = m_weaponIcon2.GetAtlasSprite();
			m_weapon1.transform.localScale = new Vector3(atlasSprite.inner.width * m_weaponIcon1.atlas.texture.width * iconScale, atlasSprite.inner.height * m_weaponIcon1.atlas.texture.height * iconScale, 1f);
			m_weapon2.transform.localScale = new Vector3(atlasSprite2.inner.width * m_weaponIcon2.atlas.texture.width * iconScale, atlasSprite2.inner.height * m_weaponIcon2.atlas.texture.height * iconScale, 1f);
		}
	}

	/// <summary>
	/// Empty or null text hides the panel and leaves the old label text; a null panel or label does
	/// nothing.
	/// </summary>
	[Obfuscate]
	private void UpdateText(GameObject obj, UILabel label, string text)
	{
		if (!(obj == null) && !(label == null))
		{
			bool visible = !string.IsNullOrEmpty(text);
			NGUITools.SetActiveChildren(obj, visible);
			NGUITools.SetActive(obj, visible);
			if (visible)
			{
				label.text = text;
			}
		}
	}

	/// <summary>
	/// The state is recorded before switching the controls, so Update and UpdatePlayerLanded see it
	/// at once.
	/// </summary>
	[Obfuscate]
	private void SetLandedButtonsState(bool state)
	{
		m_landedButtonsVisible = state;
		foreach (GameObject landingSwitchControl in m_landingSwitchControls)
		{
			if (landingSwitchControl != null)
			{
				NGUITools.SetActiveChildren(landingSwitchControl, state);
				NGUITools.SetActive(landingSwitchControl, state);
			}
		}
	}

	/// <summary>
	/// Pressing left clears right so only one turn direction is held; each release clears only its
	/// own flag.
	/// </summary>
	public void OnButtonMessageLeft()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonRightDown = false;
			m_player.m_buttonLeftDown = true;
		}
	}

	public void OnButtonMessageLeftRelease()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonLeftDown = false;
		}
	}

	public void OnButtonMessageRight()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonLeftDown = false;
			m_player.m_buttonRightDown = true;
		}
	}

	public void OnButtonMessageRightRelease()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonRightDown = false;
		}
	}

	/// <summary>
	/// Thrust, fire and zoom buttons set a held flag on press and clear it on release.
	/// </summary>
	public void OnButtonMessageThrust()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonThrustDown = true;
		}
	}

	public void OnButtonMessageThrustRelease()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonThrustDown = false;
		}
	}

	public void OnButtonMessageWeapon1()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonFire1Down = true;
		}
	}

	public void OnButtonMessageWeapon1Release()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonFire1Down = false;
		}
	}

	public void OnButtonMessageWeapon2()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonFire2Down = true;
		}
	}

	public void OnButtonMessageWeapon2Release()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonFire2Down = false;
		}
	}

	public void OnButtonZoomOutPress()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonZoomOutDown = true;
		}
	}

	public void OnButtonZoomOutRelease()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonZoomOutDown = false;
		}
	}

	public void OnButtonZoomInPress()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonZoomInDown = true;
		}
	}

	public void OnButtonZoomInRelease()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonZoomInDown = false;
		}
	}

	/// <summary>
	/// Weapon down and up buttons set the gun's minus and plus change flags.
	/// </summary>
	public void OnButtonMessageWeapon1Down()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonChangeGun1MinusEnabled = true;
		}
	}

	public void OnButtonMessageWeapon1Up()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonChangeGun1PlusEnabled = true;
		}
	}

	public void OnButtonMessageWeapon2Up()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonChangeGun2PlusEnabled = true;
		}
	}

	public void OnButtonMessageWeapon2Down()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonChangeGun2MinusEnabled = true;
		}
	}

	/// <summary>
	/// ShipUp sets the left change flag and ShipDown the right one.
	/// </summary>
	public void OnButtonMessageShipUp()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonChangeShipLeftEnabled = true;
		}
	}

	public void OnButtonMessageShipDown()
	{
		if (!m_player.m_ai)
		{
			m_player.m_buttonChangeShipRightEnabled = true;
		}
	}

	/// <summary>
	/// Suicide is accepted only while the death counter is not positive and a rocket ship exists.
	/// </summary>
	public void OnButtonMessageSuicide()
	{
		if (!m_player.m_ai && !(m_player.m_deathCounter > 0f) && !(m_player.m_rocketShip == null))
		{
			m_player.m_buttonSuicideEnabled = true;
		}
	}

	/// <summary>
	/// Exit is not gated by m_player.m_ai.
	/// </summary>
	public void OnButtonMessageExit()
	{
		m_player.m_buttonExitEnabled = true;
	}

	/// <summary>
	/// Stores the choice in the static profile array for this local player; Update applies it on
	/// its next call.
	/// </summary>
	public void OnCheckboxControlsVisible(bool visible)
	{
		m_wantedInFlightGUIVisiblity = visible;
		scriptPlayerProfiles.sm_showInFlightHUD[m_player.m_localPlayerIndex] = visible;
	}

	/// <summary>
	/// Sets the preference and the checkbox together without writing the profile array.
	/// </summary>
	public void InitInFlightHUDCheckbox(bool mode)
	{
		m_wantedInFlightGUIVisiblity = mode;
		m_checkBoxInFlightGUI.isChecked = mode;
	}

	/// <summary>
	/// The clockwise map moves each side, corners included, one quarter turn; the counter-clockwise
	/// map is its inverse (Bottom to Left one way, Left to Bottom the other), and Center maps to
	/// itself.
	/// </summary>
	static scriptPlayerControlButtons()
	{
		Dictionary<UIAnchor.Side, UIAnchor.Side> dictionary = new Dictionary<UIAnchor.Side, UIAnchor.Side>();
		dictionary.Add(UIAnchor.Side.Bottom, UIAnchor.Side.Left);
		dictionary.Add(UIAnchor.Side.BottomLeft, UIAnchor.Side.TopLeft);
		dictionary.Add(UIAnchor.Side.Left, UIAnchor.Side.Top);
		dictionary.Add(UIAnchor.Side.TopLeft, UIAnchor.Side.TopRight);
		dictionary.Add(UIAnchor.Side.Top, UIAnchor.Side.Right);
		dictionary.Add(UIAnchor.Side.TopRight, UIAnchor.Side.BottomRight);
		dictionary.Add(UIAnchor.Side.Right, UIAnchor.Side.Bottom);
		dictionary.Add(UIAnchor.Side.BottomRight, UIAnchor.Side.BottomLeft);
		dictionary.Add(UIAnchor.Side.Center, UIAnchor.Side.Center);
		sm_anchorMapClockWise90 = dictionary;
		dictionary = new Dictionary<UIAnchor.Side, UIAnchor.Side>();
		dictionary.Add(UIAnchor.Side.Bottom, UIAnchor.Side.Right);
		dictionary.Add(UIAnchor.Side.BottomLeft, UIAnchor.Side.BottomRight);
		dictionary.Add(UIAnchor.Side.Left, UIAnchor.Side.Bottom);
		dictionary.Add(UIAnchor.Side.TopLeft, UIAnchor.Side.BottomLeft);
		dictionary.Add(UIAnchor.Side.Top, UIAnchor.Side.Left);
		dictionary.Add(UIAnchor.Side.TopRight, UIAnchor.Side.TopLeft);
		dictionary.Add(UIAnchor.Side.Right, UIAnchor.Side.Top);
		dictionary.Add(UIAnchor.Side.BottomRight, UIAnchor.Side.TopRight);
		dictionary.Add(UIAnchor.Side.Center, UIAnchor.Side.Center);
		sm_anchorMapCounterClockWise90 = dictionary;
		sm_shipButtonOffset = new Vector3(75f, 0f, 0f);
	}
}
