/*
 * Runs one placeable level object whose behaviour is chosen by an integer type that indexes
 * parallel per-type tables for availability, gravity, static, rotation, scale limits, health and
 * mass. In the editor scene the object is only retyped, scaled and rotated, PrepareForSave clamps
 * its flags to what the type allows, and GetMiscBits/SetMiscBits pack those flags into an int for
 * level files. In play, Start registers the object in a shared static list. FixedUpdate caps
 * speed, pins the body to the z=0 plane, spins mines and aims turrets, and on the server it also
 * drives balloons, UFOs and death at zero health. Collision, impulse and explosion handlers push
 * the body or lower its health. Die, reached through OnDisable, removes effects and sub-pieces,
 * spawns explosions, and on the server replaces a lost UFO.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// TYPES:
/// 0 rock (breakable)
/// 1 rock (unbreakable)
/// 2 cacti
/// 3 mushroom
/// 4 vase
/// 5 alien

/// 6 balloon
/// 7 exploding barrel
/// 8 gas tank
/// 9 star
/// 10 fireball emitter
/// 11 gravity field
/// 12 mine
/// 13 gun turret
/// 14 rocket turret
/// 15 ufo
/// </summary>
public sealed class scriptEditorPhysicsObject : MonoBehaviour
{
    #region CONSTANTS
    /// <summary>
    /// Type ids are indexes into every per-type table below, so each table needs exactly 16 entries
    /// in this order.
    /// </summary>
    public const int TYPE_ROCK_BREAKABLE = 0;
    public const int TYPE_ROCK_UNBREAKABLE = 1;
    public const int TYPE_CACTUS = 2;
    public const int TYPE_MUSHROOM = 3;
    public const int TYPE_VASE = 4;
    public const int TYPE_ALIEN = 5;
    public const int TYPE_BALLOON = 6;
    public const int TYPE_EXPLODING_BARREL = 7;
    public const int TYPE_GAS_TANK = 8;
    public const int TYPE_STAR = 9;
    public const int TYPE_FIREBALL_EMITTER = 10;
    public const int TYPE_GRAVITY_FIELD = 11;
    public const int TYPE_MINE = 12;
    public const int TYPE_TURRET_GUN = 13;
    public const int TYPE_TURRET_ROCKET = 14;
    public const int TYPE_UFO = 15;

    /// <summary>
    /// Display names read by GetTypeString, one per type id.
    /// </summary>
    public static readonly string[] TYPE_STRINGS = new string[]{"Rock (breakable)", "Rock (unbreakable)", "Cactus", "Mushroom", "Vase", "Alien", 
														   "Balloon", "Exploding barrel", "Gas tank", "Star", "Fireball emitter", "Gravity field", "Mine", 
														   "Gun turret", "Rocket turret", "U.F.O."};

    /// <summary>
    /// Marks which types count as targets for AI; the unbreakable rock, star, fireball emitter and
    /// gravity field are excluded.
    /// </summary>
    public static readonly bool[] SUITABLE_AI_TARGET = new bool[]{true, false, true, true, true, true, 
														   true, true, true, false, false, false, true, 
														   true, true, true};

    /// <summary>
    /// Passed as the view-id allocation flag whenever this class spawns an object of a given type
    /// over the network.
    /// </summary>
    public static readonly bool[] ALLOCATE_VIEW_ID = new bool[]{true, true, true, true, true, true, 
														   true, true, true, false, false, false, true, 
														   true, true, true};

    /// <summary>
    /// ChangeType skips types whose entry is false, so cactus, mushroom, vase and alien cannot be
    /// chosen.
    /// </summary>
    public static readonly bool[] IS_AVAILABLE = new bool[]{true, true, false, false, false, false,
														   true, true, true, true, true, true, true,
														   true, true, true};

    /// <summary>
    /// PrepareForSave forces m_useGravity off for types marked false here.
    /// </summary>
    public static readonly bool[] CAN_GRAVITY_AFFECT = new bool[]{true, true, true, true, true, true,
														   true, true, true, false, false, false, false,
														   true, true, false};

    /// <summary>
    /// With CAN_BE_NON_STATIC, decides in PrepareForSave whether m_isStatic may be kept; only the
    /// UFO cannot be static.
    /// </summary>
    public static readonly bool[] CAN_BE_STATIC = new bool[]{true, true, true, true, true, true,
														   true, true, true, true, true, true, true,
														   true, true, false};

    /// <summary>
    /// Types 9 to 12 are false here, so PrepareForSave always saves them as static.
    /// </summary>
    public static readonly bool[] CAN_BE_NON_STATIC = new bool[]{true, true, true, true, true, true,
														   true, true, true, false, false, false, false,
														   true, true, true};

    /// <summary>
    /// CheckAngle and both SetRotation overloads zero or reset rotation for types marked false.
    /// </summary>
    public static readonly bool[] CAN_ROTATE = new bool[]{true, true, true, true, true, true,
														   true, true, true, false, true, false, true,
														   false, false, false};

    public static readonly float[] COLLISION_DAMAGE_MULTIPLIERS = new float[]{1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f,
														   0.0f, 1.0f, 1.0f, 99.0f, 9.0f, 0.0f, 1.0f,
														   1.0f, 1.0f, 1.0f};

    /// <summary>
    /// Minimum world-space scale per type; SetScale divides it by SCALE_MODIFIER to get the lower
    /// bound for m_scale.
    /// </summary>
    public static readonly float[] SCALE_MIN = new float[]{30.0f, 30.0f, 30.0f, 30.0f, 30.0f, 30.0f, 
														   30.0f, 30.0f, 30.0f, 90.0f, 30.0f, 30.0f, 60.0f, 
														   30.0f, 30.0f, 30.0f};

    /// <summary>
    /// Maximum world-space scale per type; the turrets and the UFO have min equal to max, so their
    /// size is fixed.
    /// </summary>
    public static readonly float[] SCALE_MAX = new float[]{200.0f, 200.0f, 200.0f, 200.0f, 200.0f, 200.0f, 
														   200.0f, 100.0f, 100.0f, 1200.0f, 300.0f, 3600.0f, 100.0f, 
														   30.0f, 30.0f, 30.0f};

    /// <summary>
    /// Configure multiplies this by (m_scale/10)^3 * 0.01 to get health; negative values mark
    /// indestructible types, because FixedUpdate only destroys objects whose base health is
    /// positive.
    /// </summary>
    public static readonly float[] BASE_HEALTH = new float[]{20.0f, -1.0f, 10.0f, 10.0f, 10.0f, 10.0f,
														   10.0f, 10.0f, 10.0f, -1.0f, -1.0f, -1.0f, 1.0f,
                                                           1000.0f, 1000.0f, 300.0f};

    /// <summary>
    /// Configure turns this into rigidbody mass; the -1 entries give a non-positive mass, which
    /// Configure never applies, so those bodies keep their own mass.
    /// </summary>
    public static readonly float[] BASE_MASS = new float[]{2.0f, 2.0f, 1.0f, 1.0f, 1.0f, 1.0f,
														   0.1f, 1.0f, 1.0f, -1.0f, -1.0f, -1.0f, 1.0f,
                                                           4.0f, 4.0f, 4.0f};

    /// <summary>
    /// Ratio between transform.localScale and m_scale; a balloon with m_scale 20 gets localScale
    /// 60.
    /// </summary>
    public static readonly float[] SCALE_MODIFIER = new float[]{1.0f, 1.0f, 1.0f, 1.0f, 1.0f, 1.0f,
														   3.0f, 1.0f, 1.0f, 3.0f, 1.0f, 3.0f, 3.0f,
                                                           1.0f, 1.0f, 1.0f};

    /// <summary>
    /// Bit values written into saved levels by GetMiscBits and read back by SetMiscBits, so
    /// changing them breaks existing level data.
    /// </summary>
    public static readonly int MISC_BITS_USE_GRAVITY = 1;
    public static readonly int MISC_BITS_IS_STATIC = 2;
    #endregion

    #region VARIABLES
    /// <summary>
    /// Index into every table above; any value outside 0 to 15 makes the table lookups throw.
    /// </summary>
    public int m_type = 0;
    /// <summary>
    /// Set by Configure from type and scale, lowered by NNUKE_HandleExplosion, and forced to -1
    /// when a mine touches something.
    /// </summary>
    public float m_health = 0.0f;
    Vector3 m_startPosition;
    public bool m_randomRotationAtStart = false;
    public bool m_randomRotationAtStartAroundZ = false;
    /// <summary>
    /// During play, Start freezes the rigidbody's position for static objects but leaves rotation
    /// free.
    /// </summary>
    public bool m_isStatic = false;
    public Transform m_explosionPrefab;
    public bool m_destroyLand;
    public bool m_divideIntoThree;
    public Transform m_effectPrefab;
    /// <summary>
    /// Unparented instance of m_effectPrefab created in Start; FixedUpdate moves it along with the
    /// body and Die destroys it.
    /// </summary>
    public Transform m_effect;
    /// <summary>
    /// Random value in 0 to 1023 (2 &lt;&lt; 9 is 1024, an exclusive bound for the int Range); its
    /// lowest bit picks a mine's spin direction.
    /// </summary>
    int m_staticRandom;
    /// <summary>
    /// Vision distances; they are squared before being passed to the visibility checks.
    /// </summary>
    static readonly float TURRET_GUN_VISION = 2000.0f;
    static readonly float TURRET_ROCKET_VISION = 2000.0f;
    static readonly float UFO_VISION = 2000.0f;
    /// <summary>
    /// Turret barrel turn rate in degrees per second at full rate.
    /// </summary>
    float m_turnSpeed = 100.0f;
    bool m_inEditor = false;
    /// <summary>
    /// Guard that makes Die run its body once, even though it is reached from OnDisable.
    /// </summary>
    public bool m_dead;
    /// <summary>
    /// Child pieces whose colliders Start makes ignore each other and the body; turrets use element
    /// 0 as the rotating weapon.
    /// </summary>
    public Transform[] m_subPieces;
    /// <summary>
    /// Set on application quit so that Die skips spawning explosions and network objects during
    /// shutdown.
    /// </summary>
    bool m_quit = false;
    /// <summary>
    /// Shared registry of live objects: Start adds each one, including in the editor, and OnDisable
    /// removes it; UFOs read it to keep their distance.
    /// </summary>
    public static List<Transform> sm_instances = new List<Transform>();
    /// <summary>
    /// Time accumulated toward the next shot by turrets and UFOs; it is reset whenever a shot is
    /// not allowed.
    /// </summary>
    float m_fireTimer = 0.0f;
    #endregion

    #region PHYSICS
    /// <summary>
    /// Scale in editor units; SetScale keeps transform.localScale equal to m_scale times
    /// SCALE_MODIFIER.
    /// </summary>
    public float m_scale = 1.0f;
    public bool m_useGravity = true;
    public float m_collisionSpeedDamageThreshold = 45.0f;
    /// <summary>
    /// Die uses m_scale times this as the explosion radius; m_scale 20 gives a radius of 40.
    /// </summary>
    public float m_explosionRadiusMultiplier = 2.0f;
    /// <summary>
    /// Target speed cap; m_runningMaxSpeed is eased toward it each FixedUpdate and is the value
    /// actually enforced.
    /// </summary>
    public float m_maxSpeed = 700.0f;
    public float m_runningMaxSpeed = 700.0f;
    /// <summary>
    /// Trigger callbacks set this to the water type during a physics step; FixedUpdate moves it
    /// into m_insideLandOld and resets it to -1, so comparing the two detects entering or leaving
    /// water.
    /// </summary>
    private int m_insideLand = -1;
    private int m_insideLandOld = -1;
    #endregion


    #region HELPER
    [Obfuscar.ObfuscateAttribute]
    public string GetTypeString()
    {
        // Throws if m_type is outside the table range.
        return TYPE_STRINGS[m_type];
    }

    [Obfuscar.ObfuscateAttribute]
    public int ChangeType(int direction)
    {
        // Steps through types with wrap-around until it reaches an available one; from 1 going +1
        // it passes over 2 to 5 and stops at 6, and from 6 going -1 it stops at 1.
        do
        {
            m_type += direction;

            if (m_type < 0)
                m_type = TYPE_UFO;
            if (m_type > TYPE_UFO)
                m_type = 0;
        }
        while (!IS_AVAILABLE[m_type]);

        return m_type;
    }
    #endregion



    #region UNITY METHODS
    void Start()
    {
        // Editor mode is detected by the loaded scene name, and every play-only branch in this
        // class depends on it.
        m_inEditor = Application.loadedLevelName == "sceneEditor";
        // Runs before anything else so that health and mass match the scale the object was loaded
        // with.
        Configure();

        if (!m_inEditor)
        {
            // Both random-rotation options can be set; the z-only one runs second and overrides
            // the full random rotation.
            if (m_randomRotationAtStart)
            {
                float x = UnityEngine.Random.Range(0.0f, 360.0f);
                float y = UnityEngine.Random.Range(0.0f, 360.0f);
                float z = UnityEngine.Random.Range(0.0f, 360.0f);
                transform.rotation = Quaternion.Euler(x, y, z);
            }

            if (m_randomRotationAtStartAroundZ)
            {
                float z = UnityEngine.Random.Range(0.0f, 360.0f);
                transform.rotation = Quaternion.Euler(0.0f, 0.0f, z);
            }

            if (m_isStatic)
            {
                GetComponent<Rigidbody>().constraints |= RigidbodyConstraints.FreezePosition;
            }

            // Makes each enabled sub-piece collider ignore the body's collider and every later
            // enabled sub-piece collider; starting j at i+1 handles each pair once.
            if (m_subPieces != null)
            {
                for (int i = 0; i < m_subPieces.Length; i++)
                {
                    Transform subPiece = m_subPieces[i];
                    if (subPiece != null)
                    {
                        if (subPiece.GetComponent<Collider>() == null || !subPiece.GetComponent<Collider>().enabled)
                            continue;

                        if (GetComponent<Collider>() != null && GetComponent<Collider>().enabled)
                            Physics.IgnoreCollision(GetComponent<Collider>(), subPiece.GetComponent<Collider>());

                        for (int j = i + 1; j < m_subPieces.Length; j++)
                        {
                            Transform otherSubPiece = m_subPieces[j];
                            if (otherSubPiece != null && otherSubPiece.GetComponent<Collider>() != null && otherSubPiece.GetComponent<Collider>().enabled)
                                Physics.IgnoreCollision(subPiece.GetComponent<Collider>(), otherSubPiece.GetComponent<Collider>());
                        }
                    }
                }
            }
        }

        // Drawn once per object, so a mine keeps the same spin direction for its whole life.
        m_staticRandom = UnityEngine.Random.Range(0, (2 << 9));
        // Starts the eased cap at its full value so a new object is not throttled in its first
        // steps.
        m_runningMaxSpeed = m_maxSpeed;

        if (m_effectPrefab != null)
            m_effect = Instantiate(m_effectPrefab) as Transform;

        // Registers even in the editor; OnDisable is the only place that removes an entry.
        sm_instances.Add(transform);
    }

    /// <summary>
    /// Level creating method, do not obfuscate!
    /// </summary>
    [Obfuscar.ObfuscateAttribute]
    public void PrepareForSave()
    {
        // Normalises the flags against the type tables before a save, so the saved misc bits
        // always match what the type allows.
        if (!CAN_GRAVITY_AFFECT[m_type])
        {
            m_useGravity = false;
        }

        // The order matters: a static UFO is first cleared here and then kept non-static below,
        // while a non-static star fails the next check and is saved as static.
        if (m_isStatic && !CAN_BE_STATIC[m_type])
        {
            m_isStatic = false;
        }

        if (!m_isStatic && !CAN_BE_NON_STATIC[m_type])
        {
            m_isStatic = true;
        }

        // Types that cannot rotate are saved with zero rotation.
        if (!CAN_ROTATE[m_type])
        {
            this.SetRotation(0.0f);
        }
    }

    /// <summary>
    /// Level loading method, do not obfuscate!
    /// </summary>
    [Obfuscar.ObfuscateAttribute]
    public void SetMiscBits(int miscBits)
    {
        // Decodes the saved bits; 3 sets both flags, 2 gives static without gravity.
        m_useGravity = ((miscBits & MISC_BITS_USE_GRAVITY) != 0);
        m_isStatic = ((miscBits & MISC_BITS_IS_STATIC) != 0);
    }

    /// <summary>
    /// Level saving method, do not obfuscate!
    /// </summary>
    [Obfuscar.ObfuscateAttribute]
    public int GetMiscBits()
    {
        return GetMiscBits(m_useGravity, m_isStatic);
    }

    /// <summary>
    /// Level saving method, do not obfuscate!
    /// </summary>
    [Obfuscar.ObfuscateAttribute]
    public static int GetMiscBits(bool useGravity, bool isStatic)
    {
        // Encodes the flags; gravity on and static off gives 1, both on give 3.
        int ret = 0;
        if (useGravity)
        {
            ret |= MISC_BITS_USE_GRAVITY;
        }
        if (isStatic)
        {
            ret |= MISC_BITS_IS_STATIC;
        }

        return ret;
    }

    void OnApplicationQuit()
    {
        // Lets Die, which runs when objects are disabled during shutdown, skip creating new
        // objects.
        m_quit = true;
    }

    void OnDisable()
    {
        // Removed before Die so that the dying object is no longer in the registry other objects
        // iterate.
        sm_instances.Remove(transform);

        Die();
    }

    [Obfuscar.ObfuscateAttribute]
    void Die()
    {
        // OnDisable can run more than once, so this keeps cleanup and explosions to a single run.
        if (m_dead)
            return;

        m_dead = true;

        if (m_effect != null)
        {
            Destroy(m_effect.gameObject);
            m_effect = null;
        }

        // Sub-pieces are destroyed with the parent and their slots cleared, so a later Die call
        // finds nothing left.
        if (m_subPieces != null)
        {
            for (int i = 0; i < m_subPieces.Length; i++)
            {
                if (m_subPieces[i] != null)
                {
                    Destroy(m_subPieces[i].gameObject);
                    m_subPieces[i] = null;
                }
            }
        }

        /// prevent exception
        if (scriptGameController.sm_disabled)
            return;

        // The cleanup above still runs on quit or in the editor; only the gameplay effects below
        // are skipped.
        if (m_quit)
            return;

        if (m_inEditor)
            return;

        if (m_type == TYPE_MINE)
        {
            // A dying mine passes its position and size to the navigation map.
            scriptNavigationEngine.UpdateMap_NNUKE(transform.position.x, transform.position.y, transform.localScale.x);
        }

        if (m_explosionPrefab != null)
        {
            // The visual explosion removes itself after 5 seconds; damage comes from the
            // controller call below.
            Transform trans = (Transform)Instantiate(m_explosionPrefab, transform.position, Quaternion.identity);
            Destroy(trans.gameObject, 5.0f);

            // Weapon type defaults to exploding barrel; only gas tanks and mines choose their own.
            int weaponType = scriptBullet.TYPE_EXPLODING_BARREL;
            if (m_type == TYPE_GAS_TANK)
            {
                weaponType = scriptBullet.TYPE_GAS_TANK;
            }
            else if (m_type == TYPE_MINE)
            {
                weaponType = scriptBullet.TYPE_MINE;
            }

            // Radius is m_scale times m_explosionRadiusMultiplier, so a gas tank with m_scale 30
            // and the default multiplier explodes with radius 60.
            scriptGameController.NNUKE_HandleExplosion(
                "-1",
                -1,
                transform.position.x,
                transform.position.y,
                m_scale * m_explosionRadiusMultiplier,
                m_destroyLand,
                weaponType);
        }

        if (m_type == TYPE_BALLOON)
        {
            scriptSFXManager.PlayBalloonPop(transform.position, 1.0f, 1.0f);

            // The balloon's mesh is copied to a new object that a mesh-explosion component
            // animates, because the balloon itself is being destroyed.
            AddGrowingMeshExplosion(this.gameObject);
        }

        // On the server, each UFO that dies is replaced by one new UFO at its type's maximum
        // scale, provided a UFO spawn point exists.
        if (Network.isServer && m_type == TYPE_UFO)
        {
            Transform spawnPoint = scriptSpawnPoint.GetRandomSpawnPointNonPlayer(scriptSpawnPoint.TYPE_UFO);
            if (spawnPoint != null)
            {
                int type = TYPE_UFO;
                scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, type, spawnPoint.position, scriptEditorPhysicsObject.SCALE_MAX[type], Quaternion.identity, Vector3.zero, 0, scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[type], Network.player.ToString(), -100);
            }
        }
    }

    [Obfuscar.ObfuscateAttribute]
    void AddGrowingMeshExplosion(GameObject oGO)
    {
        // Copies transform, mesh and renderer settings onto a new object; the source must have
        // both a MeshFilter and a MeshRenderer.
        GameObject newGO = new GameObject();

        newGO.transform.position = oGO.transform.position;
        newGO.transform.rotation = oGO.transform.rotation;
        newGO.transform.localScale = oGO.transform.localScale;

        MeshFilter newMF = newGO.AddComponent<MeshFilter>();
        MeshFilter oMF = oGO.GetComponent<MeshFilter>();
        newMF.mesh = oMF.mesh;

        MeshRenderer newMR = newGO.AddComponent<MeshRenderer>();
        MeshRenderer oMR = oGO.GetComponent<MeshRenderer>();

        newMR.castShadows = oMR.castShadows;
        newMR.receiveShadows = oMR.receiveShadows;
        newMR.materials = oMR.materials;
        newMR.material = oMR.material;

        newGO.AddComponent<scriptMeshExplosion>();
    }

    [Obfuscar.ObfuscateAttribute]
    public void Configure()
    {
        // for performance
        float tempScale = m_scale * 0.1f;
        // Health and mass scale with the cube of m_scale/10: m_scale 20 gives 8, so a breakable
        // rock gets health 20*8*0.01 = 1.6 and mass 2*8*0.1 = 1.6.
        tempScale = tempScale * tempScale * tempScale;

        m_health = (BASE_HEALTH[m_type] * tempScale) * 0.01f;
        float mass = BASE_MASS[m_type] * tempScale * 0.1f;

        // Types with negative base mass produce a non-positive mass here, so their rigidbody mass
        // is left unchanged.
        if (mass > 0.0f && GetComponent<Rigidbody>() != null)
            GetComponent<Rigidbody>().mass = mass;
    }

    void FixedUpdate()
    {
        if (m_inEditor)
            return;

        float deltaTime = Time.deltaTime;

        float tempMaxSpeed = m_maxSpeed;
        // m_insideLand reflects the trigger callbacks of the previous physics step; being in water
        // lowers the cap to 65%.
        if (m_insideLand == scriptLand.TYPE_WATER)
        {
            tempMaxSpeed *= 0.65f;
        }

        // Eases the enforced cap toward the target so that entering or leaving water changes the
        // limit gradually rather than at once.
        m_runningMaxSpeed = scriptRocketShip.NNUKE_DampSpeedChange(m_runningMaxSpeed, tempMaxSpeed, deltaTime);

        if (GetComponent<Rigidbody>() != null)
        {
            // Rescales an over-fast velocity to the cap while keeping its direction; a velocity of
            // 1000 with a cap of 700 becomes 700. Kinematic bodies are skipped.
            if (GetComponent<Rigidbody>().velocity.sqrMagnitude > (m_runningMaxSpeed * m_runningMaxSpeed) && !GetComponent<Rigidbody>().isKinematic)
            {
                Vector3 vel = GetComponent<Rigidbody>().velocity.normalized;
                GetComponent<Rigidbody>().velocity = vel * m_runningMaxSpeed;
            }
        }

        // A change in water state in either direction plays a splash, given the current speed.
        if (m_insideLandOld != m_insideLand)
        {
            if (m_insideLandOld == scriptLand.TYPE_WATER || m_insideLand == scriptLand.TYPE_WATER)
            {
                scriptSFXManager.PlayWaterSplash(GetComponent<Rigidbody>().velocity.magnitude, transform.position, 1.0f, 1.0f);
            }
        }

        // Shifts the state and clears it so that the next step's trigger callbacks decide afresh
        // whether the object is in water.
        m_insideLandOld = m_insideLand;
        m_insideLand = -1;

        if (GetComponent<Rigidbody>() != null)
        {
            // Keeps every body on the z=0 plane that the rest of the game works in.
            if (GetComponent<Rigidbody>().position.z != 0.0f)
            {
                GetComponent<Rigidbody>().position = new Vector3(GetComponent<Rigidbody>().position.x, GetComponent<Rigidbody>().position.y, 0.0f);
            }
        }

        if (m_effect != null)
        {
            // The effect follows in x and y at a fixed z of -200, and its particle size tracks the
            // object's world scale.
            m_effect.position = new Vector3(transform.position.x, transform.position.y, -200.0f);

            ParticleEmitter pe = m_effect.GetComponent<ParticleEmitter>();
            pe.minSize = 1.55f * transform.lossyScale.x;
            pe.maxSize = 1.55f * transform.lossyScale.x;
        }

        if (m_type == TYPE_MINE)
        {
            // Mines spin at 100 degrees per second, clockwise or counter-clockwise according to
            // the parity of m_staticRandom.
            float turnAmount = deltaTime * 100.0f;
            if ((m_staticRandom & 1) == 0)
            {
                transform.Rotate(0.0f, 0.0f, turnAmount);
            }
            else
            {
                transform.Rotate(0.0f, 0.0f, -turnAmount);
            }
        }

        // Turrets aim on every peer, so barrels turn the same everywhere; firing inside is limited
        // to the server.
        if (m_type == TYPE_TURRET_GUN || m_type == TYPE_TURRET_ROCKET)
        {
            NNUKE_RunTurret(deltaTime);
        }

        // Clients stop here; balloon lift, UFO behaviour and death are decided by the server
        // alone.
        if (Network.isClient)
            return;
        ////////////////
        // server only
        ////////////////

        if (m_type == TYPE_BALLOON)
        {
            // Pushes up with 1.1 times the balloon's weight, so it rises with a net 0.1 g.
            if (GetComponent<Rigidbody>() != null && !GetComponent<Rigidbody>().isKinematic)
                GetComponent<Rigidbody>().AddForce(-Physics.gravity * GetComponent<Rigidbody>().mass * 1.1f);
        }
        else if (m_type == TYPE_UFO)
        {
            NNUKE_RunUFO(deltaTime);
        }

        // Only types with positive base health can die. Network.Destroy takes effect after this
        // step, which then disables the object and runs Die, so the split code below can still
        // read the transform and rigidbody.
        if (BASE_HEALTH[m_type] > 0.0f && m_health <= 0.0f)
        {
            Network.Destroy(gameObject);

            if (m_divideIntoThree)
            {
                // Example with m_scale 100: goalScale 46.4, s = 46.4*0.51*2.5 = 59.16, h = s/1.732
                // = 34.16; the offsets (-s,h), (s,h) and (0,-2h) form an equilateral triangle
                // centred on the old position.
                float goalScale = 0.464f * m_scale;
                float s = goalScale * 0.51f * 2.5f;
                float h = s / 1.732f;

                // Splits only while pieces stay above 75% of the type's minimum scale; a breakable
                // rock needs goalScale above 22.5, so m_scale 50 splits and m_scale 48 does not.
                if (goalScale > SCALE_MIN[m_type] * 0.75f)
                {
                    Vector3 pos = transform.position;
                    Vector3 oVel = new Vector3(0.0f, 0.0f, 0.0f);

                    if (GetComponent<Rigidbody>() != null)
                        oVel = GetComponent<Rigidbody>().velocity;

                    // Moves the dying body 10000 units along z, out of the plane where the three
                    // pieces appear.
                    transform.position = transform.position + new Vector3(0.0f, 0.0f, 10000.0f);

                    float rotZ = UnityEngine.Random.Range(0.0f, 359.0f);
                    Vector3 newPos = pos + new Vector3(-s, h, 0.0f);
                    // Each piece gets the parent's velocity and misc bits and its own random z
                    // rotation.
                    scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, m_type, newPos, goalScale, Quaternion.Euler(0.0f, 0.0f, rotZ), oVel, GetMiscBits(), scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[m_type], Network.player.ToString(), -100);

                    rotZ = UnityEngine.Random.Range(0.0f, 359.0f);
                    newPos = pos + new Vector3(s, h, 0.0f);
                    scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, m_type, newPos, goalScale, Quaternion.Euler(0.0f, 0.0f, rotZ), oVel, GetMiscBits(), scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[m_type], Network.player.ToString(), -100);

                    rotZ = UnityEngine.Random.Range(0.0f, 359.0f);
                    newPos = pos + new Vector3(0.0f, -h * 2.0f, 0.0f);
                    scriptGameController.SendCreateObject(scriptNetworkID.TYPE_PHYSICS_OBJECT, m_type, newPos, goalScale, Quaternion.Euler(0.0f, 0.0f, rotZ), oVel, GetMiscBits(), scriptEditorPhysicsObject.ALLOCATE_VIEW_ID[m_type], Network.player.ToString(), -100);
                }
            }
        }
    }

    [Obfuscar.ObfuscateAttribute]
    void NNUKE_RunUFO(float deltaTime)
    {
        // UFO behaviour builds a steering vector from several influences (ships, nearby objects,
        // probed obstacles, chasing) and then blends its direction into the velocity.
        Transform closestRocket = null;
        // Starting value for the nearest-ship search, the square of 10000, well beyond the 2000
        // vision range.
        float closestSqrDistance = 100000000.0f;
        Vector3 gPos = transform.position;
        Vector3 move = new Vector3(0.0f, 0.0f, 0.0f);

        float ufoVision2 = UFO_VISION * UFO_VISION;
        Transform trans;
        Vector3 relativePosition;

        // avoid players!

        List<Transform> players = scriptRocketShip.sm_instances;
        foreach (Transform t in players)
        {
            // The visibility helper also returns the ship's position relative to the UFO.
            if (!scriptMisc.NNUKE_CanASeeB(transform, t, ufoVision2, out relativePosition))
                continue;

            scriptRocketShip rs = t.GetComponent<scriptRocketShip>();
            // Ships with the warp weapon active are ignored entirely, neither avoided nor
            // targeted.
            if (rs.NNUKE_IsSpecialWeaponActivated(scriptGameController.GUN_WARP) >= 0)
                continue;

            // 400 * 400
            if (relativePosition.sqrMagnitude < 160000.0f)
            {
                // Ships within 400 units push the UFO away with weight 2.
                move += relativePosition.normalized * -2.0f;
            }

            if (relativePosition.sqrMagnitude < closestSqrDistance)
            {
                closestRocket = t;
                closestSqrDistance = relativePosition.sqrMagnitude;
            }
        }

        // stay away from other objects!

        players = sm_instances;
        // Spacing distance is redrawn every step between 250 and 350 units, then squared for
        // comparison.
        float starRange = UnityEngine.Random.Range(250.0f, 350.0f);
        starRange *= starRange;
        foreach (Transform t in players)
        {
            if (t == transform)
                continue;

            Vector3 tPos = (Vector3)t.position;
            Vector3 relPos = tPos - gPos;

            if (relPos.sqrMagnitude < starRange)
            {
                move += relPos.normalized * -2.0f;
            }
        }


        // Probes four points 90 degrees apart around the UFO, starting at a random angle each
        // step.
        float rand = UnityEngine.Random.Range(0.0f, 2.0f * Mathf.PI);
        float diverge = 0.5f * Mathf.PI;

        // evade

        for (int i = 0; i < 4; i++)
        {
            float range = UnityEngine.Random.Range(200.0f, 300.0f);

            float x = Mathf.Sin(rand) * range;
            float z = Mathf.Cos(rand) * range;

            rand += diverge;

            // The sine and cosine values are placed as y and x, giving a point on a circle of the
            // random radius around the UFO.
            Vector3 checkPos = new Vector3(z, x, 0.0f) + gPos;

            Vector3 checkPosSlightlyAbove = new Vector3(z, x, 100.0f) + gPos;
            Vector3 checkPosSlightlyBelow = new Vector3(z, x, -100.0f) + gPos;

            Vector3 towards = checkPosSlightlyAbove - checkPosSlightlyBelow;

            // A ray along z from -100 to +100 through the probe point finds anything occupying
            // that spot in the plane.
            RaycastHit[] rays = Physics.RaycastAll(checkPosSlightlyBelow, towards.normalized, towards.magnitude);

            foreach (RaycastHit ray in rays)
            {
                GameObject o = ray.transform.gameObject;

                if (o == this.gameObject)
                    continue;

                // Water and players do not count as obstacles; every other hit pushes the UFO away
                // from the probe with weight 3 and resets the shot timer.
                if (o.tag == "Land")
                {
                    scriptLand land = o.GetComponent<scriptLand>();
                    if (land.m_type == scriptLand.TYPE_WATER)
                        continue;
                }
                else if (o.tag == "Players")
                    continue;

                move += (checkPos - gPos).normalized * -3.0f;
                m_fireTimer = 0.0f;
            }
        }

        if (closestRocket != null)
        {
            // Beyond 800 units the UFO moves toward the nearest ship without shooting; closer in
            // it fires once per second.
            if (closestSqrDistance > 800.0f * 800.0f)
            {
                move += ((Vector3)closestRocket.position - gPos).normalized * 1;
                m_fireTimer = 0.0f;
            }
            else
            {
                float fireInterval = 1.0f;

                m_fireTimer += deltaTime;

                if (m_fireTimer > fireInterval)
                {
                    // Subtracting the interval keeps the leftover time, so the average rate stays
                    // at one shot per interval.
                    m_fireTimer -= fireInterval;

                    Vector3 dirToRocket = ((Vector3)closestRocket.position - gPos).normalized;

                    Vector3 firePos = gPos + dirToRocket * 80.0f;

                    float speed = 500.0f;

                    // the projectiles inherit the UFO's own velocity
                    Vector3 totalVelocity = dirToRocket * speed + GetComponent<Rigidbody>().velocity;

                    // If the UFO is moving away from its target, the inherited velocity could slow
                    // the shot; a result below 500 is replaced by plain 500 toward the target.
                    if (totalVelocity.magnitude < speed)
                    {
                        totalVelocity = dirToRocket * speed;
                    }

                    scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, scriptGameController.GUN_TURRET_GUN, firePos, 1.0f, Quaternion.identity, totalVelocity, 0, true, Network.player.ToString(), -100);
                }
            }
        }
        else
        {
            m_fireTimer = 0.0f;
        }

        // Adds 30*50*deltaTime along the steering direction; at a 0.02 second step that is 30
        // units per second per step, and the 0.95 factor then damps the whole velocity.
        move = GetComponent<Rigidbody>().velocity + move.normalized * 30 * deltaTime * 50;

        GetComponent<Rigidbody>().velocity = move * 0.95f;

        // The UFO spins about its local y axis at 30 degrees per second, five times faster while
        // it has a target.
        float turnAmount = deltaTime * 30.0f;
        if (closestRocket != null)
        {
            turnAmount *= 5.0f;
        }

        Vector3 rot = transform.localRotation.eulerAngles;
        transform.localRotation = Quaternion.Euler(rot.x, rot.y + turnAmount, rot.z);
    }

    [Obfuscar.ObfuscateAttribute]
    void NNUKE_RunTurret(float deltaTime)
    {
        // Aim comes from the weapon's z rotation: 0 points along +y and 90 points along -x.
        Transform weapon = m_subPieces[0];
        float angle = (weapon.rotation.eulerAngles.z / 180.0f) * Mathf.PI;
        Vector3 direction = new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle), 0.0f);
        Vector2 directionXY = new Vector2(direction.x, direction.y);

        Transform closestRocket = null;
        // Sentinel larger than any real angle, so the first visible ship always becomes the
        // target.
        float closestAngle = 999.0f;
        bool turnClockwise = true;
        Vector3 gunPosition = weapon.position;
        Vector3 relPos;
        float cross = 0.0f;

        float vision = 0.0f;
        float fireInterval = 0.0f;
        if (m_type == TYPE_TURRET_GUN)
        {
            vision = TURRET_GUN_VISION * TURRET_GUN_VISION;
            fireInterval = 0.7f;
        }
        else if (m_type == TYPE_TURRET_ROCKET)
        {
            vision = TURRET_ROCKET_VISION * TURRET_ROCKET_VISION;
            fireInterval = 1.0f;
        }

        List<Transform> players = scriptRocketShip.sm_instances;
        foreach (Transform t in players)
        {
            if (!scriptMisc.NNUKE_CanASeeB(transform, t, vision, out relPos))
                continue;

            scriptRocketShip rs = t.GetComponent<scriptRocketShip>();
            if (rs.NNUKE_IsSpecialWeaponActivated(scriptGameController.GUN_WARP) >= 0)
                continue;

            Vector2 relPos_2 = new Vector2(relPos.x, relPos.y);

            // Chooses the ship needing the smallest turn; the sign of the cross product's z picks
            // the turn direction, negative meaning clockwise.
            angle = scriptMisc.GetShortestAngle(directionXY, relPos_2);
            if (angle < closestAngle)
            {
                closestRocket = t;
                closestAngle = angle;

                Vector3 cross3 = Vector3.Cross(direction.normalized, relPos.normalized);
                cross = cross3.z;
                if (cross3.z < 0)
                {
                    turnClockwise = true;
                }
                else
                {
                    turnClockwise = false;
                }
            }
        }

        if (closestRocket != null)
        {
            Vector3 currentDir = direction.normalized;
            // Turn rate is full when |cross| is above 0.2 and proportional below it, so the barrel
            // slows as it lines up; a cross of 0.1 turns at 50 degrees per second.
            float abs = cross;
            if (abs < 0)
                abs = -abs;

            if (abs > 0.2f)
            {
                abs = 1.0f;
            }
            else
            {
                abs = abs * 5.0f;
            }

            float turnAmount = deltaTime * m_turnSpeed * abs;

            if (turnClockwise)
            {
                weapon.Rotate(0.0f, 0.0f, -turnAmount);
            }
            else
            {
                weapon.Rotate(0.0f, 0.0f, turnAmount);
            }

            // Local angles in (90, 180] snap to 90 and angles in (180, 270) snap to 270, keeping
            // the barrel within 90 degrees of the base's up direction.
            float rotZ = weapon.localRotation.eulerAngles.z;

            if (rotZ > 90.0f && rotZ <= 180.0f)
            {
                weapon.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
            }
            else if (rotZ > 180.0f && rotZ < 270.0f)
            {
                weapon.localRotation = Quaternion.Euler(0.0f, 0.0f, 270.0f);
            }

            // Fires only when nearly aligned and only on the server; otherwise the timer resets,
            // so a shot needs a full interval of steady aim.
            if (cross > -0.2f && cross < 0.2f && Network.isServer)
            {
                m_fireTimer += deltaTime;

                if (m_fireTimer > fireInterval)
                {
                    m_fireTimer -= fireInterval;

                    // The shot starts 110 units along the barrel and moves at 500 plus the turret
                    // body's velocity.
                    Vector3 gunPos = weapon.position + currentDir * 110.0f;

                    Vector3 vel = currentDir * 500.0f;
                    if (GetComponent<Rigidbody>() != null)
                    {
                        vel += GetComponent<Rigidbody>().velocity;
                    }

                    if (m_type == TYPE_TURRET_GUN)
                    {
                        scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, scriptGameController.GUN_TURRET_GUN, gunPos, 1.0f, weapon.rotation, vel, 0, true, Network.player.ToString(), -100);
                    }
                    else if (m_type == TYPE_TURRET_ROCKET)
                    {
                        scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, scriptGameController.GUN_TURRET_ROCKET, gunPos, 1.0f, weapon.rotation, vel, 0, true, Network.player.ToString(), -100);
                    }
                }
            }
            else
            {
                m_fireTimer = 0.0f;
            }
        }
    }

    #region COLLISIONS/DAMAGE
    [Obfuscar.ObfuscateAttribute]
    public void Rotate(float rotation)
    {
        // Relative rotation about z; types that cannot rotate receive zero and stay unchanged.
        rotation = CheckAngle(rotation);

        transform.Rotate(0.0f, 0.0f, rotation);
    }

    [Obfuscar.ObfuscateAttribute]
    public void SetRotation(float rotation)
    {
        rotation = CheckAngle(rotation);

        // Absolute rotation about z, forced to zero for types that cannot rotate.
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, rotation);
    }

    [Obfuscar.ObfuscateAttribute]
    public void SetRotation(Quaternion rotation)
    {
        // Types that cannot rotate are reset to identity instead of taking the given rotation.
        if (CAN_ROTATE[m_type])
        {
            transform.rotation = rotation;
        }
        else
        {
            transform.rotation = Quaternion.identity;
        }
    }

    [Obfuscar.ObfuscateAttribute]
    public float CheckAngle(float angle)
    {
        if (CAN_ROTATE[m_type])
        {
            return angle;
        }

        return 0.0f;
    }

    [Obfuscar.ObfuscateAttribute]
    public void SetScale(float scale)
    {
        // Clamps against the type limits divided by the modifier; a balloon asked for 100 is
        // clamped to 200/3 = 66.7, stored as m_scale, and gets localScale 200.
        float scaleModifier = SCALE_MODIFIER[m_type];
        if (scale < (SCALE_MIN[m_type] / scaleModifier))
        {
            scale = (SCALE_MIN[m_type] / scaleModifier);
        }
        else if (scale > (SCALE_MAX[m_type] / scaleModifier))
        {
            scale = (SCALE_MAX[m_type] / scaleModifier);
        }

        m_scale = scale;

        scale *= scaleModifier;
        float zScale = scale;

        // A gravity field keeps its existing z scale and a star keeps z at 1; other types scale
        // uniformly.
        if (m_type == TYPE_GRAVITY_FIELD)
        {
            zScale = transform.localScale.z;
        }
        else if (m_type == TYPE_STAR)
        {
            zScale = 1.0f;
        }

        transform.localScale = new Vector3(scale, scale, zScale);

        // Recomputes health and mass from the new scale, which also restores health to the full
        // value for that scale.
        Configure();
    }

    [Obfuscar.ObfuscateAttribute]
    public void Scale(float scale)
    {
        // Relative scaling; the result goes through the same clamping as SetScale.
        SetScale(m_scale * scale);
    }

    public void OnTriggerStay(Collider other)
    {
        // Enter and stay both go through the handler, so the water flag is set again on every
        // physics step the object remains in water.
        NNUKE_CollidedWith(other.gameObject, other.gameObject.transform.position);
    }

    public void OnTriggerEnter(Collider other)
    {
        NNUKE_CollidedWith(other.gameObject, other.gameObject.transform.position);
    }

    public void OnCollisionEnter(Collision collision)
    {
        // Passes the first contact point; the handler does not use the position.
        NNUKE_CollidedWith(collision.gameObject, collision.contacts[0].point);
    }

    [Obfuscar.ObfuscateAttribute]
    void NNUKE_CollidedWith(GameObject gO, Vector3 collisionPos)
    {
        if (m_inEditor)
            return;

        string tag = gO.tag;
        if (tag == "Land")
        {
            // Water only sets the flag and returns early, so a mine touching water does not
            // detonate.
            scriptLand land = gO.GetComponent<scriptLand>();
            if (land.m_type == scriptLand.TYPE_WATER)
            {
                m_insideLand = land.m_type;
                return;
            }
        }

        // A mine detonates on any contact except an impulse bullet; health -1 lets the server's
        // FixedUpdate destroy it, since a mine's base health is positive.
        if (m_type == TYPE_MINE)
        {
            bool willBlowUp = true;
            if (tag == "Bullet")
            {
                scriptBullet b = gO.GetComponent<scriptBullet>();
                if (b.m_type == scriptBullet.TYPE_IMPULSE)
                {
                    willBlowUp = false;
                }
            }

            if (willBlowUp)
                m_health = -1.0f;
        }
    }

    [Obfuscar.ObfuscateAttribute]
    public void NNUKE_HandleImpulse(string senderID, float pX, float pY, float radius, float impulseMultiplier)
    {
        // Force is scaled by mass, so objects of different mass get the same acceleration from the
        // same impulse; without a rigidbody a mass of 1 is assumed.
        float mass = 1.0f;

        if (GetComponent<Rigidbody>() != null)
        {
            mass = GetComponent<Rigidbody>().mass;
        }

        // Turrets receive a quarter of the impulse.
        if (m_type == TYPE_TURRET_GUN || m_type == TYPE_TURRET_ROCKET)
        {
            impulseMultiplier *= 0.25f;
        }

        scriptMisc.NNUKE_AddExplosionForce(
            transform,
            radius * impulseMultiplier * mass,
            new Vector3(pX, pY, 0.0f),
            radius);
    }

    [Obfuscar.ObfuscateAttribute]
    public void NNUKE_HandleExplosion(string senderID, float pX, float pY, float radius, float damageMultiplier)
    {
        float damage = 0.0f;
        // The helper reports whether this object is affected and how much damage it takes; death
        // is handled later by the server's FixedUpdate, not here.
        if (scriptMisc.NNUKE_CalculateExplosionDamage(
            pX,
            pY,
            radius,
            this.gameObject,
            out damage))
        {
            damage *= damageMultiplier;

            m_health -= damage;
        }
    }
    #endregion
    #endregion
}
