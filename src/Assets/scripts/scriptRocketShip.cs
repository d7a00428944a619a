/*
 * Simulates one player's rocket ship in a networked Unity match. It derives the ship's stats from
 * its type and, each physics step, runs thrust, fuel, landing, healing, gun cooling and damage,
 * then drives the ship's sounds, thrust particles and tint. The NetworkView owner does the
 * simulation and writes thrust, heal, weapon and fuel bits into NetworkRigidbody.m_flags; copies
 * owned by other peers read those bits to show the same effects. Collision and trigger callbacks
 * only record what was hit, in fields such as m_collided and m_insideLand, and the next
 * FixedUpdate consumes and resets them. Special weapons sit in per-gun slots whose timers expire
 * in FixedUpdate, and their end is reported through scriptGameController rather than cleared here.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public sealed class scriptRocketShip : MonoBehaviour
{
    /// <summary>
    /// Ship types. Each value indexes the per-type tables below, and NNUKE_ChangeType wraps at
    /// TYPES_MAX - 1, so TYPES_MAX has to match the four entries of those tables.
    /// </summary>
    public const int TYPE_A = 0;
    public const int TYPE_B = 1;
    public const int TYPE_C = 2;
    public const int TYPE_D = 3;
    public const int TYPES_MAX = 4;

    /// <summary>
    /// Fractions of m_healthMax and m_fuelMax below which the owner's low-health and low-fuel
    /// warnings loop; for a 115-health ship the alarm starts below 23.
    /// </summary>
    public const float WARNING_PCT_HEALTH = 0.2f;
    public const float WARNING_PCT_FUEL = 0.2f;
    /// <summary>
    /// Factor on the configured top speed while m_insideLand is water, so 750 becomes 487.5.
    /// </summary>
    public const float SPEED_IN_WATER_MULTIPLIER = 0.65f;

    /// <summary>
    /// m_materialsDefault is overwritten in Start with the visualization renderer's materials and
    /// is restored by the turn-off methods. The other arrays replace it during camouflage and warp,
    /// with one variant for the player's own view and one for others.
    /// </summary>
    public Material[] m_materialsDefault;
    public Material[] m_materialsCamouflageMyself;
    public Material[] m_materialsCamouflageOthers;
    public Material[] m_materialsWarpMyself;
    public Material[] m_materialsWarpOthers;

    public int m_type = TYPE_B;

    /// <summary>
    /// These defaults are replaced by NNUKE_Configure from the type tables before the first physics
    /// step uses them.
    /// </summary>
    public float m_healthMax = 100;
    public float m_fuelMax = 30;
    public float m_speedMax = 350;
    public float m_size = 1;
    public float m_thrustPower = 13;
    public float m_turnSpeed = 4;
    public float m_fuelConsumptionRate = 1;

    /// <summary>
    /// Current health and fuel, filled to their maxima once by NNUKE_Initialize; health at or below
    /// zero triggers the death report in FixedUpdate.
    /// </summary>
    public float m_health;
    public float m_fuel;

    /// <summary>
    /// Heat of each gun, cooled toward zero in FixedUpdate; while warp or megathrust is active the
    /// heat is held one above its max.
    /// </summary>
    public float m_gunOverheatMax1 = 2f;
    public float m_gunOverheatMax2 = 2f;
    public float m_gunOverheat1;
    public float m_gunOverheat2;
    /// <summary>
    /// The ship counts as landed once m_landingTimer reaches m_landingTimeLimit seconds. Thrust,
    /// recoil and NNUKE_LeaveBase reset the timer to 0, and FixedUpdate calls NNUKE_LeaveBase
    /// whenever the speed exceeds about 3.16.
    /// </summary>
    public float m_landingTimer;
    public float m_landingTimeLimit = 2;
    public bool m_landed;

    /// <summary>
    /// Base whose scriptBase.m_refuelHealthSpeed refills health and fuel while landed; it has to be
    /// set before the landing timer reaches its limit, because FixedUpdate reads it at that point.
    /// </summary>
    public Transform m_landedBase;

    public bool m_collidingWithABase;

    /// <summary>
    /// False until the first FixedUpdate runs NNUKE_Initialize.
    /// </summary>
    bool m_initialized;

    public Transform m_explosionPrefabPlayer;
    public Transform m_explosionPrefabEnemy;
    public Transform m_explosionPrefabSuicide;
    /// <summary>
    /// Cleared by the vanish path so that NNUKE_Die spawns no explosion prefabs.
    /// </summary>
    public bool m_explosionWhenDies = true;
    public int m_landedBaseType = -1;

    /// <summary>
    /// Attribution of the last hit. m_lastHitTimer counts down from 3 seconds, and when it runs out
    /// the attribution falls back to this ship's own player, which is what SendMyDeath then
    /// receives.
    /// </summary>
    public float m_lastHitTimer;
    public string m_lastHitByPlayer = string.Empty;
    public int m_lastHitByPlayerIndex = -1;
    /// <summary>
    /// Set by NNUKE_CollidedWith together with the contact point, then consumed and cleared by the
    /// next FixedUpdate.
    /// </summary>
    bool m_collided;
    Vector3 m_collisionPosition;

    /// <summary>
    /// Only counted down in this class.
    /// </summary>
    public float m_gunsLockedTimer;

    /// <summary>
    /// While positive, any recorded collision sets health to 0 in FixedUpdate.
    /// </summary>
    public float m_dieIfCollisionTimer;

    /// <summary>
    /// Radius of the death explosion; a suicide doubles it.
    /// </summary>
    public float m_explosionRadius = 60;

    public Transform m_prefabParticleSystemThrust;
    public Transform m_prefabParticleSystemThrustNoFuel;
    /// <summary>
    /// Instances created from the prefabs in Start. They are not parented to the ship and are moved
    /// to its tail every step.
    /// </summary>
    Transform m_particleSystemThrust;
    Transform m_particleSystemThrustNoFuel;

    public AudioSource m_sfxHeal;
    public AudioSource m_sfxThrust;
    public AudioSource m_sfxThrustNoFuel;
    public AudioSource m_sfxMachineGun;
    public AudioSource m_sfxFlamer;
    public AudioSource m_sfxWarningHealthLow;
    public AudioSource m_sfxWarningFuelLow;

    /// <summary>
    /// NNUKE_Thrust sets this to only 0.01 s, so thrust effects stop about one step after thrusting
    /// stops.
    /// </summary>
    float m_thrustParticlesTimer;

    public float m_turboThrustTimerS;
    public float m_oldAIPositionTimerS;

    /// <summary>
    /// Velocity at the end of the previous step. Collision sounds use it because by then the impact
    /// has already changed the rigidbody's velocity.
    /// </summary>
    Vector3 m_oldVelocity = Vector3.zero;
    /// <summary>
    /// Rigidbody position after the previous step; it is restored when the vertical ray finds solid
    /// land.
    /// </summary>
    public Vector3 m_oldPosition = Vector3.zero;
    public Vector3 m_oldAIPosition = Vector3.zero;

    /// <summary>
    /// Pending collision sound and its land type (-1 for physics objects).
    /// m_playSFXCollisionSkipperS limits playback to once per SFX_SKIP_TIME seconds.
    /// </summary>
    bool m_playSFXCollision;
    int m_playSFXCollisionType = -1;

    float m_playSFXCollisionSkipperS;
    public const float SFX_SKIP_TIME = 0.2f;

    /// <summary>
    /// When this is set at death, the suicide explosion prefab and a doubled-radius suicide
    /// explosion are used.
    /// </summary>
    public bool m_suicidePressed;

    /// <summary>
    /// Match entry for this ship's player, looked up in Start. When it is null, tinting and label
    /// visibility are skipped and the static name and color lookups fall back to local profiles.
    /// </summary>
    public scriptRemotePlayer m_remotePlayer;
    public bool m_dead;
    public scriptPlayer m_localPlayer;
    public bool m_started;

    /// <summary>
    /// Seconds of physics time since the ship started stepping.
    /// </summary>
    public float m_aliveTimeS;

    //0-CUTTLEFISH
    //1-RETRO ROCKET
    //2-MOSQUITO
    //3-OCTOPUS
    public readonly string[] TYPE_STRING_TITLE = new string[]
    {
        "CUTTLEFISH",
        "RETRO ROCKET",
        "MOSQUITO",
        "OCTOPUS"
    };

    /// <summary>
    /// Indexed by m_type, like the title table.
    /// </summary>
    public readonly string[] TYPE_STRING_DESCRIPTION = new string[]
    {
        "STRONG, BUT SLOW, LOTS OF FUEL",
        "MEDIUM IN EVERY WAY",
        "FAST, BUT WEAK, LITTLE FUEL",
        "STRONG, MEDIUM SPEED, BUT WEAK THRUST, LITTLE FUEL"
    };

    /// <summary>
    /// The modifier tables are percentages that NNUKE_Configure applies to fixed base values; type
    /// 0 gets 115% of a base health of 100, which is 115.
    /// </summary>
    public readonly int[] MODIFIER_HEALTH_MAX = new int[]
    {
        115,
        100,
        85,
        115
    };

    public readonly int[] MODIFIER_FUEL_MAX = new int[]
    {
        300,
        270,
        240,
        210
    };

    /// <summary>
    /// Percent of a base speed of 500, giving 750, 850, 950 and 850.
    /// </summary>
    public readonly int[] MODIFIER_SPEED_MAX = new int[]
    {
        150,
        170,
        190,
        170
    };

    /// <summary>
    /// Size also scales the explosion radius and the rigidbody mass.
    /// </summary>
    public readonly int[] MODIFIER_SIZE = new int[]
    {
        120,
        100, 
        80,
        80
    };

    public readonly int[] MODIFIER_THRUST_POWER = new int[]
    {
        90,
        110, 
        130,
        70
    }; 

    public readonly int[] MODIFIER_TURN_SPEED = new int[]
    {
        85,
        100, 
        115,
        100
    }; 

    /// <summary>
    /// Distance factor NNUKE_MoveToTailOfTheShip uses to place the thrust particles behind the
    /// hull.
    /// </summary>
    public readonly float[] MULTIPLIER_PS_DISTANCE = new float[]
    {
        0.7f,
        0.5f, 
        0.4f,
        0.3f
    };

    /// <summary>
    /// Weapon type currently held on each gun, or -1. Machine gun and flamer values switch on their
    /// looping sounds and network bits, and landing clears both.
    /// </summary>
    [NonSerialized]
	public int m_gunButtonDown1 = -1;
	[NonSerialized]
	public int m_gunButtonDown2 = -1;

    /// <summary>
    /// Land type the ship is inside during the current step, or -1 for none. FixedUpdate copies it
    /// to m_insideLandOld and resets it, and trigger callbacks set it again, so a difference
    /// between the two means the ship entered or left water.
    /// </summary>
    public int m_insideLand = -1;
    public int m_insideLandOld = -1;

    /// <summary>
    /// Per gun slot: the active special bullet type (-1 for none), its effect transform and its
    /// remaining seconds. Start empties all slots.
    /// </summary>
    [NonSerialized]
    public int[] m_specialActivated = new int[scriptBullet.BULLET_TYPES];
    public Transform[] m_specialWeaponVisualizations = new Transform[scriptBullet.BULLET_TYPES];
    public float[] m_specialTimeLeft = new float[scriptBullet.BULLET_TYPES];

    [Obfuscar.Obfuscate]
    public void NNUKE_GetTypeStrings(out string title, out string description)
    {
        // m_type must be in 0..3, or the lookup throws.
        title = TYPE_STRING_TITLE[m_type];
        description = TYPE_STRING_DESCRIPTION[m_type];
    }

    [Obfuscar.Obfuscate]
    public int NNUKE_ChangeType(int direction)
    {
        // Wraps at both ends: type 3 with +1 becomes 0, and type 0 with -1 becomes 3. Any value
        // past an end resets to the opposite end instead of wrapping by remainder, so +2 from 3
        // also gives 0.
        int MAX = TYPES_MAX - 1;
        m_type += direction;

        if (m_type < 0)
        {
            m_type = MAX;
        }

        if (m_type > MAX)
        {
            m_type = 0;
        }

        // Stats are recomputed at once, but health and fuel are not refilled.
        NNUKE_Configure();

        return m_type;
    }
	
    [Obfuscar.Obfuscate]
    public bool NNUKE_ActivateSpecialWeapon(int gunID, int gunType, float timeLeft)
    {
        // Returns true when this gun already has this type active, and leaves its timer unchanged.
        // Otherwise it installs the type, restarts the timer and returns false.
        if (m_specialActivated[gunID] == gunType)
        {
            return true;
        }

        if (gunType == scriptBullet.TYPE_WARP)
        {
            //deactivate everything clears the special weapon of the other gun
            if (gunID == 0)
            {
                NNUKE_DeactivateSpecialWeapon(1);
            }
            else
            {
                NNUKE_DeactivateSpecialWeapon(0);
            }
        }

        // The speed cap is set immediately, so megathrust takes effect without the gradual ramp
        // that FixedUpdate applies afterwards.
        m_specialActivated[gunID] = gunType;
        m_specialTimeLeft[gunID] = timeLeft;

        m_speedMax = NNUKE_GetConfiguredSpeedMax();

        return false;
    }

    [Obfuscar.Obfuscate]
    public int NNUKE_IsSpecialWeaponActivated(int gunType)
    {
        // Returns the first slot holding gunType, or -1; callers only test the result for >= 0.
        for (int i = 0; i < scriptBullet.BULLET_TYPES; i++)
        {
            if (m_specialActivated[i] == gunType)
            {
                return i;
            }
        }

        return -1;
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_DeactivateSpecialWeapon(int gunID)
    {
        // Clears the slot locally and destroys its effect, without notifying other peers.
        m_specialActivated[gunID] = -1;
        m_specialTimeLeft[gunID] = 0;
        
        NNUKE_RemoveSpecialWeaponVisualization(gunID);
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_DeactivateSpecialWeapons()
    {
        // Unlike NNUKE_DeactivateSpecialWeapon, this changes nothing locally; it only sends one
        // deactivation message per active slot through the game controller.
        for (int i=0; i<scriptBullet.BULLET_TYPES; i++)
        {
            if (m_specialActivated[i] != -1)
            {
                scriptGameController.SendSpecialWeaponDeactivated(i, m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1);
            }
        }
    }

    [Obfuscar.Obfuscate]
    public int NNUKE_GetActivatedSpecialWeapon(int gunID)
    {
        return m_specialActivated[gunID];
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_SetType(int type)
    {
        m_type = type;
        NNUKE_Configure();
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_Configure()
    {
        // Each stat is base × percent × 0.01. For type 0 that gives health 115, fuel 90, size 1.2,
        // thrust 9, turn 2.55, explosion radius 72 and mass 7.2.
        m_healthMax = 100.0f * MODIFIER_HEALTH_MAX[m_type] * 0.01f;

        // When the network country code is CN, or the system or current-culture language is
        // Chinese, max health is cut to 75%, so type 1 gets 75 instead of 100.
        if (scriptNetworkManager.NNUKE_sm_countryCode == "CN" ||
            Application.systemLanguage == SystemLanguage.Chinese ||
            CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "zho" ||
            CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh")
        {
            m_healthMax *= 0.75f;
        }

        m_fuelMax = 30.0f * MODIFIER_FUEL_MAX[m_type] * 0.01f;
        m_size = 1.0f * MODIFIER_SIZE[m_type] * 0.01f;
        m_thrustPower = 10.0f * MODIFIER_THRUST_POWER[m_type] * 0.01f;
        m_turnSpeed = 3.0f * MODIFIER_TURN_SPEED[m_type] * 0.01f;
        m_explosionRadius = 60.0f * MODIFIER_SIZE[m_type] * 0.01f;

        // Includes megathrust and water as they stand at this moment.
        m_speedMax = NNUKE_GetConfiguredSpeedMax();

        // Requires a Rigidbody on the same object.
        GetComponent<Rigidbody>().mass = 6.0f * MODIFIER_SIZE[m_type] * 0.01f;
    }

    [Obfuscar.Obfuscate]
	public float NNUKE_GetConfiguredSpeedMax()
	{
		// Base top speed, then ×2.5 with megathrust and ×0.65 in water. For type 0 that is 750,
		// 1875 with megathrust, and 1218.75 with both.
		float speedMax = 500.0f * MODIFIER_SPEED_MAX[m_type] * 0.01f;

        if (NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_MEGATHRUST) >= 0)
        {            
            speedMax *= 2.5f;
        }

        if (m_insideLand == scriptLand.TYPE_WATER)
        {
            speedMax *= SPEED_IN_WATER_MULTIPLIER;
        }

        return speedMax;
	}

    [Obfuscar.Obfuscate]
	private void NNUKE_Initialize()
	{
        // Configure runs first so the maxima exist before health and fuel are filled from them.
        NNUKE_Configure();

        m_health = m_healthMax;
        m_fuel = m_fuelMax;

        m_initialized = true;
	}

    void Awake()
    {
        // Registers the ship in the static list; OnDisable removes it again.
        sm_instances.Add(transform);
    }

    // Use this for initialization
    void Start()
    {
        string playerID;
        int playerLocalID;

        // Until someone hits the ship, the last hit is attributed to its own player.
        scriptNetworkID.NNUKE_GetPlayerAndLocalIDs(transform, out playerID, out playerLocalID);

        m_lastHitByPlayer = playerID;
        m_lastHitByPlayerIndex = playerLocalID;

        m_remotePlayer = scriptMatchData.GetPlayerWithID(playerID, playerLocalID);
        if (m_remotePlayer != null)
        {
            m_remotePlayer.m_lastKilledByWithColor = null;
            m_remotePlayer.m_labelVisibility = true;
        }
    
        GameObject vizObject = NNUKE_GetVisualization();

        // Has to be cached before any camouflage or warp swaps the materials, because the turn-off
        // methods restore this array.
        m_materialsDefault = vizObject.GetComponent<Renderer>().materials;
        NNUKE_UpdateMyColor();

        m_oldPosition = GetComponent<Rigidbody>().position;

        // Empties every special slot: type -1, no effect and no time.
        for (int i = 0; i < scriptBullet.BULLET_TYPES; i++)
        {
            m_specialWeaponVisualizations[i] = null;
            m_specialTimeLeft[i] = 0;
            m_specialActivated[i] = -1;
        }
        
        m_particleSystemThrust = NNUKE_InitParticleSystem(m_prefabParticleSystemThrust);
        m_particleSystemThrustNoFuel = NNUKE_InitParticleSystem(m_prefabParticleSystemThrustNoFuel);

        m_started = true;
    }

    [Obfuscar.Obfuscate]
    void NNUKE_HitByPlayer(string playerID, int playerLocalID)
    {
        // Once the ship is dead or at zero health, the attribution is frozen, so a later hit
        // cannot take over the kill.
        if (m_dead || m_health <= 0)
        {
            return;
        }

        // Local IDs of -100 or lower are ignored and leave the previous attribution in place.
        if (playerLocalID <= -100)
        {
            return;
        }

        m_lastHitByPlayer = playerID;
        m_lastHitByPlayerIndex = playerLocalID;
        m_lastHitTimer = 3;
    }
    
    bool m_quit;

    void OnApplicationQuit()
    {
        // Lets NNUKE_Die skip spawning objects while the application shuts down.
        m_quit = true;
    }

    void OnDisable()
    {
        // Disabling always counts as death: effects are released and the ship leaves sm_instances.
        NNUKE_Die();

        sm_instances.Remove(transform);
    }

    [Obfuscar.Obfuscate]
    void NNUKE_Die()
    {
        // Set before the quit check, so m_dead is true even when shutdown skips the effects.
        m_dead = true;

        if (m_quit)
        {
            return;
        }

        //sm_disabled is set when you either win or lose
        if (!scriptGameController.sm_disabled && m_explosionWhenDies)
        {
            // A suicide adds its own prefab at z + 10 on top of the normal explosion at z - 10.
            // The owner sees the player prefab and other peers see the enemy prefab.
            if (m_suicidePressed)
            {
                Instantiate(m_explosionPrefabSuicide, GetComponent<Rigidbody>().position + new Vector3(0, 0, 10), Quaternion.identity);
            }

            if (GetComponent<NetworkView>().isMine)
            {
                Instantiate(m_explosionPrefabPlayer, GetComponent<Rigidbody>().position + new Vector3(0, 0, -10), Quaternion.identity);
            }
            else
            {
                Instantiate(m_explosionPrefabEnemy, GetComponent<Rigidbody>().position + new Vector3(0, 0, -10), Quaternion.identity);
            }
        }

        // Only guns 0 and 1 are released.
        NNUKE_RemoveSpecialWeaponVisualization(0);
        NNUKE_RemoveSpecialWeaponVisualization(1);
        
        // Emission stops and the systems are destroyed a second later; the fields become null so
        // later steps skip them.
        m_particleSystemThrust = NNUKE_KillParticleSystem(m_particleSystemThrust);
        m_particleSystemThrustNoFuel = NNUKE_KillParticleSystem(m_particleSystemThrustNoFuel);
    }

    [Obfuscar.Obfuscate]
    public static Color NNUKE_GetColorFromShip(scriptRocketShip sRS)
    {
        // Uses the remote player's color first, then the profile color of this local player, and
        // otherwise white.
        if (sRS.m_remotePlayer != null)
        {
            return sRS.m_remotePlayer.m_colorColor;
        }
        else if (sRS.m_localPlayer != null)
        {
            int profileIndex = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(sRS.m_localPlayer.m_localPlayerIndex);

            if (profileIndex > -1)
            {
                return scriptPlayerProfiles.sm_colors[profileIndex];
            }
        }

        return Color.white;
    }

    [Obfuscar.Obfuscate]
    public static string NNUKE_GetNameFromShip(scriptRocketShip sRS)
    {
        // Same lookup order as the color lookup, returning null when neither source has a name.
        if (sRS.m_remotePlayer != null)
        {
            return sRS.m_remotePlayer.m_name;
        }
        else if (sRS.m_localPlayer != null)
        {
            int profileIndex = scriptPlayTypeSelectionManager.GetProfileIndexForLocalPlayer(sRS.m_localPlayer.m_localPlayerIndex);

            if (profileIndex > -1)
            {
                return scriptPlayerProfiles.sm_names[profileIndex];
            }
        }

        return null;
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_TurnOnCamouflage(bool myself)
    {
        GameObject vizObject = NNUKE_GetVisualization();

        //the exeption is local multiplayer, in that case we want to show other players camouflage
        //as "half visible"
        
        if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
        {
            myself = false;
        }

        // myself selects the material set for the player's own view; the others set also hides the
        // name label.
        if (myself)
        {
            vizObject.GetComponent<Renderer>().materials = m_materialsCamouflageMyself;
        }
        else
        {
            vizObject.GetComponent<Renderer>().materials = m_materialsCamouflageOthers;
            if (m_remotePlayer != null)
            {
                m_remotePlayer.m_labelVisibility = false;
            }
        }
        // The first material is also made the main material, which NNUKE_UpdateMyColor tints.
        vizObject.GetComponent<Renderer>().material = vizObject.GetComponent<Renderer>().materials[0];
        
        //let's turn off the rotation around the y axis
        Transform vizT = vizObject.transform;
        // Thrust normally spins the visualization around y, and that spin is skipped while
        // camouflage is active, so zeroing y here leaves the ship at a fixed heading for the whole
        // camouflage.
        Vector3 rotation = vizT.localRotation.eulerAngles;
        rotation.y = 0;
        vizT.localRotation = Quaternion.Euler(rotation);

        // Reapplies the player tint to the newly assigned materials while keeping their alpha.
        NNUKE_UpdateMyColor();
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_TurnOffCamouflage()
    {
        GameObject vizObject = NNUKE_GetVisualization();

        // Restores the array cached in Start.
        vizObject.GetComponent<Renderer>().materials = m_materialsDefault;
        vizObject.GetComponent<Renderer>().material = vizObject.GetComponent<Renderer>().materials[0];
        if (m_remotePlayer != null)
        {
            m_remotePlayer.m_labelVisibility = true;
        }

        NNUKE_UpdateMyColor();
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_TurnOnWarp(bool myself)
    {
        GameObject vizObject = NNUKE_GetVisualization();

        if (myself)
        {
            // Same split as camouflage, but without the local multiplayer override, the y reset or
            // a retint.
            vizObject.GetComponent<Renderer>().materials = m_materialsWarpMyself;
        }
        else
        {
            vizObject.GetComponent<Renderer>().materials = m_materialsWarpOthers;
            if (m_remotePlayer != null)
            {
                m_remotePlayer.m_labelVisibility = false;
            }
        }
        vizObject.GetComponent<Renderer>().material = vizObject.GetComponent<Renderer>().materials[0];
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_TurnOffWarp()
    {
        GameObject vizObject = NNUKE_GetVisualization();

        vizObject.GetComponent<Renderer>().materials = m_materialsDefault;
        vizObject.GetComponent<Renderer>().material = vizObject.GetComponent<Renderer>().materials[0];
        if (m_remotePlayer != null)
        {
            m_remotePlayer.m_labelVisibility = true;
        }

        NNUKE_UpdateMyColor();
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_UpdateMyColor(bool all = false)
    {
        // Ships without a remote player entry keep their materials' own colors.
        if (m_remotePlayer == null)
        {
            return;
        }

        GameObject vizObject = NNUKE_GetVisualization();

        Color color = m_remotePlayer.m_colorColor;
        Material[] materials = vizObject.GetComponent<Renderer>().materials;

        int materialCount = materials.Length;

        // Unless all is true, only the first material is tinted. RGB comes from the player color
        // and alpha stays from the material, so transparent variants stay transparent.
        if (!all && materialCount > 1)
        {
            materialCount = 1;
        }

        for (int i = 0; i < materialCount; i++)
        {
            Material material = materials[i];
            material.color = new Color(color.r, color.g, color.b, material.color.a);
        }

        // The renderer's main material gets the same tint.
        vizObject.GetComponent<Renderer>().material.color = new Color(color.r, color.g, color.b, vizObject.GetComponent<Renderer>().material.color.a);
    }

    [Obfuscar.Obfuscate]
    public GameObject NNUKE_GetVisualization()
    {
        // Requires a child named Visualization; if none exists, Find returns null and reading
        // gameObject throws.
        return transform.Find("Visualization").gameObject;
    }

    [Obfuscar.Obfuscate]
    public Transform NNUKE_InitParticleSystem(Transform prefabT)
    {
        // The system starts playing with emission off, so later steps only need to toggle
        // emission.
        Transform pST = (Transform)Instantiate(prefabT, new Vector3(0, 0, 1), Quaternion.identity);
        ParticleSystem pS = pST.GetComponent<ParticleSystem>();
        pS.Play();
        pS.enableEmission = false;
        return pST;
    }

    [Obfuscar.Obfuscate]
    public Transform NNUKE_KillParticleSystem(Transform pST)
    {
        // Always returns null, so callers assign the result back to clear their field.
        if (pST == null)
        {
            return null;
        }

        ParticleSystem pS = pST.GetComponent<ParticleSystem>();
        pS.enableEmission = false;
        // The one-second delay lets particles already emitted finish.
        Destroy(pST.gameObject, 1);

        return null;
    }

    /// <summary>
    /// The effect is only stored here. LateUpdate keeps it on the ship's position, and
    /// NNUKE_RemoveSpecialWeaponVisualization destroys it.
    /// </summary>
    [Obfuscar.Obfuscate]
    public void NNUKE_SetSpecialWeaponVisualization(Transform effect, int gunID, float offsetZ)
    {
        //send gun ID 0 or 1
        m_specialWeaponVisualizations[gunID] = effect;
    }

    /// <summary>
    /// Destroys the stored effect of a gun and clears the slot; an empty slot is left as it is.
    /// </summary>
    [Obfuscar.Obfuscate]
    public void NNUKE_RemoveSpecialWeaponVisualization(int gunID)
    {
        //send gun ID 0 or 1
        if (m_specialWeaponVisualizations[gunID] == null)
        {
            return;
        }

        Destroy(m_specialWeaponVisualizations[gunID].gameObject);
        m_specialWeaponVisualizations[gunID] = null;
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_Thrust(Vector3 forward, float fuelBurnMultiplier, float thrustMultiplier, float deltaTime)
    {
        // Any thrust ends or interrupts landing.
        m_landed = false;
        m_landingTimer = 0;

        // Camouflage doubles the fuel burn.
        if (NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_CAMOUFLAGE) >= 0)
        {
            fuelBurnMultiplier *= 2.0f;
        }

        if (fuelBurnMultiplier > 0)
        {
            // Keeps thrust particles and sound on for the next effects pass; a burn multiplier of
            // zero thrusts without showing them.
            m_thrustParticlesTimer = 0.01f;
        }

        if (m_fuel > 0)
        {
            // Example: 5 fuel, 0.02 s, rate 1 and burn 1 leave 4.98; with camouflage the result is
            // 4.96.
            m_fuel -= deltaTime * m_fuelConsumptionRate * fuelBurnMultiplier;

            if (m_fuel <= 0)
            {
                m_fuel = 0;
                // Running dry while camouflage is active asks the game controller to end every
                // camouflage slot.
                if (NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_CAMOUFLAGE) >= 0)
                {
                    //deactivate TYPE_TURBO
                    for (int i = 0; i < scriptBullet.BULLET_TYPES; i++)
                    {
                        if (m_specialActivated[i] == scriptBullet.TYPE_CAMOUFLAGE)
                        {
                            scriptGameController.SendSpecialWeaponDeactivated(i, m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1);
                        }
                    }
                }
            }
        }


        // With an empty tank, thrust still works at a fixed 0.2 multiplier that replaces the
        // caller's value; a burn multiplier of zero keeps full thrust.
        if (m_fuel <= 0 && fuelBurnMultiplier > 0)
        {
            thrustMultiplier = 0.2f;
        }
            

        // Added straight to velocity: thrust 11 at multiplier 1 over 0.02 s adds 22 units per
        // second along forward.
        GetComponent<Rigidbody>().velocity += forward * m_thrustPower * thrustMultiplier * deltaTime * 100;
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_ApplyRecoil(Vector3 forward)
    {
        m_landed = false;
        m_landingTimer = 0;
        // forward is added unscaled, so its length is the recoil speed.
        GetComponent<Rigidbody>().velocity += forward;
    }

    [Obfuscar.Obfuscate]
    void NNUKE_RunSFXAndParticles(float deltaTime)
    {
        // Saved for the collision sound of the next step.
        m_oldVelocity = GetComponent<Rigidbody>().velocity;

        bool isMine = GetComponent<NetworkView>().isMine;
        // specialDeactivateEverything is true while a warp slot is active, and specialTurbo while
        // a camouflage slot is active.
        bool specialDeactivateEverything = NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_WARP) >= 0;
        bool specialTurbo = NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_CAMOUFLAGE) >= 0;

        NetworkRigidbody nRB = transform.GetComponent<NetworkRigidbody>();

        int flags = 0;

        //send my particle and sfx flags, receive remote unit's
        if (!isMine)
        {
            // Copies owned by other peers take all their effect state from the owner's bits.
            flags = nRB.m_flags;
        }       

        bool fuel = true;

        // For the owner, fuel means m_fuel > 0; for other copies, the fuel bit marks an empty
        // tank.
        if (isMine)
        {
            fuel = m_fuel > 0;
        }
        else
        {
            if ((flags & scriptNetworkManager.PARTICLE_MASK_THRUST_FUEL) != 0)
            {
                fuel = false;
            }
        }
        
        // The owner thrusts by its own timer and other copies by the thrust bit; other copies hide
        // thrust while warp is active.
        bool thrustTemp = m_thrustParticlesTimer > 0;

        if ((flags & scriptNetworkManager.PARTICLE_MASK_THRUST) != 0)
        {
            thrustTemp = true;
        }

        if (specialDeactivateEverything && !isMine)
        {
            thrustTemp = false;
        }

        if (thrustTemp)
        {
            // Spins the visualization 200 degrees per second around its y axis, except during
            // camouflage.
            if (!specialTurbo)
            {
                //rotate unit around itself, turbo overrides this rotation
                Transform vizObject = NNUKE_GetVisualization().transform;
                Vector3 rotation = vizObject.localRotation.eulerAngles;
                rotation.y += deltaTime * 200;
                vizObject.localRotation = Quaternion.Euler(rotation);                
            }

            flags |= scriptNetworkManager.PARTICLE_MASK_THRUST;

            // Both looping thrust sounds are created lazily through scriptSFXManager, and the fuel
            // state decides which of the two plays.
            if (m_sfxThrust == null)
            {
                m_sfxThrust = scriptSFXManager.Play(scriptSFX.TYPE_UNIT_THRUST, transform, true);
            }

            if (m_sfxThrustNoFuel == null)
            {
                m_sfxThrustNoFuel = scriptSFXManager.Play(scriptSFX.TYPE_UNIT_THRUST_NO_FUEL, transform, true);
            }

            if (!fuel)
            {
                if (m_sfxThrustNoFuel != null && !m_sfxThrustNoFuel.isPlaying)
                {
                    m_sfxThrustNoFuel.Play();
                }

                if (m_sfxThrust != null && m_sfxThrust.isPlaying)
                {
                    m_sfxThrust.Stop();
                }
            }
            else
            {
                if (m_sfxThrust != null && !m_sfxThrust.isPlaying)
                {
                    m_sfxThrust.Play();
                }

                if (m_sfxThrustNoFuel != null && m_sfxThrustNoFuel.isPlaying)
                {
                    m_sfxThrustNoFuel.Stop();
                }
            }
        }
        else
        {
            if (m_sfxThrust != null && m_sfxThrust.isPlaying)
            {
                m_sfxThrust.Stop();
            }

            if (m_sfxThrustNoFuel != null && m_sfxThrustNoFuel.isPlaying)
            {
                m_sfxThrustNoFuel.Stop();
            }
        }

        // Both systems follow the tail whether or not they emit.
        if (m_particleSystemThrust != null)
        {
            NNUKE_MoveToTailOfTheShip(m_particleSystemThrust, transform);
        }
        if (m_particleSystemThrustNoFuel != null)
        {
            NNUKE_MoveToTailOfTheShip(m_particleSystemThrustNoFuel, transform);
        }

        Transform particleSystemT = m_particleSystemThrust;

        // The system that matches the fuel state is driven below, and the other has its emission
        // cut.
        if (!fuel)
        {
            particleSystemT = m_particleSystemThrustNoFuel;
            NNUKE_TurnOffParticleSystem(m_particleSystemThrust);
        }
        else
        {
            NNUKE_TurnOffParticleSystem(m_particleSystemThrustNoFuel);
        }

        if (particleSystemT != null)
        {
            ParticleSystem particleSystem = particleSystemT.GetComponent<ParticleSystem>();

            if (isMine)
            {
                // The owner counts the thrust timer down here, so a single NNUKE_Thrust call keeps
                // emission on for one step.
                if (m_thrustParticlesTimer > 0)
                {
                    m_thrustParticlesTimer -= deltaTime;

                    particleSystem.enableEmission = true;
                }
                else
                {
                    particleSystem.enableEmission = false;
                }
            }
            else
            {
                if ((flags & scriptNetworkManager.PARTICLE_MASK_THRUST) != 0 && !specialDeactivateEverything)
                {
                    particleSystem.enableEmission = true;
                }
                else
                {
                    particleSystem.enableEmission = false;
                }
            }

            // During warp the thrust smoke is black, and in local multiplayer it is hidden
            // altogether.
            if (specialDeactivateEverything)
            {
                particleSystem.startColor = new Color(0, 0, 0, 1);

                if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
                {
                    particleSystem.enableEmission = false;
                }
            }
            else
            {
                // Camouflage makes the smoke faint: alpha 0.3 on the owner's own ship outside
                // local multiplayer, and 0.05 in every other case.
                if (specialTurbo)
                {
                    if (scriptPlayTypeSelectionManager.sm_mode == scriptPlayTypeSelectionManager.MODE_LOCAL_MULTIPLAYER)
                    {
                        particleSystem.startColor = new Color(1, 1, 1, 0.05f);
                    }
                    else if (isMine)
                    {
                        particleSystem.startColor = new Color(1, 1, 1, 0.3f);
                    }
                    else
                    {
                        particleSystem.startColor = new Color(1, 1, 1, 0.05f);
                    }
                }
                else
                {
                    particleSystem.startColor = new Color(1, 1, 1, 1);
                }
            }
        }

        //SFX: HEALING HISSING: this is needed (m_landed) because the gun bases do their own thing
        if (m_landed || NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_HEAL) >= 0 || (flags & scriptNetworkManager.NETWORK_RIGIDBODY_HEAL_MASK) != 0)
        {
            // The heal bit is set when any of the three conditions holds; for the owner it goes
            // out with the other bits below.
            flags |= scriptNetworkManager.NETWORK_RIGIDBODY_HEAL_MASK;

            if (m_sfxHeal == null)
            {
                m_sfxHeal = scriptSFXManager.Play(scriptSFX.TYPE_UNIT_HEAL, transform, true);
            }

            if (m_sfxHeal != null && !m_sfxHeal.isPlaying)
            {
                m_sfxHeal.Play();
            }
        }
        else
        {
            if (m_sfxHeal != null && m_sfxHeal.isPlaying)
            {
                m_sfxHeal.Stop();
            }
        }

        // Only the owner builds and publishes outgoing bits, and the fuel bit is set when its tank
        // is empty.
        if (isMine)
        {
            if (m_gunButtonDown1 == scriptBullet.TYPE_MACHINE_GUN || m_gunButtonDown2 == scriptBullet.TYPE_MACHINE_GUN)
            {
                flags |= scriptNetworkManager.NETWORK_RIGIDBODY_MG_MASK;
            }
            if (m_gunButtonDown1 == scriptBullet.TYPE_FLAMER || m_gunButtonDown2 == scriptBullet.TYPE_FLAMER)
            {
                flags |= scriptNetworkManager.NETWORK_RIGIDBODY_FLM_MASK;
            }
            if (m_fuel <= 0)
            {
                flags |= scriptNetworkManager.PARTICLE_MASK_THRUST_FUEL;
            }

            // nRB must exist on the same object; copies on other peers read this field at the
            // start of their pass.
            nRB.m_flags = flags;
        }
        
        //SFX: MACHINE GUN
        if ((flags & scriptNetworkManager.NETWORK_RIGIDBODY_MG_MASK) != 0)
        {
            // Every looping sound below follows the same pattern: create it lazily, start it when
            // its condition holds and stop it otherwise.
            if (m_sfxMachineGun == null)
            {
                m_sfxMachineGun = scriptSFXManager.Play(scriptSFX.TYPE_UNIT_WEAPON_MACHINE_GUN, transform, true);
            }

            if (m_sfxMachineGun != null && !m_sfxMachineGun.isPlaying)
            {
                m_sfxMachineGun.Play();
            }
        }
        else
        {
            if (m_sfxMachineGun != null && m_sfxMachineGun.isPlaying)
            {
                m_sfxMachineGun.Stop();
            }
        }

        //SFX: FLAMER
        if ((flags & scriptNetworkManager.NETWORK_RIGIDBODY_FLM_MASK) != 0)
        {
            if (m_sfxFlamer == null)
            {
                m_sfxFlamer = scriptSFXManager.Play(scriptSFX.TYPE_UNIT_WEAPON_FLAMER, transform, true);
            }

            if (m_sfxFlamer != null && !m_sfxFlamer.isPlaying)
            {
                m_sfxFlamer.Play();
            }
        }
        else
        {
            if (m_sfxFlamer != null && m_sfxFlamer.isPlaying)
            {
                m_sfxFlamer.Stop();
            }
        }

        //SFX: HEALTH LOW
        if (isMine)
        {
            // Low-resource warnings play only for the owner. Health 20 of 115 is about 17%, which
            // is under 20%, so the alarm loops.
            if (m_health / m_healthMax < WARNING_PCT_HEALTH)
            {
                if (m_sfxWarningHealthLow == null)
                {
                    m_sfxWarningHealthLow = scriptSFXManager.Play(scriptSFX.TYPE_UNIT_HEALTH_LOW, transform, true);
                }

                if (m_sfxWarningHealthLow != null && !m_sfxWarningHealthLow.isPlaying)
                {
                    m_sfxWarningHealthLow.Play();
                }
            }
            else
            {
                if (m_sfxWarningHealthLow != null && m_sfxWarningHealthLow.isPlaying)
                {
                    m_sfxWarningHealthLow.Stop();
                }
            }

            //SFX: FUEL LOW
            if (m_fuel / m_fuelMax < WARNING_PCT_FUEL)
            {
                if (m_sfxWarningFuelLow == null)
                {
                    m_sfxWarningFuelLow = scriptSFXManager.Play(scriptSFX.TYPE_UNIT_FUEL_LOW, transform, true);
                }

                if (m_sfxWarningFuelLow != null && !m_sfxWarningFuelLow.isPlaying)
                {
                    m_sfxWarningFuelLow.Play();
                }
            }
            else
            {
                if (m_sfxWarningFuelLow != null && m_sfxWarningFuelLow.isPlaying)
                {
                    m_sfxWarningFuelLow.Stop();
                }
            }
        }
    }

    [Obfuscar.Obfuscate]
    void NNUKE_MoveToTailOfTheShip(Transform follower, Transform target)
    {
        // Per-type distance factor.
        float multiplier = MULTIPLIER_PS_DISTANCE[m_type];

        // Places the follower opposite the nose. At z rotation 0 the angle is π, so the offset is
        // (0, -57.3 × multiplier), about 28.6 units below the ship for type 1.
        float angle = (target.rotation.eulerAngles.z + 180.0f) / 180.0f * Mathf.PI;
        follower.position = target.GetComponent<Rigidbody>().position + (new Vector3(-Mathf.Sin(angle) * 180.0f / Mathf.PI, Mathf.Cos(angle) * 180.0f / Mathf.PI, 0) * multiplier);

        // The rotation uses the same sine and cosine scaled to degrees as Euler angles; at z
        // rotation 0 it gives (57.3, 0, 0).
        angle = (target.rotation.eulerAngles.z -90.0f) / 180.0f * Mathf.PI;
        follower.rotation = Quaternion.Euler(new Vector3(-Mathf.Sin(angle) * 180.0f / Mathf.PI, Mathf.Cos(angle) * 180.0f / Mathf.PI, 0));
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_TurnOffParticleSystem(Transform pST)
    {
        if (pST == null)
        {
            return;
        }

        ParticleSystem pS = pST.GetComponent<ParticleSystem>();
        // Only emission is cut; the system keeps playing so particles already emitted finish.
        if (pS.isPlaying)
        {
            pS.enableEmission = false;
        }
    }

    [Obfuscar.Obfuscate]
    public static float NNUKE_DampSpeedChange(float speed, float max, float deltaTime)
    {
        // Moves speed toward max by at most 500 per second without overshooting: 1000 toward 750
        // at 0.02 s gives 990, and 745 toward 750 gives 750.
        if (speed > max)
        {
            speed -= deltaTime * 500;

            if (speed < max)
            {
                speed = max;
            }
        }
        else if (speed < max)
        {
            speed += deltaTime * 500;

            if (speed > max)
            {
                speed = max;
            }
        }

        return speed;
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate this is the fixed timestep, so every timer here advances per physics
        // step.
        float deltaTime = Time.deltaTime;

        // Setup happens on the first physics step, so a NNUKE_SetType call made before then is
        // picked up.
        if (!m_initialized)
        {
            NNUKE_Initialize();
        }

        m_aliveTimeS += deltaTime;

        //m_lastHitTimer is the time that last hit remains active
        if (m_lastHitTimer > 0)
        {
            // After three seconds without a new hit, attribution returns to this ship's own
            // network player and local index.
            m_lastHitTimer -= deltaTime;
            if (m_lastHitTimer <= 0)
            {
                m_lastHitByPlayer = Network.player.ToString();
                m_lastHitByPlayerIndex = m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1;
            }
        }

        // Allowed to go negative; only its sign is checked.
        m_playSFXCollisionSkipperS -= deltaTime;

        // Read before collisions are handled, so a megathrust that ends on this collision still
        // produces its effect.
        bool specialChammyPill = NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_MEGATHRUST) >= 0;

        float speedMax = NNUKE_GetConfiguredSpeedMax();
        // The cap eases toward its target at 500 per second; leaving water as type 0 raises it
        // from 487.5 to 750 in about half a second.
        m_speedMax = NNUKE_DampSpeedChange(m_speedMax, speedMax, deltaTime);

        // Expiry is reported to the game controller once, when the timer crosses zero; the slot
        // stays set until something deactivates it.
        for (int i = 0; i < scriptBullet.BULLET_TYPES; i++)
        {
            if (m_specialTimeLeft[i] > 0)
            {
                m_specialTimeLeft[i] -= deltaTime;
                if (m_specialTimeLeft[i] <= 0)
                {
                    scriptGameController.SendSpecialWeaponDeactivated(i, m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1);
                }
            }
        }

        if (m_gunsLockedTimer > 0)
        {
            m_gunsLockedTimer -= deltaTime;
        }

        // Any collision recorded while this timer runs is fatal.
        if (m_dieIfCollisionTimer > 0)
        {
            m_dieIfCollisionTimer -= deltaTime;

            if (m_collided)
            {
                m_health = 0;
            }
        }

        //COLLISION WITH LAND ETC.
        if (m_collided)
        {
            // The flag is consumed here, so each recorded collision is handled once.
            m_collided = false;

            if (m_playSFXCollision)
            {
                m_playSFXCollision = false;

                // At most one collision sound per 0.2 s. Rubber plays a bounce and everything else
                // plays a collision, with loudness taken from the pre-impact speed.
                if (m_playSFXCollisionSkipperS <= 0)
                {
                    if (m_playSFXCollisionType == scriptLand.TYPE_RUBBER)
                    {
                        scriptSFXManager.PlayBounce(m_oldVelocity.magnitude, transform.position, 1.0f, 1.0f);
                    }
                    else
                    {
                        scriptSFXManager.PlayCollision(m_oldVelocity.magnitude, transform.position, 1.0f, 1.0f);
                    }
                    
                    m_playSFXCollisionSkipperS = SFX_SKIP_TIME;
                }

            }

            // A collision ends every megathrust slot and spawns its effect at the contact point
            // through the game controller; the networked object returned is destroyed right away.
            if (specialChammyPill)
            {
                //TYPE_CHAMMY_PILL
                //see if chammy pill was active, and if it was, make a effect
                for (int i = 0; i < scriptBullet.BULLET_TYPES; i++)
                {
                    if (m_specialActivated[i] == scriptBullet.TYPE_MEGATHRUST)
                    {
                        scriptGameController.SendSpecialWeaponDeactivated(i, m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1);

                        string playerID;
                        int playerLocalID;
                        scriptNetworkID.NNUKE_GetPlayerAndLocalIDs(transform, out playerID, out playerLocalID);
                        
                        Transform effect = scriptGameController.SendCreateObject(
                            2,
                            scriptBullet.TYPE_MEGATHRUST,
                            m_collisionPosition,
                            1.0f,
                            Quaternion.identity,
                            Vector3.zero,
                            0,
                            true,                                                       
                            playerID,
                            playerLocalID
                            );

                        Network.Destroy(effect.gameObject);
                    }
                }
            }
        }

        // On the first landed step the ship plays the hangar sound, asks for all specials to be
        // deactivated and releases both triggers. Every landed step then refills health and fuel
        // and rights the ship.
        if (m_landingTimer >= m_landingTimeLimit)
        {
            if (!m_landed)
            {
                m_landed = true;
                scriptSFXManager.Play(scriptSFX.TYPE_UNIT_HANGER, transform, false);

                NNUKE_DeactivateSpecialWeapons();

                m_gunButtonDown1 = -1;
                m_gunButtonDown2 = -1;
            }

            scriptBase baseComponent = m_landedBase.GetComponent<scriptBase>();

            // Health and fuel both use m_refuelHealthSpeed and are clamped at their maxima.
            m_health += baseComponent.m_refuelHealthSpeed * deltaTime;
            if (m_health > m_healthMax)
            {
                m_health = m_healthMax;
            }

            m_fuel += baseComponent.m_refuelHealthSpeed * deltaTime;
            if (m_fuel > m_fuelMax)
            {
                m_fuel = m_fuelMax;
            }

            float eulerZ = transform.eulerAngles.z;
            float step = deltaTime * 200;

            // With non-negative gravity the ship turns toward z rotation 0 at 200 degrees per
            // second, the shorter way round. At 0.02 s, 30 becomes 26, and 350 becomes 354 and
            // snaps to 0 once it reaches 360. With negative gravity it turns toward 180 instead.
            if (scriptEditorController.sm_gravity >= 0)
            {
                if (eulerZ < 180)
                {
                    eulerZ -= step;

                    if (eulerZ < 0)
                    {
                        eulerZ = 0;
                    }
                }
                else
                {
                    eulerZ += step;

                    if (eulerZ >= 360)
                    {
                        eulerZ = 0;
                    }
                }
            }
            else
            {
                if (eulerZ < 180)
                {
                    eulerZ += step;

                    if (eulerZ > 180)
                    {
                        eulerZ = 180;
                    }
                }
                else
                {
                    eulerZ -= step;

                    if (eulerZ < 180)
                    {
                        eulerZ = 180;
                    }
                }
            }

            transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, eulerZ);
        }
        else
        {
            // Below the time limit the ship never counts as landed.
            m_landed = false;
        }

        // A squared speed above 10 (about 3.16) counts as leaving the base.
        if (GetComponent<Rigidbody>().velocity.sqrMagnitude > 10)
        {
            NNUKE_LeaveBase();
        }

        // Guns cool at 1 per second when landed and 0.5 per second in flight, floored at zero.
        if (m_landed)
        {
            m_gunOverheat1 -= deltaTime * 1;
            m_gunOverheat2 -= deltaTime * 1;
        }
        else
        {
            m_gunOverheat1 -= deltaTime * 0.5f;
            m_gunOverheat2 -= deltaTime * 0.5f;
        }

        if (m_gunOverheat1 < 0)
        {
            m_gunOverheat1 = 0;
        }

        if (m_gunOverheat2 < 0)
        {
            m_gunOverheat2 = 0;
        }

        // Warp on either slot pushes both guns one above their max; megathrust pushes only its own
        // gun.
        if (m_specialActivated[0] == scriptBullet.TYPE_WARP)
        {
            m_gunOverheat1 = m_gunOverheatMax1 + 1;
            m_gunOverheat2 = m_gunOverheatMax2 + 1;
        }
        if (m_specialActivated[1] == scriptBullet.TYPE_WARP)
        {
            m_gunOverheat1 = m_gunOverheatMax1 + 1;
            m_gunOverheat2 = m_gunOverheatMax2 + 1;
        }

        if (m_specialActivated[0] == scriptBullet.TYPE_MEGATHRUST)
        {
            m_gunOverheat1 = m_gunOverheatMax1 + 1;
        }
        if (m_specialActivated[1] == scriptBullet.TYPE_MEGATHRUST)
        {
            m_gunOverheat2 = m_gunOverheatMax2 + 1;
        }

        NNUKE_RunSFXAndParticles(deltaTime);
        
        // Death is reported only by the owner, and only once, guarded by m_dead.
        if (m_health <= 0 && !m_dead && GetComponent<NetworkView>().isMine)
        {
            Vector3 position = gameObject.GetComponent<Rigidbody>().position;

            scriptGameController.SendMyDeath(m_lastHitByPlayer, m_lastHitByPlayerIndex, m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1);

            // A suicide doubles the explosion radius and uses the suicide bullet type.
            if (m_suicidePressed)
            {
                scriptGameController.SendExplosion(
                    m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1,
                    position.x,
                    position.y,
                    m_explosionRadius * 2.0f,
                    true,
                    scriptBullet.TYPE_ROCKETSHIP_SUICIDE);
            }
            else
            {
                scriptGameController.SendExplosion(
                    m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1,
                    position.x,
                    position.y,
                    m_explosionRadius,
                    true,
                    scriptBullet.TYPE_ROCKETSHIP_DEATH);
            }

            m_dead = true;
        }
        else
        {
            GetComponent<Rigidbody>().AddForce(0, 0, 0);
        }
        
        // Entering or leaving water plays a splash scaled by the current speed.
        if (m_insideLandOld != m_insideLand)
        {
            if (m_insideLandOld == scriptLand.TYPE_WATER || m_insideLand == scriptLand.TYPE_WATER)
            {
                scriptSFXManager.PlayWaterSplash(GetComponent<Rigidbody>().velocity.magnitude, transform.position, 1.0f, 1.0f);
            }
        }

        m_insideLandOld = m_insideLand;
        // Reset so that only a water trigger during the coming physics step marks the ship as
        // inside water.
        m_insideLand = -1;

        // A ray along z from -100 to 100 through the ship's x and y catches solid land the ship
        // has moved into during this step.
        Vector3 t = GetComponent<Rigidbody>().position;
        t.z = 100;
        Vector3 f = GetComponent<Rigidbody>().position;
        f.z = -100;
        Vector3 d = t - f;

        // Warp skips this check, so a warping ship passes through land.
        if (NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_WARP) < 0)
        {
            RaycastHit[] hit = Physics.RaycastAll(f, d.normalized, d.magnitude);
            foreach (RaycastHit raycastHit in hit)
            {
                GameObject gORayCast = raycastHit.transform.gameObject;
                if (gORayCast.tag == "Land")
                {
                    scriptLand land = gORayCast.GetComponent<scriptLand>();
                    if (land.m_type == scriptLand.TYPE_WATER)
                    {
                        // Water can be passed through.
                        continue;
                    }

                    // The ship returns to its last clear position and bounces back at 30% speed,
                    // so velocity (100, 0) becomes (-30, 0). The hit then goes through the normal
                    // collision handling with the new velocity.
                    GetComponent<Rigidbody>().position = m_oldPosition;
                    GetComponent<Rigidbody>().velocity = -GetComponent<Rigidbody>().velocity * 0.3f;
                    NNUKE_CollidedWith(gORayCast, transform.position, GetComponent<Rigidbody>().velocity);
                    break;
                }
            }
        }


        // Saved after any bounce, so the next step's ray check has a clear position to return to.
        m_oldPosition = GetComponent<Rigidbody>().position;
    }

    void LateUpdate()
    {
        // Runs after movement each frame so the special weapon effects stay on the ship.
        for (int i = 0; i < scriptBullet.BULLET_TYPES; i++)
        {
            if (m_specialWeaponVisualizations[i] != null)
            {
                m_specialWeaponVisualizations[i].position = transform.position;
            }
        }
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_LeaveBase()
    {
        m_landed = false;
        m_landingTimer = 0;
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_HandleExplosion(string senderID, int senderLocalID, float pX, float pY, float radius, float damageMultiplier, int bulletType)
    {
        if (!GetComponent<NetworkView>().isMine)
        {
            return;
        }

        // The owner's own megathrust explosion does not harm it.
        if (senderID == Network.player.ToString() && senderLocalID == (m_localPlayer != null ? m_localPlayer.m_localPlayerIndex : -1))
        {
            if (bulletType == scriptBullet.TYPE_MEGATHRUST)
            {
                return;
            }
        }

        // Megathrust cuts incoming explosion damage to a quarter.
        if (NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_MEGATHRUST) >= 0)
        {
            damageMultiplier *= 0.25f;
        }

        float damage = 0;

        // scriptMisc decides whether the ship is inside the blast and how much base damage it
        // takes; the hit is attributed only in that case.
        if (scriptMisc.NNUKE_CalculateExplosionDamage(pX, pY, radius, gameObject, out damage))
        {
            damage *= damageMultiplier;

            NNUKE_HitByPlayer(senderID, senderLocalID);
            m_health -= damage;
        }
    }

    [Obfuscar.Obfuscate]
	public void NNUKE_HandleElectrifierZap(string senderID, int senderLocalID, Vector3 senderPos)
	{        
        if (!GetComponent<NetworkView>().isMine)
		{
			return;
		}
		
		// Damage falls off linearly with distance from the sender, (range - distance) × this base,
		// and reaches zero at the edge of the range; megathrust quarters it here too.
		float damage = 0.1f * scriptBullet.BULLET_DAMAGE_MULTIPLIER[scriptBullet.TYPE_ELECTRIFIER];
        
		if(NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_MEGATHRUST) >= 0)
		{
			damage *= 0.25f;
		}
		
		Vector3 v = gameObject.GetComponent<Rigidbody>().position;

		float dx = v.x - senderPos.x;
		float dy = v.y - senderPos.y;
		// Compared squared, so a square root is taken only for ships in range.
		float r2 = dx*dx + dy*dy;
		
		if(r2 <= scriptBullet.ELECTRIFIER_RANGE*scriptBullet.ELECTRIFIER_RANGE)
		{
			float r = Mathf.Sqrt(r2);
			
			float damage2 = (scriptBullet.ELECTRIFIER_RANGE-r)*damage;
			
			NNUKE_HitByPlayer(senderID, senderLocalID);
            m_health -= damage2;
		}
	}

    [Obfuscar.Obfuscate]
    public void NNUKE_HandleImpulse(string senderID, int senderLocalID, float pX, float pY, float radius, float impulseMultiplier)
    {
        if (!GetComponent<NetworkView>().isMine)
        {
            return;
        }

        // The force is scaled by mass, or by 1 without a Rigidbody.
        float mass = 1;

        if (GetComponent<Rigidbody>() != null)
        {
            mass = GetComponent<Rigidbody>().mass;
        }

        scriptMisc.NNUKE_AddExplosionForce(transform, radius * impulseMultiplier * mass, new Vector3(pX, pY, 0), radius);

        // The push is attributed to the sender even though it deals no damage.
        NNUKE_HitByPlayer(senderID, senderLocalID);
    }


    //COLLIDING
    public void OnTriggerStay(Collider other)
    {
        // When the other collider has a Rigidbody, its velocity is passed; otherwise the ship's
        // own velocity is passed.
        if (other.GetComponent<Rigidbody>() != null)
        {
            NNUKE_CollidedWith(other.gameObject, other.transform.position, other.GetComponent<Rigidbody>().velocity);
        }
        else
        {
            //air drag needs this to be my velocity
            NNUKE_CollidedWith(other.gameObject, other.transform.position, GetComponent<Rigidbody>().velocity);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Rigidbody>() != null)
        {
            NNUKE_CollidedWith(other.gameObject, other.transform.position, other.GetComponent<Rigidbody>().velocity);
        }
        else
        {
            //air drag needs this to be my velocity
            NNUKE_CollidedWith(other.gameObject, other.transform.position, GetComponent<Rigidbody>().velocity);
        }
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Uses the first contact point and the relative velocity of the pair.
        NNUKE_CollidedWith(collision.gameObject, collision.contacts[0].point, collision.relativeVelocity);
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_CollidedWith(GameObject gO, Vector3 collisionPos, Vector3 relativeVelocity)
    {
        // Only the owner takes damage and records collisions; copies on other peers ignore
        // contacts.
        if (!GetComponent<NetworkView>().isMine)
        {
            return;
        }

        string tag = gO.tag;

        if (tag == "Rubble")
        {
            return;
        }

        bool specialChammyPill = NNUKE_IsSpecialWeaponActivated(scriptBullet.TYPE_MEGATHRUST) >= 0;

        float speed = relativeVelocity.magnitude;
        // Base damage factor; megathrust sets it to zero so collisions deal no damage.
        float force = 0.02f;

        if (specialChammyPill)
        {
            force = 0;
        }

        ////////////////////////////////////////////////////////////
        if (tag == "Land")
        {
            scriptLand land = gO.GetComponent<scriptLand>();

            // Water only marks the ship as inside water; it causes no damage, no sound and no
            // collision flag.
            if (land.m_type == scriptLand.TYPE_WATER)
            {
                m_insideLand = scriptLand.TYPE_WATER;
                return;
            }

            int landType = land.m_type;

            // Damage is the speed above the land type's threshold, scaled by 0.02, the land
            // multiplier and 0.5; speed 300 against a threshold of 100 with multiplier 1 costs 2
            // health.
            float damage = speed - scriptLand.COLLISION_SPEED_DAMAGE_THRESHOLD[landType];

            if (damage > 0 || scriptLand.COLLISION_DAMAGE_ALWAYS[landType])
            {
                float totalDamage = damage * force * scriptLand.COLLISION_DAMAGE_MULTIPLIERS[landType] * 0.5f;
                m_health -= totalDamage;
            }

            m_playSFXCollision = true;
            m_playSFXCollisionType = land.m_type;
        }
        else if (tag == "Base")
        {
            return;
        }
        else if (tag == "Heal")
        {
            // Heal zones restore 4% of max health per second (4 per second at a max of 100) and
            // skip collision handling.
            m_health += m_healthMax * 0.04f * Time.deltaTime;
            if (m_health > m_healthMax)
            {
                m_health = m_healthMax;
            }
            return;
        }
        else if (tag == "PhysicsObject")
        {
            scriptEditorPhysicsObject scriptPhysicsObject = gO.GetComponent<scriptEditorPhysicsObject>();
            int type = scriptPhysicsObject.m_type;

            float multiplier = scriptEditorPhysicsObject.COLLISION_DAMAGE_MULTIPLIERS[type];

            // Objects with a near-zero multiplier are ignored entirely.
            if (multiplier < 0.001f)
            {
                return;
            }

            force *= multiplier;

            if (type == scriptEditorPhysicsObject.TYPE_MINE)
            {
                // A mine sets health to -100, so the next FixedUpdate reports death; it also plays
                // no collision sound.
                m_health = -100;
            }
            else
            {
                float damageThreshold = scriptPhysicsObject.m_collisionSpeedDamageThreshold;

                if (speed > damageThreshold)
                {
                    // Same formula as for land, using the object's own threshold; speed 200
                    // against 50 with multiplier 1 costs 1.5.
                    float totalDamage = (speed - damageThreshold) * force * 0.5f;
                    m_health -= totalDamage;
                }

                m_playSFXCollision = true;
                m_playSFXCollisionType = -1;
            }            
        }

        // With megathrust, bullets do not count as collisions, so they neither trigger the
        // megathrust effect nor kill during m_dieIfCollisionTimer.
        if (tag == "Bullet" || tag == "Heal")
        {
            if (specialChammyPill)
            {
                return;
            }
        }

        m_collided = true;
        m_collisionPosition = collisionPos;
    }

    [Obfuscar.Obfuscate]
    public void NNUKE_VanishWithoutExplosion()
    {
        // Tells other peers to clear the flag on their copy, then clears it locally so no
        // explosion prefab spawns when the object is disabled.
        GetComponent<NetworkView>().RPC("RPCVanishWithoutExplosion", RPCMode.Others, GetComponent<NetworkView>().viewID);
        m_explosionWhenDies = false;
    }

    [RPC]
    [Obfuscar.ObfuscateParameterNames]
    void RPCVanishWithoutExplosion(NetworkViewID viewID)
    {
        // Looks the ship up by its view ID and does nothing if the view is gone; the object found
        // must carry a scriptRocketShip.
        NetworkView virus = (NetworkView)NetworkView.Find(viewID);

        if (virus != null)
        {
            scriptRocketShip virusShip = virus.gameObject.GetComponent<scriptRocketShip>();
            virusShip.m_explosionWhenDies = false;
        }
    }

    #region FIELDS

    /// <summary>
    /// Transforms of ships between Awake and OnDisable: Awake adds them and OnDisable removes them.
    /// </summary>
    static public List<Transform> sm_instances = new List<Transform>();

    #endregion
}
