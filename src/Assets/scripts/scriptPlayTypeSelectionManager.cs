/*
 * Drives the play-type menu: internet or local multiplayer, profiles for up to four local players,
 * player count, AI bots, AI flags and the two-player split mode. The choices live in static fields
 * so they outlive scene loads, and other scenes read them through IsLocalPlayerAIControlled and
 * GetProfileIndexForLocalPlayer. Awake copies the stored profile choices, and Start fills the
 * selectors from the static state and then calls Update once. Each Update reads the selectors back
 * into the statics, shows, hides and positions widgets, and refreshes gamepad bindings.
 * ButtonPressed, called from the button script, saves the player count and loads the next scene.
 */
using UnityEngine;

public sealed class scriptPlayTypeSelectionManager : MonoBehaviour
{
    // Profile IDs (from scriptSelectionProfiles) for each local player
    static int sm_profile1 = 0;
    static int sm_profile2 = 0;
    static int sm_profile3 = 0;
    static int sm_profile4 = 0;
    // Profile IDs for each local player
    public static int sm_profileID1 = 0;
    /// <summary>
    /// These hold profile IDs, not selector positions: Update converts each selector position
    /// through sm_profileLUT. Slots 2 to 4 are only updated in local multiplayer mode, and there
    /// all four are updated whatever the player count.
    /// </summary>
    public static int sm_profileID2 = 0;
    public static int sm_profileID3 = 0;
    public static int sm_profileID4 = 0;


    // Flags for ai per local player
    public static bool sm_profile1AI = false;
    /// <summary>
    /// Start writes these into the four checkboxes, and every Update reads them back.
    /// </summary>
    public static bool sm_profile2AI = false;
    public static bool sm_profile3AI = false;
    public static bool sm_profile4AI = false;

    // How many players on local game
    public static int sm_localPlayerCount = 1;
    // How many ai bots to add to a local player count
    public static int sm_aiBotsCount = 0;

    // For returning back to this scene
    public static int sm_previousLocalPlayerCount = 1;


    // Lookup table for profile indices
    public static int[] sm_profileLUT = null;

    // Splitscreen mode
    public static bool sm_rotateOtherScreen180 = true;
    /// <summary>
    /// Together with the flag above, these encode the two-player mode. Tablet is rotate true with
    /// vertical false, vertical split is vertical true with rotate false, and horizontal is both
    /// false.
    /// </summary>
    public static bool sm_verticalSplit = true;

    // Play mode
    public static int sm_mode = MODE_INTERNET;
    /// <summary>
    /// Static initializers run in declaration order, so sm_mode is initialized from this field
    /// while it still holds its default 0. That equals MODE_INTERNET, but a different value here
    /// would not carry over to sm_mode. Both mode values also serve as positions in the mode
    /// selector.
    /// </summary>
    public static readonly int MODE_INTERNET = 0;
    public static readonly int MODE_LOCAL_MULTIPLAYER = 1;

    // Local multiplayer init to default
    private static bool sm_firstRun = true;

    ////////
    public UnityEngine.Transform m_buttonPlay;
    public UnityEngine.Transform m_buttonHostAGame;
    public UnityEngine.Transform m_buttonLookForAGame;
    public UnityEngine.Transform m_labelMode;
    public UnityEngine.Transform m_labelVS;
    public UnityEngine.Transform m_profiles1Selector;
    public UnityEngine.Transform m_profiles2Selector;
    public UnityEngine.Transform m_profiles3Selector;
    public UnityEngine.Transform m_profiles4Selector;
    public UnityEngine.Transform m_modeSelector;
    public UnityEngine.Transform m_2pModeSelector;
    public UnityEngine.Transform m_playerCountSelector;
    public UnityEngine.Transform m_aiCountSelector;
    public UnityEngine.Transform m_profile1AICheckbox;
    public UnityEngine.Transform m_profile2AICheckbox;
    public UnityEngine.Transform m_profile3AICheckbox;
    public UnityEngine.Transform m_profile4AICheckbox;
    public UISprite m_spriteSplitMode;

