using System.Collections.Generic;
using Obfuscar;
using UnityEngine;

public sealed class scriptPlayerControlButtons : MonoBehaviour
{
	private enum IntersectionSide
	{
		None = 0,
		Left = 1,
		Right = 2,
		Top = 3,
		Bottom = 4,
	}

	public scriptPlayer m_player;

	private scriptPlayerInput m_playerInput;

	public GameObject PrefabShipIndicator;

	public GameObject PrefabShipLabel;

	public GameObject PrefabDistanceLabel;

	public Transform m_loadingScreen;

	[SerializeField]
	private List<GameObject> m_landingSwitchControls = new List<GameObject>();

	[SerializeField]
	private bool m_wantedInFlightGUIVisiblity;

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

	private float m_originalScale;

	private float m_originalScaleGunOverheat1;

	private float m_originalScaleGunOverheat2;

	private GameObject m_cameraObject;

	private Camera m_camera;

	[SerializeField]
	private List<GameObject> m_inFlightGUIElements = new List<GameObject>();

	[SerializeField]
	private List<GameObject> m_inFlightVisibleWhenLanded = new List<GameObject>();

	[SerializeField]
	private bool m_currentInFlightGUIVisiblity = true;

	[SerializeField]
	private bool m_landedButtonsVisible;

	private float m_screenHeight;

	private float m_screenWidth;

	private float m_halfScreenHeight;

	private float m_halfScreenWidth;

	private Vector2 m_screenTopLeft;

	private Vector2 m_screenTopRight;

	private Vector2 m_screenBottomLeft;

	private Vector2 m_screenBottomRight;

	private float m_uiRotatedAngle;

	private float m_labelLocalOffsetY;

	private static Dictionary<UIAnchor.Side, UIAnchor.Side> sm_anchorMapClockWise90;

	private static Dictionary<UIAnchor.Side, UIAnchor.Side> sm_anchorMapCounterClockWise90;

	private float m_warningTimerHealth;

	private float m_warningTimerFuel;

	private List<GameObject> m_shipIndicators = new List<GameObject>();

	private List<GameObject> m_shipLabels = new List<GameObject>();

	private string[] m_gunIconMappings = new string[14];

	private List<GameObject> m_ouyaButtonImages = new List<GameObject>();

	private static Vector3 sm_shipButtonOffset;

	private Color sm_gunOverheatColor0 = new Color(1f, 1f, 0f);

	private Color sm_gunOverheatColor1 = new Color(1f, 0f, 0f);

	private Dictionary<scriptRemotePlayer, GameObject> m_distanceLabels = new Dictionary<scriptRemotePlayer, GameObject>();

	private Dictionary<scriptRemotePlayer, KeyValuePair<float, GameObject>> m_killLabels = new Dictionary<scriptRemotePlayer, KeyValuePair<float, GameObject>>();

	private Vector3 m_labelOffset = Vector3.zero;

