/*
 * Drives the screen where a player sets up and hosts a match, keeping its choices in static fields
 * and in scriptMatchData so they survive scene reloads. Start restores saved match data into the
 * labels, sliders and checkboxes, and Update writes the widget values back every frame. Three
 * level slots are filled through a level-selection window, or through a generator-settings window
 * for generated levels, and SelectLevel stores the result. Pressing host saves the data and starts
 * a worker thread that rebuilds the level data. Update polls that thread and, once it ends, either
 * starts a local multiplayer game or starts a server and loads the wait screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System;

/**
 * Script controlling the "Host A Game" screen.
 * 
 * This script contains the logic that loads the level and match configuration from
 * the already loaded stats. It loads all the level names and configurations.
 * Depending on the mode, the logic fills in more details in the configurations. 
 * Of particular importance are the network IPs and Ports to connect to in case the instance
 * is a host.
 * It also contains all UI button logic.
 * 
 */
public sealed class scriptServerScreenHostAGameManager : MonoBehaviour
{
	/// <summary>
	/// Seconds left before Update hides the choose-one window; Update counts it down each frame,
	/// and OpenLevelSelection sets it to 0 so the window closes on the next frame.
	/// </summary>
	public static float sm_chooseOneTimer = 5;

	/// <summary>
	/// Host location chosen on the two-button selector, compared against MODE_LOCAL and
	/// MODE_MATCH_MAKING_SERVER; Update copies the selector into it every frame.
	/// </summary>
	public static int sm_mode = MODE_LOCAL;
	/// <summary>
	/// Mode seen on the previous frame; Start resets it to -1 so the first Update sees a change and
	/// reassigns gamepad buttons.
	/// </summary>
	public static int sm_previousMode = -1;
	public static readonly int MODE_LOCAL = 0;
	public static readonly int MODE_MATCH_MAKING_SERVER = 1;

	public Transform m_labelHostAGame;
	public Transform m_labelMatchName;
	public Transform m_labelHostButtonLabel;

	public Transform m_buttonPlay;

	public Transform m_buttonLevel1;
	public Transform m_buttonLevel2;
	public Transform m_buttonLevel3;
	public Transform m_locationSelector;

	public Transform m_matchConfiguration;

	public Transform m_matchTimeLimit;
	public Transform m_matchScoreTarget;
	public Transform m_matchMaxPlayers;
	public Transform m_matchPickUps;
	public Transform m_matchTeams;
	public Transform m_matchOwnBullets;

	public Transform m_errorBox;

	public static string sm_levelName1 = string.Empty;
	public static string sm_levelName2 = string.Empty;
	public static string sm_levelName3 = string.Empty;
	public static string sm_matchName = string.Empty;

	public  UIInput m_matchNameInput;
	public  UIInput m_matchPortInput;

	public Transform m_filterWindow;
	public scriptAddSelectionColorToButtons m_buttonColorAdder;
	public Transform m_chooseOneWindow;

	public Transform m_levelSelectionWindow;
	public Transform m_levelSelectionLevelName;
	public Transform m_levelSelectionLevelNumber;
	public Transform m_levelSelectionCategoryName;
	public Transform m_levelSelectionLevelIcon;

	/// <summary>
	/// Category names and their level lists, filled together by scriptPlayerProfiles.GetAllLevels
	/// in Start; the two lists are indexed by the same category ID.
	/// </summary>
	private List<string> m_levelDataCategoryNames;
	private List<List<scriptLevel>> m_levelDataLevels;
	/// <summary>
	/// Browsing position in the level-selection window: a category index plus a level index within
	/// that category, both wrapped around by the next/previous handlers.
	/// </summary>
	private int m_levelSelectionCategoryID;
	private int m_levelSelectionLevelID;
	/// <summary>
	/// ID and name of the level currently shown, copied from the scriptLevel by
	/// UpdateLevelSelectionWindow; an ID of -100 or less means the level must be generated.
	/// </summary>
	private int m_levelSelectionRealLevelID;
	private string m_levelSelectionRealLevelName = string.Empty;
	/// <summary>
	/// Which of the three match level slots (0 to 2) the open selection window will fill;
	/// SelectLevel uses it as the index into the scriptMatchData arrays.
	/// </summary>
	private int m_levelSelectionLevel = -1;
	public Transform m_generatorSettingsWindow;

	private GameObject m_connectionSelectionBoxSystem;
	private GameObject m_connectionSelectionBoxPersonal;

	/// <summary>
	/// Static so the default level names are set only on the first Start of the process, not on
	/// every scene load.
	/// </summary>
	private static bool sm_firstRun = true;
	/// <summary>
	/// Last valid-level count seen by Update; -1 makes the first frame always refresh the play
	/// button.
	/// </summary>
	private int m_validLevelsNOld = -1;

	/// <summary>
	/// Worker thread running InitMatch; while it is non-null, ButtonPressed ignores input and
	/// Update waits for it to finish before starting the match.
	/// </summary>
	public static Thread sm_levelDataCollectorThread = null;
	private float m_errorBoxTimerS = 0;

	public Transform m_quickResultBox;

