/// <summary>
/// Per-player component that keeps the player's gun and ship choices, AI tuning values, a copied
/// path, and the player's on-screen HUD. Start resolves HUD children under m_uiRoot through
/// LocateObjects, points every UIButtonMessage found there at m_playerButtons, then randomizes AI
/// tuning. Path points flow from m_aStar into m_pathX/m_pathY via NNUKE_CopyAStarPath, and
/// NNUKE_FindTheClosestPathNode then sets m_pathTargetNode from them. Gun and ship setters also
/// mirror values into scriptPlayerProfiles when the profile index is 0 to 9. The HUD methods read
/// the transforms LocateObjects stores and forward bar values to m_playerButtons.
/// </summary>
public sealed class scriptPlayer : UnityEngine.MonoBehaviour
{
	private UnityEngine.Transform m_spriteRound1;
	
	private UnityEngine.Transform m_spriteRound2;
	
	private UnityEngine.Transform m_spriteRound3;
	
	private UnityEngine.Transform m_spriteRoundOver;
	
	private UnityEngine.Transform m_spriteMatchOver;
	
	private UnityEngine.Transform m_labelLevelAofB;
	
	private UnityEngine.Transform m_spriteBegins;
	
	private UnityEngine.Transform m_spriteEnds;
	
	private UnityEngine.Transform m_matchLabelTimeLeft;
	
	private UnityEngine.Transform m_matchLabelRules;
	
	public UnityEngine.Transform m_camera;
	
	public bool m_cameraFollows = true;
	
	public UnityEngine.Transform m_backgroundCamera;
	
	public UnityEngine.Transform m_backgroundManager;
	
	public UnityEngine.Transform m_light;
	
	/// <summary>
	/// Default gun indices are 0 and 1. They change through SetGun1 and SetGun2, which also store
	/// them in the profile arrays.
	/// </summary>
	private int m_gun1;
	
	private int m_gun2 = 1;
	
	public scriptAStar m_aStar;
	
	public bool m_ai;
	
	public scriptRocketShip m_aiTargetRocketShip;
	
	public UnityEngine.Transform m_aiTargetBase;
	
	/// <summary>
	/// Values for m_aiState, numbered 0 to 9 in order.
	/// </summary>
	public const int AI_START = 0;
	
	public const int AI_IDLE = 1;
	
	public const int AI_ATTACK_1 = 2;
	
	public const int AI_ATTACK_2 = 3;
	
	public const int AI_ATTACK_3 = 4;
	
	public const int AI_RETREAT_1 = 5;
	
	public const int AI_RETREAT_2 = 6;
	
	public const int AI_RETREAT_3 = 7;
	
	public const int AI_RETREAT_4 = 8;
	
	public const int AI_RETREAT_5 = 9;
	
	public int m_aiState;
	
	/// <summary>
	/// These inspector defaults are replaced in Start by random values: start wait 2 to 4, turn
	/// speed 350 to 450, thrust multiplier 0.75 to 1.
	/// </summary>
	public float m_aiStartWaitS = 2f;
	
	public float m_aiBaseThrustS = 1f;
	
	public float m_aiTurnSpeed = 350f;
	
	public float m_aiThrustPowerMultiplier = 1f;
	
	/// <summary>
	/// Count of valid entries in m_pathX/m_pathY, taken from the A* component on each copy.
	/// </summary>
	public int m_pathLength;
	
	/// <summary>
	/// Set to -1 after a new path is copied, until NNUKE_FindTheClosestPathNode picks a node.
	/// </summary>
	public int m_pathTargetNode;
	
	/// <summary>
	/// Fixed capacity of 2048 points. Entry i of m_pathX pairs with entry i of m_pathY.
	/// </summary>
	public float[] m_pathX = new float[2048];
	
	public float[] m_pathY = new float[2048];
	
	public float m_aiPathTimer;
	
	public float m_aiDockTimer;
	