	private void Awake()
	{
		GameObject gameObject = base.gameObject.transform.parent.gameObject;
		m_player.m_playerButtons = this;
		m_player.m_uiRoot = gameObject.transform;
		m_playerInput = m_player.GetComponent<scriptPlayerInput>();
		if (m_player.m_usedPlayerProfileID >= 10 || m_player.m_usedPlayerProfileID < 0)
		{
			return;
		}
		GameObject turningRight = scriptMisc.FindChildRecursive(gameObject, "Panel, Turning - Right", true);
		GameObject turningLeft = scriptMisc.FindChildRecursive(gameObject, "Panel, Turning - Left", true);
		GameObject objLeft = scriptMisc.FindChildRecursive(gameObject, "Panel, Weapons - Left", true);
		GameObject objRight = scriptMisc.FindChildRecursive(gameObject, "Panel, Weapons - Right", true);
		GameObject activePanel = null;
		GameObject inactivePanel = null;
		Debug.Log("m_player.m_usedPlayerProfileID = " + m_player.m_usedPlayerProfileID);
		if (scriptPlayerProfiles.sm_handedness[m_player.m_usedPlayerProfileID] == scriptPlayerProfiles.Handedness.Left)
		{
			activePanel = objLeft;
			inactivePanel = turningRight;
			NGUITools.SetActiveChildren(objRight, false);
			NGUITools.SetActiveChildren(turningLeft, false);
			NGUITools.SetActive(objRight, false);
			NGUITools.SetActive(turningLeft, false);
		}
		else
		{
			activePanel = objRight;
			inactivePanel = turningLeft;
			NGUITools.SetActiveChildren(objLeft, false);
			NGUITools.SetActiveChildren(turningRight, false);
			NGUITools.SetActive(objLeft, false);
			NGUITools.SetActive(turningRight, false);
		}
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
		m_shipLeftButton = scriptMisc.FindChildRecursive(gameObject, "buttonShip_down", false);
		m_shipRightButton = scriptMisc.FindChildRecursive(gameObject, "buttonShip_up", false);
		m_wantedInFlightGUIVisiblity = scriptPlayerProfiles.sm_showInFlightHUD[m_player.m_localPlayerIndex];
		m_checkBoxInFlightGUI = scriptMisc.FindChildRecursive(gameObject, "CheckBoxInFlightGUI", true).GetComponent<UICheckbox>();
		m_checkBoxInFlightGUI.isChecked = m_wantedInFlightGUIVisiblity;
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
		GameObject gameObject2 = scriptMisc.FindChildRecursive(gameObject, "buttonZoomOut", true);
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(gameObject2, "Background", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(gameObject2, "Image", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(gameObject2, "ouyaRoot", true));
		gameObject2 = scriptMisc.FindChildRecursive(gameObject, "buttonZoomIn", true);
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(gameObject2, "Background", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(gameObject2, "Image", true));
		m_landingSwitchControls.Add(scriptMisc.FindChildRecursive(gameObject2, "ouyaRoot", true));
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
		m_fuelBox = scriptMisc.FindChildRecursive(gameObject, "fuelBox", true);
		m_healthBox = scriptMisc.FindChildRecursive(gameObject, "healthBox", true);
		m_gunOverheatBox1 = scriptMisc.FindChildRecursive(activePanel, "gunOverheatBox1", false);
		m_gunOverheatBox2 = scriptMisc.FindChildRecursive(activePanel, "gunOverheatBox2", false);
		m_originalScale = m_fuelBox.transform.localScale.x;
		m_originalScaleGunOverheat1 = m_gunOverheatBox1.transform.localScale.y;
		m_originalScaleGunOverheat2 = m_gunOverheatBox2.transform.localScale.x;
		m_spriteWarningFuelLow = scriptMisc.FindChildRecursive(gameObject, "SpriteWarningFuelLow", true);
		m_spriteWarningHealthLow = scriptMisc.FindChildRecursive(gameObject, "SpriteWarningHealthLow", true);
		m_scoreBoxPanel = scriptMisc.FindChildRecursive(gameObject, "scoreBoxPanel", true);
		m_scoreBoxBox = scriptMisc.FindChildRecursive(gameObject, "scoreBoxBox", true);
		m_infoBoxPanel = scriptMisc.FindChildRecursive(gameObject, "infoBoxPanel", true);
		m_scoreBoxPlayers = scriptMisc.FindChildRecursive(gameObject, "scoreBoxPlayers", true).GetComponent<UILabel>();
		m_scoreBoxScores = scriptMisc.FindChildRecursive(gameObject, "scoreBoxScores", true).GetComponent<UILabel>();
		m_infoBoxText = scriptMisc.FindChildRecursive(gameObject, "infoBoxText", true).GetComponent<UILabel>();
		m_infoBoxTitle = scriptMisc.FindChildRecursive(gameObject, "infoBoxTitle", true).GetComponent<UILabel>();
		m_weapon1 = scriptMisc.FindChildRecursive(activePanel, "iconWeapon1", false);
		m_weapon2 = scriptMisc.FindChildRecursive(activePanel, "iconWeapon2", false);
		m_weaponIcon1 = m_weapon1.GetComponent<UISprite>();
		m_weaponIcon2 = m_weapon2.GetComponent<UISprite>();
		m_cameraObject = scriptMisc.FindChildRecursive(gameObject, "Camera", true);
		m_camera = m_cameraObject.GetComponent<Camera>();
		UICamera component = m_cameraObject.GetComponent<UICamera>();
		component.submitKey0 = m_playerInput.NGUISubmitKey0;
		component.submitKey1 = m_playerInput.NGUISubmitKey1;
		component.cancelKey0 = m_playerInput.NGUICancelKey0;
		component.cancelKey1 = m_playerInput.NGUICancelKey1;
		component.horizontalAxisName = m_playerInput.NGUIAxisNameHorizontal;
		component.verticalAxisName = m_playerInput.NGUIAxisNameVertical;
		GameObject[] array = GameObject.FindGameObjectsWithTag("OuyaButton");
		foreach (GameObject item in array)
		{
			m_ouyaButtonImages.Add(item);
		}
		GameObject gameObject3 = scriptMisc.FindChildRecursive(PrefabShipLabel, "label", true);
		if (gameObject3 != null)
		{
			m_labelLocalOffsetY = gameObject3.transform.localPosition.y;
		}
	}

	public void RotateButtonsNinetyDegrees(bool clockWise)
	{
		float num = (clockWise ? (-Mathf.PI / 2f) : (Mathf.PI / 2f));
		Dictionary<UIAnchor.Side, UIAnchor.Side> dictionary = ((!clockWise) ? sm_anchorMapCounterClockWise90 : sm_anchorMapClockWise90);
		m_uiRotatedAngle = num;
		UIAnchor[] componentsInChildren = base.gameObject.transform.parent.GetComponentsInChildren<UIAnchor>();
		foreach (UIAnchor obj in componentsInChildren)
		{
			obj.side = dictionary[obj.side];
			obj.transform.RotateAround(Vector3.forward, num);
		}
	}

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
		foreach (GameObject item in m_inFlightVisibleWhenLanded)
		{
			NGUITools.SetActiveChildren(item, m_landedButtonsVisible || m_currentInFlightGUIVisiblity);
		}
	}