	/// <summary>
	/// When set, Update waits about half a second and then presses host on its own, marking the
	/// wait screen as controlled by an AI host.
	/// </summary>
	public static bool sm_aiHostPassthrough = false;
	/// <summary>
	/// Selected system and personal match-making server indices; at most one is active, because
	/// selecting one sets the other to -1.
	/// </summary>
	public static int sm_selectedMatchMakingSystem = 0;
	public static int sm_selectedMatchMakingUser = -1;

	private bool m_rotate180Generator = false;

	/// <summary>
	/// Static, so the switch to match-making mode for internet play happens only once per process,
	/// not on every visit.
	/// </summary>
	static bool sm_1stUpdate = true;

	private float m_aiHostTimerS = 0;

	/// <summary>
	/// UI object that had focus before a popup opened, restored when the popup closes so gamepad
	/// navigation returns to the same place.
	/// </summary>
	private GameObject m_previousFocus;

	void Awake()
	{
		// Both selection boxes are looked up by name in the scene, so renaming those objects
		// breaks UpdateSelectionBoxToMode and Update.
		m_connectionSelectionBoxSystem = GameObject.Find("connectionSelectionBoxSystem");
		m_connectionSelectionBoxPersonal = GameObject.Find("connectionSelectionBoxPersonal");

	}

	/// <summary>
	/// Opens the filter popup, remembers the focused widget for ButtonPressedFilterClose, and moves
	/// focus to the popup's close button.
	/// </summary>
	public void ButtonPressedFilterOpen()
	{
		m_previousFocus = UICamera.selectedObject;
		NGUITools.SetActive (m_filterWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_filterWindow.gameObject, true);
		m_buttonColorAdder.AddColorsToButtons ();

		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons (true);
		}