	public int m_probesN;
	
	public UnityEngine.Transform[] m_probes = new UnityEngine.Transform[14];
	
	[UnityEngine.HideInInspector]
	public UnityEngine.Transform m_uiRoot;
	
	[UnityEngine.HideInInspector]
	public UnityEngine.Transform m_rocketShip;
	
	private int m_rocketShipType;
	
	[UnityEngine.HideInInspector]
	public scriptPlayerControlButtons m_playerButtons;
	
	[UnityEngine.HideInInspector]
	public float m_fire1Alpha = 1f;
	
	[UnityEngine.HideInInspector]
	public float m_fire2Alpha = 1f;
	
	[UnityEngine.HideInInspector]
	public float m_fire1Timer;
	
	[UnityEngine.HideInInspector]
	public float m_fire2Timer;
	
	[UnityEngine.HideInInspector]
	public float m_deathCounter;
	
	[UnityEngine.HideInInspector]
	public float m_rocketShipAngle;
	
	[UnityEngine.HideInInspector]
	public bool m_rocketShipThrust;
	
	[UnityEngine.HideInInspector]
	public bool m_rocketShipFire1;
	
	[UnityEngine.HideInInspector]
	public bool m_rocketShipFire2;
	
	/// <summary>
	/// Ratios cached by UpdateBars(rS, deltaTime). The ship-less overload reuses the fuel and
	/// overheat ratios.
	/// </summary>
	[UnityEngine.HideInInspector]
	public float m_oldFuelPct;
	
	[UnityEngine.HideInInspector]
	public float m_oldHealthPct;
	
	[UnityEngine.HideInInspector]
	public float m_oldGunOverheatPct1;
	
	[UnityEngine.HideInInspector]
	public float m_oldGunOverheatPct2;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonLeftEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonRightEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonFire1Enabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonFire2Enabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonThrustEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonChangeGun1PlusEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonChangeGun1MinusEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonChangeGun2PlusEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonChangeGun2MinusEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonChangeShipLeftEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonChangeShipRightEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonExitEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonSuicideEnabled;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonFire1Down;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonFire2Down;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonLeftDown;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonRightDown;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonThrustDown;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonZoomOutDown;
	
	[UnityEngine.HideInInspector]
	public bool m_buttonZoomInDown;
	
	[UnityEngine.HideInInspector]
	public bool m_landedOld;
	
	/// <summary>
	/// Values for the infoType argument of SetInfoBoxData.
	/// </summary>
	public const int INFO_BOX_GUN = 0;
	
	public const int INFO_BOX_SHIP = 1;
	
	[UnityEngine.HideInInspector]
	public string m_infoBoxInfoTitle = string.Empty;
	
	[UnityEngine.HideInInspector]
	public string m_infoBoxInfoDescription = string.Empty;
	
	/// <summary>
	/// -1 means no profile. The setters mirror values only for indices 0 to 9.
	/// </summary>
	[UnityEngine.HideInInspector]
	public int m_usedPlayerProfileID = -1;
	
	[UnityEngine.HideInInspector]
	public int m_localPlayerIndex = -1;
	
	[Obfuscar.Obfuscate]
	public void NNUKE_CopyAStarPath()
	{
		// Copies the first pathLength points from the planner into this player's own arrays. The
		// next closest-node search therefore works on a stable copy.
		scriptAStar aStar = this.m_aStar;
		int pathLength = aStar.m_pathLength;
		for (int i = 0; i < pathLength; ++i)
		{
			this.m_pathX[i] = aStar.m_pathX[i];
			this.m_pathY[i] = aStar.m_pathY[i];
		}
		this.m_pathLength = pathLength;
		// Resetting the target forces a fresh nearest-node pick for the new path.
		this.m_pathTargetNode = -1;
		// Marks the planner idle once its result has been taken.
		aStar.m_state = scriptAStar.STATE_IDLE;
	}

