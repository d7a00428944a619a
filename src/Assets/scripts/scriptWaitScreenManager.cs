/*
 * Runs the pre-match waiting screen for both the hosting server and joining clients over Unity's
 * legacy NetworkView RPCs. Start sets the screen up for the current mode, and Update refreshes the
 * network and player labels each frame, watches the lightweight-mode and auto-host checkboxes, and
 * runs the automatic start countdown. When a client connects, the server sends it the match
 * settings and level data and asks every peer to announce itself; each peer answers with
 * RPCJoinedGame. Starting the match shuffles spawn slots on the server, tells each client its slot
 * through RPCStartGame, and then every peer loads the loading screen. Chat is kept in a fixed
 * buffer of 15 rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class scriptWaitScreenManager : MonoBehaviour
{
    /// <summary>
    /// Static, so the choice survives scene loads. Start keeps it only for a server whose first
    /// local player is AI-controlled and clears it in every other case.
    /// </summary>
    public static bool sm_aiControlledHost = false;
    /// <summary>
    /// Static like sm_aiControlledHost and kept or cleared by Start under the same condition.
    /// </summary>
    public static bool sm_lightweightMode = false;

    [SerializeField] GameObject m_cameraMain = null;

    [SerializeField] GameObject m_cameraBackground = null;

    [SerializeField] GameObject m_cameraGUI = null;

    /// <summary>
    /// Hidden in Start, shown when lightweight mode is switched on and hidden again when it is
    /// switched off.
    /// </summary>
    public Transform m_lightweightInfoBox = null;

    public Transform m_buttonPlay = null;
    public Transform m_labelPlayers = null;
    public Transform m_labelTotalScores = null;
    public Transform m_labelNetworkInfo = null;
    public Transform m_labelMyIP = null;
    public Transform m_labelEmptyMatchClient = null;
    public Transform m_labelEmptyMatchServer = null;
    public Transform m_inputChat = null;
    public Transform m_labelChatText = null;
    public Transform m_windowAIControlled = null;
    public Transform m_windowLightweightMode = null;
    public UICheckbox m_checkBoxAIHost = null;
    public UICheckbox m_checkBoxLightweightMode = null; 

    /// <summary>
    /// Seconds left before an auto-hosted match starts. It is reset to 11 in Start and whenever the
    /// start condition fails.
    /// </summary>
    public static float sm_aiStartTimerS = 11;

    /// <summary>
    /// Set when a chat line containing GOGO arrives while auto-hosting, which lets the countdown
    /// run before the lobby is full.
    /// </summary>
    bool m_aiStartMatch = false; 

    public Transform m_labelMatchInfoName = null;
    public Transform m_labelMatchInfoScoreTarget = null;
    public Transform m_labelMatchInfoTimeLimit = null;
    public Transform m_labelMatchInfoLevels = null;
    const int CHAT_ROWS = 15;
    /// <summary>
    /// Rolling chat buffer. m_chatRowNext is the index of the next free row and runs from 0 to
    /// CHAT_ROWS, and AddLine shifts rows up once it reaches CHAT_ROWS.
    /// </summary>
    string[] m_chatRows = new string[CHAT_ROWS];
    int m_chatRowNext = 0;

    string m_myNameColorCoded = string.Empty;

    /// <summary>
    /// Makes the first Update return after refreshing the labels, so checkbox state is handled from
    /// the second frame on.
    /// </summary>
    bool m_skip1stUpdate = true;

    /// <summary>
    /// Static initializers run in textual order, so this reads MODE_SERVER before it is assigned.
    /// It gets the value 0 only because MODE_SERVER is 0, which is also its default.
    /// </summary>
    public static int sm_mode = MODE_SERVER;
    public static readonly int MODE_SERVER = 0;
    public static readonly int MODE_CLIENT = 1;

    /// <summary>
    /// Read by ButtonPressed to pick which screen Back returns to. As with sm_mode, the initializer
    /// gets 0 only because GO_BACK_TO_LOOK_FOR_A_GAME is 0.
    /// </summary>
    public static int sm_goBack = GO_BACK_TO_LOOK_FOR_A_GAME;
    public static readonly int GO_BACK_TO_LOOK_FOR_A_GAME = 0;
    public static readonly int GO_BACK_TO_HOST_A_GAME = 1;

    /// <summary>
    /// Seconds in a row with an empty player list. Past 3 seconds the empty-match label shows, and
    /// an auto-hosted match backs out.
    /// </summary>
    float m_emptyMatchTimerS = 0;

    /// <summary>
    /// Static and set only by its initializer here, so the countdown carries on across visits to
    /// this screen. Once it reaches zero, each Update hides the version box if it is active.
    /// </summary>
    static float sm_versionInfoBoxTimerS = 5;
    public Transform m_versionInfoBox = null;

    /// <summary>
    /// Frame countdown set to 3 when the lightweight checkbox is ticked. While it is positive the
    /// input check below is skipped, and when it reaches 0 the cameras go off.
    /// </summary>
    int m_turnOnLightweightMode = 0;
    /// <summary>
    /// Last frame's checkbox results, so the messages and side effects in Update fire only when a
    /// state changes.
    /// </summary>
    bool m_lightweightOld = false; 
    bool m_aiOld = false; 

    void Start()
    {
        // Resets the auto-start countdown on every visit, because the static value may have been
        // run down on an earlier visit.
        sm_aiStartTimerS = 11;

        // The AI and lightweight options are offered only here. Otherwise both windows are hidden
        // and both static flags cleared, so a value left over from an earlier visit cannot carry
        // into a client or human-hosted session.
        if (sm_mode == MODE_SERVER && scriptPlayTypeSelectionManager.IsLocalPlayerAIControlled(0))
        {
            scriptMisc.WriteCheckBox(m_checkBoxAIHost.transform, sm_aiControlledHost);
            scriptMisc.WriteCheckBox(m_checkBoxLightweightMode.transform, sm_lightweightMode);
        }
        else
        {
            NGUITools.SetActiveChildren(m_windowAIControlled.gameObject, false);
            NGUITools.SetActive(m_windowAIControlled.gameObject, false);
            sm_aiControlledHost = false;

            NGUITools.SetActiveChildren(m_windowLightweightMode.gameObject, false);
            NGUITools.SetActive(m_windowLightweightMode.gameObject, false);
            sm_lightweightMode = false;
        }

        UIButtonKeys buttonStart = m_buttonPlay.GetComponent<UIButtonKeys>();
        // Needs an object named ButtonExit in the scene.
        UIButtonKeys buttonBack = GameObject.Find("ButtonExit").GetComponent<UIButtonKeys>();

        if (sm_mode == MODE_SERVER)
        {
            // RPCMode.All includes the server itself, so every peer, the host too, sends its
            // details through RPCJoinedGame and fills the player list.
            GetComponent<NetworkView>().RPC("RPCSendNameAndID", RPCMode.All);

            // set up button navigation
            buttonBack.selectOnRight = buttonStart;
            buttonStart.selectOnLeft = buttonBack;

            UpdateShownMatchInfo();
        }
        else
        {
            // Clients have no play button, so moving right from Back goes nowhere.
            buttonBack.selectOnRight = null;

            // Clients show question marks until RPCMatchData arrives and calls
            // UpdateShownMatchInfo.
            scriptMisc.SetLabelText(m_labelMatchInfoName, "???");
            scriptMisc.SetLabelText(m_labelMatchInfoScoreTarget, "?");
            scriptMisc.SetLabelText(m_labelMatchInfoTimeLimit, "?");
            scriptMisc.SetLabelText(m_labelMatchInfoLevels, "?");
        }

        int profileID1 = scriptPlayTypeSelectionManager.sm_profileID1;
        int playerColor = scriptPlayerProfiles.GetPlayerColor(profileID1);

        m_myNameColorCoded = scriptPlayerProfiles.GetPlayerName(profileID1);

        // The colour-coded name is wrapped in angle brackets and used as the author line above
        // each chat message this player sends.
        m_myNameColorCoded = scriptMisc.ColorCodeString(m_myNameColorCoded, playerColor);

        scriptMisc.SetLabelText(m_labelChatText, string.Empty);

        // Empties the chat buffer so rows from an earlier visit are not shown again.
        m_chatRowNext = 0;
        for (int ii = 0; ii < CHAT_ROWS; ii++)
        {
            m_chatRows[ii] = string.Empty;
        }

        if (sm_mode == MODE_CLIENT)
        {
            m_buttonPlay.gameObject.SetActive(false);
        }
        else if (sm_mode == MODE_SERVER)
        {
            m_buttonPlay.gameObject.SetActive(true);
        }

        scriptMisc.SetVisibility(m_buttonPlay);

        NGUITools.SetActive(m_lightweightInfoBox.gameObject, false); 

        // Instance can be null, in which case gamepad buttons are not reassigned.
        if (scriptAssignGamepadButtons.Instance != null)
        {
            scriptAssignGamepadButtons.Instance.AssignButtons(true);
        }
    }

    [Obfuscar.Obfuscate]
    void UpdateShownMatchInfo()
    {
        scriptMisc.SetLabelText(m_labelMatchInfoName, scriptMatchData.sm_matchName);

        string whatToDisplay = null;
        if (scriptMatchData.sm_scoreTarget <= 0)
        {
            whatToDisplay = "OFF";
        }
        else
        {
            whatToDisplay = "" + scriptMatchData.sm_scoreTarget;
        }
        scriptMisc.SetLabelText(m_labelMatchInfoScoreTarget, whatToDisplay);

        whatToDisplay = null;
        if (scriptMatchData.sm_timeLimitM <= 0)
        {
            whatToDisplay = "OFF";
        }
        else
        {
            whatToDisplay = scriptMatchData.sm_timeLimitM + "min";
        }
        scriptMisc.SetLabelText(m_labelMatchInfoTimeLimit, whatToDisplay);

        scriptMisc.SetLabelText(m_labelMatchInfoLevels, "" + scriptMatchData.GetLevelCount());
    }

    /// <summary>
    /// Switching on pauses music, turns off all three cameras and the background, and caps the rate
    /// at 10 frames per second. Switching off undoes each step and restores the frame rate through
    /// RestoreFPS. Both ways need an object named Background Manager in the scene.
    /// </summary>
    void ToggleLightweightMode(bool enabled)
    {
        if (enabled)
        {
            scriptBGMManager.PauseMusic();

            m_cameraMain.GetComponent<Camera>().enabled = false;
            m_cameraBackground.GetComponent<Camera>().enabled = false;
            m_cameraGUI.GetComponent<Camera>().enabled = false;

            Application.targetFrameRate = 10;

            // VSync is turned off so the 10 fps target takes effect, because Unity ignores
            // targetFrameRate while vSyncCount is nonzero.
            QualitySettings.vSyncCount = 0; // disable VSync
            GameObject.Find("Background Manager").GetComponent<scriptBackgroundManager>().Pause();
        }
        else
        {
            m_cameraMain.GetComponent<Camera>().enabled = true;
            m_cameraBackground.GetComponent<Camera>().enabled = true;
            m_cameraGUI.GetComponent<Camera>().enabled = true;

            scriptBGMManager.ResumeMusic();
            RestoreFPS();

            GameObject.Find("Background Manager").GetComponent<scriptBackgroundManager>().UnPause();
        }
    }

    void Update()
    {
        // disable lightweight render mode if escape, a mouse button or a touch was pressed

        if (m_turnOnLightweightMode > 0)
        {
            // Counts down one per frame. Trace: it is set to 3 in frame N, then becomes 2, 1 and 0
            // in frames N+1 to N+3, and the cameras go off in N+3, so the info box and chat lines
            // are drawn for a few frames first.
            m_turnOnLightweightMode--;
            if (m_turnOnLightweightMode <= 0)
            {
                ToggleLightweightMode(true);
            }
        }
        else
        {
            // This check runs whether or not lightweight mode is on, and unticking a box that is
            // already unticked changes nothing.
            bool disableLightweight = false;

            if(Input.GetKeyDown(KeyCode.Escape))
            {
                disableLightweight = true;
            }

            if (Input.GetMouseButtonDown(0))
            {
                disableLightweight = true; 
            }

            // Only a single new touch counts. Multi-touch input is ignored.
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);
                if (touch.phase == TouchPhase.Began)
                {
                    disableLightweight = true;
                }
            }

            if (disableLightweight)
            {
                // Only unticks the checkbox. The checkbox handling further down turns the change
                // into leaving lightweight mode.
                m_checkBoxLightweightMode.isChecked = false;
            }
        }

        // The same frame delta drives both the version-box timer and the auto-start countdown.
        float dts = Time.deltaTime;

        sm_versionInfoBoxTimerS -= dts;
        if (sm_versionInfoBoxTimerS <= 0 && m_versionInfoBox.gameObject.activeSelf)
        {
            NGUITools.SetActive(m_versionInfoBox.gameObject, false);
        }

        UILabel networkInfo = m_labelNetworkInfo.GetComponent<UILabel>();
        string msg = string.Empty;
        // Network labels are filled only when net status display is enabled. Each label is
        // assigned only when its text differs, so an unchanged label is not rewritten every frame.
        if (scriptSaveGameManager.sm_showNetStatus == true)
        {
            msg = "NETWORK: " + scriptNetworkManager.sm_testMessage;
        }
        if (networkInfo.text != msg)
        {
            networkInfo.text = msg;
        }

        networkInfo = m_labelMyIP.GetComponent<UILabel>();
        msg = string.Empty;
        if (scriptSaveGameManager.sm_showNetStatus == true)
        {
            if (sm_mode == MODE_CLIENT)
            {
                msg = "MY IP = " + (Network.player.externalIP);
            }
            else
            {
                // Only the server shows its port, since clients connect to it.
                msg = "MY IP = " + (Network.player.externalIP) + ":" + scriptNetworkManager.NNUKE_sm_serverPort;
            }
        }
        if (networkInfo.text != msg)
        {
            networkInfo.text = msg;
        }

        UILabel labelPlayers = m_labelPlayers.GetComponent<UILabel>();
        UILabel labelTotalScores = m_labelTotalScores.GetComponent<UILabel>();

        // Builds two parallel newline-separated columns. For example, players A with 3 points and
        // B with 0 give "A\nB" and "3\n0". remotePlayerCount ends as the number of listed players.
        List<scriptRemotePlayer> remotePlayers = scriptMatchData.GetPlayerList();
        string whatToDisplay = string.Empty;
        string scoresToDisplay = string.Empty;
        int remotePlayerCount = 0;
        foreach (scriptRemotePlayer player in remotePlayers)
        {
            if (remotePlayerCount > 0)
            {
                whatToDisplay += "\n";
                scoresToDisplay += "\n";
            }
            whatToDisplay += player.GetColorCodedName();

            scoresToDisplay += (string.Empty + player.m_score);

            remotePlayerCount++;
        }

        if (labelPlayers.text != whatToDisplay)
        {
            labelPlayers.text = whatToDisplay;
        }

        if (labelTotalScores.text != scoresToDisplay)
        {
            labelTotalScores.text = scoresToDisplay; 
        }

        if (sm_mode == MODE_SERVER)
        {
            // Both counts add 1 for the server itself, so two connections out of three allowed
            // give 3 of 4.
            scriptLANSniffer.NNUKE_UpdatePlayerCount(Network.connections.Length + 1, Network.maxConnections + 1);
        }

        Transform labelEmptyMatchSelected = m_labelEmptyMatchClient;
        if (sm_mode == MODE_SERVER)
        {
            labelEmptyMatchSelected = m_labelEmptyMatchServer;
        }

        // Any listed player resets the empty timer at once. An empty list must last more than 3
        // seconds before the label shows, and an auto-hosting server then flags
        // sm_aiHostPassthrough and backs out to the host screen through the Back path.
        if (remotePlayerCount > 0)
        {
            m_emptyMatchTimerS = 0;

            if (labelEmptyMatchSelected.gameObject.activeSelf)
            {
                NGUITools.SetActive(labelEmptyMatchSelected.gameObject, false);
            }
        }
        else
        {
            m_emptyMatchTimerS += Time.deltaTime;

            if (m_emptyMatchTimerS > 3f)
            {
                if (!labelEmptyMatchSelected.gameObject.activeSelf)
                {
                    NGUITools.SetActive(labelEmptyMatchSelected.gameObject, true);
                }

                 if (sm_aiControlledHost)
                {
                    scriptServerScreenHostAGameManager.sm_aiHostPassthrough = true; 
                    ButtonPressed(scriptWaitScreenButtons.BUTTON_BACK);
                }
            }
        }

        // The first frame stops here, after the labels are refreshed.
        if (m_skip1stUpdate)
        {
            m_skip1stUpdate = false;
            return; 
        }

        // The author line that each message below is posted under, in the same form
        // OnMessageNewChatLine uses.
        string prefix = "<" + m_myNameColorCoded + ">";

        // Tick and untick are caught by comparing with m_lightweightOld. Messages and side effects
        // run once per change, not on every frame the box stays ticked.
        if (scriptMisc.ReadCheckBox(m_checkBoxLightweightMode.transform))
        {
            sm_lightweightMode = true;

            if (!m_lightweightOld)
            {
                AddLine(prefix);
                AddLine(scriptMisc.ColorCodeString("NOW WE DON'T PLAY AUDIO", 0xffffff));
                AddLine(scriptMisc.ColorCodeString("OR RENDER GRAPHICS IN-GAME...", 0xffffff));

                // Switching on is delayed by three frames through the countdown at the top of
                // Update, while switching off below happens at once.
                m_turnOnLightweightMode = 3;

                NGUITools.SetActive(m_lightweightInfoBox.gameObject, true);
            }
        }
        else
        {
            sm_lightweightMode = false;

            if (m_lightweightOld)
            {
                AddLine(prefix);
                AddLine(scriptMisc.ColorCodeString("NOW WE PLAY AUDIO AND", 0xffffff));
                AddLine(scriptMisc.ColorCodeString("RENDER GRAPHICS IN-GAME...", 0xffffff));

                ToggleLightweightMode(false);

                NGUITools.SetActive(m_lightweightInfoBox.gameObject, false);
            }
        }


        // Auto-hosting is picked up each frame from the checkbox and shows its intro message once,
        // on the frame it is ticked.
        if (scriptMisc.ReadCheckBox(m_checkBoxAIHost.transform))
        {
            sm_aiControlledHost = true;

            if(!m_aiOld)
            {
                AddLine(prefix);
                AddLine(scriptMisc.ColorCodeString("MATCH AUTO HOSTING IS ON,", 0xffffff));
                AddLine(scriptMisc.ColorCodeString("SIT BACK AND RELAX.", 0xffffff));
                AddLine(scriptMisc.ColorCodeString("WAITING FOR PLAYERS...", 0xffffff));
            }

            // The countdown runs when the lobby is full or someone said GOGO. Announcements fire
            // when the timer crosses a multiple of 5: from 11 it drops past 10, giving (int)10.0x
            // = 10 and "10s", then past 5 for "5s". Crossing 0 gives no message because (int) of a
            // small negative quotient truncates to 0.
            if (remotePlayerCount >= scriptMatchData.sm_maxPlayers || m_aiStartMatch)
            {
                float oldTimer = sm_aiStartTimerS;
                int oldInt = (int)(sm_aiStartTimerS / 5);
                sm_aiStartTimerS -= dts;
                int newInt = (int)(sm_aiStartTimerS / 5);

                if (oldInt != newInt)
                {
                    int seconds = (int)oldTimer;
                    OnMessageNewChatLine("Match will begin in " + seconds + "s");
                }

                if (sm_aiStartTimerS <= 0)
                {
                    // Runs the same path as the play button, so on the server spawn slots are
                    // shuffled and clients are told to start.
                    ButtonPressed(scriptWaitScreenButtons.BUTTON_PLAY); // "Start"
                }
            }
            else
            {
                // If a player leaves before the start, the full 11 seconds are needed again.
                sm_aiStartTimerS = 11; 
            }
        }
        else
        {
            sm_aiControlledHost = false;
            sm_aiStartTimerS = 11; 

            if(m_aiOld)
            {
                AddLine(prefix);
                AddLine(scriptMisc.ColorCodeString("MATCH AUTO HOSTING IS OFF.", 0xffffff));
            }
        }

        // Stored for next frame's change detection.
        m_aiOld = sm_aiControlledHost;
        m_lightweightOld = sm_lightweightMode;
    }

    /// <summary>
    /// Undoes the 10 fps cap: 60 fps, with VSync set from the saved option.
    /// </summary>
    void RestoreFPS()
    {
        Application.targetFrameRate = 60;

        if (scriptSaveGameManager.sm_vsync)
        {
            QualitySettings.vSyncCount = 1; // enable VSync
        }
        else
        {
            QualitySettings.vSyncCount = 0; // disable VSync
        }
    }

    public void ButtonPressed(int button)  // 0 = back, 1 = forward
    {
        // Restores the frame rate first, so a 10 fps cap from lightweight mode does not carry into
        // the next scene.
        RestoreFPS(); 

        switch (button)
        {
            case scriptWaitScreenButtons.BUTTON_BACK: {
                    // Back always clears auto-hosting and disconnects. Only when the screen was
                    // reached from hosting does it also kill the server and, in local mode, stop
                    // LAN broadcasting. If sm_goBack matches neither value, no scene is loaded.
                    sm_aiControlledHost = false;
                    scriptNetworkManager.NNUKE_Disconnect();

                    if (sm_goBack == GO_BACK_TO_HOST_A_GAME)
                    {
                        scriptNetworkManager.NNUKE_KillServer();

                        if (scriptServerScreenHostAGameManager.sm_mode == scriptServerScreenHostAGameManager.MODE_LOCAL)
                        {
                            scriptLANSniffer.NNUKE_EndBroadcasting();
                        }

                        Application.LoadLevel("sceneServerScreenHostAGame");
                    }
                    else if (sm_goBack == GO_BACK_TO_LOOK_FOR_A_GAME)
                    {
                        Application.LoadLevel("sceneServerScreenLookForAGame");
                    }

                    break;
                }
            case scriptWaitScreenButtons.BUTTON_PLAY:
                {
                    // Only the server assigns spawn slots. Clients reach this case through
                    // RPCStartGame with their slot already stored.
                    if (sm_mode == MODE_SERVER)
                    {
                        // if server, start the game
                        scriptNetworkManager.NNUKE_EndBroadcastingGame();

                        // The count includes the server, so slots run from 0 to allConnections -
                        // 1. With two clients, the array starts as [0,1,2].
                        int allConnections = Network.connections.Length + 1;
                        int[] localPlayerIDS = new int[allConnections];
                        for (int ii = 0; ii < allConnections; ii++)
                        {
                            localPlayerIDS[ii] = ii;
                        }

                        // Mixes the slots with 256 swaps of two random positions. A swap of a
                        // position with itself leaves the array unchanged.
                        for (int ii = 0; ii < 256; ii++)
                        {
                            int swapA = UnityEngine.Random.Range(0, allConnections);
                            if (swapA > allConnections - 1)
                            {
                                swapA = allConnections - 1;
                            }

                            int swapB = UnityEngine.Random.Range(0, allConnections);
                            if (swapB > allConnections - 1)
                            {
                                swapB = allConnections - 1;
                            }

                            int backup = localPlayerIDS[swapA];
                            localPlayerIDS[swapA] = localPlayerIDS[swapB];
                            localPlayerIDS[swapB] = backup;
                        }

                        // The server takes the slot at index 0. Each client, in
                        // Network.connections order, is sent the next one through an RPC addressed
                        // only to that player.
                        sm_spawnPointID = localPlayerIDS[0];
                        int playerCounter = 1;

                        foreach (var player in Network.connections)
                        {
                            GetComponent<NetworkView>().RPC("RPCStartGame", player, localPlayerIDS[playerCounter]);
                            playerCounter++;
                        }
                    }

                    // Every peer, server or client, records its own network player string, clears
                    // remote player statistics, and goes through the loading screen to
                    // sceneInGame.
                    scriptMatchData.sm_networkPlayerToString = Network.player.ToString();

                    scriptMatchData.ClearRemotePlayersStatistics(); 

                    scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
                    Application.LoadLevel("sceneLoadingScreen");

                    break;
                }
            default:
                {
                    // An unknown button value is only logged. No scene is loaded.
                    scriptMisc.DebugLog("scriptWaitScreenManager::ButtonPressed() Unhandled button " + button, true);
                    break;
                }
        }
    }

    void OnMessageNewChatLine(string text)
    {
        string prefix = "<" + m_myNameColorCoded + ">";

        UIInput uiInput = m_inputChat.GetComponent<UIInput>();
        uiInput.text = string.Empty;

        AddLine(prefix);
        SendChatLineToOthers(prefix);

        AddLine(text);
        SendChatLineToOthers(text);
    }

    [Obfuscar.Obfuscate]
    public void AddLine(string text)
    {
        UILabel uiLabel = m_labelChatText.GetComponent<UILabel>();
        uiLabel.text = string.Empty;

        if (m_chatRowNext == CHAT_ROWS)
        {
            for (int ii = 0; ii < CHAT_ROWS - 1; ii++)
            {
                m_chatRows[ii] = m_chatRows[ii + 1];
            }
            m_chatRowNext--;
        }

        m_chatRows[m_chatRowNext++] = text;

        for (int ii = 0; ii < CHAT_ROWS; ii++)
        {
            if (ii > 0)
            {
                uiLabel.text += "\n";
            }

            uiLabel.text += m_chatRows[ii];
        }
    }

    [Obfuscar.Obfuscate]
    public void SendChatLineToOthers(string text)
    {
        GetComponent<NetworkView>().RPC("RPCChatLine", RPCMode.Others, text);
    }

    [Obfuscar.Obfuscate]
    public void CallRPCWithMyDetails(string rpcFunctionName)
    {
        int playerProfileID = scriptPlayTypeSelectionManager.sm_profileID1;

        string name = scriptPlayerProfiles.GetPlayerName(playerProfileID);
        string iD = Network.player.ToString();

        int localIndex = 0;
        int deaths = 0;
        int suicides = 0;
        int kills = 0;
        float playTimeS = 0;
        int color = 0;
        // The out values overwrite the zero defaults above.
        scriptPlayerProfiles.GetPlayerDSKPC(playerProfileID, out deaths, out suicides, out kills, out playTimeS, out color);

        GetComponent<NetworkView>().RPC(rpcFunctionName, RPCMode.All,
                name,
                scriptNetworkManager.NNUKE_sm_countryCode,
                iD,
                localIndex, deaths, suicides, kills, playTimeS, color);
    }

    void OnPlayerDisconnected(NetworkPlayer player)
    {
        // remove all objects

        Network.RemoveRPCs(player);

        // RPCLeftGame is buffered, so clients that join later also get the removal.
        Network.DestroyPlayerObjects(player);

        // remove the player from the other players' list
        GetComponent<NetworkView>().RPC("RPCLeftGame",
            RPCMode.AllBuffered,
            "???",
            player.ToString(),
            0);
    }

    void OnPlayerConnected(NetworkPlayer player)
    {
        scriptMisc.DebugLog("Player " + player.ToString() + " has joined the game", true);

        // An empty level is sent as a single zero byte. ConvertLevelDataByteArrayToString turns
        // any array of length 1 or less back into an empty string.
        byte[] levelData1 = GetLevelDataAsByteArray(0);
        byte[] levelData2 = GetLevelDataAsByteArray(1);
        byte[] levelData3 = GetLevelDataAsByteArray(2);

        GetComponent<NetworkView>().RPC("RPCMatchData", player,
                                scriptMatchData.sm_levels[0], scriptMatchData.sm_levelNames[0], levelData1, scriptMatchData.sm_levelRotate180[0],
                                scriptMatchData.sm_levels[1], scriptMatchData.sm_levelNames[1], levelData2, scriptMatchData.sm_levelRotate180[1],
                                scriptMatchData.sm_levels[2], scriptMatchData.sm_levelNames[2], levelData3, scriptMatchData.sm_levelRotate180[2],
                                scriptMatchData.sm_matchName,
                                scriptMatchData.sm_scoreTarget,
                                scriptMatchData.sm_maxPlayers,
                                scriptMatchData.sm_pickUps,
                                scriptMatchData.sm_teams,
                                scriptMatchData.sm_ownBulletsCollideWithEachOthers,
                                scriptMatchData.sm_timeLimitM);

        GetComponent<NetworkView>().RPC("RPCSendNameAndID", RPCMode.All);

        if (sm_aiControlledHost)
        {
            // The count includes the server. With a maximum of 4 and two clients now connected,
            // this posts "3 of 4 players present" and the GOGO hint.
            int futureGamerTags = Network.connections.Length + 1;
            int maxGamerTags = scriptMatchData.sm_maxPlayers;

            if (futureGamerTags < maxGamerTags)
            {
                OnMessageNewChatLine(futureGamerTags + " of " + maxGamerTags + " players present");
                OnMessageNewChatLine("Say \"GOGO\" to start right now");
            }
            else
            {
                OnMessageNewChatLine("Ok, let's begin!");
            }
        }
    }

    [Obfuscar.Obfuscate]
    byte[] GetLevelDataAsByteArray(int levelID)
    {
        byte[] bytes = System.Text.Encoding.ASCII.GetBytes(scriptMatchData.sm_levelData[levelID]);

        if (bytes == null || bytes.Length <= 0)
        {
            return new byte[1];
        }

        return bytes;
    }

    [Obfuscar.Obfuscate]
    string ConvertLevelDataByteArrayToString(byte[] levelData)
    {
        if (levelData == null || levelData.Length <= 1)
        {
            return string.Empty; 
        }

        return System.Text.Encoding.ASCII.GetString(levelData);
    }

    void OnDisconnectedFromServer()
    {
        Application.LoadLevel("sceneServerScreenLookForAGame");
    }

    [RPC, Obfuscar.ObfuscateParameterNames]
    void RPCChatLine(string text)
    {
        AddLine(text);

        if (sm_aiControlledHost && text.ToUpper().Contains("GOGO") )
        {
            m_aiStartMatch = true;
            OnMessageNewChatLine("Ok, let's begin!");
        }
    }

    [RPC, Obfuscar.ObfuscateParameterNames]
    void RPCMatchData(
            int levelID1,
            string levelName1,
            byte[] levelData1,
            bool rotate1,
            int levelID2,
            string levelName2,
            byte[] levelData2,
            bool rotate2,
            int levelID3,
            string levelName3,
            byte[] levelData3,
            bool rotate3,
            string matchName,
            int scoreTarget,
            int maxPlayers,
            bool pickUps,
            bool teams,
            bool ownBullets,
            int timeLimitM)
    {
        string levelData1S = ConvertLevelDataByteArrayToString(levelData1);
        string levelData2S = ConvertLevelDataByteArrayToString(levelData2);
        string levelData3S = ConvertLevelDataByteArrayToString(levelData3);

        scriptMatchData.sm_levels[0] = levelID1;
        scriptMatchData.sm_levels[1] = levelID2;
        scriptMatchData.sm_levels[2] = levelID3;

        scriptMatchData.sm_levelData[0] = levelData1S;
        scriptMatchData.sm_levelData[1] = levelData2S;
        scriptMatchData.sm_levelData[2] = levelData3S;

        scriptMatchData.sm_levelNames[0] = levelName1;
        scriptMatchData.sm_levelNames[1] = levelName2;
        scriptMatchData.sm_levelNames[2] = levelName3;

        scriptMatchData.sm_levelRotate180[0] = rotate1;
        scriptMatchData.sm_levelRotate180[1] = rotate2;
        scriptMatchData.sm_levelRotate180[2] = rotate3;

        scriptMatchData.sm_matchName = matchName;
        scriptMatchData.sm_scoreTarget = scoreTarget;
        scriptMatchData.sm_maxPlayers = maxPlayers;
        scriptMatchData.sm_pickUps = pickUps;
        scriptMatchData.sm_teams = teams;
        scriptMatchData.sm_ownBulletsCollideWithEachOthers = ownBullets;
        scriptMatchData.sm_timeLimitM = timeLimitM;
        scriptMatchData.InitMatch(false);

        UpdateShownMatchInfo();
    }

    [RPC, Obfuscar.ObfuscateParameterNames]
    void RPCSendNameAndID()
    {
        CallRPCWithMyDetails("RPCJoinedGame");
    }

    [RPC, Obfuscar.ObfuscateParameterNames]
    void RPCJoinedGame(string name, string countryCode, string iD, int localIndex, int deaths, int suicides, int kills, float playTimeS, int color)
    {
        scriptMatchData.AddRemotePlayer(name, countryCode, iD, localIndex, deaths, suicides, kills, playTimeS, color);
    }

    [RPC, Obfuscar.ObfuscateParameterNames]
    void RPCLeftGame(string name, string iD, int localIndex)
    {
        scriptMatchData.RemoveRemotePlayer(name, iD, localIndex);
    }

    /// <summary>
    /// Static, so the spawn slot chosen on this screen stays set after the scene changes.
    /// </summary>
    public static int sm_spawnPointID = 0;

    [RPC, Obfuscar.ObfuscateParameterNames]
    void RPCStartGame(int spawnPointID)
    {
        sm_spawnPointID = spawnPointID;

        ButtonPressed(scriptWaitScreenButtons.BUTTON_PLAY);
    }
}