	private void AssignGamepadMappingsToButtons()
	{
		GameObject gameObject = base.gameObject.transform.parent.gameObject;
		foreach (KeyValuePair<string, KeyCode> item in m_playerInput.m_gamepadButtonMap)
		{
			GameObject gameObject2 = scriptMisc.FindChildRecursive(gameObject, item.Key, false);
			if (gameObject2 != null)
			{
				UIButtonKeyBinding component = gameObject2.GetComponent<UIButtonKeyBinding>();
				if (component != null)
				{
					component.keyCode = item.Value;
				}
			}
		}
	}

	private void SetOuyaButtonVisiblity(bool flag)
	{
		foreach (GameObject ouyaButtonImage in m_ouyaButtonImages)
		{
			NGUITools.SetActiveChildren(ouyaButtonImage, flag);
			NGUITools.SetActive(ouyaButtonImage, flag);
		}
	}

	private void Start()
	{
		AssignGamepadMappingsToButtons();
		UIRoot component = base.gameObject.transform.parent.GetComponent<UIRoot>();
		m_screenHeight = component.manualHeight;
		m_screenWidth = m_screenHeight * m_camera.aspect;
		m_halfScreenWidth = 0.5f * m_screenWidth;
		m_halfScreenHeight = 0.5f * m_screenHeight;
		m_screenTopLeft = new Vector2(0f - m_halfScreenWidth, m_halfScreenHeight);
		m_screenTopRight = new Vector2(m_halfScreenWidth, m_halfScreenHeight);
		m_screenBottomLeft = new Vector2(0f - m_halfScreenWidth, 0f - m_halfScreenHeight);
		m_screenBottomRight = new Vector2(m_halfScreenWidth, 0f - m_halfScreenHeight);
		UpdateWeaponIcons();
		m_landedButtonsVisible = true;
		UpdatePlayerLanded(false, Vector3.zero, null);
	}

	public void Update()
	{
		if (m_playerInput.GetPositiveActivation(m_playerInput.AxisThrusting, false) || m_playerInput.GetPositiveActivation(m_playerInput.AxisThrustingAlt, false))
		{
			m_player.m_buttonThrustEnabled = true;
		}
		UpdateInFlightGUIVisibility(m_wantedInFlightGUIVisiblity || m_landedButtonsVisible);
		SetOuyaButtonVisiblity(false);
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
		RemoveExpiredKillLabels();
		MakeNewKillLabels();
	}