	[Obfuscar.Obfuscate]
	public void NNUKE_FindTheClosestPathNode(scriptRocketShip rS)
	{
		// Returns with no change on an empty path, so m_pathTargetNode keeps its old value, which
		// may be -1.
		if (this.m_pathLength <= 0)
		{
			return;
		}
		UnityEngine.Vector3 position = rS.transform.position;
		float x = position.x;
		float y = position.y;
		// The squared threshold is 160 * 160 = 25600, which avoids a square root per node.
		float reachedDistanceSq = 160f;
		reachedDistanceSq *= reachedDistanceSq;
		// Node 0 seeds the search. The loop starts at 1, so node 0 never triggers the early stop.
		int closestNode = 0;
		float dx = this.m_pathX[0] - x;
		float dy = this.m_pathY[0] - y;
		float closestDistanceSq = dx * dx + dy * dy;
		for (int i = 1; i < this.m_pathLength; ++i)
		{
			dx = this.m_pathX[i] - x;
			dy = this.m_pathY[i] - y;
			float distanceSq = dx * dx + dy * dy;
			// Example: the ship is 300, 200 and 100 units from nodes 0, 1 and 2. Node 1 becomes
			// the closest, and node 2 is under 160, so the loop stops with the target at 1. The
			// node that stops the loop is never chosen itself.
			if (distanceSq < reachedDistanceSq)
			{
				break;
			}
			if (distanceSq < closestDistanceSq)
			{
				closestDistanceSq = distanceSq;
				closestNode = i;
			}
		}
		this.m_pathTargetNode = closestNode;
	}

	[Obfuscar.Obfuscate]
	public int GetGun1()
	{
		return this.m_gun1;
	}

	[Obfuscar.Obfuscate]
	public void SetGun1(int gun)
	{
		// The local value is always updated. The profile copy is written only when the profile
		// index is between 0 and 9.
		this.m_gun1 = gun;
		if (this.m_usedPlayerProfileID >= 0)
		{
			if (this.m_usedPlayerProfileID < 10)
			{
				scriptPlayerProfiles.sm_currentGun1[this.m_usedPlayerProfileID] = gun;
			}
		}
	}

	[Obfuscar.Obfuscate]
	public int GetGun2()
	{
		return this.m_gun2;
	}

	[Obfuscar.Obfuscate]
	public void SetGun2(int gun)
	{
		this.m_gun2 = gun;
		if (this.m_usedPlayerProfileID >= 0)
		{
			if (this.m_usedPlayerProfileID < 10)
			{
				scriptPlayerProfiles.sm_currentGun2[this.m_usedPlayerProfileID] = gun;
			}
		}
	}

	[Obfuscar.Obfuscate]
	public int GetRocketShipType()
	{
		return this.m_rocketShipType;
	}

	[Obfuscar.Obfuscate]
	public void SetRocketShipType(int type)
	{
		this.m_rocketShipType = type;
		if (this.m_usedPlayerProfileID >= 0)
		{
			if (this.m_usedPlayerProfileID < 10)
			{
				scriptPlayerProfiles.sm_currentRocketShipType[this.m_usedPlayerProfileID] = type;
			}
		}
	}

	private void Start()
	{
		// m_uiRoot must already be set here, because LocateObjects and the button loop both
		// dereference it.
		this.LocateObjects();
		UIButtonMessage[] buttonMessages = this.m_uiRoot.GetComponentsInChildren<UIButtonMessage>();
		for (int i = 0; i < buttonMessages.Length; ++i)
		{
			// Every button message under this player's UI is routed to this player's
			// control-buttons object.
			buttonMessages[i].target = this.m_playerButtons.gameObject;
		}
		this.m_aiStartWaitS = UnityEngine.Random.Range(2f, 4f);
		this.m_aiTurnSpeed = UnityEngine.Random.Range(350f, 450f);
		this.m_aiThrustPowerMultiplier = UnityEngine.Random.Range(0.75f, 1f);
	}