    /// <summary>
    /// These labels are both the split selector's items and the keys that SetSplitSprite and Update
    /// compare against, so the shown text decides the behavior.
    /// </summary>
    const string TWO_PLAYER_MODE_VERTICAL = "VERTICAL SPLIT";
    const string TWO_PLAYER_MODE_HORIZONTAL = "HORIZONTAL SPLIT";
    const string TWO_PLAYER_MODE_TABLET = "TABLET MODE";
		
	/////
	[Obfuscar.Obfuscate]
	public static bool IsLocalPlayerAIControlled(int localIndex)
	{
        // In a game with bots, local slots 1 through sm_aiBotsCount are bots and always AI. With 2
        // bots, slots 1 and 2 return true, while slots 0 and 3 fall through to the checkbox flags,
        // and any other index returns false.
        if (sm_aiBotsCount > 0
            && localIndex > 0 && localIndex <= sm_aiBotsCount)
        {
            return true;
        }

        switch (localIndex)
		{
			case 0: return sm_profile1AI;
			case 1: return sm_profile2AI;
			case 2: return sm_profile3AI;
			case 3: return sm_profile4AI;
			default: return false;
		}
	}

	/////
	[Obfuscar.Obfuscate]
	public static int GetProfileIndexForLocalPlayer(int localIndex)
	{
        // Bot slots get 10 plus the slot index, and this is checked before the profile lookup.
        // With three bots, slots 1, 2 and 3 give 11, 12 and 13, and slot 0 still returns
        // sm_profileID1.
        if (sm_aiBotsCount > 0
            && localIndex > 0 && localIndex <= sm_aiBotsCount)
        {
            return 10 + localIndex;
        }

        switch (localIndex)
		{
			case 0: return sm_profileID1;
			case 1: return sm_profileID2;
			case 2: return sm_profileID3;
			case 3: return sm_profileID4;
			default: return -1; // Undefined
		}	
	}
	#region Unity callbacks
	/// <summary>
    /// Make certain profile indices are binded across frames
    /// </summary>
    void Awake()
    {
        // Loads the stored profile IDs before Start runs. Start turns each ID into a selector
        // position with Array.IndexOf, so an ID missing from the valid-profile table gives
        // position -1.
        sm_profile1 = scriptPlayerProfiles.sm_selectedPlayerProfile[0];
        sm_profile2 = scriptPlayerProfiles.sm_selectedPlayerProfile[1];
        sm_profile3 = scriptPlayerProfiles.sm_selectedPlayerProfile[2];
        sm_profile4 = scriptPlayerProfiles.sm_selectedPlayerProfile[3];
     }