	[Obfuscate]
	private GameObject GetIndicator(int index)
	{
		if ((bool)PrefabShipIndicator)
		{
			if (index < m_shipIndicators.Count)
			{
				return m_shipIndicators[index];
			}
			GameObject gameObject = Object.Instantiate(PrefabShipIndicator, Vector3.zero, Quaternion.identity);
			gameObject.transform.parent = m_cameraObject.transform;
			float num = Mathf.Min(m_camera.rect.height, m_camera.rect.width);
			gameObject.transform.localScale = num * Vector3.one;
			NGUITools.SetActiveChildren(gameObject, false);
			NGUITools.SetActive(gameObject, false);
			m_shipIndicators.Add(gameObject);
			return gameObject;
		}
		return null;
	}

	[Obfuscate]
	private void RunBoxMeter(GameObject meter, float pct, float originalScale, bool horizontal, Color c1, Color c2)
	{
		float num = 1f;
		if (pct > 1f)
		{
			pct = 1f;
		}
		if (pct <= 0f)
		{
			pct = 0.0001f;
			num = 0f;
		}
		Vector3 localScale = meter.transform.localScale;
		Vector3 vector = new Vector3(localScale.x, localScale.y, localScale.z);
		if (horizontal)
		{
			vector.x = originalScale * pct;
		}
		else
		{
			vector.y = originalScale * pct;
		}
		if (vector != localScale)
		{
			meter.transform.localScale = vector;
		}
		UISlicedSprite component = meter.GetComponent<UISlicedSprite>();
		Color color = Color.Lerp(c1, c2, pct);
		color.a = num;
		if (component.color != color)
		{
			component.color = color;
		}
	}