	[Obfuscar.Obfuscate]
	private void LocateObjects()
	{
		// Looks up each HUD child by name under m_uiRoot. A missing child would fail on
		// .transform.
		this.m_matchLabelTimeLeft = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "LabelMatchTimeLeft", true).transform;
		this.m_matchLabelRules = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "LabelMatchRules", true).transform;
		this.m_spriteRound1 = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "SpriteRound1", true).transform;
		this.m_spriteRound2 = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "SpriteRound2", true).transform;
		this.m_spriteRound3 = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "SpriteRound3", true).transform;
		this.m_spriteRoundOver = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "SpriteRoundOver", true).transform;
		this.m_spriteMatchOver = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "SpriteMatchOver", true).transform;
		this.m_labelLevelAofB = scriptMisc.FindChildRecursive(this.m_uiRoot.gameObject, "LabelLevelAofB", true).transform;
		int runningLevelNumber = scriptMatchData.sm_runningLevelNumber;
		int levelCount = scriptMatchData.GetLevelCount();
		// Only one round sprite stays active: level 0 shows Round1, level 1 shows Round2, and any
		// other value shows Round3.
		if (runningLevelNumber == 0)
		{
			this.m_spriteBegins = this.m_spriteRound1;
			NGUITools.SetActive(this.m_spriteRound2.gameObject, false);
			NGUITools.SetActive(this.m_spriteRound3.gameObject, false);
		}
		else if (runningLevelNumber == 1)
		{
			this.m_spriteBegins = this.m_spriteRound2;
			NGUITools.SetActive(this.m_spriteRound1.gameObject, false);
			NGUITools.SetActive(this.m_spriteRound3.gameObject, false);
		}
		else
		{
			this.m_spriteBegins = this.m_spriteRound3;
			NGUITools.SetActive(this.m_spriteRound1.gameObject, false);
			NGUITools.SetActive(this.m_spriteRound2.gameObject, false);
		}
		// Example with 3 levels: level 2 satisfies 2 >= 2 and ends with MatchOver, while levels 0
		// and 1 end with RoundOver.
		if (runningLevelNumber >= levelCount - 1)
		{
			this.m_spriteEnds = this.m_spriteMatchOver;
			NGUITools.SetActive(this.m_spriteRoundOver.gameObject, false);
		}
		else
		{
			this.m_spriteEnds = this.m_spriteRoundOver;
			NGUITools.SetActive(this.m_spriteMatchOver.gameObject, false);
		}
		if (scriptGameController.sm_this.m_testMode)
		{
			NGUITools.SetActive(this.m_labelLevelAofB.gameObject, false);
		}
		else
		{
			// Example: running level 1 of 3 gives the text LEVEL 2 of 3 - "name". The name is
			// indexed by sm_level, not by the running level number.
			UILabel levelLabel = this.m_labelLevelAofB.GetComponent<UILabel>();
			levelLabel.text = string.Concat(new object[]
			{
				"LEVEL ",
				runningLevelNumber + 1,
				" of ",
				levelCount,
				" - \"",
				scriptMatchData.sm_levelNames[scriptMatchData.sm_level],
				"\""
			});
		}
	}

	[Obfuscar.Obfuscate]
	public void SetInfoBoxData(int infoType, int infoData)
	{
		// For the gun case, infoData indexes the gun name and description tables. For the ship
		// case, the text comes from the current ship and is left unchanged when there is none.
		if (infoType == INFO_BOX_GUN)
		{
			this.m_infoBoxInfoTitle = scriptGameController.GUN_NAME[infoData];
			this.m_infoBoxInfoDescription = scriptGameController.GUN_DESCRIPTION[infoData];
		}
		else if (infoType == INFO_BOX_SHIP)
		{
			if (this.m_rocketShip != null)
			{
				string title = string.Empty;
				string description = string.Empty;
				scriptRocketShip rocketShip = this.m_rocketShip.GetComponent<scriptRocketShip>();
				rocketShip.NNUKE_GetTypeStrings(out title, out description);
				this.m_infoBoxInfoTitle = title;
				this.m_infoBoxInfoDescription = description;
			}
		}
		// Runs for every infoType, including values that match neither branch.
		this.UpdateIcons();
	}

	[Obfuscar.Obfuscate]
	public void UpdateIcons()
	{
		this.m_playerButtons.UpdateWeaponIcons();
	}

	[Obfuscar.Obfuscate]
	public void SetAlpha(float beginAlpha, float endAlpha)
	{
		// The level label takes its alpha from the value SetUISpriteAlpha returns for the begin
		// sprite.
		float a = scriptMisc.SetUISpriteAlpha(this.m_spriteBegins, 0f, 1f, beginAlpha);
		UILabel levelLabel = this.m_labelLevelAofB.GetComponent<UILabel>();
		levelLabel.alpha = a;
		scriptMisc.SetUISpriteAlpha(this.m_spriteEnds, 0f, 0.1f, endAlpha);
	}

	[Obfuscar.Obfuscate]
	public void UpdateBars(float deltaTime)
	{
		// Health is passed as 0, alongside the last cached fuel and overheat ratios.
		this.m_playerButtons.UpdateHealthAndFuelAndGunOverheat(0f, this.m_oldFuelPct, this.m_oldGunOverheatPct1, this.m_oldGunOverheatPct2, deltaTime);
	}

	[Obfuscar.Obfuscate]
	public void UpdateBars(scriptRocketShip rS, float deltaTime)
	{
		// Example: health 50 with a maximum of 200 gives 0.25. Each ratio is cached so the
		// ship-less overload can reuse it.
		this.m_oldHealthPct = rS.m_health / rS.m_healthMax;
		this.m_oldFuelPct = rS.m_fuel / rS.m_fuelMax;
		this.m_oldGunOverheatPct1 = rS.m_gunOverheat1 / rS.m_gunOverheatMax1;
		this.m_oldGunOverheatPct2 = rS.m_gunOverheat2 / rS.m_gunOverheatMax2;
		this.m_playerButtons.UpdateHealthAndFuelAndGunOverheat(this.m_oldHealthPct, this.m_oldFuelPct, this.m_oldGunOverheatPct1, this.m_oldGunOverheatPct2, deltaTime);
	}

	[Obfuscar.Obfuscate]
	public void HideBaseControls()
	{
		// Passing false to both calls hides the info box and the landed state.
		this.m_playerButtons.UpdateInfoBox(false);
		this.m_playerButtons.UpdatePlayerLanded(false, base.transform.position, null);
	}

	[Obfuscar.Obfuscate]
	public void InitMatchLabelRules(bool testMode)
	{
		// In test mode, every round and over sprite that was located is deactivated. Null checks
		// cover the case where LocateObjects has not run.
		if (testMode)
		{
			if (this.m_spriteRound1 != null)
			{
				this.m_spriteRound1.gameObject.active = false;
			}
			if (this.m_spriteRound2 != null)
			{
				this.m_spriteRound2.gameObject.active = false;
			}
			if (this.m_spriteRound3 != null)
			{
				this.m_spriteRound3.gameObject.active = false;
			}
			if (this.m_spriteRoundOver != null)
			{
				this.m_spriteRoundOver.gameObject.active = false;
			}
			if (this.m_spriteMatchOver != null)
			{
				this.m_spriteMatchOver.gameObject.active = false;
			}
		}
		if (this.m_matchLabelRules != null)
		{
			if (testMode)
			{
				this.m_matchLabelRules.gameObject.active = false;
			}
			else if (scriptMatchData.sm_scoreTarget <= 0)
			{
				this.m_matchLabelRules.gameObject.active = false;
			}
			else
			{
				this.m_matchLabelRules.gameObject.active = true;
				UILabel rulesLabel = this.m_matchLabelRules.GetComponent<UILabel>();
				rulesLabel.text = "SCORE TARGET " + scriptMatchData.sm_scoreTarget;
			}
			// Applied after the active flag is set, on every path through this block.
			scriptMisc.SetVisibility(this.m_matchLabelRules);
		}
	}

	[Obfuscar.Obfuscate]
	public void InitMatchLabelTimeLeft(bool testMode)
	{
		if (this.m_matchLabelTimeLeft != null)
		{
			if (testMode)
			{
				this.m_matchLabelTimeLeft.gameObject.active = false;
			}
			else if (scriptMatchData.sm_timeLimitM <= 0)
			{
				this.m_matchLabelTimeLeft.gameObject.active = false;
			}
			else
			{
				this.m_matchLabelTimeLeft.gameObject.active = true;
			}
			scriptMisc.SetVisibility(this.m_matchLabelTimeLeft);
			this.UpdateMatchTimeLeft(testMode);
			// When the rules label is hidden for lack of a score target, the time label's local y
			// is set to -2.
			if (scriptMatchData.sm_scoreTarget <= 0)
			{
				this.m_matchLabelTimeLeft.localPosition = new UnityEngine.Vector3(this.m_matchLabelTimeLeft.localPosition.x, -2f, this.m_matchLabelTimeLeft.localPosition.z);
			}
		}
	}

	[Obfuscar.Obfuscate]
	public void UpdateMatchTimeLeft(bool testMode)
	{
		// Locates the HUD objects on demand if this is called before they have been resolved.
		if (this.m_matchLabelTimeLeft == null)
		{
			this.LocateObjects();
		}
		UILabel timeLeftLabel = this.m_matchLabelTimeLeft.GetComponent<UILabel>();
		UILabel rulesLabel = this.m_matchLabelRules.GetComponent<UILabel>();
		if (testMode)
		{
			if (this.m_matchLabelTimeLeft != null)
			{
				this.m_matchLabelTimeLeft.gameObject.active = false;
			}
			if (this.m_matchLabelRules != null)
			{
				this.m_matchLabelRules.gameObject.active = false;
			}
		}
		else
		{
			// Example: a 5-minute limit with 75.4 s elapsed leaves 224.6 s. Going past the limit
			// clamps the value to 0, which shows TIME 00:00.
			float timeLeftS = (float)(scriptMatchData.sm_timeLimitM * 60) - scriptMatchData.sm_timeS;
			if (timeLeftS < 0f)
			{
				timeLeftS = 0f;
			}
			int minutes = (int)(timeLeftS / 60f);
			// The cast truncates before the modulo: (int)224.6 = 224, and 224 % 60 = 44, so the
			// label reads TIME 03:44.
			int seconds = (int)timeLeftS % 60;
			string minutesText = string.Concat(new object[]
			{
				minutes,
				string.Empty
			});
			// Pads only below 10, so 12 minutes stays 12 rather than being cut to two digits.
			if (minutes < 10)
			{
				minutesText = "0" + minutesText;
			}
			string secondsText = string.Concat(new object[]
			{
				seconds,
				string.Empty
			});
			if (seconds < 10)
			{
				secondsText = "0" + secondsText;
			}
			timeLeftLabel.text = "TIME " + minutesText + ":" + secondsText;
			bool landed = false;
			if (this.m_rocketShip != null)
			{
				scriptRocketShip rocketShip = this.m_rocketShip.GetComponent<scriptRocketShip>();
				if (rocketShip.m_landed)
				{
					landed = true;
				}
			}
			// While the ship is landed, both the time and rules labels are made fully transparent
			// but stay active.
			if (landed)
			{
				timeLeftLabel.alpha = 0f;
				rulesLabel.alpha = 0f;
			}
			else
			{
				timeLeftLabel.alpha = 1f;
				rulesLabel.alpha = 1f;
			}
		}
	}
}