    // Start is called just before any of the 
    // Update methods is called the first time.
    void Start () 
    {
        // Set mode selection
        TwoButtonSelectorManager modeLogic
            = m_modeSelector.GetComponent<TwoButtonSelectorManager>();
        // Restores the mode from the last visit; sm_mode is used directly as the selector
        // position.
        modeLogic.SetSelection(sm_mode);

        // Profile selections
        string[] profilesStrings = null;
        int[] profilesLUT = null;

        // Fills the display strings and a parallel array of profile IDs at the same positions.
        scriptPlayerProfiles.GetValidProfiles(out profilesStrings, out profilesLUT, true);

        // Mapping between UI selector state (for save/load) and profile index
        sm_profileLUT = profilesLUT;

        TwoButtonSelectorManager profilesLogic 
            = m_profiles1Selector.GetComponent<TwoButtonSelectorManager>();
        profilesLogic.SetSelectionItems(profilesStrings, System.Array.IndexOf(profilesLUT, sm_profile1));

        profilesLogic 
            = m_profiles2Selector.GetComponent<TwoButtonSelectorManager>();
        profilesLogic.SetSelectionItems(profilesStrings, System.Array.IndexOf(profilesLUT, sm_profile2));

        profilesLogic
            = m_profiles3Selector.GetComponent<TwoButtonSelectorManager>();
        profilesLogic.SetSelectionItems(profilesStrings, System.Array.IndexOf(profilesLUT, sm_profile3));

        profilesLogic
            = m_profiles4Selector.GetComponent<TwoButtonSelectorManager>();
        profilesLogic.SetSelectionItems(profilesStrings, System.Array.IndexOf(profilesLUT, sm_profile4));

        // Player count selection
        sm_localPlayerCount = sm_previousLocalPlayerCount;
        TwoButtonSelectorManager playerCountLogic =
            m_playerCountSelector
            .GetComponent<TwoButtonSelectorManager>();
        playerCountLogic.SetSelection(sm_localPlayerCount - 1);

        // AI count selection
        TwoButtonSelectorManager aiCountLogic =
            m_aiCountSelector
            .GetComponent<TwoButtonSelectorManager>();
        // The AI count selector's position is the bot count itself, from 0 upward.
        aiCountLogic.SetSelection(sm_aiBotsCount);

        // Two player mode
        TwoButtonSelectorManager twoPMode =
            m_2pModeSelector.GetComponent<TwoButtonSelectorManager>();
        // Mobile players and the editors offer tablet mode as the first item; other platforms list
        // only the vertical and horizontal splits.
        if (Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.OSXEditor
            || Application.platform == RuntimePlatform.LinuxEditor
            || Application.platform == RuntimePlatform.WindowsEditor)
        {
            twoPMode.SetSelectionItems(new string[] { 
                TWO_PLAYER_MODE_TABLET, 
                TWO_PLAYER_MODE_VERTICAL, 
                TWO_PLAYER_MODE_HORIZONTAL }, 0);

            // 180 false obv. generally broken,
            // but true suits the phablets well
            if (sm_firstRun)
            {
                sm_rotateOtherScreen180 = true;
            }
        }
        else
        {
            twoPMode.SetSelectionItems(new string[] { 
                TWO_PLAYER_MODE_VERTICAL, 
                TWO_PLAYER_MODE_HORIZONTAL }, 0);

            if (sm_firstRun)
            {
                sm_rotateOtherScreen180 = false;
            }
        }
        // The rotate flag is tested first, mirroring Update, where tablet mode is the only choice
        // that sets it.
        if (sm_rotateOtherScreen180)
        {
            twoPMode.SetSelection(TWO_PLAYER_MODE_TABLET);
        }
        else if (sm_verticalSplit)
        {
            twoPMode.SetSelection(TWO_PLAYER_MODE_VERTICAL);
        }
        else
        {
            twoPMode.SetSelection(TWO_PLAYER_MODE_HORIZONTAL);
        }

        // The preview sprite is set here because Update only refreshes it when exactly two local
        // players are selected.
        SetSplitSprite(twoPMode.GetSelectionString());

        // Profiles AI flags
        scriptMisc.WriteCheckBox(m_profile1AICheckbox, sm_profile1AI);
        scriptMisc.WriteCheckBox(m_profile2AICheckbox, sm_profile2AI);
        scriptMisc.WriteCheckBox(m_profile3AICheckbox, sm_profile3AI);
        scriptMisc.WriteCheckBox(m_profile4AICheckbox, sm_profile4AI);


        // Initial invocation of UI sync
        Update();

        // Initialization is finished on first run
        sm_firstRun = false;
    }