	[Obfuscate]
	public void UpdateHealthAndFuelAndGunOverheat(float healthPct, float fuelPct, float gunOverheatPct1, float gunOverheatPct2, float deltaTime)
	{
		if (m_healthBox == null || m_fuelBox == null)
		{
			return;
		}
		UISlicedSprite component = m_healthBox.GetComponent<UISlicedSprite>();
		RunBoxMeter(m_healthBox, healthPct, m_originalScale, true, component.color, component.color);
		component = m_fuelBox.GetComponent<UISlicedSprite>();
		RunBoxMeter(m_fuelBox, fuelPct, m_originalScale, true, component.color, component.color);
		if (!m_currentInFlightGUIVisiblity)
		{
			gunOverheatPct1 = -0.1f;
			gunOverheatPct2 = -0.1f;
		}
		RunBoxMeter(m_gunOverheatBox1, gunOverheatPct1, m_originalScaleGunOverheat1, false, sm_gunOverheatColor0, sm_gunOverheatColor1);
		RunBoxMeter(m_gunOverheatBox2, gunOverheatPct2, m_originalScaleGunOverheat2, true, sm_gunOverheatColor0, sm_gunOverheatColor1);
		if (healthPct < 0.2f && healthPct > 0f)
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
		if (fuelPct < 0.2f && healthPct > 0f)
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

	[Obfuscate]
	private Vector3 GetWorldPointInGUI(Vector3 worldPos, Camera cam)
	{
		Vector3 vector = cam.WorldToScreenPoint(worldPos);
		Vector3 vector2 = m_camera.ScreenToViewportPoint(vector);
		return new Vector3(m_screenWidth * (vector2.x - 0.5f), m_screenHeight * (vector2.y - 0.5f), 0f);
	}

	[Obfuscate]
	private Vector3 GetGUIPointinWorld(Vector3 guiPos, Camera cam)
	{
		Vector3 position = new Vector3(guiPos.x / m_screenWidth + 0.5f, guiPos.y / m_screenHeight + 0.5f, 0f);
		Vector3 position2 = m_camera.ViewportToScreenPoint(position);
		return cam.ScreenToWorldPoint(position2);
	}

	[Obfuscate]
	private bool IsOutOfScreen(Vector3 pos)
	{
		return pos.x < 0f - m_halfScreenWidth || pos.x > m_halfScreenWidth || pos.y < 0f - m_halfScreenHeight || pos.y > m_halfScreenHeight;
	}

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
			Camera component = m_player.m_camera.gameObject.GetComponent<Camera>();
			GameObject body = MakeLabel(m_cameraObject.transform, PrefabDistanceLabel, true);
			UILabel componentInChildren = body.GetComponentInChildren<UILabel>();
			componentInChildren.pivot = UIWidget.Pivot.Center;
			m_distanceLabels.Add(remotePlayer, body);
		}
		GameObject gameObject = m_distanceLabels[remotePlayer];
		NGUITools.SetActiveChildren(gameObject, visible);
		NGUITools.SetActive(gameObject, visible);
		if (!visible)
		{
			return;
		}
		UILabel componentInChildren2 = gameObject.GetComponentInChildren<UILabel>();
		Vector3 textOffset = Vector3.zero;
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
		gameObject.transform.localPosition = indicatorLocalPosition;
		componentInChildren2.transform.localPosition = textOffset;
		Vector3 worldPoint = GetGUIPointinWorld(indicatorLocalPosition, m_player.m_camera.GetComponent<Camera>());
		worldPoint.z = rs.transform.position.z;
		float num = (rs.transform.position - worldPoint).magnitude * 0.05f;
		componentInChildren2.text = scriptMisc.ColorCodeString(string.Format("{0:0} m", num), remotePlayer.m_color);
	}

	[Obfuscate]
	public void UpdateShipIndicators(Transform me, Camera worldCamera)
	{
		if (PrefabShipIndicator == null || me == null)
		{
			return;
		}
		List<Transform> instances = scriptRocketShip.sm_instances;
		Vector3 worldPointInGUI = GetWorldPointInGUI(me.position, worldCamera);
		Vector2 vector = new Vector2(worldPointInGUI.x, worldPointInGUI.y);
		int num = 0;
		foreach (Transform item in instances)
		{
			if (item == me)
			{
				continue;
			}
			GameObject indicator = GetIndicator(num);
			if (indicator == null)
			{
				break;
			}
			Vector3 worldPointInGUI2 = GetWorldPointInGUI(item.position, worldCamera);
			bool flag = IsOutOfScreen(worldPointInGUI2);
			scriptRocketShip component = item.GetComponent<scriptRocketShip>();
			if (component.NNUKE_IsSpecialWeaponActivated(10) >= 0)
			{
				flag = false;
			}
			IntersectionSide side = IntersectionSide.None;
			if (flag)
			{
				Vector2 vector2 = new Vector2(worldPointInGUI2.x, worldPointInGUI2.y);
				Vector2 intersection = Vector2.zero;
				side = GetIntersectionToViewPort(vector, vector2, out intersection, m_screenTopLeft, m_screenTopRight, m_screenBottomLeft, m_screenBottomRight);
				flag = side != IntersectionSide.None;
				if (flag)
				{
					indicator.transform.localPosition = new Vector3(intersection.x, intersection.y, -8f);
				}
				Transform transform = indicator.transform.Find("Icon");
				UISprite component2 = transform.GetComponent<UISprite>();
				component2.color = scriptRocketShip.NNUKE_GetColorFromShip(component);
			}
			SetIndicatorLabel(component, flag, indicator.transform.localPosition, side);
			NGUITools.SetActiveChildren(indicator, flag);
			NGUITools.SetActive(indicator, flag);
			num++;
		}
		for (int i = num; i < m_shipIndicators.Count; i++)
		{
			NGUITools.SetActiveChildren(m_shipIndicators[i], false);
			NGUITools.SetActive(m_shipIndicators[i], false);
		}
	}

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

	[Obfuscate]
	private GameObject MakeLabel(Transform parent, GameObject prefab, bool scaleDown = false)
	{
		GameObject gameObject = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		Camera component = m_player.m_camera.gameObject.GetComponent<Camera>();
		gameObject.transform.parent = parent;
		if (component.rect.width > component.rect.height + 0.1f)
		{
			gameObject.transform.localScale *= component.rect.width / component.rect.height;
		}
		if (scaleDown)
		{
			float num = Mathf.Min(m_camera.rect.width, m_camera.rect.height);
			gameObject.transform.localScale *= num;
		}
		gameObject.transform.RotateAround(Vector3.forward, m_uiRotatedAngle);
		return gameObject;
	}

	[Obfuscate]
	private void RemoveExpiredKillLabels()
	{
		List<scriptRemotePlayer> list = new List<scriptRemotePlayer>();
		foreach (KeyValuePair<scriptRemotePlayer, KeyValuePair<float, GameObject>> killLabel in m_killLabels)
		{
			if (killLabel.Value.Key < Time.time)
			{
				list.Add(killLabel.Key);
			}
		}
		foreach (scriptRemotePlayer item in list)
		{
			Object.DestroyObject(m_killLabels[item].Value);
			m_killLabels.Remove(item);
		}
	}

	[Obfuscate]
	private void UpdateKillLabelPositions()
	{
		Camera component = m_player.m_camera.gameObject.GetComponent<Camera>();
		foreach (KeyValuePair<scriptRemotePlayer, KeyValuePair<float, GameObject>> killLabel in m_killLabels)
		{
			Vector3 worldPointInGUI = GetWorldPointInGUI(killLabel.Key.m_lastKilledPosition, component);
			killLabel.Value.Value.transform.localPosition = worldPointInGUI + m_labelOffset;
		}
	}

	[Obfuscate]
	private void MakeNewKillLabels()
	{
		foreach (scriptRemotePlayer remotePlayer in scriptMatchData.sm_playerList)
		{
			if (!string.IsNullOrEmpty(remotePlayer.m_lastKilledByWithColor) && !m_killLabels.ContainsKey(remotePlayer))
			{
				Camera component = m_player.m_camera.gameObject.GetComponent<Camera>();
				GameObject gameObject = MakeLabel(m_cameraObject.transform, PrefabShipLabel);
				UILabel componentInChildren = gameObject.GetComponentInChildren<UILabel>();
				componentInChildren.text = remotePlayer.m_lastKilledByWithColor;
				m_killLabels.Add(remotePlayer, new KeyValuePair<float, GameObject>(Time.time + 1f, gameObject));
			}
		}
	}

	[Obfuscate]
	private void UpdateLabelOffset()
	{
		Camera component = m_player.m_camera.gameObject.GetComponent<Camera>();
		Quaternion quaternion = Quaternion.AngleAxis(57.29578f * m_uiRotatedAngle, Vector3.forward);
		float num = m_labelLocalOffsetY * (500f / component.orthographicSize) * m_screenHeight;
		m_labelOffset = quaternion * (num * Vector3.up);
	}

	[Obfuscate]
	private void UpdateShipLabels()
	{
		Transform rocketShip = m_player.m_rocketShip;
		int num = 0;
		List<Transform> instances = scriptRocketShip.sm_instances;
		for (int i = 0; i < instances.Count; i++)
		{
			Transform transform = instances[i];
			if (transform == rocketShip)
			{
				continue;
			}
			scriptRocketShip component = transform.GetComponent<scriptRocketShip>();
			if (component != null && component.m_remotePlayer != null && !component.m_remotePlayer.m_labelVisibility)
			{
				continue;
			}
			GameObject gameObject = null;
			if (m_shipLabels.Count > num)
			{
				gameObject = m_shipLabels[num];
			}
			else
			{
				gameObject = MakeLabel(m_cameraObject.transform, PrefabShipLabel);
				m_shipLabels.Add(gameObject);
			}
			UILabel componentInChildren = gameObject.GetComponentInChildren<UILabel>();
			Camera component2 = m_player.m_camera.gameObject.GetComponent<Camera>();
			Vector3 worldPointInGUI = GetWorldPointInGUI(transform.position, component2);
			gameObject.transform.localPosition = worldPointInGUI + m_labelOffset;
			if (componentInChildren != null && component != null && !component.m_dead)
			{
				componentInChildren.text = scriptRocketShip.NNUKE_GetNameFromShip(component);
				componentInChildren.color = scriptRocketShip.NNUKE_GetColorFromShip(component);
			}
			num++;
		}
		for (int j = num; j < m_shipLabels.Count; j++)
		{
			Object.DestroyObject(m_shipLabels[j].gameObject);
		}
		if (num < m_shipLabels.Count)
		{
			m_shipLabels.RemoveRange(num, m_shipLabels.Count - num);
		}
	}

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

	[Obfuscate]
	private static bool Intersects(ref Vector2 a1, ref Vector2 a2, ref Vector2 b1, ref Vector2 b2, out Vector2 intersection)
	{
		intersection = Vector2.zero;
		Vector2 vector = a2 - a1;
		Vector2 vector2 = b2 - b1;
		float num = vector.x * vector2.y - vector.y * vector2.x;
		if (num == 0f)
		{
			return false;
		}
		Vector2 vector3 = b1 - a1;
		float num2 = (vector3.x * vector2.y - vector3.y * vector2.x) / num;
		if (num2 < 0f || num2 > 1f)
		{
			return false;
		}
		float num3 = (vector3.x * vector.y - vector3.y * vector.x) / num;
		if (num3 < 0f || num3 > 1f)
		{
			return false;
		}
		intersection = a1 + num2 * vector;
		return true;
	}

	[Obfuscate]
	public void UpdateInfoBox(bool isOn)
	{
		UpdateText(m_infoBoxPanel, m_infoBoxTitle, isOn ? m_player.m_infoBoxInfoTitle : null);
		UpdateText(m_infoBoxPanel, m_infoBoxText, isOn ? m_player.m_infoBoxInfoDescription : null);
	}

	[Obfuscate]
	public void UpdateScoreBox(string players, string scores, int playersN)
	{
		if (m_scoreBoxBox == null)
		{
			return;
		}
		UpdateText(m_scoreBoxPanel, m_scoreBoxPlayers, players);
		UpdateText(m_scoreBoxPanel, m_scoreBoxScores, scores);
		float num = 111f;
		if (playersN > 2)
		{
			num += (float)(playersN - 2) * 30f;
		}
		Vector3 localScale = m_scoreBoxBox.transform.localScale;
		if (localScale.y != num)
		{
			m_scoreBoxBox.transform.localScale = new Vector3(localScale.x, num, localScale.z);
		}
	}

	[Obfuscate]
	public void UpdateWeaponIcons()
	{
		int gun = m_player.GetGun1();
		int gun2 = m_player.GetGun2();
		if (!(m_weaponIcon1 == null) && !(m_weaponIcon2 == null))
		{
			m_weaponIcon1.spriteName = ((gun > -1 && gun < 14) ? m_gunIconMappings[gun] : string.Empty);
			m_weaponIcon2.spriteName = ((gun2 > -1 && gun2 < 14) ? m_gunIconMappings[gun2] : string.Empty);
			float num = 0.25f;
			UIAtlas.Sprite atlasSprite = m_weaponIcon1.GetAtlasSprite();
			UIAtlas.Sprite atlasSprite2 = m_weaponIcon2.GetAtlasSprite();
			m_weapon1.transform.localScale = new Vector3(atlasSprite.inner.width * m_weaponIcon1.atlas.texture.width * num, atlasSprite.inner.height * m_weaponIcon1.atlas.texture.height * num, 1f);
			m_weapon2.transform.localScale = new Vector3(atlasSprite2.inner.width * m_weaponIcon2.atlas.texture.width * num, atlasSprite2.inner.height * m_weaponIcon2.atlas.texture.height * num, 1f);
		}
	}

	[Obfuscate]
	private void UpdateText(GameObject obj, UILabel label, string text)
	{
		if (!(obj == null) && !(label == null))
		{
			bool flag = !string.IsNullOrEmpty(text);
			NGUITools.SetActiveChildren(obj, flag);
			NGUITools.SetActive(obj, flag);
			if (flag)
			{
				label.text = text;
			}
		}
	}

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

	public void OnButtonMessageSuicide()
	{
		if (!m_player.m_ai && !(m_player.m_deathCounter > 0f) && !(m_player.m_rocketShip == null))
		{
			m_player.m_buttonSuicideEnabled = true;
		}
	}

	public void OnButtonMessageExit()
	{
		m_player.m_buttonExitEnabled = true;
	}

	public void OnCheckboxControlsVisible(bool flag)
	{
		m_wantedInFlightGUIVisiblity = flag;
		scriptPlayerProfiles.sm_showInFlightHUD[m_player.m_localPlayerIndex] = flag;
	}

	public void InitInFlightHUDCheckbox(bool mode)
	{
		m_wantedInFlightGUIVisiblity = mode;
		m_checkBoxInFlightGUI.isChecked = mode;
	}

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
