/*
 * Runs one match of a networked 2D rocket-ship shooter in Unity. It sets up each local player's
 * split-screen cameras, loads the level once every peer reports ready, spawns ships, and on each
 * physics step turns button flags or the AI's decisions into thrust, turning and gunfire. Peers
 * stay in step through legacy NetworkView RPCs. Objects are created locally and echoed to the
 * others with RPCCreateObject, while explosions, special weapons, kills and match end go out with
 * RPCMode.All, so every peer runs the same handler. The static Send helpers reach the NetworkView
 * through sm_this, which Awake sets. The order is Awake, then Start, then RPCAClientIsReady, then
 * RPCLoadLevel, then NNUKE_LevelInit; the last one sets m_gameIsOn, which gates FixedUpdate.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Obfuscar;

/// <summary>
/// One instance lives in the in-game scene. Static members let bullets, ships and RPC handlers call
/// back into it without holding a reference.
/// </summary>
public sealed class scriptGameController : MonoBehaviour
{

    /// <summary>
    /// When non-null, OnServerInitialized consumes this string as inline level data and clears it.
    /// While it is set, Start also skips the server's self-ready RPC, so the level is loaded only
    /// once.
    /// </summary>
    public static string sm_testLevel = null;
    /// <summary>
    /// Enabled and activated only when exactly three local players share the screen; in every other
    /// layout it is switched off.
    /// </summary>
    public GameObject m_clearCamera;
    /// <summary>
    /// Indexed by local player slot. Slots below sm_localPlayerCount are humans on this device, and
    /// AI bots are driven from slot aiBot+1 upward. Awake and the GUI setup visit every slot,
    /// active or not.
    /// </summary>
    public scriptPlayer[] m_players;

    /// <summary>
    /// Assigned in Awake, so the static Send helpers, NNUKE_GetRocketShipPrefab and
    /// NNUKE_AddNewObjectFromNetwork must not run before this object has woken.
    /// </summary>
    public static scriptGameController sm_this = null;

    /// <summary>
    /// Set on the server when the rules end the match, and on every peer by RPCMatchEnded. Once
    /// true, NNUKE_RunMatchRules stops checking rules and starts the end fade.
    /// </summary>
    bool m_matchEnded;

    /// <summary>
    /// Matches the -1 written into m_gunButtonDown1/2 when no gun is held.
    /// </summary>
    public const int GUN_NONE = -1;
    /// <summary>
    /// Values 0 to 13 double as indices into every per-gun table below, which all have at least
    /// GUNS_MAX entries.
    /// </summary>
    public const int GUN_MACHINE_GUN = 0;
    public const int GUN_BIG_ROCKET = 1;
    public const int GUN_RUBBER_BALL = 2;
    public const int GUN_FLAMER = 3;
    public const int GUN_MINI_ROCKETS = 4;
    public const int GUN_CLUSTER_BOMB = 5;
    public const int GUN_SEEKER_MISSILE = 6;
    public const int GUN_MINES = 7;
    public const int GUN_ELECTRIFIER = 8;
    public const int GUN_IMPULSE = 9;
    public const int GUN_WARP = 10;
    public const int GUN_MEGATHRUST = 11;
    public const int GUN_CAMOUFLAGE = 12;
    public const int GUN_HEAL = 13;
    /// <summary>
    /// Exclusive upper bound used when the AI draws a random gun.
    /// </summary>
    public const int GUNS_MAX = 14;
    /// <summary>
    /// Codes 90 to 94 lie outside the per-gun tables. They serve as bullet subtypes in
    /// NNUKE_AddNewObjectFromNetwork and as the suicide code in RPCSpecialWeaponActivated, so they
    /// must never be used to index the tables.
    /// </summary>
    public const int GUN_ROCKET_SHIP_SUICIDE = 90;
    public const int GUN_CLUSTER_BOMB_FRAGMENT = 91;
    public const int GUN_FIREBALL = 92;
    public const int GUN_TURRET_GUN = 93;
    public const int GUN_TURRET_ROCKET = 94;

    /// <summary>
    /// Seconds between shots while the fire button is held. The fire timer gains sm_deltaTime each
    /// step and fires when it reaches this value. For example, the machine gun's 0.1 at a 0.02 s
    /// fixed step fires about every fifth step. The specials use 9.0, so holding the button does
    /// not re-toggle them quickly.
    /// </summary>
    public readonly static float[] GUN_FIRE_SPEED = {0.1f, 0.5f, 1.0f, 0.1f, 0.2f, 1.0f, 1.0f, 9.0f, 1.0f, 1.0f, 9.0f, 9.0f, 9.0f, 9.0f};
    /// <summary>
    /// Passed to NNUKE_ActivateSpecialWeapon. Only warp (7.5) and megathrust (10) get a real
    /// duration. Cloaking and heal use 9999999, which lasts until toggled off, and non-specials are
    /// 0.
    /// </summary>
    public readonly static float[] SPECIAL_WEAPON_DURATION = {0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 7.5f, 10.0f, 9999999.0f, 9999999.0f};
    /// <summary>
    /// Z offset given to NNUKE_SetSpecialWeaponVisualization. Only megathrust and heal create such
    /// a visualization, and both use -1.
    /// </summary>
    public readonly static float[] SPECIAL_WEAPON_VISUALIZATION_OFFSET_Z = {0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, -1f, 0f, -1f};
    /// <summary>
    /// Full spread angle in degrees. NNUKE_FireGun uses half of it times a random value in [-1, 1],
    /// so the flamer's 25 turns each shot by up to ±12.5 degrees.
    /// </summary>
    public readonly static float[] FIRE_SPREAD = {0f, 0f, 0f, 25f, 10f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f};
    /// <summary>
    /// Multiplied by 5 and pushed opposite the ship's forward in NNUKE_FireGun. For example, the
    /// big rocket's 30 gives a recoil vector of length 150.
    /// </summary>
    public readonly static float[] FIRE_RECOIL = {0f, 30f, 15f, 0f, 0f, 0f, 0f, 0f, 0f, 20f, 0f, 0f, 0f, 0f};
    /// <summary>
    /// Guns 10 to 13 are toggled specials. NNUKE_FireGun adds no overheat for them, spawns no
    /// bullet and broadcasts RPCSpecialWeaponActivated instead.
    /// </summary>
    public readonly static bool[] GUN_IS_SPECIAL_WEAPON = {false, false, false, false, false, false, false,false, false, false, true, true, true, true};
    /// <summary>
    /// NNUKE_GetAIGun only returns guns marked true here: big rocket, mini-rockets, cluster bomb
    /// and seeker missile. At least one entry must stay true or its loop never ends.
    /// </summary>
    public readonly static bool[] GUN_AI_CAN_USE = {false, true, false, false, true, true, true, false, false, false, false, false, false, false};
    /// <summary>
    /// When the AI wants to fire without being lined up on a ship (at walls, objects or bullets),
    /// only guns marked true here are allowed to shoot.
    /// </summary>
    public readonly static bool[] GUN_AI_OBSTACLES = {false, true, false, false, true, false, false, false, false, false, false, false, false, false};
    /// <summary>
    /// Added to the gun's overheat on every shot. NNUKE_FixedUpdateForOnePlayer stops that gun once
    /// overheat reaches the ship's maximum. The entries for the specials are zero.
    /// </summary>
    public readonly static float[] GUN_OVERHEAT_MULTIPLIER = {0.15f, 1f, 0.5f, 0.15f, 0.3f, 1.3f, 0.7f, 0.5f, 0.5f, 0.4f, 0.0f, 0.0f, 0.0f, 0.0f, 0f, 0f, 0f, 0f};
    /// <summary>
    /// Muzzle speed added along the ship's forward to the ship's own velocity. Mines ignore it
    /// because they are dropped at zero velocity.
    /// </summary>
    public readonly static int[] GUN_BULLET_LAUNCH_SPEED = {600, 500, 500, 500, 500, 500, 100, 500, 500, 500, 500, 500, 500, 500, 500, 0, 0, 0};
    /// <summary>
    /// Display names and one-line descriptions, indexed by the same gun numbers as the tables
    /// above.
    /// </summary>
    public readonly static string[] GUN_NAME = {"MACHINE GUN", "BIG ROCKET", "RUBBER BALL", "FLAMER", "MINI-ROCKETS", "CLUSTER BOMB", "SEEKER MISSILE", "MINES", "ELECTRIFIER", "IMPULSE GUN", "WARP", "MEGATHRUST", "CLOAKING DEVICE", "HEAL"};
    public readonly static string[] GUN_DESCRIPTION = {"IT TICKLES (WEAK)", "DIFFICULT TO HANDLE (STRONG)", "THESE BALLS WORK ALSO AS SHIELDS (NO DAMAGE)", "GOOD FOR CLOSE COMBAT (STRONG)", "FAST, BUT NOT VERY GOOD (WEAK)", "PARTY OF EXPLOSIONS (STRONG)", "A BIT UNRELIABLE, AND CAN COME BACK (WEAK)", "FIRE, BUT DON'T FORGET (MEDIUM)", "ZAPS A RANDOM ENEMY NEARBY (WEAK)", "FOR PHYSICS LOVERS (NO DAMAGE)", "VANISH FROM OTHERS' SCREENS, AND FLY THROUGH MOST WALLS", "BECOME A COMET - 0% DMG FROM HITS, 25% FROM BULLETS (STRONG)", "MAKES YOU TRANSPARENT, AND DOUBLES FUEL USAGE", "HEALS YOU AND EVERYBODY NEARBY"};

    /// <summary>
    /// Its scriptPolygonManager turns each editor polygon into land during NNUKE_LevelInit.
    /// </summary>
    public Transform m_polygonManager;
    public Transform m_audioListenerT;

    /// <summary>
    /// NNUKE_GetRocketShipPrefab chooses among these four by ship type, with the fourth as the
    /// fallback for any other type.
    /// </summary>
    public Transform m_rocketShip1Prefab;
    public Transform m_rocketShip2Prefab;
    public Transform m_rocketShip3Prefab;
    public Transform m_rocketShip4Prefab;
    /// <summary>
    /// Instantiated by bullet subtype in NNUKE_AddNewObjectFromNetwork, the same code path the
    /// firing peer and every receiving peer go through.
    /// </summary>
    public Transform m_prefabBulletMachineGun;
    public Transform m_prefabBulletBigRocket;
    public Transform m_prefabBulletRubberBall;
    public Transform m_prefabBulletFlamer;
    public Transform m_prefabBulletMiniRocket;
    public Transform m_prefabBulletClusterBomb;
    public Transform m_prefabBulletClusterBombFragment;
    public Transform m_prefabBulletSeekerMissile;
    public Transform m_prefabBulletMine;
    public Transform m_prefabBulletImpulseGun;
    public Transform m_prefabBulletMegathrust;
    public Transform m_prefabBulletFireball;
    public Transform m_prefabBulletTurretGun;
    public Transform m_prefabBulletTurretRocket;
    /// <summary>
    /// Spawned by special weapon activation (heal, megathrust) and by the electrifier zap effects.
    /// </summary>
    public Transform m_prefabEffectHeal;
    public Transform m_prefabEffectMegathrust;
    public Transform m_prefabEffectElectrifierHit;
    public Transform m_prefabEffectElectrifierZap;
    /// <summary>
    /// Holds the scriptLevelItemPrefabs used to build physics objects and passed to the level
    /// loader.
    /// </summary>
    public Transform m_levelItemPrefabs;

    public bool m_testMode = false;  // Don't send results to server, and don't update total game play statistics.

    
    /// <summary>
    /// One entry per player slot, gathered during GUI setup. Start shows them while the game is not
    /// running, and LateUpdate hides them on the third frame after the level starts.
    /// </summary>
    private List<Transform> m_loadingScreens = new List<Transform>();
    
    /// <summary>
    /// Both timers start at 5 s and are handed to scriptPlayer.SetAlpha. The start timer counts
    /// down at the beginning of the match. The end timer counts down after the match ends, and when
    /// it crosses zero the server broadcasts the end action.
    /// </summary>
    float m_matchTimerStart = 5f;
    float m_matchTimerEnd = 5f;
    
    /// <summary>
    /// Countdown to the next time broadcast from the server. It starts at 0, so the first broadcast
    /// goes out on the first counted step.
    /// </summary>
    float m_serverTimeSendTimer = 0f;
    /// <summary>
    /// Holds the server's MoveToNextLevel result from the moment the rules end the match until the
    /// end fade finishes and the action is broadcast.
    /// </summary>
    private bool m_matchEndedGoToNextLevel;
    
    /// <summary>
    /// Grows only in non-test matches. The server overwrites the clients' copy every 2 s through
    /// RPCFloatToOthers.
    /// </summary>
    public static float sm_timeSinceLevelLoadS = 0f;

    /// <summary>
    /// Number of player slots flagged as AI in NNUKE_InitializeLocalPlayersData. It is reset in
    /// Awake because static values outlive a scene load.
    /// </summary>
    public static int sm_aiBotsN = 0;
    
    /// <summary>
    /// Raised on disable, quit, hard exit and the end-of-match action, so other scripts can tell
    /// the match is shutting down.
    /// </summary>
    public static bool sm_disabled = false;
    /// <summary>
    /// Copied from Time.deltaTime at the top of each FixedUpdate, where Unity returns the fixed
    /// step, so the static and AI code share one step length.
    /// </summary>
    public static float sm_deltaTime = 0f;
    
    /// <summary>
    /// AI base approaches aim 25 units above a base's centre. The final docking push in
    /// AI_RETREAT_5 aims at the base position itself.
    /// </summary>
    Vector3 m_targetBaseOffset = new Vector3(0f, 25f, 0f);
    
    /// <summary>
    /// Seconds between a ship's death and its respawn at a random spawn point.
    /// </summary>
    private const float DEATH_DELAY_S = 2f;
    /// <summary>
    /// Maximum camera travel per second. At a 0.02 s step the camera moves at most 200 units per
    /// call.
    /// </summary>
    public static readonly float CAMERA_SPEED = 10000f;
    
    /// <summary>
    /// Lets NNUKE_Initialize run once, on the first FixedUpdate after the level is live.
    /// </summary>
    private bool m_initialized = false;

    /// <summary>
    /// One field shared by all players. It holds the size from the last player set up in
    /// NNUKE_LevelInitCamera and is the upper zoom limit in NNUKE_RunZoomButtons.
    /// </summary>
    private float m_orthographicSizeMax;
    
    /// <summary>
    /// Set true only at the end of NNUKE_LevelInit. Until then FixedUpdate does nothing and the
    /// loading screens stay up.
    /// </summary>
    public bool m_gameIsOn = false;

    public Transform m_pathMarker;
    public Transform m_probe;
    
    /// <summary>
    /// Counts LateUpdate frames after the game starts. It keeps rising, so the ==3 check in
    /// LateUpdate fires exactly once.
    /// </summary>
    int m_loadingScreenFrames = 0;
    /// <summary>
    /// Makes NNUKE_HardExitPressed run once, even if exit, disconnect and match-end paths all reach
    /// it.
    /// </summary>
    bool m_hardExitPressed;
            
    /// <summary>
    /// Runs before Start, so the m_ai flags and ship choices set here are ready when
    /// NNUKE_InitializeLocalPlayersGUI reads them.
    /// </summary>
    void Awake()
    {
        // Statics keep their values across scene loads, so the flag and singleton are refreshed
        // for this match.
        sm_disabled = false;
        sm_this = this;

        // Reset before NNUKE_InitializeLocalPlayersData counts the AI slots again.
        sm_aiBotsN = 0;                
        NNUKE_InitializeLocalPlayersData();
        scriptPlayerProfiles.ResetUsageTimes();
    }

    /// <summary>
    /// Lays out the screens, then announces readiness over the network. The level itself is loaded
    /// later, by RPCLoadLevel.
    /// </summary>
    void Start()
    {
        NNUKE_InitializeLocalPlayersGUI();

        // During a network start m_gameIsOn is still false, so every player's loading screen is
        // shown until LateUpdate hides it.
        if (!m_gameIsOn)
        {
            foreach (Transform trans in m_loadingScreens)
            {        
                NGUITools.SetActive(trans.gameObject, true);
            }
        }

        // Only human slots on this device get rule and time-left labels; AI slots have their GUI
        // disabled.
        for (int localPlayer=0; localPlayer < scriptPlayTypeSelectionManager.sm_localPlayerCount; localPlayer++)
        {
            m_players[localPlayer].InitMatchLabelRules(m_testMode);
            m_players[localPlayer].InitMatchLabelTimeLeft(m_testMode);
        }

        // If split screen mode, activate the static split camera.
        bool splitCamera = (scriptPlayTypeSelectionManager.sm_localPlayerCount == 3);

        // In the three-player layout one quarter of the screen has no player, and this camera is
        // switched on to cover it.
        if (m_clearCamera != null)
        {
            m_clearCamera.GetComponent<Camera>().enabled = splitCamera;
            NGUITools.SetActive(m_clearCamera, splitCamera);
        }

        // This string identifies the peer in every RPC and in each object's scriptNetworkID.
        string myNetworkID = Network.player.ToString();

        // A client tells only the server. A server with no remote connections sends to All, which
        // includes itself, so its own RPCAClientIsReady runs, finds 1 >= 0 connections and loads
        // the level. A hosting server with clients does not count itself and waits for them.
        if (Network.isClient)
        {
            GetComponent<NetworkView>().RPC("RPCAClientIsReady", RPCMode.Server, new object[] {myNetworkID});
        }
        else if (sm_testLevel == null && !m_testMode && Network.connections.Length <= 0) // Server has no remote players.
        {
            GetComponent<NetworkView>().RPC("RPCAClientIsReady", RPCMode.All, new object[] {myNetworkID});                
        }

        // Reset here so a leftover value from an earlier match does not show before the first
        // counted step.
        sm_timeSinceLevelLoadS = 0f;
    }

    /// <summary>
    /// Produces a normalized viewport rect for one player slot, with y=0 at the bottom. For two
    /// slots stacked horizontally, w=1 and h=0.5, slot 0 sits at (0,0) and slot 1 at (0,0.5). For
    /// three slots, the quarters are placed at (0,0), (0.5,0) and (0.25,0.5), so the third is
    /// centred on top. For four slots the quarters fill the screen.
    /// </summary>
    [Obfuscate]
    void NNUKE_GetViewPort(int index, int slots, bool rotateScreen, 
                               out float x, out float y, out float w, out float h)
    {
        // Default sizes from the slot count: more than two slots gives half width, and more than
        // one gives half height.
        w = slots > 2 ? 0.5f : 1.0f;
        h = slots > 1 ? 0.5f : 1.0f;

        // Rotated two-player mode always uses side-by-side halves, whatever the defaults were.
        if (rotateScreen)
        {
            w = 0.5f;
            h = 1.0f;
        }

        // A vertical split likewise forces half width and full height whenever more than one slot
        // is in use.
        if (slots > 1 && scriptPlayTypeSelectionManager.sm_verticalSplit)
        {
            w = 0.5f;
            h = 1.0f;
        }

        // Where the viewports should be.
        switch (index)
        {
        case 0:
            x = 0.0f; y = 0.0f;
            break;
        // Slot 1 goes above slot 0 only in the stacked two-player layout; rotated, vertical and
        // three- or four-slot layouts put it at x=0.5.
        case 1:
            if (rotateScreen)
            {
                x = 0.5f; y = 0.0f;
            }
            else
            {
                y = (slots == 2 && !scriptPlayTypeSelectionManager.sm_verticalSplit) ? 0.5f : 0.0f;
                x = (slots == 2 && !scriptPlayTypeSelectionManager.sm_verticalSplit) ? 0.0f : 0.5f;
            }
            break;
        // In the three-slot layout, x=0.25 centres the top viewport. With four slots it is the
        // top-left quarter.
        case 2:
            y = 0.5f; x = slots == 3 ? 0.25f : 0.0f;
            break;
        case 3:
            x = 0.5f; y = 0.5f;
            break;
        // Any slot index above 3 falls back to the bottom-left origin.
        default:
            x = 0.0f; y = 0.0f;
            break;
        }
    }
        
    /// <summary>
    /// Runs over every slot in m_players, not just the active ones, and maps each slot's profile
    /// index to its controls. Indices 0 to 9 are real profiles: they load guns and ship type from
    /// scriptPlayerProfiles, and the selection manager decides whether the slot is AI. An index of
    /// 10 or above always means AI, for example 12. A negative index means a human with no profile
    /// loadout.
    /// </summary>
    [Obfuscate]
    void NNUKE_InitializeLocalPlayersData()
    {
        for (int localPlayer=0; localPlayer < m_players.Length; localPlayer++)
        {
            scriptPlayer player = m_players[localPlayer];
            player.m_localPlayerIndex = localPlayer;
            player.m_usedPlayerProfileID =scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(localPlayer);

            if (player.m_usedPlayerProfileID >= 0 && player.m_usedPlayerProfileID < 10)
            {
                player.m_ai = scriptPlayTypeSelectionManager.IsLocalPlayerAIControlled(localPlayer);

                player.SetGun1(scriptPlayerProfiles.sm_currentGun1[player.m_usedPlayerProfileID]);
                player.SetGun2(scriptPlayerProfiles.sm_currentGun2[player.m_usedPlayerProfileID]);
                player.SetRocketShipType(scriptPlayerProfiles.sm_currentRocketShipType[player.m_usedPlayerProfileID]);
            }
            else if (player.m_usedPlayerProfileID >= 10)
            {
                player.m_ai = true;
            }
            else
            {
                player.m_ai = false;
            }

            // This count feeds sm_aiBotsN, which Awake zeroed just before the loop.
            if (player.m_ai)
            {
                sm_aiBotsN++;
            }
        }
    }
        
    /// <summary>
    /// Configures cameras and GUI for each slot. Active human slots get viewports, rotation and
    /// button scaling. Other slots have their cameras, light, UI and background switched off, and
    /// their ship object too unless the slot is a bot.
    /// </summary>
    [Obfuscate]
    void NNUKE_InitializeLocalPlayersGUI()
    {
        // Always true if other screens are rotated.
        bool rotateScreen = (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER
                            && scriptPlayTypeSelectionManager.sm_localPlayerCount == 2 && scriptPlayTypeSelectionManager.sm_rotateOtherScreen180);

        // Level rotation comes from the match's level list and is never applied in test mode.
        bool overallLevelRotation = !m_testMode && scriptMatchData.sm_levelRotate180[scriptMatchData.sm_level];
        
        // Initialize GUI.
        for (int localPlayer=0; localPlayer < m_players.Length; localPlayer++)
        {
            // Slots at or above sm_localPlayerCount are not shown on screen.
            bool realPlayer = localPlayer < scriptPlayTypeSelectionManager.sm_localPlayerCount;
            scriptPlayer player = m_players[localPlayer];
            // AI slots have no on-screen buttons.
            player.m_playerButtons.m_hideGUIOverride = player.m_ai;

            GameObject camera = player.m_camera.gameObject;
            GameObject background = player.m_backgroundCamera.gameObject;
            GameObject light = player.m_light.gameObject;
            GameObject uiRoot = player.m_uiRoot.gameObject;

            // Collected for every slot, including unused ones, so Start and LateUpdate switch all
            // of them together.
            m_loadingScreens.Add(player.m_playerButtons.m_loadingScreen);

            if (realPlayer)
            {
                Camera gameCamera = camera.GetComponent<Camera>();
                Camera guiCamera = uiRoot.GetComponentInChildren<Camera>();
                Camera backgroundCamera = background.GetComponentInChildren<Camera>();

                // Set view-ports.
                float x, y, w, h;
                // The same rect goes to the game, GUI and background cameras, so the world,
                // buttons and backdrop line up in one region.
                NNUKE_GetViewPort(localPlayer, scriptPlayTypeSelectionManager.sm_localPlayerCount, 
                                  rotateScreen, out x, out y, out w, out h);

                gameCamera.rect = new Rect(x, y, w, h);
                guiCamera.rect = new Rect(x, y, w, h);
                backgroundCamera.rect = new Rect(x, y, w, h);

                // Angles in radians: in rotated two-player mode slot 0 turns +90° and slot 1 −90°,
                // and a rotated level adds 180°. For example, slot 0 with both ends at 270°.
                float rotationOfThisCamera = rotateScreen ? (localPlayer == 0 ? Mathf.PI * 0.5f : -Mathf.PI * 0.5f) : 0f;

                if (overallLevelRotation)
                {
                    rotationOfThisCamera += Mathf.PI;
                }

                // This RotateAround overload takes the angle in radians, which is why the values
                // above are built from Mathf.PI.
                if (rotateScreen || overallLevelRotation)
                {
                    gameCamera.transform.RotateAround(Vector3.forward, rotationOfThisCamera);
                    background.transform.RotateAround(Vector3.forward, rotationOfThisCamera);
                }
                
                // Adjust button size.
                if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
                {                
                    // A larger UIRoot manual height makes NGUI draw the widgets smaller. Rotated
                    // or vertical halves (w=0.5, h=1) give 1/0.5×0.75=1.5, and the stacked
                    // two-player layout (w=1, h=0.5) gives 2×0.4=0.8.
                    float thisScreenScale = 1f;

                    // In rotated mode the buttons are also turned 90° so they face each player's
                    // side of the device.
                    if (rotateScreen)
                    {
                        player.m_playerButtons.RotateButtonsNinetyDegrees(localPlayer == 0);
                        thisScreenScale = h / w * 0.75f;
                    }
                    else if (scriptPlayTypeSelectionManager.sm_verticalSplit)
                    {
                        thisScreenScale = h / w * 0.75f;
                    }
                    else if (scriptPlayTypeSelectionManager.sm_localPlayerCount == 2)
                    {
                        thisScreenScale = w / h * 0.4f;
                    }

                    UIRoot root = uiRoot.GetComponent<UIRoot>();
                    // The cast truncates, so a height of 720 scaled by 1.5 becomes 1080.
                    root.manualHeight = (int)(root.manualHeight * thisScreenScale);
                }                
            }
            else
            {
                // Disable camera's recursively.
                NGUITools.SetActiveChildren(background, false);
                // Children are switched off before their parents for the background, camera, light
                // and UI, so nothing under an unused slot keeps rendering.
                NGUITools.SetActive(background, false);

                NGUITools.SetActiveChildren(player.m_backgroundManager.gameObject, false);
                NGUITools.SetActive(player.m_backgroundManager.gameObject, false);

                NGUITools.SetActiveChildren(camera, false);
                NGUITools.SetActiveChildren(light, false);
                NGUITools.SetActiveChildren(uiRoot, false);

                bool aiShipIsAlive = false;
                
                // Slots 1 to sm_aiBotsCount keep their ship object because FixedUpdate drives bots
                // from m_players[aiBot+1]. With two bots, slots 1 and 2 stay active.
                if (localPlayer > 0 && localPlayer <= scriptPlayTypeSelectionManager.sm_aiBotsCount)
                {
                    aiShipIsAlive = true;
                }

                if (!aiShipIsAlive)
                {
                    NGUITools.SetActiveChildren(player.gameObject, false);
                }

                NGUITools.SetActive(camera, false);
                NGUITools.SetActive(light, false);
                NGUITools.SetActive(uiRoot, false);

                if (!aiShipIsAlive)
                {
                    NGUITools.SetActive(player.gameObject, false);
                }
            }
        }

        // Applied once after all viewports are set.
        SafeZoneManagerScript.ApplySafeZone(1f);
    }

    /// <summary>
    /// Runs once per physics step from FixedUpdate. It refreshes time labels, keeps the match
    /// clock, checks rules on the server, and drives the start and end fades passed to each player.
    /// </summary>
    [Obfuscate]    
    void NNUKE_RunMatchRules()
    {        
        for (int localPlayer=0; localPlayer < scriptPlayTypeSelectionManager.sm_localPlayerCount; localPlayer++)
        {
            m_players[localPlayer].UpdateMatchTimeLeft(m_testMode);
        }

        // Test mode zeroes both fades and returns before the clock, the rules and the end-of-match
        // handling.
        if (m_testMode)
        {
            m_matchTimerStart = 0f;
            m_matchTimerEnd = 0f;
            return;
        }


        // sm_deltaTime is the fixed step, so the clock advances by a fixed amount each call rather
        // than by frame time.
        sm_timeSinceLevelLoadS += sm_deltaTime;

        scriptMatchData.sm_timeS = sm_timeSinceLevelLoadS;
        // The lifetime play-time total grows in step with the match clock.
        scriptMatchData.sm_totalPlayTimeS += sm_deltaTime;

        if (Network.isServer)
        {
            // The timer is reset to 2 s after each broadcast, so clients are corrected every 2 s
            // of match time.
            m_serverTimeSendTimer -= sm_deltaTime;

            if (m_serverTimeSendTimer <= 0f)
            {
                m_serverTimeSendTimer = 2.0f;
                SendFloatToOthers("timeSinceLevelLoad", sm_timeSinceLevelLoadS);
            }
        }



        // Server checks match rule violations.
        if (Network.isServer && !m_matchEnded)
        {
            // Only the server judges the rules, and the !m_matchEnded guard keeps this block from
            // running twice. The next-level decision is taken here and broadcast, then kept for
            // the end action.
            if (scriptMatchData.EnforceRules())
            {
                m_matchEnded = true;
                m_matchEndedGoToNextLevel = scriptMatchData.MoveToNextLevel();
                SendMatchEnded(m_matchEndedGoToNextLevel);
            }
        }



        // Match start fade.
        if (m_matchTimerStart > 0f)
        {
            // The fade-in runs until this reaches zero or just below, and SetAlpha receives the
            // remaining time each step.
            m_matchTimerStart -= sm_deltaTime;
        }



        // Stays 0 while the match is running, so the end fade only shows after the match ends.
        float endAlpha = 0f;

        // Match end fade.
        if (m_matchEnded)
        {
            // Zeroing the start fade keeps it from overlapping the end fade if the match ends
            // within its first 5 s.
            m_matchTimerStart = 0f;

            if (m_matchTimerEnd > 0f)
            {
                m_matchTimerEnd -= sm_deltaTime;

                // Only the step that carries the timer past zero enters this branch, because later
                // steps fail the > 0 check. The server therefore sends the end action exactly
                // once.
                if (m_matchTimerEnd <= 0f && Network.isServer)
                {
                    SendMatchEndedAction(m_matchEndedGoToNextLevel);
                }
            }

            // The end alpha falls from 5 towards 0 over the five seconds after the match ends.
            endAlpha = m_matchTimerEnd;
        }

        for (int localPlayer=0; localPlayer < scriptPlayTypeSelectionManager.sm_localPlayerCount; localPlayer++)
        {
            // Both fades are passed on every step, so each player's scriptPlayer.SetAlpha decides
            // how to combine them.
            m_players[localPlayer].SetAlpha(m_matchTimerStart, endAlpha);
        }
    }

    /// <summary>
    /// Also raised by OnApplicationQuit, so shutting down the app and tearing down the scene look
    /// the same to readers of sm_disabled.
    /// </summary>
    void OnDisable()
    {
        sm_disabled = true;
    }
    void OnApplicationQuit()
    {
        sm_disabled = true;
    }

    // Functions
    
    [Obfuscate]
    void NNUKE_CreateRocketShip(scriptPlayer player, bool useStartSpawnPoint)
    {
        // Only the first spawn of an internet match uses the spawn ID handed out by
        // scriptWaitScreenManager. Respawns and other modes take a random player spawn point.
        Transform spawnPointT = null;
        
        if (useStartSpawnPoint)
        {        
            if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_INTERNET)
            {
                spawnPointT = scriptSpawnPoint.GetSpawnPoint(scriptWaitScreenManager.sm_spawnPointID, scriptSpawnPoint.TYPE_PLAYER);
            }
            else
            {
                spawnPointT = scriptSpawnPoint.GetRandomSpawnPointPlayer(scriptSpawnPoint.TYPE_PLAYER);
            }
        }
        else
        {
            spawnPointT = scriptSpawnPoint.GetRandomSpawnPointPlayer(scriptSpawnPoint.TYPE_PLAYER);
        }
        
        // Create a new rocketShip for me.
        // NOTE: non-networked, but it will be created locally in all clients.
        player.m_rocketShip = NNUKE_CreateRocketShipAtPosition(spawnPointT.position, player); 
    }
    
    /// <summary>
    /// Rejection sampling: draws 0 to 13 until GUN_AI_CAN_USE accepts one. With 4 of 14 guns
    /// allowed, it takes about 3.5 draws on average.
    /// </summary>
    [Obfuscate]    
    int NNUKE_GetAIGun()
    {
        while (true)
        {
            int gun = UnityEngine.Random.Range(0, GUNS_MAX);
            
            if (GUN_AI_CAN_USE[gun])
            {
                return gun;
            }
        }
    }

    /// <summary>
    /// Bots are reset on every spawn to ship type 0 and two random AI-usable guns, and their icons
    /// are refreshed, before the ship is created.
    /// </summary>
    [Obfuscate]    
    Transform NNUKE_CreateRocketShipAtPosition(Vector3 pos, scriptPlayer player)
    {        
        // AI always uses default ship type.
        if (player.m_ai)
        {        
            player.SetRocketShipType(0);
            player.SetGun1(NNUKE_GetAIGun());
            player.SetGun2(NNUKE_GetAIGun());
            player.UpdateIcons();
        }
        
        // The creation RPC carries the owner's network ID and local slot. NNUKE_FindRocketShip on
        // other peers later uses this pair to find the ship.
        Transform rocketShipT = SendCreateObject(scriptNetworkID.TYPE_ROCKETSHIP, player.GetRocketShipType(), pos, 1.0f, 
                                                 Quaternion.identity, Vector3.zero, 0, true, 
                                                 Network.player.ToString(), player.m_localPlayerIndex);

        scriptRocketShip rS = rocketShipT.GetComponent<scriptRocketShip>();
        // The type is also set on the new ship's script, which handles ship-type state apart from
        // the prefab choice.
        rS.NNUKE_SetType(player.GetRocketShipType());
        rS.m_localPlayer = player;
        
        return rocketShipT;
    }

    /// <summary>
    /// Swaps a ship for one of another type at nearly the same place, shifting y so the new hull
    /// sits where the old one did. For example, type 0 to 1 moves down 14. Pairs not listed, such
    /// as 1 to 3, keep the position.
    /// </summary>
    [Obfuscate]    
    void NNUKE_RecreateRocketShip(scriptPlayer player, int typeOld, int typeNew)
    {
        Vector3 pos = player.m_rocketShip.position;

        // Difference between ship types' feet and center mass.
        if (typeOld == 0 && typeNew == 1) { pos.y -= 14.0f; }
        else if (typeOld == 1 && typeNew == 2) { pos.y -= 3.5f; }
        else if (typeOld == 2 && typeNew == 0) { pos.y += 18.7f; }
        else if (typeOld == 2 && typeNew == 3) { pos.y -= 3.0f; }
        else if (typeOld == 3 && typeNew == 0) { pos.y += 15.700001f; }
        else if (typeOld == 3 && typeNew == 2) { pos.y += 3.0f; }
        else if (typeOld == 2 && typeNew == 1) { pos.y += 3.5f; }
        else if (typeOld == 1 && typeNew == 0) { pos.y += 14.0f; }
        else if (typeOld == 0 && typeNew == 2) { pos.y -= 18.7f; }
        else if (typeOld == 0 && typeNew == 3) { pos.y -= 21.7f; }
        
        scriptRocketShip oldRS = player.m_rocketShip.GetComponent<scriptRocketShip>();
        int oldType = oldRS.m_type;
        
        // The old ship is removed quietly and pushed 200 units back along z before
        // Network.Destroy, so it is off the play plane while it is torn down.
        oldRS.NNUKE_VanishWithoutExplosion();
        oldRS.transform.position = new Vector3(pos.x, pos.y, pos.z - 200f);
        
        Network.Destroy(player.m_rocketShip.gameObject);
        
        // This oldType comes from the existing ship's m_type at this point, not from the typeOld
        // parameter. The new ship is created with it and given it again afterwards.
        player.SetRocketShipType(oldType);
        player.m_rocketShip = NNUKE_CreateRocketShipAtPosition(pos, player);
        
        scriptRocketShip newRS = player.m_rocketShip.GetComponent<scriptRocketShip>();
        newRS.NNUKE_SetType(oldType);
    }

    /// <summary>
    /// Maps the level number, loads the level's items, turns editor polygons into land, spawns
    /// every player and bot, then sets gravity and music. m_gameIsOn is set last, so FixedUpdate
    /// never sees a half-built level.
    /// </summary>
    [Obfuscate]    
    void NNUKE_LevelInit(int levelID, string levelData)
    {        
        // Mapping: −100 or less becomes −2, and other negatives become −1. Numbers 1 to 99 shift
        // down by one, so 3 becomes index 2. Zero and values of 100 or more are left alone.
        if (levelID <= -100)
        {
            levelID = -2;
        }
        else if (levelID < 0)
        {
            levelID = -1;
        }
        else if (levelID > 0 && levelID < 100)
        {
            levelID--;
        }
        
        // Inline level data, from the editor test path or the match list, takes priority over both
        // built-in tables.
        if (levelData != string.Empty)
        {
            scriptEditorController.LoadLevelFromString(levelData, m_levelItemPrefabs);
        }
        else if (levelID >= 100)
        {
            // Bonus levels start at 100, so 103 loads BONUS_LEVELS[3].
            scriptEditorController.LoadLevelFromString(scriptLevelData.BONUS_LEVELS[levelID - 100], m_levelItemPrefabs);
        }
        else
        {
            scriptEditorController.LoadLevelFromString(scriptLevelData.BUILT_IN_LEVELS[levelID], m_levelItemPrefabs);
        }
        
        scriptPolygonManager polyManager = m_polygonManager.GetComponent<scriptPolygonManager>();       
        // Scans every GameObject in the scene. Each one tagged Polygon gets a land object from the
        // polygon manager, has its properties copied across, is reset and is destroyed. Unity
        // defers the destroy to the end of the frame.
        GameObject[] amObjs = (GameObject[])FindObjectsOfType(typeof(GameObject));
        
        foreach (GameObject go in amObjs)
        {        
            if (go.tag == "Polygon")
            {
                Transform polyLandT;
                polyLandT = polyManager.NNUKE_CreateLandGameObject(go.transform);
                scriptEditorPolygon polyScript = go.GetComponent<scriptEditorPolygon>();
                polyScript.CopyPropertiesToLand(polyLandT);
                polyScript.Reset();
                Destroy(go);
            }
        }

        // The order matters: the camera is centred on the newly spawned ship, and the background
        // camera then copies the camera's position.
        for (int localPlayer=0; localPlayer < scriptPlayTypeSelectionManager.sm_localPlayerCount; localPlayer++)
        {
            scriptPlayer player = m_players[localPlayer];
            NNUKE_CreateRocketShip(player, true);
            NNUKE_LevelInitCamera(player);
            NNUKE_InitBackgroundCamera(player);
        }

        // Bots spawn from slot 1 upward. Their ship type is fixed, so they skip the camera setup.
        for (int aiBot=0; aiBot < scriptPlayTypeSelectionManager.sm_aiBotsCount; aiBot++)
        {
            scriptPlayer aiPlayer = m_players[aiBot+1];
            NNUKE_CreateRocketShip(aiPlayer, true); // AI can't have custom ship type, so no need to call NNUKE_LevelInitCamera().
        }
       
        // Editor gravity is stored as a positive magnitude and applied downward.
        Physics.gravity = new Vector3(0f, -scriptEditorController.sm_gravity, 0f);

        if (!m_testMode)
        {
            scriptBGMManager.Override(6);
        }
        
        // Everything the step loop needs exists by now, so FixedUpdate and the loading-screen hide
        // can begin.
        m_gameIsOn = true;
    }

    /// <summary>
    /// Centres the camera on the ship along the scrolling axes only, scales the zoom for the split
    /// layout, and records the result as the zoom-out limit.
    /// </summary>
    [Obfuscate]        
    void NNUKE_LevelInitCamera(scriptPlayer player)
    {
        Transform cameraT = player.m_camera;
        Vector3 pos = cameraT.position;

        if (scriptEditorController.sm_scrollX)
        {
            pos.x = player.m_rocketShip.position.x;
        }

        if (scriptEditorController.sm_scrollY)
        {
            pos.y = player.m_rocketShip.position.y;
        }

        cameraT.position = pos;

        // Rotated or vertical two-player halves scale the size by (W×0.5/H)/0.75. On 1920×1080
        // that is 960/1080/0.75 ≈ 1.185. Every other multi-player layout halves the size.
        if (!m_testMode && scriptPlayTypeSelectionManager.sm_localPlayerCount > 1)
        {
            if (scriptPlayTypeSelectionManager.sm_localPlayerCount == 2 && scriptPlayTypeSelectionManager.sm_rotateOtherScreen180)
            {
                cameraT.GetComponent<Camera>().orthographicSize *= Screen.width * 0.5f / Screen.height / 0.75f;
            }
            else if (scriptPlayTypeSelectionManager.sm_localPlayerCount == 2 && scriptPlayTypeSelectionManager.sm_verticalSplit)
            {
                cameraT.GetComponent<Camera>().orthographicSize *= Screen.width * 0.5f / Screen.height / 0.75f;
            }
            else
            {
                cameraT.GetComponent<Camera>().orthographicSize *= 0.5f;
            }
        }

        // NNUKE_RunZoomButtons never zooms out beyond this size.
        m_orthographicSizeMax = cameraT.GetComponent<Camera>().orthographicSize;
    }
        
    /// <summary>
    /// Turns button flags into commands for this step. "Enabled" flags are one-shot and cleared
    /// here, while "Down" flags are held buttons. The left turn is set first and the right turn
    /// after it, so right wins if both are active.
    /// </summary>
    [Obfuscate]    
    void NNUKE_UpdatePlayerInput(scriptRocketShip rS, scriptPlayer player)
    {
        if (player.m_buttonLeftEnabled || player.m_buttonLeftDown)
        {
            player.m_buttonLeftEnabled = false;
            player.m_rocketShipAngle = rS.m_turnSpeed;
        }

        if (player.m_buttonRightEnabled || player.m_buttonRightDown)
        {
            player.m_buttonRightEnabled = false;
            player.m_rocketShipAngle = -rS.m_turnSpeed;
        }

        // While the ship sits on a base, a fire button shows that gun's info instead of shooting.
        if (player.m_buttonFire2Enabled || player.m_buttonFire2Down)
        {
            player.m_buttonFire2Enabled = false;

            if (rS.m_landed && rS.m_landedBaseType == scriptBase.TYPE_BASE)
            {
                player.SetInfoBoxData(scriptPlayer.INFO_BOX_GUN, player.GetGun2());
            }
            else
            {
                player.m_rocketShipFire2 = true;
            }
        }

        if (player.m_buttonFire1Enabled || player.m_buttonFire1Down)
        {
            player.m_buttonFire1Enabled = false;

            if (rS.m_landed && rS.m_landedBaseType == scriptBase.TYPE_BASE)
            {
                player.SetInfoBoxData(scriptPlayer.INFO_BOX_GUN, player.GetGun1());
            }
            else
            {
                player.m_rocketShipFire1 = true;
            }
        }

        if (player.m_buttonThrustEnabled || player.m_buttonThrustDown)
        {
            player.m_buttonThrustEnabled = false;
            player.m_rocketShipThrust = true;
        }

        // Exit leaves the match and also disconnects from the network.
        if (player.m_buttonExitEnabled)
        {
            player.m_buttonExitEnabled = false;
            NNUKE_HardExitPressed(true);
        }

        // The local ship is marked dead at once, and the RPC goes to Others only, because this
        // peer has already set its own flag.
        if (player.m_buttonSuicideEnabled)
        {
            player.m_buttonSuicideEnabled = false;

            if (rS != null)
            {
                rS.m_health = -1000f;
                rS.m_suicidePressed = true;
                GetComponent<NetworkView>().RPC("RPCSpecialWeaponActivated", RPCMode.Others, new object[] 
                {                                         
                    Network.player.ToString(), player.m_localPlayerIndex, GUN_ROCKET_SHIP_SUICIDE, 0
                });
            }                
        }

        // The gun and ship changes form an else-if chain, so at most one is handled per step. The
        // other flags stay set and are handled on later steps.
        if (player.m_buttonChangeGun1PlusEnabled)
        {
            player.m_buttonChangeGun1PlusEnabled = false;
            player.SetGun1(NNUKE_ChangeGun(player.GetGun1(), 1));
            player.SetInfoBoxData(scriptPlayer.INFO_BOX_GUN, player.GetGun1());
        }

        else if (player.m_buttonChangeGun1MinusEnabled)
        {
            player.m_buttonChangeGun1MinusEnabled = false;
            player.SetGun1(NNUKE_ChangeGun(player.GetGun1(), -1));
            player.SetInfoBoxData(scriptPlayer.INFO_BOX_GUN, player.GetGun1());
        }

        else if (player.m_buttonChangeGun2PlusEnabled)
        {
            player.m_buttonChangeGun2PlusEnabled = false;
            player.SetGun2(NNUKE_ChangeGun(player.GetGun2(), 1));
            player.SetInfoBoxData(scriptPlayer.INFO_BOX_GUN, player.GetGun2());
        }

        else if (player.m_buttonChangeGun2MinusEnabled)
        {
            player.m_buttonChangeGun2MinusEnabled = false;
            player.SetGun2(NNUKE_ChangeGun(player.GetGun2(), -1));
            player.SetInfoBoxData(scriptPlayer.INFO_BOX_GUN, player.GetGun2());
        }

        else if (player.m_buttonChangeShipLeftEnabled)
        {
            player.m_buttonChangeShipLeftEnabled = false;

            // The old type is captured before NNUKE_ChangeType. After NNUKE_RecreateRocketShip
            // this rS belongs to the destroyed ship, so the caller fetches the component again.
            int oldType = rS.m_type;
            player.SetRocketShipType(rS.NNUKE_ChangeType(-1));
            NNUKE_RecreateRocketShip(player, oldType, rS.m_type);
            player.SetInfoBoxData(scriptPlayer.INFO_BOX_SHIP, rS.m_type);
        }

        else if (player.m_buttonChangeShipRightEnabled)
        {
            player.m_buttonChangeShipRightEnabled = false;

            int oldType = rS.m_type;
            player.SetRocketShipType(rS.NNUKE_ChangeType(1));
            NNUKE_RecreateRocketShip(player, oldType, rS.m_type);
            player.SetInfoBoxData(scriptPlayer.INFO_BOX_SHIP, rS.m_type);
        }
    }
    
    /// <summary>
    /// Steps the gun by ±1 within 0 to last, wrapping at both ends. When NNUKE_sm_gunLastAdder is
    /// 0, last is 6, so 6+1 becomes 0 and 0−1 becomes 6. It only handles steps of one.
    /// </summary>
    [Obfuscate]    
    int NNUKE_ChangeGun(int gun, int direction)
    {
        int last = GUN_SEEKER_MISSILE + scriptNetworkManager.NNUKE_sm_gunLastAdder;
        
        gun += direction;
        
        if (gun < 0)
        {
            gun = last;
        }
        
        if (gun > last)
        {
            gun = 0;
        }
        
        return gun;
    }

    [Obfuscate]    
    void NNUKE_Initialize()
    {
        // The flag is set before the test-mode return, so this runs once either way, and test
        // matches never tell scriptNetworkManager the game is on.
        m_initialized = true;

        if (m_testMode)
        {
            return;
        }

        scriptNetworkManager.NNUKE_GameIsOn(this);
    }
    
    /// <summary>
    /// Moves the camera a limited distance towards the ship on the scrolling axes. At dt 0.02 a
    /// target 500 away moves the camera 200. When it is already there, Normalize yields a zero
    /// vector and nothing moves.
    /// </summary>
    [Obfuscate]    
    void NNUKE_MoveCameraTowardsPoint(Vector3 target, Transform cameraT, float deltaTime)
    {
        Vector3 pos = cameraT.position;
        
        // A non-scrolling axis is pinned to the camera's own coordinate, so no movement happens
        // along it.
        if (!scriptEditorController.sm_scrollX)
        {
            target.x = pos.x;
        }
        
        if (!scriptEditorController.sm_scrollY)
        {        
            target.y = pos.y;
        }
        
        Vector3 vFrom = target - pos;
        float moveMagnitude = vFrom.magnitude;
        vFrom.Normalize();
        
        if (moveMagnitude > CAMERA_SPEED * deltaTime)
        {
            moveMagnitude = CAMERA_SPEED * deltaTime;
        }
        
        pos += vFrom * moveMagnitude;
        
        cameraT.position = new Vector3(pos.x, pos.y, cameraT.position.z); // Keep z-coordinate unchanged.
    }
    
    /// <summary>
    /// Zooms the orthographic size between 500 and m_orthographicSizeMax. The speed grows with the
    /// current zoom: pct runs 0 to 1 across the range, so the speed runs 5 to 15. At dt 0.02 and
    /// full zoom-out, each step changes the size by 0.02×100×15×0.5 = 15.
    /// </summary>
    [Obfuscate]    
    void NNUKE_RunZoomButtons(scriptPlayer player)
    {
        if (!player.m_buttonZoomInDown && !player.m_buttonZoomOutDown)
        {
            return;
        }
      
        float minValue = 500f;
        float maxValue = m_orthographicSizeMax;
        float difference = maxValue - minValue;
        
        // If the split-screen scaling left the maximum at or below 500, there is no range to zoom
        // in and nothing happens.
        if (difference <= 0.00001f)
        {
            return;
        }
        
        float pct = player.m_camera.GetComponent<Camera>().orthographicSize - minValue;
        pct /= difference;
        
        float speed = 5.0f + pct * 10.0f;
        float zoomStep = sm_deltaTime * 100 * speed;

        float movement = 0f;

        // Zoom-out is checked first, so it wins when both buttons are held.
        if (player.m_buttonZoomOutDown)
        {
            movement = zoomStep * 0.5f;
        }
        else if (player.m_buttonZoomInDown)
        {
            movement = -zoomStep * 0.5f;
        }

        Camera cam = player.m_camera.GetComponent<Camera>();

        cam.orthographicSize += movement;
        
        // The clamps keep the size inside the range even when a large step overshoots.
        if (cam.orthographicSize < minValue)
        {
            cam.orthographicSize = minValue;
        }
        
        if (cam.orthographicSize > maxValue)
        {
            cam.orthographicSize = maxValue;
        }        
    }
    
    /// <summary>
    /// Runs the whole match on the fixed physics step: rules and the clock first, then a one-time
    /// network start, then each human player (zoom, then the ship update), then each bot.
    /// </summary>
    void FixedUpdate()
    {
        if (!m_gameIsOn)
        {
            return;
        }

        // Taken once here so every method called below uses the same step length.
        sm_deltaTime = Time.deltaTime;
        
        NNUKE_RunMatchRules();
        
        if (!m_initialized)
        {
            NNUKE_Initialize();
        }
        
        for (int localPlayer=0; localPlayer < scriptPlayTypeSelectionManager.sm_localPlayerCount; localPlayer++)
        {
            scriptPlayer player = m_players[localPlayer];
            NNUKE_RunZoomButtons(player);
            NNUKE_FixedUpdateForOnePlayer(player);

            // Refreshed every step because the player's ship changes on respawn or ship swap and
            // is null while dead.
            scriptCameraLightManager clm = player.m_camera.GetComponent<scriptCameraLightManager>();
            clm.m_myRocketShip = player.m_rocketShip;
        }        

        // Bots use the same per-ship update as humans. Their input comes from NNUKE_RunAI inside
        // it.
        for (int aiBot=0; aiBot < scriptPlayTypeSelectionManager.sm_aiBotsCount; aiBot++)
        {
            scriptPlayer aiPlayer = m_players[aiBot+1];
            NNUKE_FixedUpdateForOnePlayer(aiPlayer);
        }
    }
    

    /// <summary>
    /// Picks a random enemy ship: up to 16 random draws, skipping itself and warped ships. It
    /// returns null when there is at most one ship or every draw is rejected.
    /// </summary>
    [Obfuscate]    
    scriptRocketShip NNUKE_GetTargetRocketShip(scriptRocketShip rS)
    {
        List<Transform> instances = scriptRocketShip.sm_instances;
        
        if (instances == null || instances.Count <= 1)
        {
            return null;
        }
        
        int count = instances.Count;
        
        for (int i=0; i<16; i++)
        {
            int index = UnityEngine.Random.Range(0, count);
            
            if (instances[index] != rS.transform)
            {
                scriptRocketShip script = instances[index].GetComponent<scriptRocketShip>();
                
                if (script.NNUKE_IsSpecialWeaponActivated(GUN_WARP) >= 0)
                {
                    continue;
                }
                
                return script;
            }
        }
        
        return null;
    }
    
    /// <summary>
    /// Returns the base with the lowest NNUKE_CalculateBaseScore, counting the distance to this
    /// ship, or null if there are no bases. Lower is better.
    /// </summary>
    [Obfuscate]    
    Transform NNUKE_GetTargetBase(Transform rocketShipT)
    {
        List<Transform> instances = scriptBase.sm_instances;
        
        if (instances == null || instances.Count <= 0)
        {
            return null;
        }
        
        int baseCount = instances.Count;

        List<Transform> rsInstances = scriptRocketShip.sm_instances;

        int rsNum = 0;

        if (rsInstances != null)
        {
            rsNum = rsInstances.Count;
        }
        
        float baseScoreMin = 0f;
        Transform targetBase = null;
        
        for (int i=0; i<baseCount; i++)
        {
            Transform baseT = instances[i];           
            
            float baseScore = NNUKE_CalculateBaseScore(baseT, rocketShipT, true);
            
            if (targetBase == null || baseScore < baseScoreMin)
            {
                baseScoreMin = baseScore;
                targetBase = baseT;
            }
        }
        
        return targetBase;      
    }
    
    /// <summary>
    /// Rates a base for retreating: lower is safer. The ship's own distance counts at 0.1 per unit,
    /// capped at 1000. Every other non-warped ship and every UFO adds 2000 minus its distance to
    /// the base, capped at 2000. For example, a base 3000 away scores 300, and an enemy 500 from it
    /// adds 1500, for 1800 in all.
    /// </summary>
    float NNUKE_CalculateBaseScore(Transform baseT, Transform rocketShipT, bool addSelfToScore)
    {
        List<Transform> instances = scriptRocketShip.sm_instances;

        int count = 0;

        if (instances != null)
        {
            count = instances.Count;
        }
        
        float dist = (rocketShipT.position - baseT.position).magnitude * 0.1f;
        
        if (dist > 1000f)
        {
            dist = 1000f;
        }

        
        // Start with distance to self, so that if all this way is free of enemies, prefer to return home.
        float score = 0f;

        // Without the self term the score measures only threat. NNUKE_RunAI compares it with 500,
        // which is roughly one enemy within 1500 units.
        if (addSelfToScore)
        {
            score = dist;
        }
        
        float maxDist = 2000f;
        
        for (int i=0; i<count; i++)
        {
            Transform otherT = instances[i];
            
            if (otherT == rocketShipT)
            {
                continue;
            }
            
            scriptRocketShip otherS = otherT.GetComponent<scriptRocketShip>();

            if (otherS.NNUKE_IsSpecialWeaponActivated(GUN_WARP) >= 0)
            {
                continue;
            }

            dist = (otherT.position - baseT.position).magnitude;

            if (dist > maxDist)
            {
                dist = maxDist;
            }   
            
            score += maxDist - dist;
        }

        instances = scriptEditorPhysicsObject.sm_instances;

        count = 0;

        if (instances != null)
        {
            count = instances.Count;
        }
        
        // Only physics objects of type UFO are counted as threats.
        for (int i=0; i<count; i++)
        {
            Transform otherT = instances[i];
            
            scriptEditorPhysicsObject otherS = otherT.GetComponent<scriptEditorPhysicsObject>();

            if (otherS.m_type != scriptEditorPhysicsObject.TYPE_UFO)
            {
                continue;
            }
            
            dist = (otherT.position - baseT.position).magnitude;
            
            if (dist > maxDist)
            {
                dist = maxDist;
            }   
            
            score += maxDist - dist;
        }
        
        return score;
    }
    
    /// <summary>
    /// Sets the RGB of every material on the renderer and keeps each material's alpha, then does
    /// the same for the main material.
    /// </summary>
    [Obfuscate]    
    void NNUKE_UpdateRGB(GameObject gO, float r, float g, float b)
    {        
        Material[] materials = gO.GetComponent<Renderer>().materials;
        int materialCount = materials.Length;
        
        for (int n = 0; n < materialCount; n++)
        {    
            Material m = materials[n];
            m.color = new Color(r, g, b, m.color.a);   
        }

        gO.GetComponent<Renderer>().material.color = new Color(r, g, b, gO.GetComponent<Renderer>().material.color.a);
    }
    
    /// <summary>
    /// Per-step bot brain that writes thrust, turning and fire commands. It finds a nearby enemy,
    /// probes ahead with sphere casts for obstacles and things to shoot, detects being stuck, and
    /// runs a state machine. The states run from attack (find, path, chase) to retreat (pick a
    /// base, path, approach, dock). The comparisons rely on every attack state being numerically
    /// below AI_RETREAT_1 and the retreat states rising through AI_RETREAT_5.
    /// </summary>
    [Obfuscate]    
    void NNUKE_RunAI(scriptPlayer player, scriptRocketShip rS, float deltaTime)
    {
        // A new bot waits m_aiStartWaitS seconds before entering AI_IDLE.
        if (player.m_aiState == scriptPlayer.AI_START)
        {
            player.m_aiPathTimer += deltaTime;
            
            if (player.m_aiPathTimer > player.m_aiStartWaitS)
            {
                player.m_aiPathTimer = 0f;
                player.m_aiState = scriptPlayer.AI_IDLE;
            }
            else
            {
                return;
            }
        }
        
        Transform rocketShipT = rS.transform;
        
        Vector3 pos = rocketShipT.position;
        int aStarState = player.m_aStar.m_state;
        
        // Converts the z rotation to radians. Forward is the ship's local up, so z=90° gives (−1,
        // 0).
        float rot = rocketShipT.rotation.eulerAngles.z / 180f * Mathf.PI;
        Vector3 forward = new Vector3(-Mathf.Sin(rot), Mathf.Cos(rot), 0f);
        
        Vector3 vTo = Vector3.zero;
        
        // The loop keeps the nearest non-warped ship within 1000 units, comparing the squared
        // distance with 1000000.
        float distanceMin = 999999999;
        Transform targetT = null;
        
        List<Transform> rocketShips = scriptRocketShip.sm_instances;
        
        foreach (Transform t in rocketShips)
        {
            // Self?
            if (t == rS.transform)
            {
                continue;
            }
            
            scriptRocketShip script = t.GetComponent<scriptRocketShip>();
            
            if (script.NNUKE_IsSpecialWeaponActivated(GUN_WARP) >= 0)
            {
                continue;
            }
            
            vTo = t.position - pos;
            float sqrDistance = vTo.sqrMagnitude;
            
            if (sqrDistance < 1000000f && sqrDistance < distanceMin)
            {
                targetT = t;
                distanceMin = sqrDistance;
            }
        }
        
        // The nearest ship becomes the target only outside retreat states, so a fleeing bot keeps
        // heading for its base.
        if (targetT != null && player.m_aiState < scriptPlayer.AI_RETREAT_1)
        {
            player.m_aiTargetRocketShip = targetT.GetComponent<scriptRocketShip>();
        }
        
        Vector3 normal = new Vector3(0f, 0f, 1f);
        int turnOverride = 0;
        bool thrust = false;
        bool fire = false;
        bool aimedAtTarget = false;
        distanceMin = 999999999;
        
        // Casts start 500 units in front along −z and sweep 1000 units along +z, so they cross the
        // 2D play plane at z=0.
        Vector3 p1 = pos + new Vector3(0f, 0f, -500f);
        
        // The sphere radius comes from scriptMisc.ClampMul applied to 30% of the ship's speed, so
        // faster ships check a wider area.
        RaycastHit[] hits = Physics.SphereCastAll(p1, scriptMisc.ClampMul((rocketShipT.GetComponent<Rigidbody>().velocity * 0.3f).magnitude, 130f, 600f, 50f, 100f, false), normal, 1000f);
        
        foreach (RaycastHit hit in hits)
        {
            // Self?
            if (hit.transform == rocketShipT)
            {
                continue;
            }
            
            GameObject go = hit.transform.gameObject;
            string goTag = go.tag;
            
            if (goTag == "PhysicsObject")
            {
                scriptEditorPhysicsObject script = go.GetComponent<scriptEditorPhysicsObject>();

                if (script != null)
                {
                    if (script.m_type == GUN_MEGATHRUST)
                    {
                        thrust = true;
                    }
                }
            }
            else if (goTag == "Player")
            {
                // Another ship overlapping the current position forces a turn.
                turnOverride = 1;
                continue;
            }
        }

        // Stuck check: moving less than 1 unit since the last step adds to the timer. Under 1 s
        // nothing happens. From 1 to 10 s an attacking bot resets to idle and any other state
        // retreats, both with a 0.5 s turbo. At 10 s the bot destroys itself.
        if (!rS.m_collidingWithABase)
        {
            if ((rS.m_oldAIPosition - rocketShipT.GetComponent<Rigidbody>().position).sqrMagnitude < 1.0f)
            {
                rS.m_oldAIPositionTimerS += deltaTime;

                if (rS.m_oldAIPositionTimerS < 1.0f)
                {
                }
                else if (rS.m_oldAIPositionTimerS < 10.0f)
                {
                    // In some situations it's good to stop escaping, and just run head first against the enemy.
                    // In some others, it's good to try to escape.
                    if (player.m_aiState == scriptPlayer.AI_ATTACK_1 || player.m_aiState == scriptPlayer.AI_ATTACK_2 || player.m_aiState == scriptPlayer.AI_ATTACK_3)
                    {
                        player.m_aiState = scriptPlayer.AI_IDLE;
                    }
                    else
                    {
                        player.m_aiState = scriptPlayer.AI_RETREAT_1;
                    }

                    rS.m_turboThrustTimerS = 0.5f; // Additional stimulation.
                }
                else
                {
                    player.m_buttonSuicideEnabled = true; // Kill.
                }
            }
            else
            {
                rS.m_oldAIPositionTimerS = 0f;
            }
        }
        else
        {
            // Colliding with a base.
            
            if ((rS.m_oldAIPosition - rocketShipT.GetComponent<Rigidbody>().position).sqrMagnitude < 1.0f)
            {
                rS.m_oldAIPositionTimerS += deltaTime;
            
                // Pressed against a base for 0.25 s while following a path to it, the ship is
                // lifted straight up by 10 units per second.
                if (rS.m_oldAIPositionTimerS >= 0.25f)
                {
                    if (player.m_aiState == scriptPlayer.AI_RETREAT_3)
                    {                    
                        rocketShipT.position += new Vector3(0f, Time.deltaTime * 10f, 0f);
                        Debug.Log("CLIMBING!");
                    }
                }
            }
            else
            {
                rS.m_oldAIPositionTimerS = 0f;
            }
        }
        
        // Saved for the stuck comparison on the next step.
        rS.m_oldAIPosition = rocketShipT.GetComponent<Rigidbody>().position;
        
        // Three look-ahead casts at 0.3, 0.6 and 0.9 s of current velocity. Their minimum radius
        // shrinks from 130 to 110 the further ahead they look.
        p1 = rocketShipT.GetComponent<Rigidbody>().velocity * 0.3f + pos;
        p1 += new Vector3(0f, 0f, -500f);
        hits = Physics.SphereCastAll(p1, scriptMisc.ClampMul((rocketShipT.GetComponent<Rigidbody>().velocity * 0.3f).magnitude, 130f, 600f, 50f, 100f, false), normal, 1000f);
        
        p1 = rocketShipT.GetComponent<Rigidbody>().velocity * 0.6f + pos;        
        p1 += new Vector3(0f, 0f, -500f);
        RaycastHit[] hits60 = Physics.SphereCastAll(p1, scriptMisc.ClampMul((rocketShipT.GetComponent<Rigidbody>().velocity * 0.6f).magnitude, 120f, 600f, 50f, 100f, false), normal, 1000f);

        p1 = rocketShipT.GetComponent<Rigidbody>().velocity * 0.9f + pos;
        p1 += new Vector3(0f, 0f, -500f);
        RaycastHit[] hits90 = Physics.SphereCastAll(p1, scriptMisc.ClampMul((rocketShipT.GetComponent<Rigidbody>().velocity * 0.9f).magnitude, 110f, 600f, 50f, 100f, false), normal, 1000f);

        RaycastHit[][] paths = {hits, hits60, hits90};

        bool collision = false;
        bool collisionWithOnlySoftStuff = false;
        
        Vector3 p2 = pos;
        float distance = 0f;

        // The first hit from the nearest path that has one wins. Setting path to 3 and breaking
        // leaves both loops. Water is ignored.
        for (int path = 0; path < 3; path++)
        {
            RaycastHit[] hitz = paths[path];

            foreach (RaycastHit hit in hitz)
            {
                // Self?
                GameObject go = hit.transform.gameObject;
                
                if (go.transform == rocketShipT)
                {
                    continue;
                }
                
                string goTag = go.tag;
                
                if (goTag == "Land")
                {
                    scriptLand script = go.GetComponent<scriptLand>();
                    
                    if (script.m_type == scriptLand.TYPE_WATER)
                    {
                        continue;
                    }
                    else if (script.m_type == scriptLand.TYPE_LAVA || (path == 0 && player.m_aiState < scriptPlayer.AI_RETREAT_4))
                    {
                        // Lava, or any land in the nearest path while not docking, marks a soft
                        // collision. Later the ship is flipped to face against its velocity and
                        // thrusts, which brakes it.
                        collisionWithOnlySoftStuff = true;
                    }
                }
                else if (goTag == "Player")
                {
                    if (path == 0)
                    {
                        turnOverride = 1;
                    }
                }
                
                collision = true;
                p2 = new Vector3(hit.point.x, hit.point.y, 0f);
                distance = (pos - p2).magnitude;
                distanceMin = distance * distance;
                
                path = 3;
                break;
            }            
        }
        
        // A random probe distance from 150 to 650 is drawn each step, so the probes reach
        // different depths from step to step.
        distance = UnityEngine.Random.Range(150f, 650f);
        distanceMin = distance * distance;
        
        int clearContacts = 0;        

        // The angle between probe fans, 15° to 25°, comes from scriptMisc.ClampMul of the ship's
        // speed.
        float extra_angle = scriptMisc.ClampMul(rocketShipT.GetComponent<Rigidbody>().velocity.magnitude, 0f, 700f, 15f, 25f, false);

        // Probe order from i = 1 to 8 gives iDepth 0, −1, +1, −2, +2, −3, +3, −4. The probe points
        // lie at the ship's heading plus iDepth × extra_angle, at the probe distance.
        for (int i=1; i<9; i++)
        {
            int iDepth = i>>1;
            
            if ((i & 1) == 0)
            {
                iDepth = -iDepth;
            }
            
            float rot2 = (rocketShipT.rotation.eulerAngles.z + iDepth * extra_angle) * Mathf.PI / 180f;
            p1 = new Vector3(-Mathf.Sin(rot2) * distance, Mathf.Cos(rot2) * distance, -500f) + pos;
            
            // The straight-ahead probe uses radius 100 and the side probes 80.
            float shipSize = 100f;
            
            if (iDepth != 0)
            {
                shipSize = 80f;
            }

            RaycastHit[] hits2 = Physics.SphereCastAll(p1, shipSize, normal, 1000f);

            bool success = false;

            foreach (RaycastHit hit2 in hits2)
            {
                // Self?
                GameObject go = hit2.transform.gameObject;
                
                if (go.transform == rocketShipT)
                {
                    continue;
                }
                
                string goTag = go.tag;
                
                // A probe counts as a contact when it overlaps anything except this ship, water or
                // this bot's own bullets.
                if (goTag == "Land")
                {
                    scriptLand script = go.GetComponent<scriptLand>();
                    
                    if (script.m_type == scriptLand.TYPE_WATER)
                    {
                        continue;
                    }
                    else if (iDepth == 0 && scriptLand.EXPLOSION_RADIUS_MULTIPLIERS[script.m_type] > 0f && distance > 250f)
                    {
                        fire = true;
                    }
                }
                
                // Only the straight-ahead probe, and only beyond 250 units, can set fire. Targets
                // are destructible land, suitable physics objects, enemy bullets and ships.
                if (iDepth == 0 && distance > 250f)
                {
                    if (goTag == "PhysicsObject")
                    {
                        scriptEditorPhysicsObject script = go.GetComponent<scriptEditorPhysicsObject>();
                        
                        if (scriptEditorPhysicsObject.SUITABLE_AI_TARGET[script.m_type])
                        {                        
                            fire = true;
                        }
                    }
                    else if (goTag == "Bullet")
                    {
                        scriptNetworkID nID = go.GetComponent<scriptNetworkID>();
                        scriptNetworkID nIDSelf = rocketShipT.GetComponent<scriptNetworkID>();
                        
                        if (!nID.NNUKE_AreTheSame(nIDSelf))
                        {
                            fire = true;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else if (goTag == "Player")
                    {
                        fire = true;
                    }
                }
  
                success = true;                
                clearContacts++;
                break;
            }

            // An empty side probe pushes the turn towards its own side: negative iDepth subtracts
            // 1 and positive adds 1. Probing continues through i=2. At i=3 it stops if there are
            // still no contacts, and after that the first empty probe ends the scan.
            if (!success)
            {
                if (iDepth < 0)
                {
                    turnOverride -= 1;
                }
                else if (iDepth > 0)
                {
                    turnOverride += 1;
                }

                if (i < 3)
                {
                    continue;
                }
                else if (i == 3)
                {
                    if (clearContacts == 0)
                    {
                        break;
                    }
                }
                else
                {
                    break;
                }
            }
        }

        // With contacts ahead but the turn cancelled out to zero, the bot turns +1 by default.
        if (clearContacts > 0 && turnOverride == 0)
        {
            turnOverride = 1;
        }        

        // An obstacle in the velocity path with no turn chosen means thrust, to steer the motion
        // around it.
        if (collision && turnOverride == 0)
        {
            thrust = true;
        }

        // While attacking, a disabled or dead target is dropped back to idle. While retreating,
        // the bot changes base if enemies come within 500 of it, and stays docked until health and
        // fuel are full.
        if (player.m_aiState < scriptPlayer.AI_RETREAT_1)
        {
            if (player.m_aiTargetRocketShip != null)
            {
                if (!player.m_aiTargetRocketShip.enabled || player.m_aiTargetRocketShip.m_dead)
                {
                    player.m_aiTargetRocketShip = null;
                    player.m_aiState = scriptPlayer.AI_IDLE;
                }
            }
            else
            {
                player.m_aiState = scriptPlayer.AI_IDLE;
            }
        }
        else
        {
            // Can happen in multi-player games, if enemy docks to a base that we have target.
            // Then look for another base.
            if (player.m_aiTargetBase != null && NNUKE_AreEnemiesNear(player.m_aiTargetBase.position, rocketShipT, 500f))
            {
                player.m_aiTargetBase = null;
                player.m_aiState = scriptPlayer.AI_RETREAT_1;
            }
            
            // Stay landed until health and fuel are full.
            if (rS.m_landed)
            {
                rS.m_oldAIPositionTimerS = 0f; // Docked, not stuck.
                if (rS.m_health < rS.m_healthMax || rS.m_fuel < rS.m_fuelMax)
                {
                    return; // If landed, do nothing.
                }
            }
        }
                
        // Retreat is only possible when bases exist. Health or fuel below 25% starts it. Past the
        // first retreat state, a threat score above 500 at the chosen base makes the bot pick
        // again. Recovered bots go back to idle.
        if (scriptBase.sm_instances != null && scriptBase.sm_instances.Count > 0)
        {
            if (player.m_oldHealthPct < 0.25f || player.m_oldFuelPct < 0.25f)
            {
                if (player.m_aiState < scriptPlayer.AI_RETREAT_1)
                {
                    player.m_aiState = scriptPlayer.AI_RETREAT_1;
                }
                
                if (player.m_aiTargetBase != null && player.m_aiState > scriptPlayer.AI_RETREAT_1 && NNUKE_CalculateBaseScore(player.m_aiTargetBase, rocketShipT, false) > 500.0f)
                {
                    // Move to the new target, if the closest fort is being shot at.
                    player.m_aiTargetBase = null;
                    player.m_aiState = scriptPlayer.AI_RETREAT_1;
                }
            }
            else
            {
                if (player.m_aiState >= scriptPlayer.AI_RETREAT_1)
                {
                    player.m_aiState = scriptPlayer.AI_IDLE;
                }
            }
        }
        
        // Warped ships cannot be targeted, so a target that has warped is dropped.
        if (player.m_aiState < scriptPlayer.AI_RETREAT_1 && player.m_aiTargetRocketShip != null)
        {
            scriptRocketShip script = player.m_aiTargetRocketShip.GetComponent<scriptRocketShip>();
            
            if (script.NNUKE_IsSpecialWeaponActivated(GUN_WARP) >= 0)
            {
                player.m_aiTargetRocketShip = null;
                player.m_aiState = scriptPlayer.AI_IDLE;
            }
        }

        switch (player.m_aiState)
        {
            // Select target.
        case scriptPlayer.AI_IDLE:
        {
            // Picks a random enemy and requests an A* path to it, but only when the pathfinder is
            // not already searching.
            scriptRocketShip targetRS = NNUKE_GetTargetRocketShip(rS);

            if (targetRS != null && aStarState != scriptAStar.STATE_SEARCHING)
            {
                player.m_aiTargetRocketShip = targetRS;
                Vector3 targetPos = targetRS.transform.position;                
                player.m_aiState = scriptPlayer.AI_ATTACK_1;                
                player.m_aStar.FindPath(pos.x, pos.y, targetPos.x, targetPos.y);
            }
        }
            break;
            
            // Get path.
        case scriptPlayer.AI_ATTACK_1:
        {
            // Waits for the pathfinder. Success copies the path and starts following it, and
            // failure returns to idle.
            if (aStarState == scriptAStar.STATE_FOUND)
            {
                NNUKE_CopyAStarPath(player);
                player.m_aiState = scriptPlayer.AI_ATTACK_2;
            }
            else if (aStarState == scriptAStar.STATE_FAILED)
            {
                player.m_aiTargetRocketShip = null;
                player.m_aiState = scriptPlayer.AI_IDLE;
            }
        }
            break;
            
            // Follow path.
        case scriptPlayer.AI_ATTACK_2:
        {
            // Follows the path until within 1300 units (1690000 is 1300 squared) with a clear line
            // of sight, then switches to AI_ATTACK_3.
            NNUKE_NavigateToTarget(pos, rocketShipT, player, rS, player.m_aiTargetRocketShip.transform, 
                                   Vector3.zero, aStarState, deltaTime, scriptPlayer.AI_ATTACK_3,
                                   1690000f, ref turnOverride, ref thrust);        
        }
            break;
            
            // Back, and forth.
        case scriptPlayer.AI_ATTACK_3:
        {
            // Beyond 1500 units (2250000 is 1500 squared) the bot returns to path following.
            // Otherwise, with no avoidance turn pending, it turns towards the target.
            if ((pos - player.m_aiTargetRocketShip.transform.position).sqrMagnitude > 2250000f)
            {
                player.m_aiState = scriptPlayer.AI_ATTACK_2;
            }
            else
            {
                if (turnOverride == 0)
                {                    
                    vTo = player.m_aiTargetRocketShip.transform.position - pos;
                    
                    float targetDistance = vTo.magnitude;
                    Vector2 v1 = new Vector2(vTo.x, vTo.y);
                    Vector2 v2 = new Vector2(forward.x, forward.y);                    
                    float angle = scriptMisc.GetAngle(v1, v2);
                    
                    // The code treats the angle as degrees in 0 to 360. More than 10° off turns
                    // the bot, with the side chosen by whether the angle is over 180.
                    if (angle > 10f && angle < 350f)
                    {
                        if (angle > 180f)
                        {
                            turnOverride = -1;
                        }
                        else
                        {
                            turnOverride = 1;
                        }
                    }
                    
                    // It fires only when lined up within 3° and more than 125 units away.
                    // aimedAtTarget lets every gun shoot.
                    if (targetDistance > 125f)
                    {
                        if (angle < 3f || angle > 357f)
                        {
                            fire = true;
                            aimedAtTarget = true;
                        }
                    }
                }
            }            
        }
            break;
            
            // Get target.
        case scriptPlayer.AI_RETREAT_1:
        {
            // Picks the safest base and requests a path to a point 25 units above it.
            Transform baseT = NNUKE_GetTargetBase(rocketShipT);
           
            if (baseT != null && aStarState != scriptAStar.STATE_SEARCHING)
            {
                player.m_aiTargetBase = baseT;
                
                Vector3 destination = baseT.position + m_targetBaseOffset;
                
                player.m_aiState = scriptPlayer.AI_RETREAT_2;                
                player.m_aStar.FindPath(pos.x, pos.y, destination.x, destination.y);
            }
        }
            break;
            
            // Get path.
        case scriptPlayer.AI_RETREAT_2:
        {
            if (aStarState == scriptAStar.STATE_FOUND)
            {
                NNUKE_CopyAStarPath(player);
                player.m_aiState = scriptPlayer.AI_RETREAT_3;
            }
            else if (aStarState == scriptAStar.STATE_FAILED)
            {
                player.m_aiTargetBase = null;
                player.m_aiState = scriptPlayer.AI_RETREAT_1;
            }
        }
            break;
            
            // Follow path.
        case scriptPlayer.AI_RETREAT_3:
        {
            // Reaching within 500 units (250000 squared) with line of sight moves to AI_RETREAT_4,
            // and the dock timer is restarted.
            NNUKE_NavigateToTarget(pos, rocketShipT, player, rS, player.m_aiTargetBase.transform, 
                                   m_targetBaseOffset, aStarState, deltaTime, scriptPlayer.AI_RETREAT_4,
                                   250000f, ref turnOverride, ref thrust);

            if (player.m_aiState == scriptPlayer.AI_RETREAT_4)
            {
                player.m_aiDockTimer = 0f;
            }
        }

            break;
            
            // Go to target, but don't dock yet. Wait for a clear landing slot. Align the spacecraft to point towards target.
        case scriptPlayer.AI_RETREAT_4:
        {
            // Approach phase with a 3 s limit. The bot goes back to path following beyond 700
            // units, starts docking within 120, and otherwise turns towards the point above the
            // base while thrusting.
            Vector3 target = player.m_aiTargetBase.transform.position + m_targetBaseOffset;
            vTo = target - pos;
            vTo.z = 0f;

            player.m_aiDockTimer += deltaTime;

            if (player.m_aiDockTimer > 3.0f)
            {
                player.m_aiState = scriptPlayer.AI_RETREAT_3;
            }
            else if (vTo.sqrMagnitude > (700f * 700f))
            {
                player.m_aiState = scriptPlayer.AI_RETREAT_3;
            }
            else if (vTo.sqrMagnitude < (120f * 120f))
            {
                player.m_aiState = scriptPlayer.AI_RETREAT_5;
                player.m_aiDockTimer = 0f;
                player.m_aiBaseThrustS = 1f; // Thrust to hit the target.
                turnOverride = 0;
                thrust = true;
            }
            else
            {
                // The sign of the cross product's z picks the turn. Negative means the target is
                // clockwise of forward, so the bot turns with −1.
                float crossZ = Vector3.Cross(forward, vTo.normalized).z;
                                
                if (crossZ < 0f)
                {
                    turnOverride = -1;
                }
                else
                {
                    turnOverride = 1;
                }
                
                thrust = true;
            }
        }
            break;
            
            // Go to target, and dock to base.
        case scriptPlayer.AI_RETREAT_5:
        {            
            // Docking: the bot steers and thrusts towards the base for m_aiBaseThrustS (1 s), then
            // coasts. Drifting more than 100 units away without touching the base returns it to
            // AI_RETREAT_4, and after 5 s it falls back to path following.
            turnOverride = 0;
            player.m_aiBaseThrustS -= Time.deltaTime;
            
            if (player.m_aiBaseThrustS > 0)
            {
                Vector3 target = player.m_aiTargetBase.transform.position;
                vTo = target - pos;
                vTo.z = 0f;
                
                float crossZ = Vector3.Cross(forward, vTo.normalized).z;                
                
                if (crossZ < 0f)
                {
                    turnOverride = -1;
                }
                else
                {
                    turnOverride = 1;
                }
                
                thrust = true;
            }
            else
            {
                thrust = false;
            }

            Vector3 target2 = player.m_aiTargetBase.transform.position;
            vTo = target2 - pos;
            vTo.z = 0f;
            
            // Go back to ready state, if the distance gets too great.
            if (vTo.sqrMagnitude > (100f * 100f) && !rS.m_collidingWithABase)
            {
                player.m_aiState = scriptPlayer.AI_RETREAT_4;
            }

            player.m_aiDockTimer += deltaTime;

            if (player.m_aiDockTimer > 5.0f)
            {
                player.m_aiState = scriptPlayer.AI_RETREAT_3;
            }
        }
            break;
            
            // Empty.
        default:
            break;
        }
        
        // Select gun.
        if (fire)
        {
            // Without a lined-up ship target, only guns listed in GUN_AI_OBSTACLES fire.
            // Overheated guns are skipped, and if both guns remain, a coin flip keeps one.
            bool fire1Active = true;
            bool fire2Active = true;
            
            if (!aimedAtTarget)
            {
                if (!GUN_AI_OBSTACLES[player.GetGun1()])
                {
                    fire1Active = false;
                }
                
                if (!GUN_AI_OBSTACLES[player.GetGun2()])
                {
                    fire2Active = false;
                }
            }
            
            if (rS.m_gunOverheat1 >= rS.m_gunOverheatMax1)
            {
                fire1Active = false;
            }
            
            if (rS.m_gunOverheat2 >= rS.m_gunOverheatMax2)
            {
                fire2Active = false;
            }
            
            // Use only one gun at a time.
            if (fire1Active && fire2Active)
            {
                if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                {
                    fire1Active = false;
                }
                else
                {
                    fire2Active = false;
                }
            }
            
            if (fire1Active)
            {
                player.m_rocketShipFire1 = true;
            }
            
            if (fire2Active)
            {
                player.m_rocketShipFire2 = true;
            }
            
            // Any turn is cancelled while firing.
            turnOverride = 0; // Let's not bounce off, and blow ourselves up.
        }
        
        // Execute command.
        if (collisionWithOnlySoftStuff)
        {
            // Rotate the rocket to face against its velocity.
            Vector3 newFw = -rocketShipT.GetComponent<Rigidbody>().velocity.normalized;
            // Atan2 gives the direction of the reversed velocity, and −90° aligns it with the
            // ship's local up. For velocity (1,0), newFw is (−1,0), the angle is 180° and z is
            // 90°.
            rocketShipT.rotation = Quaternion.Euler(0f, 0f, -90f + Mathf.Atan2(newFw.y, newFw.x) * 180f / Mathf.PI); // Euler's angle, or one axis flies away...
            
            thrust = true;
        }
        else if (turnOverride != 0)
        {            
            // The turn is applied directly to the transform, scaled by the bot's turn speed and
            // the step length.
            float rotAmount = deltaTime * player.m_aiTurnSpeed;            
            rocketShipT.Rotate(0f, 0f, rotAmount * turnOverride);
        }

        // Adjust speed.        
        rocketShipT.GetComponent<Rigidbody>().velocity *= 0.98f;        
        
        // The path-following and approach states from AI_ATTACK_2 to AI_RETREAT_3 always thrust.
        if (player.m_aiState > scriptPlayer.AI_ATTACK_1 && player.m_aiState < scriptPlayer.AI_RETREAT_4)
        {
            thrust = true;
        }

        if (rS.m_turboThrustTimerS > 0f)
        {
            rS.m_turboThrustTimerS -= deltaTime;
            thrust = true;
        }

        // Thrust to fight incoming bullets.
        if (!thrust)            
        {
            // If nothing else asked for thrust, any bullet from another owner within 800 units
            // makes the bot thrust.
            p1 = pos;
            p1 += new Vector3(0f, 0f, -500f);
            hits = Physics.SphereCastAll(p1, 800f, normal, 1000f);
            
            foreach (RaycastHit hit2 in hits)
            {
                GameObject go = hit2.transform.gameObject;
                
                if (go.transform == rocketShipT)
                {
                    continue;
                }
                
                string goTag = go.tag;
                
                if (goTag == "Bullet")
                {
                    scriptBullet script = go.GetComponent<scriptBullet>();
                    
                    if (script.m_owner != rocketShipT)
                    {
                        thrust = true;
                        break;
                    }
                }
            }
        }
        
        if (thrust)
        {
            // Thrust power is 1, doubled during turbo, then scaled by the bot's multiplier.
            // Forward is recomputed because the rotation may have changed this step.
            float thrustPower = 1.0f;

            if (rS.m_turboThrustTimerS > 0f)
            {
                thrustPower *= 2f;
            }

            thrustPower *= player.m_aiThrustPowerMultiplier;

            rot = rocketShipT.rotation.eulerAngles.z / 180f * Mathf.PI;
            forward = new Vector3(-Mathf.Sin(rot), Mathf.Cos(rot), 0f);            
            rS.NNUKE_Thrust(forward, thrustPower, thrustPower, sm_deltaTime);
        }        
    }

    /// <summary>
    /// Path following shared by the chase and the base approach. It sets the next state on arrival,
    /// copies any finished path, asks for a new path whenever the timer is non-negative and A* is
    /// idle, and steers towards the closest path node when no turn or thrust was decided yet.
    /// </summary>
    [Obfuscate]    
    void NNUKE_NavigateToTarget(Vector3 posS, Transform tra, scriptPlayer player, scriptRocketShip rS,
                                Transform targetT, Vector3 targetOffset, int aStarState, float deltaTime, 
                                int targetReachedMode, float targetDistance2, 
                                ref int turnOverride, ref bool thrust)
    {        
        // Arrival needs both the squared distance limit and a clear line of sight, so a target
        // behind a wall keeps the bot on the path.
        if ((posS - (targetT.position + targetOffset)).sqrMagnitude < targetDistance2 
            && scriptMisc.NNUKE_CanASeeBAccurate(tra, targetT))
        {        
            player.m_aiState = targetReachedMode;
            return;
        }
        
        if (aStarState == scriptAStar.STATE_FOUND)
        {
            NNUKE_CopyAStarPath(player);
        }
        
        player.m_aiPathTimer += deltaTime;

        if (player.m_aiPathTimer >= 0f 
            && aStarState != scriptAStar.STATE_SEARCHING)
        {
            player.m_aiPathTimer = 0f;
            Vector3 targetPosition = targetT.position + targetOffset;
            player.m_aStar.FindPath(posS.x, posS.y, targetPosition.x, targetPosition.y);
        }
        
        // Don't need to run the expensive check below, if we already have thrusting and turn orders.
        if (thrust || turnOverride != 0)
        {
            return;
        }

        player.NNUKE_FindTheClosestPathNode(rS);
        
        int index = player.m_pathTargetNode;

        float nodeX = player.m_pathX[index];
        float nodeY = player.m_pathY[index];
        
        float rot = tra.rotation.eulerAngles.z / 180f * Mathf.PI;
        Vector2 vTo = new Vector2(nodeX, nodeY) - new Vector2(posS.x, posS.y);
        Vector2 vFw = new Vector2(-Mathf.Sin(rot), Mathf.Cos(rot));                    
        // Within 10° of the node the bot thrusts. Further off it turns, choosing the side by
        // whether the angle is over 180.
        float angle = scriptMisc.GetAngle(vTo, vFw);

        if (angle > 10f && angle < 350f)
        {
            if (angle > 180f)
            {
                turnOverride = -1;
            }
            else
            {
                turnOverride = 1;
            }
        }
        
        if (angle < 10f || angle > 350f)
        {
            thrust = true;
        }
    }

    /// <summary>
    /// True if another ship, any bullet whoever fired it, or a UFO overlaps a sphere of the given
    /// radius around the point. The cast sweeps through the play plane from z = −500.
    /// </summary>
    [Obfuscate]    
    bool NNUKE_AreEnemiesNear(Vector3 pos, Transform selfT, float distance)
    {            
        pos += new Vector3(0f, 0f, -500f);
        RaycastHit[] hits = Physics.SphereCastAll(pos, distance, new Vector3(0f, 0f, 1f), 1000f);
        
        foreach (RaycastHit hit in hits)
        {
            GameObject go = hit.transform.gameObject;
            
            if (go.transform == selfT)
            {
                continue;
            }
            
            if (go.tag == "Player")
            {
                return true;
            }
            else if (go.tag == "Bullet")
            {
                return true;
            }
            else if (go.tag == "PhysicsObject")
            {
                scriptEditorPhysicsObject otherS = go.GetComponent<scriptEditorPhysicsObject>();

                if (otherS.m_type == scriptEditorPhysicsObject.TYPE_UFO)
                {                                
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Wraps scriptPlayer.NNUKE_CopyAStarPath so the AI states can call it with the player.
    /// </summary>
    [Obfuscate]    
    void NNUKE_CopyAStarPath(scriptPlayer player)
    {
        player.NNUKE_CopyAStarPath();
    }

    /// <summary>
    /// Per-step update of one ship: respawn countdown, AI input, score box, death handling, bars
    /// and statistics, button handling, thrust and turning, then both guns. Bots and humans share
    /// it.
    /// </summary>
    [Obfuscate]    
    void NNUKE_FixedUpdateForOnePlayer(scriptPlayer player)
    {
        // The death counter runs down from DEATH_DELAY_S. At 0.02 s per step that is 100 steps,
        // and the ship respawns on the step it reaches zero or below.
        if (player.m_deathCounter > 0f)
        {
            player.m_deathCounter -= sm_deltaTime;
            
            if (player.m_deathCounter > 0f)
            {
                player.HideBaseControls();
                return;
            }
            
            NNUKE_CreateRocketShip(player, false);
        }
        
        if (player.m_rocketShip == null)
        {
            player.HideBaseControls();
            return;
        }
        
        scriptRocketShip rS = player.m_rocketShip.GetComponent<scriptRocketShip>();
        
        // Nothing runs until the ship's script reports it has started.
        if (!rS.m_started)
        {
            return;
        }
        
        // AI gets the input from here.
        if (player.m_ai)
        {
            // The AI writes the same command fields as the buttons, so the rest of this method
            // treats bots and humans alike.
            NNUKE_RunAI(player, rS, sm_deltaTime);
        }
        
        // Scales per-step turn values tuned for 60 steps per second. At a 0.02 s step it is 1.2.
        float deltaCompensator = sm_deltaTime * 60f;
        
        // Update player labels.
        string nameAndRank = string.Empty;
        string scoreOnly = string.Empty;
        
        int n = 0;

        if (!m_testMode)
        {
            List<scriptRemotePlayer> remotePlayers = scriptMatchData.GetPlayerList();
            
            foreach (scriptRemotePlayer pR in remotePlayers)
            {
                if (n > 0)
                {
                    nameAndRank += "\n";
                    scoreOnly += "\n";
                }
                
                nameAndRank += pR.GetColorCodedName();
                
                // Non-negative scores get a leading space to line up with a minus sign: 5 shows as
                // " 5" and −2 as "-2".
                if (pR.m_score >= 0)
                {
                    scoreOnly += " " + pR.m_score;
                }
                else
                {
                    scoreOnly += pR.m_score;
                }
                
                n++;
            }
        }
        
        player.m_playerButtons.UpdateScoreBox(nameAndRank, scoreOnly, n);
        
        // Death.
        if (rS.m_dead)
        {
            // A dead ship is removed through Network.Destroy so its networked state is cleaned up
            // too, then the respawn countdown starts.
            Network.Destroy(player.m_rocketShip.gameObject); // Must inform the Network in this case.
            player.m_rocketShip = null;
            player.m_deathCounter = DEATH_DELAY_S;
            player.UpdateBars(0f);
            return;
        }
        
        if (rS.m_landed && rS.m_landedBaseType == scriptBase.TYPE_BASE)
        {
            player.m_playerButtons.UpdateInfoBox(true);
        }
        else
        {
            player.m_playerButtons.UpdateInfoBox(false);
        }
        
        player.UpdateBars(rS, sm_deltaTime);
        
        if (!m_testMode)
        {
            scriptPlayerProfiles.RecordUsageTimes(player.m_usedPlayerProfileID, player.GetGun1(), player.GetGun2(), rS.m_type, sm_deltaTime);
        }
        
        // Detects the step when the landed state changes, so the ship info box opens once on
        // touchdown at a base.
        if (rS.m_landed != player.m_landedOld)
        {
            if (rS.m_landed && rS.m_landedBaseType == scriptBase.TYPE_BASE)
            {
                player.SetInfoBoxData(scriptPlayer.INFO_BOX_SHIP, rS.m_type);
            }
         
            player.m_landedOld = rS.m_landed;
        }
        
        Vector3 pos = new Vector3(player.m_rocketShip.position.x, player.m_rocketShip.position.y, 0f);
        float rot = player.m_rocketShip.rotation.eulerAngles.z / 180f * Mathf.PI;
        Vector3 forward = new Vector3(-Mathf.Sin(rot), Mathf.Cos(rot), 0f);
        
        // Buttons.
        NNUKE_UpdatePlayerInput(rS, player);
        // The component is fetched again because NNUKE_UpdatePlayerInput may have swapped the ship
        // during a type change.
        rS = player.m_rocketShip.GetComponent<scriptRocketShip>();
        
        // Megathrust forces thrust every step with arguments 0 and 2.5 instead of the normal 1 and
        // 1, and the thrust button is ignored meanwhile.
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_MEGATHRUST) >= 0)
        {
            rS.NNUKE_Thrust(forward, 0, 2.5f, sm_deltaTime);
        }
        else if (player.m_rocketShipThrust)
        {
            player.m_rocketShipThrust = false;
            rS.NNUKE_Thrust(forward, 1, 1, sm_deltaTime);
            rS.NNUKE_LeaveBase();
        }
        
        bool turnEnabled = true; 
        
        // Turning is locked while megathrust is active.
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_MEGATHRUST) >= 0)
        {
            turnEnabled = false;
        }
        
        if (turnEnabled)
        {
            // The one-shot Enabled flags were already cleared by NNUKE_UpdatePlayerInput, so in
            // practice held buttons decide whether turning lifts the ship off a base.
            if (player.m_buttonLeftEnabled || player.m_buttonLeftDown)
            {
                player.m_rocketShipAngle = rS.m_turnSpeed;
                rS.NNUKE_LeaveBase();
            }
            else if (player.m_buttonRightEnabled || player.m_buttonRightDown)
            {
                player.m_rocketShipAngle = -rS.m_turnSpeed;
                rS.NNUKE_LeaveBase();
            }
            
            // Rotation set by the buttons is applied once and then zeroed, so it never carries
            // over to the next step.
            player.m_rocketShip.Rotate(0f, 0f, player.m_rocketShipAngle * deltaCompensator);
            player.m_rocketShipAngle = 0f;
        }
        
        // Landed ships skip the gun code.
        if (rS.m_landed)
        {
            return;
        }
        bool overheat = false;
        
        // Fire 1.
        bool gunOverheatEnabled = true;
        int gunType1 = player.GetGun1();
        
        // Gun 1 is blocked while the guns are locked, while cloaking has no fuel, or while
        // overheated. Megathrust allows only the megathrust gun. An active warp, heal or cloak can
        // still be fired to toggle it off. The flamer is blocked underwater, and all guns are
        // blocked in the ship's first 0.5 s.
        if (rS.m_gunsLockedTimer > 0f)
        {
            gunOverheatEnabled = false;
        }
        
        if (gunType1 == GUN_CAMOUFLAGE && rS.m_fuel <= 0f)
        {
            gunOverheatEnabled = false;
        }
        
        if (rS.m_gunOverheat1 >= rS.m_gunOverheatMax1)
        {
            gunOverheatEnabled = false;
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_MEGATHRUST) >= 0)
        {
            if (gunType1 == GUN_MEGATHRUST)
            {
                gunOverheatEnabled = true;
            }
            else
            {
                gunOverheatEnabled = false;
            }
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_WARP) >= 0 && gunType1 == GUN_WARP)
        {
            gunOverheatEnabled = true;
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_HEAL) >= 0 && gunType1 == GUN_HEAL)
        {
            gunOverheatEnabled = true;        
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_CAMOUFLAGE) >= 0 && gunType1 == GUN_CAMOUFLAGE)
        {
            gunOverheatEnabled = true;
        }
        
        if (gunType1 == GUN_FLAMER && rS.m_insideLand == scriptLand.TYPE_WATER)
        {
            gunOverheatEnabled = false;
        }
        
        if (rS.m_aliveTimeS < 0.5f)
        {
            gunOverheatEnabled = false;
        }
        
        bool anyGunShooting = false;
        
        // While held and allowed, the timer grows and fires on reaching the gun's rate, then
        // restarts at 0.
        if (player.m_rocketShipFire1)
        {
            player.m_rocketShipFire1 = false;
            
            if (gunOverheatEnabled)
            {
                anyGunShooting = true;
                
                player.m_fire1Timer += sm_deltaTime;
                
                if (player.m_fire1Timer >= GUN_FIRE_SPEED[gunType1])
                {
                    player.m_fire1Timer = 0f;
                    NNUKE_FireGun(gunType1, pos, forward, player.m_rocketShip, 0, player);
                }
            }
            else
            {
                overheat = true;
            }
        }
        else
        {
            // Releasing the button fills the timer, so the next press fires at once.
            player.m_fire1Timer = GUN_FIRE_SPEED[gunType1];
        }
        
        // The button is drawn at half alpha while the gun is between shots.
        if (player.m_fire1Timer < GUN_FIRE_SPEED[gunType1])
        {
            player.m_fire1Alpha = 0.5f;
        }
        else
        {
            player.m_fire1Alpha = 1f;
        }
        
        // Tells the ship which gun is being held this step, or −1 for none.
        if (anyGunShooting)
        {
            rS.m_gunButtonDown1 = gunType1;
        }
        else
        {
            rS.m_gunButtonDown1 = -1;
        }
        
        // Fire 2.
        overheat = false;
        // Gun 2 repeats the same rules as gun 1, using gun slot 1 and the second overheat pool.
        gunOverheatEnabled = true;
        int gunType2 = player.GetGun2();
        
        if (rS.m_gunsLockedTimer > 0f)
        {
            gunOverheatEnabled = false;
        }
        
        if (gunType2 == GUN_CAMOUFLAGE && rS.m_fuel <= 0)
        {
            gunOverheatEnabled = false;
        }
        
        if (rS.m_gunOverheat2 >= rS.m_gunOverheatMax2)
        {
            gunOverheatEnabled = false;
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_MEGATHRUST) >= 0)
        {
            if (gunType2 == GUN_MEGATHRUST)
            {
                gunOverheatEnabled = true;
            }
            else
            {
                gunOverheatEnabled = false;
            }
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_WARP) >= 0 && gunType2 == GUN_WARP)
        {
            gunOverheatEnabled = true;
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_HEAL) >= 0 && gunType2 == GUN_HEAL)
        {
            gunOverheatEnabled = true;        
        }
        
        if (rS.NNUKE_IsSpecialWeaponActivated(GUN_CAMOUFLAGE) >= 0 && gunType2 == GUN_CAMOUFLAGE)
        {
            gunOverheatEnabled = true;
        }
        
        if (gunType2 == GUN_FLAMER && rS.m_insideLand == scriptLand.TYPE_WATER)
        {
            gunOverheatEnabled = false;
        }
        
        if (rS.m_aliveTimeS < 0.5f)
        {
            gunOverheatEnabled = false;
        }
        
        anyGunShooting = false;
        
        if (player.m_rocketShipFire2)
        {
            player.m_rocketShipFire2 = false;
            
            if (gunOverheatEnabled)
            {
                anyGunShooting = true;
                
                player.m_fire2Timer += sm_deltaTime;
                
                if (player.m_fire2Timer >= GUN_FIRE_SPEED[gunType2])
                {
                    player.m_fire2Timer = 0f;
                    NNUKE_FireGun(gunType2, pos, forward, player.m_rocketShip, 1, player);
                }
            }
            else
            {
                overheat = true;
            }
        }
        else
        {
            player.m_fire2Timer = GUN_FIRE_SPEED[gunType2];
        }
        
        if (player.m_fire2Timer < GUN_FIRE_SPEED[gunType2])
        {
            player.m_fire2Alpha = 0.5f;
        }
        else
        {
            player.m_fire2Alpha = 1f;
        }
        
        if (anyGunShooting)
        {
            rS.m_gunButtonDown2 = gunType2;
        }
        else
        {
            rS.m_gunButtonDown2 = -1;
        }
    }
    
    /// <summary>
    /// Runs after physics: ship speed caps, camera follow and GUI for each player, then the
    /// one-time removal of the loading screens.
    /// </summary>
    void LateUpdate()
    {
        for (int localPlayer=0; localPlayer < scriptPlayTypeSelectionManager.sm_localPlayerCount; localPlayer++)
        {
            NNUKE_LateUpdateForOnePlayer(m_players[localPlayer], true);
        }
        
        for (int aiBot=0; aiBot < scriptPlayTypeSelectionManager.sm_aiBotsCount; aiBot++)
        {
            NNUKE_LateUpdateForOnePlayer(m_players[aiBot+1], false);
        }

        if (m_gameIsOn)
        {
            m_loadingScreenFrames++;
            
            // The screens are hidden exactly once, on the third frame after the level starts, and
            // the backgrounds are then repositioned.
            if (m_loadingScreenFrames == 3)
            {
                foreach (Transform trans in m_loadingScreens)
                {        
                    if (trans.gameObject.active)
                    {
                        NGUITools.SetActive(trans.gameObject, false);
                    }
                }     

                scriptBackgroundManager.RepositionAll();
            }
        }

    }
    
    [Obfuscate]    
    void NNUKE_LateUpdateForOnePlayer(scriptPlayer player, bool realPlayer)
    {
        // HUD updates happen only for human slots. The speed cap below applies to bots too.
        if (realPlayer)
        {
            player.m_playerButtons.UpdateLabels();
            Camera camera = player.m_camera.GetComponent<Camera>();
            player.m_playerButtons.UpdateShipIndicators(player.m_rocketShip, camera);
        }

        if (player.m_rocketShip == null)
        {
            return;
        }

        scriptRocketShip rS = player.m_rocketShip.GetComponent<scriptRocketShip>();
        
        float maximumSpeed = rS.m_speedMax;
        
        // Limit max speed...
        if (player.m_rocketShip.GetComponent<Rigidbody>().velocity.magnitude > maximumSpeed)
        {
            // The velocity is rescaled to m_speedMax with its direction kept. For example, 1200
            // with a maximum of 1000 becomes 1000.
            player.m_rocketShip.GetComponent<Rigidbody>().velocity = player.m_rocketShip.GetComponent<Rigidbody>().velocity.normalized * maximumSpeed;
        }
                
        if (realPlayer)
        {        
            Vector3 pos = new Vector3(player.m_rocketShip.position.x, player.m_rocketShip.position.y, 0f);
            
            if (player.m_camera != null && player.m_cameraFollows)
            {
                NNUKE_MoveCameraTowardsPoint(pos, player.m_camera, sm_deltaTime);
                
                if (player.m_light != null)
                {
                    // The light follows the camera in x and y.
                    player.m_light.position = new Vector3(player.m_camera.position.x, player.m_camera.position.y, player.m_light.position.z); // Keep z-coordinate unchanged.
                }
            }

            player.m_playerButtons.UpdatePlayerLanded(rS.m_landed && rS.m_landedBaseType == scriptBase.TYPE_BASE, player.m_rocketShip.position, player.m_camera.GetComponent<Camera>());
            NNUKE_UpdateBackgroundCamera(player);
        }
    }

    [Obfuscate]    
    void NNUKE_InitBackgroundCamera(scriptPlayer player)
    {
        // At level start the background camera copies the main camera's full x and y.
        Vector3 pos = player.m_backgroundCamera.position;
        Vector3 posCamera = player.m_camera.position;
        pos.x = posCamera.x;
        pos.y = posCamera.y;
        player.m_backgroundCamera.position = pos; // Keep z-coordinate unchanged.
    }

    [Obfuscate]    
    void NNUKE_UpdateBackgroundCamera(scriptPlayer player)
    {
        Vector3 pos = player.m_backgroundCamera.position;
        Vector3 posCamera = player.m_camera.position;
        // Each frame after that the background moves at 30% of the camera's position for parallax.
        // A camera at (1000, 500) puts it at (300, 150).
        pos.x = posCamera.x * 0.3f;
        pos.y = posCamera.y * 0.3f;
        player.m_backgroundCamera.position = pos; // Keep z-coordinate unchanged.
    }
    
    /// <summary>
    /// Fires one shot. It records the stats, applies recoil and overheat, spreads the aim, works
    /// out the muzzle velocity, then either spawns a networked bullet, runs the electrifier, or
    /// broadcasts a special weapon toggle.
    /// </summary>
    [Obfuscate]    
    Transform NNUKE_FireGun(int gunType, Vector3 rocketShipPos, Vector3 rocketShipFw, Transform rocketShipT, int gunID, scriptPlayer player)
    {           
        if (!m_testMode)
        {
            scriptPlayerProfiles.RecordGunshot(0, gunType);
        }

        scriptRocketShip rS = rocketShipT.GetComponent<scriptRocketShip>();
        
        // Bullets spawn 60 × ship size in front of the ship.
        float bulletPlacementDistMul = rS.m_size * 60.0f;
        
        Vector3 baseVelocity = player.m_rocketShip.GetComponent<Rigidbody>().velocity;

        rS.NNUKE_ApplyRecoil(-rocketShipFw * FIRE_RECOIL[gunType] * 5.0f);

        // Overheat is added here only for ordinary guns. The specials add theirs in
        // NNUKE_SpecialWeaponActivated.
        if (!GUN_IS_SPECIAL_WEAPON[gunType])
        {
            if (gunID == 0)
            {
                rS.m_gunOverheat1 += GUN_OVERHEAT_MULTIPLIER[gunType];
            }
            else
            {
                rS.m_gunOverheat2 += GUN_OVERHEAT_MULTIPLIER[gunType];
            }
        }
        
        float angleDeviation = FIRE_SPREAD[gunType] * 0.5f * UnityEngine.Random.Range(-1.0f, 1.0f);        
        rocketShipFw = Quaternion.Euler(0f, 0f, angleDeviation) * rocketShipFw;        
        
        float launchVelocity = GUN_BULLET_LAUNCH_SPEED[gunType];        
        // The muzzle speed is added to the ship's velocity. If the result is slower than the
        // muzzle speed alone, which happens when firing against the motion, the muzzle speed alone
        // is used. For example, 600 forward plus 400 backward gives 200, so 600 is used.
        baseVelocity = rocketShipFw * launchVelocity + baseVelocity;
        
        // Always make sure the bullet is super fast.
        if (baseVelocity.magnitude < launchVelocity)
        {
            baseVelocity = rocketShipFw * launchVelocity;
        }
        
        Transform bullet = null;
        
        Quaternion rot = rocketShipT.transform.rotation;
        Vector3 posBullet = rocketShipPos + rocketShipFw * bulletPlacementDistMul;
        
        // Specials go to All, including this peer, so every copy of the ship toggles through the
        // same handler.
        if (GUN_IS_SPECIAL_WEAPON[gunType])
        {
            GetComponent<NetworkView>().RPC("RPCSpecialWeaponActivated", RPCMode.All, new object[] 
            {                                         
                Network.player.ToString(), player.m_localPlayerIndex, gunType, gunID
            });
        }
        
        string myNetworkID = Network.player.ToString();
        int localPlayerIndex = player.m_localPlayerIndex;
        
        switch (gunType)
        {      
        case GUN_MACHINE_GUN:
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f, rot, baseVelocity, 0, true, myNetworkID, localPlayerIndex);            
            break;
            
        case GUN_BIG_ROCKET:
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f, rot, baseVelocity, 0, true, myNetworkID, localPlayerIndex);                        
            break;
            
        case GUN_RUBBER_BALL:
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f, rot, baseVelocity, 0, true, myNetworkID, localPlayerIndex);
            break;
            
        case GUN_FLAMER:
            // Flamer particles spawn with a random rotation.
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f,
                                      Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)), baseVelocity, 0, true, myNetworkID, localPlayerIndex);           
            break;
            
        case GUN_MINI_ROCKETS:
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f, rot, baseVelocity, 0, true, myNetworkID, localPlayerIndex);        
            break;
            
        case GUN_CLUSTER_BOMB:
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f, rot, baseVelocity, 0, true, myNetworkID, localPlayerIndex);
            break;
            
        case GUN_SEEKER_MISSILE:
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f, rot, baseVelocity, 0, true, myNetworkID, localPlayerIndex);
            break;
            
        case GUN_MINES:
            // Mines are dropped behind the ship, at zero velocity and a random angle.
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, rocketShipPos - rocketShipFw * bulletPlacementDistMul, 1f,
                                       Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)), 
                                       Vector3.zero, 0, true, myNetworkID, localPlayerIndex);
            break;
            
        case GUN_ELECTRIFIER:
            // The electrifier creates no bullet object. It picks a target and broadcasts the zap.
            fireGunElectrifier(rocketShipT, gunID, player);
            break;
            
        case GUN_IMPULSE:
            bullet = SendCreateObject(scriptNetworkID.TYPE_BULLET, gunType, posBullet, 1f, rot, baseVelocity, 0, true, myNetworkID, localPlayerIndex);
            break;
            
        default: // Specials.
            break;
        }

        // Recording the owner lets the AI ignore its own bullets when dodging and targeting.
        if (bullet != null)
        {
            scriptBullet script = bullet.GetComponent<scriptBullet>();
            script.m_owner = rocketShipT;
        }

        return bullet;
    }
    
    /// <summary>
    /// Runs on every peer. Suicide just marks the ship. Every other special except the electrifier
    /// toggles: if it is already on it is turned off, otherwise it is switched on for its duration.
    /// The effects then depend on the gun type.
    /// </summary>
    [Obfuscate]    
    void NNUKE_SpecialWeaponActivated(Transform masterT, string masterID, int masterLocalID, int gunType, 
                                      int gunID, Transform targetT = null, int targetLocalID = -1)
    {
        scriptRocketShip master = masterT.GetComponent<scriptRocketShip>();
        
        // Suicide don't have toggle state, just activate, damage yourself, and you're dead.
        if (gunType == GUN_ROCKET_SHIP_SUICIDE)
        {
            master.m_suicidePressed = true;
            return;
        }
        
        scriptRocketShip target = null;
        
        if (targetT != null)
        {
            target = targetT.GetComponent<scriptRocketShip>();
        }
        
        if (gunType != GUN_ELECTRIFIER)
        {
            // Toggle on/off.
            int alreadyActivatedSpecialWeapon = master.NNUKE_IsSpecialWeaponActivated(gunType);

            if (alreadyActivatedSpecialWeapon >= 0)
            {
                NNUKE_SpecialWeaponDeactivated(masterT, masterLocalID, alreadyActivatedSpecialWeapon);
                return;
            }
            
            master.NNUKE_ActivateSpecialWeapon(gunID, gunType, SPECIAL_WEAPON_DURATION[gunType]);
        }
        
        scriptPlayer player = master.m_localPlayer;

        // True only when the ship is the current ship of a player on this device, which tells the
        // warp and cloak code whether to treat it as this peer's own ship.
        bool locallyActivated = (player != null ? (player.m_rocketShip == masterT) : false);

        // The fire routine has added the overheat of a gun that is not special (the electrifier).
        if (GUN_IS_SPECIAL_WEAPON[gunType])
        {
            if (gunID == 0)
            {
                master.m_gunOverheat1 += GUN_OVERHEAT_MULTIPLIER[gunType];
            }
            else
            {
                master.m_gunOverheat2 += GUN_OVERHEAT_MULTIPLIER[gunType];
            }
        }

        float zOffset = SPECIAL_WEAPON_VISUALIZATION_OFFSET_Z[gunType];
        
        switch (gunType)
        {
        case GUN_ELECTRIFIER:
        {
            NNUKE_AddElectrifierEffects(masterT, targetT);
            // The target applies the zap itself and may belong to another peer. masterT is passed
            // for the effect position.
            target.NNUKE_HandleElectrifierZap(masterID, masterLocalID, masterT.position); // Can be on another client.
            
            // One of three electrifier sounds is picked with roughly equal odds.
            float randomN = UnityEngine.Random.Range(0f, 1f);
            
            if (randomN < 0.333f)
            {
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_ELECTRIFIER_1, masterT, false, 1f, 1f);
            }
            else if (randomN < 0.666f)
            {
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_ELECTRIFIER_2, masterT, false, 1f, 1f);
            }
            else
            {
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_ELECTRIFIER_3, masterT, false, 1f, 1f);
            }
        }            
            break;
            
        case GUN_WARP:
            // During warp the ship uses layer 9, and NNUKE_SpecialWeaponDeactivated restores layer
            // 8.
            masterT.gameObject.layer = 9;
            master.NNUKE_TurnOnWarp(locallyActivated);
            NNUKE_VisibilityInOtherPlayersCameras(player, false);
            scriptSFXManager.Play(scriptSFXManager.SFX_WARP_START, masterT, false, 1f, 1f);
            break;
            
        case GUN_MEGATHRUST:
            scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_MEGATHRUST, masterT, false, 1f, 1f);     
            // Megathrust and heal attach an effect object that the ship keeps for that gun slot
            // until it is removed on deactivation.
            Transform newTMegathrust = (Transform) Instantiate(m_prefabEffectMegathrust, masterT.position, Quaternion.identity);
            master.NNUKE_SetSpecialWeaponVisualization(newTMegathrust, gunID, zOffset);            
            break;
            
        case GUN_CAMOUFLAGE:
            master.NNUKE_TurnOnCamouflage(locallyActivated);
            scriptSFXManager.Play(scriptSFXManager.SFX_CAMOUFLAGE_START, masterT, false, 1f, 1f);     
            break;
            
        case GUN_HEAL:            
            Transform newTHeal = (Transform) Instantiate(m_prefabEffectHeal, masterT.position, Quaternion.identity);
            master.NNUKE_SetSpecialWeaponVisualization(newTHeal, gunID, zOffset);
            break;
        }
    }

    /// <summary>
    /// Hides or shows this player's ship in every other local camera by editing that camera's
    /// hidden list, and toggles its name label. A null player, such as a remote ship, changes
    /// nothing.
    /// </summary>
    [Obfuscate]    
    void NNUKE_VisibilityInOtherPlayersCameras(scriptPlayer player, bool show)
    {
        if (player == null)
        {
            return;
        }                
        
        Transform rocketShipT = player.m_rocketShip;
        
        foreach (scriptPlayer otherPlayer in m_players)
        {
            if (otherPlayer == player)
            {
                continue;
            }
            
            // Name label.
            scriptRocketShip otherRS = rocketShipT.GetComponent<scriptRocketShip>();
                        
            if (otherRS != null && otherRS.m_remotePlayer != null)
            {
                otherRS.m_remotePlayer.m_labelVisibility = show;
            }

            // Camera.
            scriptCameraLightManager clm = otherPlayer.m_camera.GetComponent<scriptCameraLightManager>();
            
            if (show)
            {
                clm.RemoveFromHiddenList(rocketShipT);
            }
            else
            {
                clm.AddToHiddenList(rocketShipT);
            }
        }
    }
    
    /// <summary>
    /// gunID is the gun slot. The special in that slot is looked up first, and the slot is cleared
    /// for every type except the electrifier.
    /// </summary>
    [Obfuscate]    
    void NNUKE_SpecialWeaponDeactivated(Transform masterT, int localPlayerIndex, int gunID)
    {
        scriptRocketShip master = masterT.GetComponent<scriptRocketShip>();
        scriptPlayer player = master.m_localPlayer;
        int gunToBeDeactivated = master.NNUKE_GetActivatedSpecialWeapon(gunID); 

        if (gunToBeDeactivated != GUN_ELECTRIFIER)
        {
            master.NNUKE_DeactivateSpecialWeapon(gunID);
        }
        
        switch (gunToBeDeactivated)
        {
        case GUN_ELECTRIFIER: // No deactivation needed.
            break;
            
        case GUN_WARP:
            master.NNUKE_TurnOffWarp();
            NNUKE_VisibilityInOtherPlayersCameras(player, true);
            scriptSFXManager.Play(scriptSFXManager.SFX_WARP_END, masterT, false, 1f, 1f); 
            // Warp ends: the ship becomes visible again, returns to layer 8, and gets a short
            // die-on-collision window.
            masterT.gameObject.layer = 8;
            master.m_dieIfCollisionTimer = 0.25f; // In case if warp occurs really close to wall.
            break;
            
        case GUN_MEGATHRUST:
            master.NNUKE_RemoveSpecialWeaponVisualization(gunID);
            break;
            
        case GUN_CAMOUFLAGE:
            master.NNUKE_TurnOffCamouflage();
            scriptSFXManager.Play(scriptSFXManager.SFX_CAMOUFLAGE_END, masterT, false, 1f, 1f); 
            break;
            
        case GUN_HEAL:
            master.NNUKE_RemoveSpecialWeaponVisualization(gunID);
            break;
        }
    }
        
    [Obfuscate]    
    void NNUKE_AddElectrifierEffects(Transform masterT, Transform targetT)
    {
        // The hit effect appears at the target, and the zap at the firing ship, turned by the
        // angle between them on the XY plane.
        float angle = scriptMisc.CalculateAngleOnXY(masterT.position, targetT.position);
        Instantiate(m_prefabEffectElectrifierHit, targetT.position, Quaternion.identity);
        Instantiate(m_prefabEffectElectrifierZap, masterT.position, Quaternion.Euler(angle, 270f, 0f));
    }
    
    /// <summary>
    /// Collects every non-warped ship other than the shooter within ELECTRIFIER_RANGE, comparing
    /// squared distances so no square root is needed. It picks one at random and broadcasts the zap
    /// with both ships' IDs. With no candidate it only plays a sound, though NNUKE_FireGun has
    /// already added the overheat.
    /// </summary>
    [Obfuscate]    
    void fireGunElectrifier(Transform rocketShipT, int gunID, scriptPlayer player)
    {        
        List<Transform> instances = scriptRocketShip.sm_instances;
        List<Transform> candidates = new List<Transform>();
        
        Vector3 posSelf = player.m_rocketShip.position;
        
        float distMax = scriptBullet.ELECTRIFIER_RANGE * scriptBullet.ELECTRIFIER_RANGE;
        
        foreach (Transform t in instances)
        {
            if (t == player.m_rocketShip)
            {
                continue;
            }

            scriptRocketShip rS = t.GetComponent<scriptRocketShip>();

            if (rS.NNUKE_IsSpecialWeaponActivated(GUN_WARP) >= 0)
            {
                continue;
            }
            
            float dist = (posSelf - t.position).sqrMagnitude;
            
            if (dist < distMax)
            {
                candidates.Add(t);
            }
        }
        
        int candidateCount = candidates.Count;
        
        if (candidateCount > 0)
        {
            int chosenOne = UnityEngine.Random.Range(0, candidateCount);
            
            // Extra guard keeping the chosen index inside the candidate list.
            if (chosenOne > candidateCount - 1)
            {
                chosenOne = candidateCount - 1;
            }
            
            Transform t = candidates[chosenOne];            
            string networkID;
            int localID;
            scriptNetworkID.NNUKE_GetPlayerAndLocalIDs(t, out networkID, out localID);
            
            GetComponent<NetworkView>().RPC("RPCSpecialWeaponActivatedWithTarget", RPCMode.All, new object[] 
            {                                         
                Network.player.ToString(), player.m_localPlayerIndex, GUN_ELECTRIFIER, networkID, localID, gunID
            });
        }
        else // No targets.
        {
            scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_ELECTRIFIER_3, player.m_rocketShip, false, 1f, 1f);
        }
    }
    
    /// <summary>
    /// Leaves the match once, optionally disconnecting first, by loading the loading-screen scene
    /// with the editor as the next scene in test mode and the results screen otherwise.
    /// </summary>
    [Obfuscate]    
    void NNUKE_HardExitPressed(bool disconnect = false)
    {        
        if (m_hardExitPressed)
        {
            return;
        }
        
        m_hardExitPressed = true;
        
        sm_disabled = true;
        
        if (disconnect)
        {
            scriptNetworkManager.NNUKE_Disconnect();
        }
        
        if (m_testMode)
        {        
            scriptLoadingScreenManager.sm_loadNextSceneName = "sceneEditor";
            Application.LoadLevel("sceneLoadingScreen");
        }
        else
        {
            scriptLoadingScreenManager.sm_loadNextSceneName = "sceneResultsScreen";
            Application.LoadLevel("sceneLoadingScreen");
        }
    }

    // .................................................................

    [Obfuscate]    
    public static void SendExplosion(int localOwnerIndex, float posX, float posY, float explosionRadius, bool destroyLand, int bulletType = -1)
    {
        // Sent to All, including this peer, so every peer applies the same damage through
        // NNUKE_HandleExplosion.
        sm_this.GetComponent<NetworkView>().RPC("RPCHandleExplosion", RPCMode.All, new object[] 
        {                                   
            Network.player.ToString(), localOwnerIndex, posX, posY, explosionRadius, destroyLand, bulletType
        });
    }
    
    [Obfuscate]
    public static void SendMyDeath(string killerID, int killerLocalID, int myLocalID)
    {
        // The victim's IDs come first in RPCAddKill's parameters and the killer's second, so the
        // order here matches that handler.
        sm_this.GetComponent<NetworkView>().RPC("RPCAddKill", RPCMode.All, new object[] 
        {                                         
            Network.player.ToString(), myLocalID, killerID, killerLocalID
        });
    }
    
    [Obfuscate]
    public static void SendMatchEnded(bool goToNextLevel)
    {
        // Lets every peer start its end fade. The server broadcasts this once, when the rules end
        // the match.
        sm_this.GetComponent<NetworkView>().RPC("RPCMatchEnded", RPCMode.All, new object[] 
        {                                         
            goToNextLevel
        });
    }

    [Obfuscate]
    public static void SendMatchEndedAction(bool goToNextLevel)
    {
        // Sent by the server when the end fade finishes. Every peer then either loads the next
        // level or leaves.
        sm_this.GetComponent<NetworkView>().RPC("RPCMatchEndedAction", RPCMode.All, new object[] 
        {                                         
            goToNextLevel
        });
    }
    
    [Obfuscate]
    public static void SendSpecialWeaponDeactivated(int gunID, int localPlayerIndex)
    { 
        // Broadcast to all peers so every copy of the ship turns the special off in the same slot.
        sm_this.GetComponent<NetworkView>().RPC("RPCSpecialWeaponDeactivated", RPCMode.All, new object[] 
        {                                         
            Network.player.ToString(), localPlayerIndex, gunID
        });
    }
    
    [Obfuscate]  
    public static Transform SendCreateObject(int objectType, int subType, Vector3 position, float scale, 
                                             Quaternion rotation, Vector3 velocity, int miscBits, 
                                             bool allocateViewID, string playerID, int localID)
    {
        // A view ID is reserved on this peer so that all copies of the object share it.
        NetworkViewID viewID = NetworkViewID.unassigned;
        
        if (allocateViewID)
        {
            viewID = Network.AllocateViewID();
        }
        
        // Others receive the same arguments through RPCCreateObject, and this peer builds its own
        // copy straight after, through the same function.
        sm_this.GetComponent<NetworkView>().RPC("RPCCreateObject", RPCMode.Others, new object[] 
        {
            objectType, subType,
            position, scale, rotation, velocity, miscBits, viewID, playerID, localID,
        });

        return NNUKE_AddNewObjectFromNetwork(objectType, subType,
                                             position, scale, rotation, velocity, miscBits, viewID, playerID, localID, sm_this.m_levelItemPrefabs);
    }

    [Obfuscate]
    public static void SendFloatToOthers(string dataID, float f)
    {        
        // Only the "timeSinceLevelLoad" key is handled on the receiving side.
        sm_this.GetComponent<NetworkView>().RPC("RPCFloatToOthers", RPCMode.Others, new object[] 
        {                                         
            dataID, f
        });
    }

    /// <summary>
    /// Applied on every peer for each explosion. Impulse shots and gas tanks only push things.
    /// Other explosions damage ships, damage physics objects on the server only, carve land when
    /// allowed, and can add a weaker push. Warped ships are left untouched.
    /// </summary>
    [Obfuscate]
    public static void NNUKE_HandleExplosion(string senderID, int localOwnerIndex, float pX, float pY, float radius, bool destroyLand, int bulletType)
    {
        // A bullet type of −1 means the blast did not come from a bullet, so it uses multiplier 1
        // and is always audible.
        float damageMultiplier = 1.0f;

        if (bulletType != -1)
        {
            damageMultiplier = scriptBullet.BULLET_DAMAGE_MULTIPLIER[bulletType];
        }

        Collider[] hits = Physics.OverlapSphere(new Vector3(pX, pY, 0f), radius);
        
        bool noise = true;

        if (bulletType != -1)
        {
            noise = scriptBullet.AUDIBLE_EXPLOSION[bulletType];
        }

        if (noise)
        {
            if (bulletType == GUN_MACHINE_GUN)
            {
                scriptSFXManager.PlayMachineGunHit(radius * damageMultiplier, new Vector3(pX, pY, 0f), 1f, 1f);
            }
            else if (bulletType == GUN_IMPULSE || bulletType == scriptBullet.TYPE_GAS_TANK)
            {
                scriptSFXManager.PlayImpulseExplosion(radius, new Vector3(pX, pY, 0f), 1f, 1f);
            }
            else        
            {
                scriptSFXManager.PlayExplosion(radius * damageMultiplier, new Vector3(pX, pY, 0f), 1f, 1f);
            }
        }
        
        // Pushes have strength 20 for ships and physics objects and 15 for bullets. Only the
        // server moves physics objects. The method returns without any damage.
        if (bulletType == GUN_IMPULSE || bulletType == scriptBullet.TYPE_GAS_TANK)
        {
            // Update the speed of all compatible objects.
            for (int n=0; n < hits.Length; n++)
            {
                Transform T = hits[n].transform;
                string tag = T.gameObject.tag;
                
                // A collider tagged CollisionTransmitter forwards to its parent, so the parent's
                // tag and scripts are used.
                if (tag == "CollisionTransmitter")
                {
                    scriptCollisionTransmitter script = T.GetComponent<scriptCollisionTransmitter>();
                    T = script.m_parent.transform;
                    tag = T.gameObject.tag;
                }
                
                if (tag == "Player")
                {
                    scriptRocketShip script = T.GetComponent<scriptRocketShip>();

                    if (script.NNUKE_IsSpecialWeaponActivated(GUN_WARP) < 0)
                    {
                        script.NNUKE_HandleImpulse(senderID, localOwnerIndex, pX, pY, radius, 20f);
                    }
                }
                else if (tag == "Bullet")
                {
                    scriptBullet script = T.GetComponent<scriptBullet>();
                    script.NNUKE_HandleImpulse(senderID, localOwnerIndex, pX, pY, radius, 15f);
                }
                else if (tag == "PhysicsObject")
                {                     
                    if (Network.isServer)
                    {
                        scriptEditorPhysicsObject script = T.GetComponent<scriptEditorPhysicsObject>();
                        script.NNUKE_HandleImpulse(senderID, pX, pY, radius, 20f);
                    }
                }
            }

            return;
        }        

        for (int n=0; n < hits.Length; n++)
        {
            Transform T = hits[n].transform;
            string tag = T.gameObject.tag;
            
            if (tag == "CollisionTransmitter")
            {
                scriptCollisionTransmitter script = T.GetComponent<scriptCollisionTransmitter>();
                T = script.m_parent.transform;
                tag = T.gameObject.tag;
            }
            
            if (tag == "Player")
            {
                scriptRocketShip script = T.GetComponent<scriptRocketShip>();

                if (script.NNUKE_IsSpecialWeaponActivated(GUN_WARP) < 0)
                {
                    script.NNUKE_HandleExplosion(senderID, localOwnerIndex, pX, pY, radius, damageMultiplier, bulletType);

                    // Bullet types flagged in GENERATE_IMPULSE also push with strength 10 on top
                    // of the damage.
                    if (bulletType != -1 && scriptBullet.GENERATE_IMPULSE[bulletType])
                    {
                        script.NNUKE_HandleImpulse(senderID, localOwnerIndex, pX, pY, radius, 10f);
                    }
                }
            }
            else if (tag == "PhysicsObject")
            {                 
                if (Network.isServer)
                {
                    scriptEditorPhysicsObject script = T.GetComponent<scriptEditorPhysicsObject>();
                    script.NNUKE_HandleExplosion(senderID, pX, pY, radius, damageMultiplier);

                    if (bulletType != -1 && scriptBullet.GENERATE_IMPULSE[bulletType])
                    {
                        script.NNUKE_HandleImpulse(senderID, pX, pY, radius, 10f);
                    }
                }
            }
            else if (tag == "Land" && destroyLand)
            {
                scriptLand script = T.GetComponent<scriptLand>();
                // The navigation map is updated only when the land reports a change, so the AI's
                // pathfinding sees new holes.
                if (script.NNUKE_HandleExplosion(pX, pY, radius))
                {
                    scriptNavigationEngine.UpdateMap_NNUKE(pX, pY, radius);
                }
            }
        }
    }
    
    /// <summary>
    /// Linear search for the ship whose owner ID and local slot both match, or null. Remote RPC
    /// handlers use it to turn IDs back into ships.
    /// </summary>
    [Obfuscate]    
    public static Transform NNUKE_FindRocketShip(string playerID, int localPlayerIndex)
    {
        List<Transform> instances = scriptRocketShip.sm_instances;
                    
        Transform found = null;
        
        foreach (Transform t in instances)
        {                
            string playerIDOther;
            int localPlayerIndexOther;
            scriptNetworkID.NNUKE_GetPlayerAndLocalIDs(t, out playerIDOther, out localPlayerIndexOther);
            // The instances also include AI ships of the HOST. We don't want them to have the name/ball of the incoming players.
            // So skip everything that is not a clear MATCH.

            if (playerIDOther == playerID)
            {
                if (localPlayerIndex == localPlayerIndexOther)
                {
                    found = t;
                    break;
                }
            }
        }
        
        return found;
    }
    
    [Obfuscate]    
    static Transform NNUKE_GetRocketShipPrefab(int type)
    {
        Transform prefab = null;
        
        // Types A, B and C map to the first three prefabs, and any other value gets the fourth.
        if (type == scriptRocketShip.TYPE_A)
        {
            prefab = sm_this.m_rocketShip1Prefab;
        }
        else if (type == scriptRocketShip.TYPE_B)
        {
            prefab = sm_this.m_rocketShip2Prefab;
        }
        else if (type == scriptRocketShip.TYPE_C)
        {
            prefab = sm_this.m_rocketShip3Prefab;
        }            
        else
        {
            prefab = sm_this.m_rocketShip4Prefab;
        }
        
        return prefab;
    }
    
    /// <summary>
    /// Builds the local copy of a networked object. The creating peer reaches it through
    /// SendCreateObject and the other peers through RPCCreateObject. The object gets its view ID, a
    /// scriptNetworkID naming its owner, and its starting velocity. Unknown types or bullet
    /// subtypes leave rObj null, and null is returned.
    /// </summary>
    [Obfuscate]    
    public static Transform NNUKE_AddNewObjectFromNetwork(int type, int subType, Vector3 position, float scale, Quaternion rotation, Vector3 velocity, 
                                                          int miscBits, NetworkViewID viewID, string playerID, int localID, Transform prefabsT)
    {
        Transform rObj = null;
        
        switch (type)
        {
        case scriptNetworkID.TYPE_ROCKETSHIP: // Rocket ship.
            rObj = (Transform) Instantiate(NNUKE_GetRocketShipPrefab(subType), position, rotation);
            break;
            
        case scriptNetworkID.TYPE_BULLET: // Bullet.
            switch (subType)
            {
            case GUN_MACHINE_GUN:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletMachineGun, position, rotation);
                break;
            case GUN_BIG_ROCKET:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletBigRocket, position, rotation);
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_BIG_ROCKET, rObj, false, 1f, 1f);
                break;
            case GUN_RUBBER_BALL:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletRubberBall, position, rotation);
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_RUBBER_BALL, rObj, false, 1f, 1f);
                break;
            case GUN_FLAMER:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletFlamer, position, rotation);
                break;                
            case GUN_MINI_ROCKETS:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletMiniRocket, position, rotation);
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_MINI_ROCKET, rObj, false, 1f, 1f);
                break;                
            case GUN_CLUSTER_BOMB:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletClusterBomb, position, rotation);
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_CLUSTER_BOMB, rObj, false, 1f, 1f);
                break;            
            case GUN_CLUSTER_BOMB_FRAGMENT:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletClusterBombFragment, position, rotation);
                break;
            case GUN_FIREBALL:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletFireball, position, rotation);
                break;
            case GUN_TURRET_GUN:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletTurretGun, position, rotation);
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_TURRET_GUN, rObj, false, 1f, 1f);
                break;
            case GUN_TURRET_ROCKET:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletTurretRocket, position, rotation);
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_MINI_ROCKET, rObj, false, 1f, 1f);
                break;
            case GUN_SEEKER_MISSILE:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletSeekerMissile, position, rotation);
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_SEEKER_MISSILE, rObj, false, 1f, 1f);
                break;
            case GUN_MINES:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletMine, position, rotation);                
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_MINE, rObj, false, 1f, 1f);
                break;
            case GUN_IMPULSE:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletImpulseGun, position, rotation);
                
                scriptSFXManager.Play(scriptSFXManager.SFX_FIRE_IMPULSE_GUN, rObj, false, 1f, 1f);
                break;
            case GUN_MEGATHRUST:
                rObj = (Transform) Instantiate(sm_this.m_prefabBulletMegathrust, position, rotation);
                break;
            }
            
            if (rObj != null)
            {
                scriptBullet script = rObj.GetComponent<scriptBullet>();
                
                // The bullet's speed cap is raised to 1.1 × its launch speed, so a fast launch is
                // not clipped. For example, 800 gives a cap of at least 880.
                float velocityOfObject = velocity.magnitude * 1.1f;

                if (script.m_maxSpeed < velocityOfObject)
                {
                    script.m_maxSpeed = velocityOfObject;
                }
            }

            break;
            
        case scriptNetworkID.TYPE_PHYSICS_OBJECT: // Physics object.
            rObj = NNUKE_CreatePhysicsObject(subType, position, scale, rotation, miscBits, prefabsT);
            
            scriptEditorPhysicsObject physicsScript = rObj.GetComponent<scriptEditorPhysicsObject>();

            // A negative base mass makes the object kinematic with no gravity. Otherwise gravity
            // follows both the type's permission and the object's own flag.
            if (scriptEditorPhysicsObject.BASE_MASS[physicsScript.m_type] < 0)
            {
                rObj.GetComponent<Rigidbody>().useGravity = false;
                rObj.GetComponent<Rigidbody>().isKinematic = true;
            }
            else
            {
                if (scriptEditorPhysicsObject.CAN_GRAVITY_AFFECT[subType])
                {
                    rObj.GetComponent<Rigidbody>().useGravity = physicsScript.m_useGravity;
                }
                else
                {
                    rObj.GetComponent<Rigidbody>().useGravity = false;
                }

                rObj.GetComponent<Rigidbody>().isKinematic = false;
            }
            
            break;
        } 
        
        if (rObj != null) // Will be null, if we passed invalid types.
        {
            NetworkView nv = rObj.GetComponent<NetworkView>();
            
            if (nv != null)
            {
                // A view ID mismatch between the object and the sender is only logged, and the
                // object is still used.
                if (viewID == NetworkViewID.unassigned)
                {
                    scriptMisc.DebugLog("NNUKE_AddNewObjectFromNetwork(): ERROR!!! Object has a NetworkView, but the viewID we got from server is UNASSIGNED!", true);
                }
                else
                {
                    nv.viewID = viewID;
                }
            }
            else
            {
                if (viewID != NetworkViewID.unassigned)
                {
                    scriptMisc.DebugLog("AddNewObjectFromNetwork(): ERROR!!! Object has no NetworkView, but the viewID we got from server is VALID!", true);
                }
            }
            
            // This component is how NNUKE_FindRocketShip and
            // scriptNetworkID.NNUKE_GetPlayerAndLocalIDs identify the owner.
            scriptNetworkID nID = rObj.gameObject.AddComponent<scriptNetworkID>();
            nID.m_networkPlayerToString = playerID;
            nID.m_localIndex = localID;
            
            // Velocity is set only on non-kinematic bodies.
            if (rObj.GetComponent<Rigidbody>() != null && !rObj.GetComponent<Rigidbody>().isKinematic)
            {
                rObj.GetComponent<Rigidbody>().velocity = velocity;
            }
        }
        
        return rObj;    
    }

    [Obfuscate]    
    public static Transform NNUKE_CreatePhysicsObject(int subType, Vector3 position, float scale, Quaternion rotation, int miscBits, Transform prefabsT)
    {
        scriptLevelItemPrefabs script = prefabsT.GetComponent<scriptLevelItemPrefabs>();

        // Quality 0 uses the full prefabs, 1 the low-quality set, and any other value the lowest.
        int qL = scriptSaveGameManager.GetLevelItemQualityLevel();

        Transform[] lIP = null;
        
        if (qL == 0)
        {
            lIP = script.m_physicsObjectPrefabs;
        }
        else if (qL == 1)
        {
            lIP = script.m_physicsObjectPrefabsLowQuality;
        }
        else
        {
            lIP = script.m_physicsObjectPrefabsLowestQuality;
        }

        // The prefab is spawned unrotated, then the component applies type, scale, rotation and
        // misc bits.
        Transform newT = (Transform) Instantiate(lIP[subType], position, Quaternion.identity);
        scriptEditorPhysicsObject comp = newT.GetComponent<scriptEditorPhysicsObject>();
        comp.m_type = subType;
        comp.SetScale(scale);
        comp.SetRotation(rotation);
        comp.SetMiscBits(miscBits);
        
        return newT;
    }

    // .................................................................    
    
    public void OnServerInitialized()
    {
        // Editor test path: the test level is kept as the editor backup, cleared so it is used
        // only once, and loaded from inline data with level ID 0.
        if (sm_testLevel != null)
        {
            scriptEditorController.sm_levelBackup = sm_testLevel;
            string s = sm_testLevel;
            sm_testLevel = null;
            NNUKE_LevelInit(0, s);
        }
    }

    /// <summary>
    /// Unity calls this on the server when a client leaves.
    /// </summary>
    void OnPlayerDisconnected(NetworkPlayer player)
    {
        // The leaver's buffered RPCs and network objects are removed.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
        GetComponent<NetworkView>().RPC("RPCLeftGame", RPCMode.All, new object[] {"???", player.ToString()});

        // An AI-controlled host exits once no ready clients remain.
        m_readyClients--;

        if (Network.isServer && scriptWaitScreenManager.sm_aiControlledHost && m_readyClients <= 0)
        {
            NNUKE_HardExitPressed(false);
        }
    }
    
    /// <summary>
    /// Receiving side of SendCreateObject.
    /// </summary>
    [RPC]
    [ObfuscateParameterNames]    
    void RPCCreateObject(int objectType, int subType, Vector3 position, 
                         float scale, Quaternion rotation, Vector3 velocity, 
                         int miscBits, NetworkViewID viewID, string playerID, int localID)
    {
        NNUKE_AddNewObjectFromNetwork(objectType, subType, position, scale, rotation, velocity,
                                      miscBits, viewID, playerID, localID, m_levelItemPrefabs);
    }
    
    [RPC]
    [ObfuscateParameterNames]    
    void RPCMatchEnded(bool goToNextLevel)
    {
        // Clients learn here that the match has ended, which starts their end fade. The server
        // already set this flag in NNUKE_RunMatchRules.
        m_matchEnded = true;
        scriptBGMManager.Override(7);
    }
    
    [RPC]
    [ObfuscateParameterNames]    
    void RPCMatchEndedAction(bool goToNextLevel) 
    {
        sm_disabled = true;
        // Statistics are gathered on every peer before leaving the scene.
        scriptMatchData.AccumulateStatistics();
        
        if (goToNextLevel)
        {
            // The server advanced its match data when it ended the match, so only clients advance
            // here before the next level loads.
            if (Network.isClient)
            {
                scriptMatchData.MoveToNextLevel();
            }
            
            scriptLoadingScreenManager.sm_loadNextSceneName = "sceneInGame";
            Application.LoadLevel("sceneLoadingScreen");
        }
        else
        {
            NNUKE_HardExitPressed(false);
        }
    }
    
    [RPC]
    [ObfuscateParameterNames]    
    void RPCFloatToOthers(string dataID, float f)
    {
        // Any other key is ignored.
        if (dataID == "timeSinceLevelLoad")
        {
            sm_timeSinceLevelLoadS = f;
        }
    }
    
    [RPC]
    [ObfuscateParameterNames]    
    void RPCSpecialWeaponActivatedWithTarget(string master, int localPlayerIndex, int gunType, string target, int targetPlayerIndex, int gunID)
    {        
        // Both ships must exist on this peer, otherwise the zap is skipped.
        Transform masterT = NNUKE_FindRocketShip(master, localPlayerIndex);
        Transform targetT = NNUKE_FindRocketShip(target, targetPlayerIndex);
        
        if (masterT != null && targetT != null)
        {
            NNUKE_SpecialWeaponActivated(masterT, master, localPlayerIndex, gunType, gunID, targetT, targetPlayerIndex);
        }   
    }
    
    [RPC]
    [ObfuscateParameterNames]    
    void RPCSpecialWeaponActivated(string master, int localPlayerIndex, int gunType, int gunID)
    {
        // A ship this peer does not know is ignored.
        Transform masterT = NNUKE_FindRocketShip(master, localPlayerIndex);
        
        if (masterT == null)
        {
        }
        else
        {                  
            NNUKE_SpecialWeaponActivated(masterT, master, localPlayerIndex, gunType, gunID);
        }        
    }

    [RPC]
    [ObfuscateParameterNames]    
    void RPCSpecialWeaponDeactivated(string master, int localPlayerIndex, int gunID)
    {
        // Same lookup as activation. An unknown ship is ignored.
        Transform masterT = NNUKE_FindRocketShip(master, localPlayerIndex);
        
        if (masterT == null)
        {
        }
        else
        {                  
            NNUKE_SpecialWeaponDeactivated(masterT, localPlayerIndex, gunID);
        }        
    }
    
    /// <summary>
    /// Updates the scoreboard on every peer. Nothing happens unless the killer is known. A
    /// self-kill counts as a suicide and costs a point. Otherwise the killer gains a kill and a
    /// point, and the victim gains a death. The victim's last death position and killer text are
    /// recorded, then the list is resorted.
    /// </summary>
    [RPC]
    [ObfuscateParameterNames]    
    void RPCAddKill(string killed, int killedLocalIndex, string killer, int killerLocalIndex)
    {
        scriptRemotePlayer kR = scriptMatchData.GetPlayerWithID(killer, killerLocalIndex);
        
        if (kR != null)
        {        
            scriptRemotePlayer dR = scriptMatchData.GetPlayerWithID(killed, killedLocalIndex);
            
            Transform rocketShipT = NNUKE_FindRocketShip(killed, killedLocalIndex);            
            if (dR != null)
            {
                dR.m_lastKilledPosition = rocketShipT.position;
            }
            
            if (killer == killed && killerLocalIndex == killedLocalIndex)
            {
                kR.m_suicides++;
                kR.m_score--;
                dR.m_lastKilledByWithColor = scriptMisc.ColorCodeString("-1 ", 0xFF0000) + kR.GetColorCodedName();
            }
            else
            {
                kR.m_kills++;
                kR.m_score++;
                
                if (dR != null)
                {
                    dR.m_lastKilledByWithColor = scriptMisc.ColorCodeString("+1 ", 0x00FF00) + kR.GetColorCodedName();
                    dR.m_deaths++;
                }
            }
            
            scriptMatchData.SortPlayers();
        }
    }
    
    [RPC]
    [ObfuscateParameterNames]    
    void RPCLeftGame(string name, string iD)
    {
    }

    /// <summary>
    /// Receiving side of SendExplosion, which also runs on the sender because the RPC goes to All.
    /// </summary>
    [RPC]
    [ObfuscateParameterNames]
    void RPCHandleExplosion(string senderID, int localOwnerIndex, float pX, float pY, float radius, bool destroyLand, int bulletType)
    {
        NNUKE_HandleExplosion(senderID, localOwnerIndex, pX, pY, radius, destroyLand, bulletType);
    }

    [RPC]
    [ObfuscateParameterNames]
    void RPCLoadLevel(int levelNumber)
    {
        // Both match-data arrays are indexed by the same level slot number.
        int levelID = scriptMatchData.sm_levels[levelNumber];
        string levelData = scriptMatchData.sm_levelData[levelNumber];

        NNUKE_LevelInit(levelID, levelData);
    }

    /// <summary>
    /// Counts ready messages on the server. It drops when a player disconnects.
    /// </summary>
    int m_readyClients;

    /// <summary>
    /// When the count reaches the number of connections, the server tells everyone to load the
    /// level. For example, with three clients the third ready message triggers the load.
    /// </summary>
    [RPC]
    [ObfuscateParameterNames]
    void RPCAClientIsReady(string clientID)
    {        
        m_readyClients++;

        if (m_readyClients >= Network.connections.Length)
        {
            GetComponent<NetworkView>().RPC("RPCLoadLevel", RPCMode.All, new object[] 
            {
                scriptMatchData.sm_level
            });
        }
    }

    void OnConnectedToServer()
    {
    }

    /// <summary>
    /// A client that loses the server leaves the match without a second disconnect.
    /// </summary>
    void OnDisconnectedFromServer()
    {
        NNUKE_HardExitPressed(false);
    }

    /// <summary>
    /// Written only by the coroutine below.
    /// </summary>
    static public int NNUKE_sm_dummy = 0;

    /// <summary>
    /// Starts the coroutine below and waits until it finishes.
    /// </summary>
    IEnumerator _(string s)
    {
        yield return StartCoroutine(__(s));
    }

    /// <summary>
    /// After one frame it splits the string on '-' and parses the second piece as an integer into
    /// NNUKE_sm_dummy. A string with fewer than two pieces, or a non-numeric second piece, throws.
    /// </summary>
    [Obfuscate]    
    IEnumerator __(string s)
    {
        yield return 0;
        
        string[] blocks = s.Split('-');
        NNUKE_sm_dummy = int.Parse(blocks[1]);
    }
}