	[Obfuscar.Obfuscate]
    void SetSplitSprite(string mode)
    {
        // Any label other than tablet or horizontal, including null, falls through to the vertical
        // sprite.
        string newSprite = null;
        if (mode == TWO_PLAYER_MODE_TABLET)
        {
            newSprite = "splitTablet";
        }
        else if (mode == TWO_PLAYER_MODE_HORIZONTAL)
        {
            newSprite = "splitHorizontal";
        }
        else
        {
            newSprite = "splitVertical";
        }

        if (m_spriteSplitMode.spriteName != newSprite)
        {
            m_spriteSplitMode.spriteName = newSprite;
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Get mode from menu state
        TwoButtonSelectorManager modeLogic
            = m_modeSelector.GetComponent<TwoButtonSelectorManager>();
        // Read first because the rest of Update branches on it. A selection equal to neither mode
        // constant skips both branches but still runs the visibility, checkbox and gamepad steps.
        sm_mode = modeLogic.GetSelection();

        // Get profile indices from menu state
        TwoButtonSelectorManager profilesLogic
            = m_profiles1Selector.GetComponent<TwoButtonSelectorManager>();
        sm_profile1 = profilesLogic.GetSelection();
        // Converts a selector position to a profile ID: position 2 with a table of {0, 3, 4} gives
        // ID 4. The ID is also written to the shared selected-profile array every frame, not only
        // when leaving the scene.
        sm_profileID1 = sm_profileLUT[sm_profile1];
        scriptPlayerProfiles.sm_selectedPlayerProfile[0] = sm_profileID1;

        if (sm_mode == MODE_LOCAL_MULTIPLAYER)
        {
            // Handle additional player counts from the menu state
            TwoButtonSelectorManager playerCountLogic
                = m_playerCountSelector.GetComponent<TwoButtonSelectorManager>();
            sm_localPlayerCount = playerCountLogic.GetSelection() + 1;

            profilesLogic
                = m_profiles2Selector.GetComponent<TwoButtonSelectorManager>();
            // Slots 2 to 4 are read even when their selectors are hidden, so hidden slots keep
            // their last choice.
            sm_profile2 = profilesLogic.GetSelection();
            sm_profileID2 = sm_profileLUT[sm_profile2];
            scriptPlayerProfiles.sm_selectedPlayerProfile[1] = sm_profileID2;

            profilesLogic
                = m_profiles3Selector.GetComponent<TwoButtonSelectorManager>();
            sm_profile3 = profilesLogic.GetSelection();
            sm_profileID3 = sm_profileLUT[sm_profile3];
            scriptPlayerProfiles.sm_selectedPlayerProfile[2] = sm_profileID3;

            profilesLogic
                = m_profiles4Selector.GetComponent<TwoButtonSelectorManager>();
            sm_profile4 = profilesLogic.GetSelection();
            sm_profileID4 = sm_profileLUT[sm_profile4];
            scriptPlayerProfiles.sm_selectedPlayerProfile[3] = sm_profileID4;

            // Only with exactly two players can Update set the split flags; any other local count
            // clears both below.
            if (sm_localPlayerCount == 2)
            {
                TwoButtonSelectorManager twoPMode =
                    m_2pModeSelector.GetComponent<TwoButtonSelectorManager>();
                string mode = twoPMode.GetSelectionString();
                // Maps the chosen label to the two flags, which Start maps back to the same label
                // on the next visit.
                if (mode == TWO_PLAYER_MODE_HORIZONTAL)
                {
                    sm_verticalSplit = false;
                    sm_rotateOtherScreen180 = false;
                }
                else if (mode == TWO_PLAYER_MODE_TABLET)
                {
                    sm_verticalSplit = false;
                    sm_rotateOtherScreen180 = true;
                }
                else
                {
                    sm_verticalSplit = true;
                    sm_rotateOtherScreen180 = false;
                }

                SetSplitSprite(mode);
            }
            else
            {
                // Disable leaked logic states...
                sm_verticalSplit = false;
                sm_rotateOtherScreen180 = false;
            }

            // Local mode shows the Play button and the player count selector and hides the network
            // buttons. The active flags set here are handed to scriptMisc.SetVisibility at the end
            // of Update.
            m_buttonPlay.gameObject.active = true;
            m_buttonHostAGame.gameObject.active = false;
            m_buttonLookForAGame.gameObject.active = false;
            m_labelVS.gameObject.active = true;
            m_playerCountSelector.gameObject.active = true;
            // The bot count selector is shown only for a single player, matching sm_aiBotsCount
            // being forced to 0 below when there are more players.
            m_aiCountSelector.gameObject.active
                = sm_localPlayerCount == 1;
            m_profiles2Selector.gameObject.active
                = sm_localPlayerCount > 1;
            m_profiles3Selector.gameObject.active
                = sm_localPlayerCount > 2;
            m_profiles4Selector.gameObject.active
                = sm_localPlayerCount > 3;
            m_2pModeSelector.gameObject.active
                = sm_localPlayerCount == 2;

            // Set positions...
            if (sm_localPlayerCount == 1)
            {
                // A single profile selector is centered, and the VS label is pushed to y 100000
                // instead of being deactivated.
                m_profiles1Selector.localPosition
                    = new UnityEngine.Vector3(0, -275,
                        m_profiles1Selector.localPosition.z);
                m_labelVS.localPosition
                    = new UnityEngine.Vector3(0, 100000,
                        m_labelVS.localPosition.z);
            }
            else if (sm_localPlayerCount == 2)
            {
                // Layouts are mirrored around x 0: two selectors side by side, three with the
                // third centered above the first two, and four, or any higher count, in a
                // two-by-two grid.
                m_profiles1Selector.localPosition
                    = new UnityEngine.Vector3(-292.6984f, -292.5721f,
                        m_profiles1Selector.localPosition.z);
                m_profiles2Selector.localPosition
                    = new UnityEngine.Vector3(292.6984f, -292.5721f,
                        m_profiles2Selector.localPosition.z);
                m_labelVS.localPosition
                    = new UnityEngine.Vector3(0, -148.9307f,
                        m_labelVS.localPosition.z);
            }
            else if (sm_localPlayerCount == 3)
            {
                m_profiles1Selector.localPosition
                    = new UnityEngine.Vector3(-292.6984f, -362.3894f,
                        m_profiles1Selector.localPosition.z);
                m_profiles2Selector.localPosition
                    = new UnityEngine.Vector3(292.6984f, -362.3894f,
                        m_profiles2Selector.localPosition.z);
                m_profiles3Selector.localPosition
                    = new UnityEngine.Vector3(0, -164.5907f,
                        m_profiles3Selector.localPosition.z);
                m_labelVS.localPosition
                    = new UnityEngine.Vector3(0, -218.4479f,
                        m_labelVS.localPosition.z);
            }
            else
            {
                m_profiles1Selector.localPosition
                    = new UnityEngine.Vector3(-262.9871f, -362.3894f,
                        m_profiles1Selector.localPosition.z);
                m_profiles2Selector.localPosition
                    = new UnityEngine.Vector3(262.9871f, -362.3894f,
                        m_profiles2Selector.localPosition.z);
                m_profiles3Selector.localPosition
                    = new UnityEngine.Vector3(-262.9871f, -93.28391f,
                        m_profiles3Selector.localPosition.z);
                m_profiles4Selector.localPosition
                    = new UnityEngine.Vector3(262.9871f, -93.28391f,
                        m_profiles4Selector.localPosition.z);
                m_labelVS.localPosition
                    = new UnityEngine.Vector3(0, -83.75742f,
                         m_labelVS.localPosition.z);
            }

            
            // With one player, the bot count comes from its selector; with more players, bots are
            // switched off.
            if (sm_localPlayerCount == 1)
            {
                // Handle additional AI player counts for "Player vs AIs" mode
                TwoButtonSelectorManager aiCountLogic =
                    m_aiCountSelector
                    .GetComponent<TwoButtonSelectorManager>();
                sm_aiBotsCount = aiCountLogic.GetSelection();
            }
            else
            {
                sm_aiBotsCount = 0;
            }
        }
        else if (sm_mode == MODE_INTERNET)
        {
            // Internet mode keeps only the first profile selector, moves it to y -180, and shows
            // the host and look-for-a-game buttons instead of Play.
            m_buttonPlay.gameObject.active = false;
            m_buttonHostAGame.gameObject.active = true;
            m_buttonLookForAGame.gameObject.active = true;
            m_labelVS.gameObject.active = false;

            m_playerCountSelector.gameObject.active = false;
            m_aiCountSelector.gameObject.active = false;
            m_profiles2Selector.gameObject.active = false;
            m_profiles3Selector.gameObject.active = false;
            m_profiles4Selector.gameObject.active = false;
            m_2pModeSelector.gameObject.active = false;

            // Position adjustment for internet mode
            m_profiles1Selector.localPosition
                = new UnityEngine.Vector3(0, -180,
                    m_profiles1Selector.localPosition.z);

            // Disable AIs
            sm_aiBotsCount = 0;
        }

        // Runs in both modes after the active flags are set, for every widget whose active flag
        // may change.
        scriptMisc.SetVisibility(m_buttonPlay);
        scriptMisc.SetVisibility(m_buttonHostAGame);
        scriptMisc.SetVisibility(m_buttonLookForAGame);
        scriptMisc.SetVisibility(m_labelVS);
        scriptMisc.SetVisibility(m_playerCountSelector);
        scriptMisc.SetVisibility(m_aiCountSelector);
        scriptMisc.SetVisibility(m_profiles2Selector);
        scriptMisc.SetVisibility(m_profiles3Selector);
        scriptMisc.SetVisibility(m_profiles4Selector);
        scriptMisc.SetVisibility(m_2pModeSelector);


        // Read in every mode, so the AI flags are current whenever a button leaves the scene.
        sm_profile1AI = scriptMisc.ReadCheckBox(m_profile1AICheckbox);
        sm_profile2AI = scriptMisc.ReadCheckBox(m_profile2AICheckbox);
        sm_profile3AI = scriptMisc.ReadCheckBox(m_profile3AICheckbox);
        sm_profile4AI = scriptMisc.ReadCheckBox(m_profile4AICheckbox);

        // Gamepad support
        if (scriptAssignGamepadButtons.Instance != null)
        {
            // Repeated every frame so the gamepad bindings follow widgets that appeared or
            // disappeared above.
            scriptAssignGamepadButtons.Instance.AssignButtons(true);
        }
    }

    /// <summary>
    /// From UI callbacks
    /// </summary>
    /// <param name="button"></param>
    public void ButtonPressed(int button)
    {
        // Every leaving branch first copies sm_localPlayerCount into sm_previousLocalPlayerCount
        // for Start to restore: choose three local players, go back, return, and three is selected
        // again. Next and previous mode IDs reach the default branch, which only logs.
        switch(button)
        {
            case scriptPlayTypeSelectionButtons.BUTTON_BACK:
                sm_previousLocalPlayerCount = sm_localPlayerCount;
                // Back and both network buttons then reset the live count to 1, while Play keeps
                // it for the local game.
                sm_localPlayerCount = 1;
                Application.LoadLevel("sceneMainMenu");
                break;
            case scriptPlayTypeSelectionButtons.BUTTON_PLAY:
                sm_previousLocalPlayerCount = sm_localPlayerCount;
                // Local play goes through the host-a-game scene, whose static mode field tells it
                // to run a local game.
                scriptServerScreenHostAGameManager.sm_mode
                    = scriptServerScreenHostAGameManager.MODE_LOCAL;
                Application.LoadLevel("sceneServerScreenHostAGame");
                break;
            case scriptPlayTypeSelectionButtons.BUTTON_HOST_A_GAME:
                sm_previousLocalPlayerCount = sm_localPlayerCount;
                sm_localPlayerCount = 1; // Always 1 player on network mode
                Application.LoadLevel("sceneServerScreenHostAGame");
                break;
            case scriptPlayTypeSelectionButtons.BUTTON_LOOK_FOR_A_GAME:
                sm_previousLocalPlayerCount = sm_localPlayerCount;
                sm_localPlayerCount = 1; // Always 1 player on network mode
                Application.LoadLevel("sceneServerScreenLookForAGame");
                break;
			default:
				Debug.Log("scriptPlayTypeSelectionManager::ButtonPressed() Unhandled button "+button);
				break;
        }
    }
	#endregion
}