		UICamera.selectedObject = scriptMisc.FindChildRecursive(m_filterWindow.gameObject,"ButtonClose", true);
	}
	public void ButtonPressedFilterClose()
	{
		NGUITools.SetActive (m_filterWindow.gameObject, false);

		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons (true);
		}
		UICamera.selectedObject = m_previousFocus;
	}

	/// <summary>
	/// Empty input is ignored, so the match name keeps its previous value instead of being blanked.
	/// </summary>
	public void OnMessageDoChangeName(string input)
	{
		if (String.IsNullOrEmpty (input))
			return;
		sm_matchName = input;
		m_matchNameInput.text = input;
	}

	public void OnButtonMessageRefreshName()
	{
		m_matchNameInput.text = sm_matchName;
	}


	/// <summary>
	/// Non-numeric input such as "abc" fails TryParse and leaves the server port and field
	/// unchanged; a valid number updates both.
	/// </summary>
	public void OnMessageDoChangePort(string input)
	{
		int port;
		if (String.IsNullOrEmpty (input) || !Int32.TryParse(input, out port))
			return;
		scriptNetworkManager.NNUKE_sm_serverPort = port;
		m_matchPortInput.text = input;
	}

	public void OnButtonMessageRefreshPort()
	{
		m_matchPortInput.text = "" + scriptNetworkManager.NNUKE_sm_serverPort;
	}


	/// <summary>
	/// Opens the level-selection window for slot 0, 1 or 2; the category and level indices are not
	/// reset, so the window shows whatever was browsed last.
	/// </summary>
	private void OpenLevelSelection(int level)
	{
		sm_chooseOneTimer = 0;

		m_levelSelectionLevel = level;
		UpdateLevelSelectionWindow ();
		m_previousFocus = UICamera.selectedObject;
		NGUITools.SetActive (m_levelSelectionWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_levelSelectionWindow.gameObject, true);
		m_buttonColorAdder.AddColorsToButtons ();

		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons (true);
		}
		UICamera.selectedObject = scriptMisc.FindChildRecursive (m_levelSelectionWindow.gameObject,"ButtonLevel-USE", true);
	}

	/// <summary>
	/// Reads the current category and level from the level lists, stores its real ID and name, and
	/// refreshes the name, the "n of count" counter, the category label and the icon; it assumes
	/// both indices are in range.
	/// </summary>
	private void UpdateLevelSelectionWindow()
	{
		List<scriptLevel> levels = m_levelDataLevels [m_levelSelectionCategoryID];
		scriptLevel level = levels [m_levelSelectionLevelID];
		m_levelSelectionRealLevelID = level.m_iD;
		m_levelSelectionRealLevelName = level.m_name;
		
		UILabel myLabel = m_levelSelectionLevelName.GetComponent<UILabel> ();
		myLabel.text = scriptPlayerProfiles.GetCleanLevelName(m_levelSelectionRealLevelName, false);

		myLabel = m_levelSelectionLevelNumber.GetComponent<UILabel>();
		myLabel.text = "" + (m_levelSelectionLevelID+1) + " of " + (levels.Count);

		myLabel = m_levelSelectionCategoryName.GetComponent<UILabel>();
		myLabel.text = m_levelDataCategoryNames[m_levelSelectionCategoryID];

		UISprite mySprite = m_levelSelectionLevelIcon.GetComponent<UISprite>();
		// Icon name from the level ID: 7 gives "07", 12 gives "12", 0 or -5 gives "00", and -100
		// or lower gives "-100".
		int id = m_levelSelectionRealLevelID;
		if (id > 0 && id < 10) {
						mySprite.spriteName = "0"+id;
				} else if (id>=10) {
						mySprite.spriteName = "" + id;
				} else if (id<=0 && id>-100) {
						mySprite.spriteName = "00";
				} else if(id<=-100) {
				mySprite.spriteName = "-100";
				}
	}

	/// <summary>
	/// Generated levels are stored under the shown level's ID, with the name and settings string
	/// taken from the generator window and the rotation chosen before the window opened.
	/// </summary>
	private void OnButtonMessageGeneratorGenerate()
	{		
		scriptGeneratorSettings generator = m_generatorSettingsWindow.GetComponent<scriptGeneratorSettings>();
		SelectLevel (m_levelSelectionRealLevelID, generator.GetLevelName (), m_rotate180Generator, generator.GetSettingsAsString ());
		CloseGeneratorSettingsWindow ();
	}

	/// <summary>
	/// Cancelling the generator returns to the level-selection window for the same slot.
	/// </summary>
	private void OnButtonMessageGeneratorCancel()
	{
		CloseGeneratorSettingsWindow ();
		OpenLevelSelection (m_levelSelectionLevel);
	}

	private void CloseGeneratorSettingsWindow()
	{
		NGUITools.SetActive (m_generatorSettingsWindow.gameObject, false);
		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons (false);
		}
		UICamera.selectedObject = m_previousFocus;
	}

	/// <summary>
	/// Closes the level-selection window first; that also restores the previous focus, which
	/// CloseGeneratorSettingsWindow later restores again.
	/// </summary>
	private void OpenGeneratorSettingsWindow()
	{
		ButtonPressedLSCancel ();
		NGUITools.SetActive (m_generatorSettingsWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_generatorSettingsWindow.gameObject, true);
		
		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons (true);
		}
		
		m_buttonColorAdder.AddColorsToButtons ();
		UICamera.selectedObject = scriptMisc.FindChildRecursive(m_generatorSettingsWindow.gameObject,"buttonCancel", true);
	}

	/// <summary>
	/// IDs of -100 or lower stand for generated levels, so they open the generator window with the
	/// rotation remembered; any other ID is stored in the slot directly with no generator settings.
	/// </summary>
	private void TryToUseLevel(bool rotate180)
	{
		          if (m_levelSelectionRealLevelID <= -100) {
			                        // Generate one
			m_rotate180Generator = rotate180;
			                        OpenGeneratorSettingsWindow ();
			if (scriptAssignGamepadButtons.Instance != null) {
				scriptAssignGamepadButtons.Instance.AssignButtons (false);
			}
		} else {
									SelectLevel(m_levelSelectionRealLevelID, m_levelSelectionRealLevelName, rotate180,string.Empty);
			UICamera.selectedObject = m_previousFocus;
		}
	}

	private void ButtonPressedLSUse()
	{
		TryToUseLevel (false);
	}
	private void ButtonPressedLS180()
	{
		TryToUseLevel (true);
	}
	private void ButtonPressedLSCancel()
	{
		NGUITools.SetActive (m_levelSelectionWindow.gameObject, false);
		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons (false);
		}
		UICamera.selectedObject = m_previousFocus;
	}
	/// <summary>
	/// Clears the slot by storing level ID 0 under the name "---".
	/// </summary>
	private void ButtonPressedLSNone()
	{
		SelectLevel(0,"---", false,string.Empty);
		UICamera.selectedObject = m_previousFocus;
	}
	/// <summary>
	/// Wraps at the end of the category: with three levels, next from index 2 returns to 0.
	/// </summary>
	private void ButtonPressedLSNextLevel()
	{
		m_levelSelectionLevelID++;
		List<scriptLevel> levels = m_levelDataLevels [m_levelSelectionCategoryID];
		if (m_levelSelectionLevelID >= levels.Count) {
			m_levelSelectionLevelID = 0;
		}
		UpdateLevelSelectionWindow ();
	}
	/// <summary>
	/// Wraps at the start: with three levels, previous from index 0 goes to 2.
	/// </summary>
	private void ButtonPressedLSPrevLevel()
	{
		m_levelSelectionLevelID--;
		List<scriptLevel> levels = m_levelDataLevels [m_levelSelectionCategoryID];
		if (m_levelSelectionLevelID < 0) {
			m_levelSelectionLevelID = levels.Count-1;
		}
		UpdateLevelSelectionWindow ();
	}
	/// <summary>
	/// Changing category always starts at its first level, and the category index wraps like the
	/// level index.
	/// </summary>
	private void ButtonPressedLSNextCategory()
	{
		m_levelSelectionLevelID = 0;
		m_levelSelectionCategoryID++;
		if (m_levelSelectionCategoryID >= m_levelDataLevels.Count) {
			m_levelSelectionCategoryID = 0;
		}
		UpdateLevelSelectionWindow ();
	}
	private void ButtonPressedLSPrevCategory()
	{
		m_levelSelectionLevelID = 0;
		m_levelSelectionCategoryID--;
		if (m_levelSelectionCategoryID < 0) {
			m_levelSelectionCategoryID = m_levelDataLevels.Count-1;
		}
		UpdateLevelSelectionWindow ();
	}


	/// <summary>
	/// Writes the chosen level into the current slot of the scriptMatchData arrays, updates that
	/// slot's static name and button label, and refreshes all rotate markers; slot 0 and 1 map to
	/// their buttons, and any other value uses the third.
	/// </summary>
	[Obfuscation(Feature = "Apply to member: renaming", Exclude = false)]
	private void SelectLevel(int levelID, string levelName, bool rotate180, string generatorConfiguration)
	{
		NGUITools.SetActive (m_levelSelectionWindow.gameObject, false);
		// The name is cleaned before it is stored, so the arrays, static names and button all hold
		// the same text.
		levelName = scriptPlayerProfiles.GetCleanLevelName (levelName, true);
		scriptMatchData.sm_levelNames [m_levelSelectionLevel] = levelName;
		scriptMatchData.sm_levelRotate180[m_levelSelectionLevel] = rotate180;
		scriptMatchData.sm_levels [m_levelSelectionLevel] = levelID;
		scriptMatchData.sm_levelGeneratorParameters [m_levelSelectionLevel] = generatorConfiguration;

		Transform myTransform = null;
		if (m_levelSelectionLevel == 0) {
			sm_levelName1 = levelName;
			myTransform = m_buttonLevel1;
		} else if (m_levelSelectionLevel == 1) {
						sm_levelName2 = levelName;
						myTransform = m_buttonLevel2;
				} else {
						sm_levelName3 = levelName;
						myTransform = m_buttonLevel3;
				}
		SetRecursiveLabels (myTransform, levelName);
		UpdateRotate180s ();

		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons (true);
		}

		UICamera.selectedObject = m_previousFocus;
	}

	// Use this for initialization
	void Start ()
	{
		// Default names come from GetNonExistingLevel only on the first run; later visits keep the
		// names from earlier selections.
		if (sm_firstRun) {
			sm_firstRun = false;
			scriptLevel defaultLvl = scriptPlayerProfiles.GetNonExistingLevel();
			string defaultLVLName = defaultLvl.m_name;
			sm_levelName1 = defaultLVLName;
			sm_levelName2 = defaultLVLName;
			sm_levelName3 = defaultLVLName;
		}

		// Match data is restored before any widget is written, because the labels, checkboxes and
		// sliders below read it.
		scriptMatchData.RestoreMatchData ();

		SetRecursiveLabels (m_labelMatchName, sm_matchName);
		OnMessageDoChangeName (sm_matchName);
		OnMessageDoChangePort ("" + scriptNetworkManager.NNUKE_sm_serverPort);

		SetRecursiveLabels(m_buttonLevel1, sm_levelName1);
		SetRecursiveLabels(m_buttonLevel2, sm_levelName2);
		SetRecursiveLabels(m_buttonLevel3, sm_levelName3);


		scriptMisc.WriteCheckBox (m_matchPickUps, scriptMatchData.sm_pickUps);
		scriptMisc.WriteCheckBox (m_matchTeams, scriptMatchData.sm_teams);
		scriptMisc.WriteCheckBox (m_matchOwnBullets, scriptMatchData.sm_ownBulletsCollideWithEachOthers);

		// Sliders are written with the same ranges UpdateSlider reads with (0 to 20, 0 to 20, 2 to
		// 8), so each value round-trips unchanged.
		WriteSlider (m_matchTimeLimit, scriptMatchData.sm_timeLimitM*1.0f, 0, 20);
		WriteSlider (m_matchScoreTarget, scriptMatchData.sm_scoreTarget*1.0f, 0, 20);
		WriteSlider (m_matchMaxPlayers, scriptMatchData.sm_maxPlayers*1.0f, 2, 8);

		TwoButtonSelectorManager sel = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager> ();
		sel.SetSelection (sm_mode);
		UpdateSelectionBoxToMode ();

		// Level lists must be loaded before any level-selection handler runs, since
		// UpdateLevelSelectionWindow indexes into them.
		scriptPlayerProfiles.GetAllLevels(out m_levelDataCategoryNames, out m_levelDataLevels);
		scriptMatchData.ResetPlayerList ();

		UILabel titleLabel = m_labelHostButtonLabel.GetComponent<UILabel>();
		if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER) {
						titleLabel.text = "START";
				} else {
						titleLabel.text = "HOST";
				}
		UpdateRotate180s ();

		// The selection window is activated with its children so gamepad buttons are assigned
		// while it is present, and then its children are hidden again.
		NGUITools.SetActive (m_levelSelectionWindow.gameObject, true);
		NGUITools.SetActiveChildren(m_levelSelectionWindow.gameObject, true);

		if (scriptAssignGamepadButtons.Instance != null) {
			scriptAssignGamepadButtons.Instance.AssignButtons(true);
		}
		NGUITools.SetActiveChildren(m_levelSelectionWindow.gameObject, false);
		sm_previousMode=-1;
	}

	/// <summary>
	/// Shows or hides each slot button's rotate marker from the stored rotate180 flag of slots 0, 1
	/// and 2.
	/// </summary>
	private void UpdateRotate180s()
	{
		UpdateRotate180 (m_buttonLevel1, scriptMatchData.sm_levelRotate180 [0]);
		UpdateRotate180 (m_buttonLevel2, scriptMatchData.sm_levelRotate180 [1]);
		UpdateRotate180 (m_buttonLevel3, scriptMatchData.sm_levelRotate180 [2]);
	}
	
	private void UpdateRotate180(Transform buttonT, bool rotate180)
	{
		GameObject spriteRotate180 = scriptMisc.FindChildRecursive (buttonT.gameObject, "Sprite-Rotate180-Root", true);
		NGUITools.SetActive (spriteRotate180, rotate180);
	}

	/// <summary>
	/// Refreshes the match-making server lists first; local mode then cancels both selection boxes,
	/// and match-making mode loads the personal and system lists into their boxes and opens both in
	/// "match_making" mode.
	/// </summary>
	private void UpdateSelectionBoxToMode()
	{
		scriptSaveGameManager.NNUKE_UpdateMatchMakingServerSystem ();

		TwoButtonSelectorManager sel = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager> ();
		int selection = sel.GetSelection ();
		if (selection == MODE_LOCAL) {
						scriptSelectionBoxNGUI boxSys = m_connectionSelectionBoxSystem.GetComponent<scriptSelectionBoxNGUI> ();
						boxSys.OnButtonSelectionBoxCancel ();

						scriptSelectionBoxNGUI boxPer = m_connectionSelectionBoxPersonal.GetComponent<scriptSelectionBoxNGUI> ();
						boxPer.OnButtonSelectionBoxCancel ();

				}
	else if (selection == MODE_MATCH_MAKING_SERVER) {
						//Pass servers into selection in connectionSelectionBoxSystem
						scriptSelectionBoxNGUI boxPer = m_connectionSelectionBoxPersonal.GetComponent<scriptSelectionBoxNGUI> ();
						boxPer.UpdateSelectionNames (scriptSaveGameManager.sm_myMatchMakingServerList);
						boxPer.OnMessageOpenInMode("match_making");

						scriptSelectionBoxNGUI boxSys = m_connectionSelectionBoxSystem.GetComponent<scriptSelectionBoxNGUI> ();
						boxSys.UpdateSelectionNames (scriptSaveGameManager.sm_systemMatchMakingServerList);
						boxSys.OnMessageOpenInMode("match_making");
				}
				
		}
		
		// Update is called once per frame
		void Update ()
		{
		// Internet play switches the selector to match-making once, on the first frame it is seen.
		if (sm_1stUpdate && scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_INTERNET) {
			sm_1stUpdate = false;
			TwoButtonSelectorManager firstSel = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager> ();
			firstSel.SetSelection (MODE_MATCH_MAKING_SERVER);
			UpdateSelectionBoxToMode ();
		}

				// While the InitMatch thread runs, the frame only shows the progress box if the
				// level generator is running and then returns; the match starts on the first frame
				// after the thread has ended.
				if (sm_levelDataCollectorThread!=null) {
			if(scriptLevelGenerator.sm_running) {
				scriptQuickResultBox box = m_quickResultBox.GetComponent<scriptQuickResultBox>();
			    if(!box.IsShowing()) {
					box.Show(-1);
				
				}
			}
					if (sm_levelDataCollectorThread.IsAlive) {
							return;
					}
					sm_levelDataCollectorThread = null;



			// Local multiplayer starts a legacy Unity server with 0 connections on port 25000
			// without NAT, registers the local players and bots, and loads the game through the
			// loading screen.
			if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER) {
				Network.InitializeServer(0,25000, false);
				RegisterLocalPlayersWithDetails();
				scriptMatchData.sm_networkPlayerToString = Network.player.ToString();
				scriptMatchData.ClearRemotePlayersStatistics();
				scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
				Application.LoadLevel ("sceneLoadingScreen");
			} else {
													// The host name carries the profile's score, for
													// example "Player (120)", and the first StartServer
													// argument is true only for match-making mode.
													int profileID1 = scriptPlayTypeSelectionManager.sm_profileID1;
													string name = scriptPlayerProfiles.GetPlayerName (profileID1);
													name = name + " (" + scriptPlayerProfiles.GetPlayerScore (profileID1) + ")";
													NetworkConnectionError error = NetworkConnectionError.NoError;
													if (sm_mode == MODE_LOCAL) {
														error = scriptNetworkManager.NNUKE_StartServer (false, scriptMatchData.sm_maxPlayers, sm_matchName, name);
													} else {
														error = scriptNetworkManager.NNUKE_StartServer (true, scriptMatchData.sm_maxPlayers, sm_matchName, name);
													}
						
													if (error != NetworkConnectionError.NoError) {
														// The returned time is how long the error box stays
														// up; the countdown further down hides it.
														m_errorBoxTimerS = scriptServerScreenLookForAGameManager.NNUKE_ShowNetworkConnectionError (error, "Error starting server", m_errorBox);
															
													} else {
														Application.LoadLevel ("sceneWaitScreen");
													}
				}
					return;
				}

		sm_chooseOneTimer -= Time.deltaTime;
		// Hides the choose-one window once the timer runs out.
		if (sm_chooseOneTimer <= 0 && m_chooseOneWindow.gameObject.active) {
			NGUITools.SetActive(m_chooseOneWindow.gameObject, false);
		}

		TwoButtonSelectorManager sel = m_locationSelector.gameObject.GetComponent<TwoButtonSelectorManager> ();
		sm_mode = sel.GetSelection ();

        UILabel myLabel = m_labelHostAGame.gameObject.GetComponent<UILabel>();
		// Local multiplayer hides the location selector and fixes the configuration panel at
		// (-159, 54); otherwise only its x changes, -159 for local and 35 for match making.
		if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER) {
			m_locationSelector.gameObject.active = false;
			myLabel.text = "LOCAL MULTIPLAYER";
			Vector3 pos = m_matchConfiguration.localPosition;
			m_matchConfiguration.localPosition = new Vector3(-159,54,pos.z);
				} else {
						m_locationSelector.gameObject.active = true;
						myLabel.text = "HOST A MATCH";

							if (sm_mode == MODE_LOCAL) {
									Vector3 pos = m_matchConfiguration.localPosition;
									m_matchConfiguration.localPosition=new Vector3(-159,pos.y,pos.z);

								
							} else if(sm_mode == MODE_MATCH_MAKING_SERVER) {
							// Redraws the selection marks each frame from the static indices, so a
							// selection made in either box shows up in both.
							scriptSelectionBoxNGUI boxPer = m_connectionSelectionBoxPersonal.GetComponent<scriptSelectionBoxNGUI>();
							boxPer.UpdateSelectedSprites(sm_selectedMatchMakingUser);

							scriptSelectionBoxNGUI boxSys = m_connectionSelectionBoxSystem.GetComponent<scriptSelectionBoxNGUI> ();
							boxSys.UpdateSelectedSprites (sm_selectedMatchMakingSystem);
							Vector3 pos = m_matchConfiguration.localPosition;
							m_matchConfiguration.localPosition=new Vector3(35,pos.y,pos.z);
									}
						



				}
		scriptMisc.SetVisibility(m_locationSelector);


		// Enable/disable play button depending on the number of valid levels available
		int validLevels = scriptMatchData.GetValidMatchLevelCount ();
		// Work is done only when the valid-level count changes: the play button is hidden at 0 or
		// fewer valid levels, and colliders and gamepad buttons are refreshed to match.
		if (validLevels != m_validLevelsNOld) {
			if (validLevels <= 0) {

								m_buttonPlay.gameObject.active=false;
						} else {
								m_buttonPlay.gameObject.active=true;
						}
			m_validLevelsNOld = validLevels;

			scriptMisc.SetVisibility(m_buttonPlay);

			scriptDisableColliders.ReInitialize();

			if (scriptAssignGamepadButtons.Instance != null) {
				scriptAssignGamepadButtons.Instance.AssignButtons(true);
			}
		}
		// Copies the slider and checkbox values into scriptMatchData every frame, so backups and
		// saves always see the current widgets.
		UpdateMatchConfiguration ();
		if (m_errorBoxTimerS > 0) {
			m_errorBoxTimerS -=Time.deltaTime;
			if(m_errorBoxTimerS<=0) {
				NGUITools.SetActive(m_errorBox.gameObject,false);
			}
		}

		if (sm_mode != sm_previousMode) {
			if (scriptAssignGamepadButtons.Instance != null) {
				scriptAssignGamepadButtons.Instance.AssignButtons(true);
			}
		}
		sm_previousMode = sm_mode;


		// The half-second delay gives the screen time to initialise before the automatic host
		// press.
		if (sm_aiHostPassthrough) {
			m_aiHostTimerS += Time.deltaTime;
						if (m_aiHostTimerS > 0.5f) {
								sm_aiHostPassthrough = false;

								scriptWaitScreenManager.sm_aiControlledHost = true;

				// Let go, lets go!
								ButtonPressed (scriptServerScreenHostAGameButtons.BUTTON_HOST);
						}
				}
		}

	private void UpdateMatchConfiguration()
	{
		// A zero label applies only to time limit and score target; max players passes null, so
		// its lowest value 2 is shown as a number.
		scriptMatchData.sm_timeLimitM = UpdateSlider (m_matchTimeLimit, "TIME LIMIT", " - ", "OFF", 0, 20, "min");
		scriptMatchData.sm_scoreTarget = UpdateSlider (m_matchScoreTarget, "SCORE TARGET", " - ", "OFF", 0, 20, "");
		scriptMatchData.sm_maxPlayers = UpdateSlider (m_matchMaxPlayers, "MAX PLAYERS", " - ", null, 2, 8, "");
		scriptMatchData.sm_pickUps = scriptMisc.ReadCheckBox (m_matchPickUps);
		scriptMatchData.sm_teams = scriptMisc.ReadCheckBox (m_matchTeams);
		scriptMatchData.sm_ownBulletsCollideWithEachOthers = scriptMisc.ReadCheckBox (m_matchOwnBullets);
	}

	/// <summary>
	/// Maps a value to the slider's 0 to 1 range, capped at 1: max players 5 in 2 to 8 gives
	/// (5-2)/6 = 0.5.
	/// </summary>
	private void WriteSlider(Transform rootT, float v, float min, float max)
	{
		float pos = (v - min) / (max - min);
		if (pos > 1) {
			pos = 1;
				}
		Transform t = rootT.Find ("Slider");
		UISlider slider = t.GetComponent<UISlider> ();
		slider.sliderValue = pos;
	}

	/// <summary>
	/// Turns the slider position back into an integer and writes "title div value footer" to the
	/// label, or the zero text at the minimum.
	/// </summary>
	private int UpdateSlider(Transform rootT, string title, string div, string zero, int min, int max, string footer)
	{
		Transform labelT = rootT.Find ("Label");
		Transform sliderT = rootT.Find ("Slider");
		UISlider slider = sliderT.GetComponent<UISlider> ();

		// The 0.001 offset stops float error from rounding a value down: 0.5 on 2 to 8 gives 2 +
		// (int)(3.006) = 5, not 4.
		float floatV = slider.sliderValue + 0.001f;
		int v = min + (int)(floatV * (max - min));
		
		UILabel labelComp = labelT.GetComponent<UILabel>();
		string setV = v + footer;
		if (v <= min && zero != null) {
						setV = zero;
				}
		labelComp.text = title + div + setV;
		return v;
	}

	/// <summary>
	/// Sets every UILabel under objT, and the one on objT itself only when doSelf is true.
	/// </summary>
	public static void SetRecursiveLabels(Transform objT, string text, bool doSelf = false)
	{
		Component[] components=objT.GetComponentsInChildren<UILabel>();
		foreach (UILabel l in components) {
			l.text = text;
				}
		if (doSelf) {
						UILabel l = objT.GetComponent<UILabel> ();
						if (l != null) {
								l.text = text;
						}
				}
	}

	/// <summary>
	/// Returns the object's own label text when doSelf is set and a label exists, otherwise the
	/// first child label's text, or an empty string when there are no labels.
	/// </summary>
	public static string GetRecursiveLabel(Transform objT, bool doSelf = false)
	{
		if (doSelf) {
			UILabel l1 = objT.GetComponent<UILabel> ();
			if (l1 != null) {
				return l1.text;
			}
		}
		Component[] components = objT.GetComponentsInChildren<UILabel> ();
		foreach (UILabel l in components) {
			return l.text;
		}
		return "";
	}



	/// <summary>
	/// Input is ignored while the InitMatch thread exists; host saves first and then starts
	/// InitMatch on a new thread, which Update watches.
	/// </summary>
	public void ButtonPressed(int button)
	{
		if (sm_levelDataCollectorThread!=null) {
			return;
				}
		if (button == scriptServerScreenHostAGameButtons.BUTTON_BACK) {
						sm_aiHostPassthrough = false;
						scriptMatchData.BackupMatchData ();
						SaveMatchData ();
						Application.LoadLevel ("scenePlayTypeSelection");
				} else if (button == scriptServerScreenHostAGameButtons.BUTTON_LEVEL_1) {
						OpenLevelSelection (0);
				} else if (button == scriptServerScreenHostAGameButtons.BUTTON_LEVEL_2) {
						OpenLevelSelection (1);
				} else if (button == scriptServerScreenHostAGameButtons.BUTTON_LEVEL_3) {
						OpenLevelSelection (2);
				} else if (button == scriptServerScreenHostAGameButtons.BUTTON_HOST) {
						// The wait screen is set to server mode and told to return here before the
						// thread starts, so it is ready once Update loads it.
						scriptWaitScreenManager.sm_goBack = scriptWaitScreenManager.GO_BACK_TO_HOST_A_GAME;
						scriptWaitScreenManager.sm_mode = scriptWaitScreenManager.MODE_SERVER;
						scriptMatchData.BackupMatchData ();
						SaveMatchData ();
						scriptLevelGenerator.sm_running = false;
				   	 sm_levelDataCollectorThread = new Thread (InitMatch);
				   	sm_levelDataCollectorThread.Start ();
					

				}
		}

	/// <summary>
	/// Adds each local player, and then each AI bot, to the match player list under this machine's
	/// network player ID; bot n uses the profile and local index of slot n+1.
	/// </summary>
	private void RegisterLocalPlayersWithDetails ()
	{
		for (int localPID=0; localPID<scriptPlayTypeSelectionManager.sm_localPlayerCount; localPID++) {
			int profileID=scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(localPID);
			string name=scriptPlayerProfiles.GetPlayerName(profileID);
			string iD=Network.player.ToString();
			int deaths=0;
			int suicides=0;
			int kills=0;
			float playTimeS=0;
			int color=0;
			scriptPlayerProfiles.GetPlayerDSKPC(profileID,out deaths,out suicides,out kills,out playTimeS,out color);
			scriptMatchData.AddRemotePlayer(name,scriptNetworkManager.NNUKE_sm_countryCode,iD,localPID ,deaths,suicides,kills,playTimeS,color);
		}
		for (int bot=0; bot<scriptPlayTypeSelectionManager.sm_aiBotsCount; bot++) {
			int profileID=scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(bot+1);
			string name=scriptPlayerProfiles.GetPlayerName(profileID);
			string iD=Network.player.ToString();
			int deaths=0;
			int suicides=0;
			int kills=0;
			float playTimeS=0;
			int color=0;
			scriptPlayerProfiles.GetPlayerDSKPC(profileID,out deaths,out suicides,out kills,out playTimeS,out color);
			scriptMatchData.AddRemotePlayer(name,scriptNetworkManager.NNUKE_sm_countryCode,iD,bot+1 ,deaths,suicides,kills,playTimeS,color);
		}
	}

	/// <summary>
	/// Runs on the worker thread: it initialises the match and rebuilds the distributable level
	/// data of all three slots from their level IDs and generator settings.
	/// </summary>
	[Obfuscation(Feature = "Apply to member: renaming", Exclude = false)]
	private void InitMatch()
	{
		scriptMatchData.InitMatch (true);
		
		for (int i=0; i<3; i++) {
						int level = scriptMatchData.sm_levels [i];
						string generatorParameters = scriptMatchData.sm_levelGeneratorParameters [i];

						// Re-generate level data
						scriptMatchData.sm_levelData [i] = scriptPlayerProfiles.GetLevelDataForDistribution (level, generatorParameters);
				}
	}


	/// <summary>
	/// Takes the match name from the first label under the name label and saves the game, so the
	/// name is shown again on the next visit.
	/// </summary>
	[Obfuscation(Feature = "Apply to member: renaming", Exclude = false)]
	private void SaveMatchData()
	{
		// Save the name of the game for next time we open this window
		sm_matchName = GetRecursiveLabel (m_labelMatchName);

		scriptSaveGameManager.NNUKE_SaveGame (true);
	}

	/// <summary>
	/// Returns the server address from vals[1]; if it contains either of two addresses built from
	/// integer arithmetic, the value built in loopbackAddress is returned instead.
	/// </summary>
	[Obfuscation(Feature = "Apply to member: renaming", Exclude = false)]
	static public string NNUKE_GetUserMatchMakingServer(string[] vals)
	{
		string serverIP = vals[1];
		int hundred = 100;
		int one = 1;
		int twentySeven = 27;
		string loopbackAddress = (hundred+twentySeven)+"."+(one-one)+"."+(twentySeven-twentySeven)+"."+one;

				int seventySix = 76;
				int thirty = 30;
				int fourteen = 14;
		string replacedAddress1 = (hundred+seventySix)+"."+(thirty+one)+"."+(thirty+one+one)+"."+(hundred+fourteen);

						int nine = 9;
						int fiftyThree = 53;
						int twentyTwo = 22;

		string replacedAddress2 = (hundred-nine+one+hundred)+"."+(hundred+fourteen-one-one+hundred-one)+"."+(fiftyThree-one-one-one)+"."+(twentyTwo+twentySeven-one);

	if (serverIP.Contains (replacedAddress1) || serverIP.Contains (replacedAddress2)) {
						serverIP = loopbackAddress;
				}
		return serverIP;
		}

	/// <summary>
	/// vals[0] must parse as the server index and vals must have at least two entries; the network
	/// is reinitialised only in match-making mode, but the selection is stored in either mode.
	/// </summary>
	public void SelectMatchMakingSystem(string[] vals)
	{
		if (vals.Length < 2)
						return;
		int index;
		if (!int.TryParse (vals [0], out index)) {
			return;
		}

	

		if (sm_mode == MODE_MATCH_MAKING_SERVER) {
			scriptNetworkManager.NNUKE_ReInitNetwork (index, scriptNetworkManager.ServerMode.System);
				}

		sm_selectedMatchMakingSystem = index;
		sm_selectedMatchMakingUser = -1;
	}

		/// <summary>
		/// Like SelectMatchMakingSystem, but in match-making mode the address from vals[1] is
		/// stored for that personal slot before the network is reinitialised in personal mode.
		/// </summary>
		public void SelectAndUpdateMatchMakingPersonal(string[] vals)
		{
		if (vals.Length < 2)
			return;
		int index;
		if (!int.TryParse (vals [0], out index)) {
			return;
		}

		if (sm_mode == MODE_MATCH_MAKING_SERVER) {
						string serverIP = NNUKE_GetUserMatchMakingServer(vals);
						scriptSaveGameManager.NNUKE_UpdateMatchMakingServerPersonal (index, serverIP);
						scriptNetworkManager.NNUKE_ReInitNetwork (index, scriptNetworkManager.ServerMode.Personal);


				}
		sm_selectedMatchMakingSystem = -1;
		sm_selectedMatchMakingUser = index;
		}
}
