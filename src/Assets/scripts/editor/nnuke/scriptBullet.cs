/*
 * Drives one networked projectile through its life. FixedUpdate advances the timers and runs
 * NNUKE_RunAll on every copy for scaling, spin and death triggering. On the owning copy it then
 * runs seeker steering and NNUKE_RunOwned, which caps speed, probes along z for land, applies
 * reflections and kills the bullet. The trigger and collision callbacks all go through
 * NNUKE_CollidedWith, which only sets m_die on the owner. NNUKE_Die then runs once per bullet,
 * spawning the local explosion effect and, on the owner, broadcasting the explosion and cluster
 * fragments.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class scriptBullet : MonoBehaviour
{
	/// <summary>
	/// Type ids index the static per-type tables below; BULLET_TYPES is their count.
	/// </summary>
	public const int TYPE_NONE = -1;
	public const int TYPE_MACHINE_GUN = 0;
	public const int TYPE_BIG_ROCKET = 1;
	public const int TYPE_RUBBER_BALL = 2;
	public const int TYPE_FLAMER = 3;
	public const int TYPE_MINI_ROCKETS = 4;
	public const int TYPE_CLUSTER_BOMB = 5;
	public const int TYPE_SEEKER_MISSILE = 6;
	public const int TYPE_MINE = 7;
	public const int TYPE_ELECTRIFIER = 8;
	public const int TYPE_IMPULSE = 9;
	public const int TYPE_WARP = 10;
	public const int TYPE_MEGATHRUST = 11;
	public const int TYPE_CAMOUFLAGE = 12;
	public const int TYPE_HEAL = 13;
	public const int TYPE_CLUSTER_BOMB_FRAGMENT = 14;
	public const int TYPE_ROCKETSHIP_DEATH = 15;
	public const int TYPE_ROCKETSHIP_SUICIDE = 16;
	public const int TYPE_FIREBALL = 17;
	public const int TYPE_EXPLODING_BARREL = 18;
	public const int TYPE_GAS_TANK = 19;
	public const int TYPE_TURRET_GUN = 20;
	public const int TYPE_TURRET_ROCKET = 21;
	public const int BULLET_TYPES = 22;
	/// <summary>
	/// Each table holds BULLET_TYPES (22) entries in TYPE_ order, so adding a type means extending
	/// every table.
	/// </summary>
	public static readonly bool[] GENERATE_IMPULSE = new bool[]{false, true, false, false, true,
																true, true, true, false, true,
																false, true, false, false, true,
																true, true, true, true, true,
																true, true,};
	public static readonly float[] BULLET_DAMAGE_MULTIPLIER = new float[]
	{0.3f, 0.5f, 0.0f, 0.3f, 0.4f,
	 0.5f, 0.3f, 0.5f, 0.5f, 0.0f,
	 0.0f, 1.0f, 0.0f, 0.0f, 0.5f,
	 1.0f, 2.0f, 0.5f, 0.5f, 0.0f,
	 0.3f, 0.3f,};
	public static readonly bool[] AUDIBLE_EXPLOSION = new bool[]{true, true, false, false, true,
																 true, true, true, true, true,
																 false, true, false, false, true,
																 true, true, true, true, true,
																 true, true,};
	/// <summary>
	/// Used squared in NNUKE_RunSeekerMissile, i.e. 2500 * 2500 = 6,250,000.
	/// </summary>
	private static readonly float SEEKER_MISSILE_VISION = 2500.0f;
	public static readonly float ELECTRIFIER_RANGE = 500.0f;
	
	public static int NNUKE_sm_dummy = 0;

	public int m_type = scriptBullet.TYPE_NONE;
	/// <summary>
	/// Counts down each step; at zero or below the bullet dies, and the last 0.4 s also drive the
	/// shrink of flamer and rubber ball.
	/// </summary>
	public float m_lifeTimeS = 5.0f;
	/// <summary>
	/// While above zero, hits on the local player or on locally owned objects with this bullet's
	/// tag are ignored.
	/// </summary>
	public float m_skipCollisionsTimeS = 0.05f;
	public float m_explosionRadius = 30.0f;
	public float m_maxSpeed = 400.0f;
	/// <summary>
	/// Eased toward m_maxSpeed, or toward 65% of it in water, and used as the velocity cap.
	/// </summary>
	private float m_runningMaxSpeed = 400.0f;
	public bool m_explodesOnCollision = true;
	/// <summary>
	/// Defaults to up and is used to reflect cluster fragments; ray hits set it to the reverse of
	/// the old velocity.
	/// </summary>
	private Vector3 m_collisionNormal = new Vector3(0.0f, 1.0f, 0.0f);
	/// <summary>
	/// m_die requests death, and m_dead makes NNUKE_Die run only once.
	/// </summary>
	private bool m_die = false;
    public bool m_dead = false;
	/// <summary>
	/// Non-owner copies set m_dying and count m_deathClock instead of destroying the network
	/// object.
	/// </summary>
	private bool m_dying = false;
	private float m_deathClock = 0.0f;
	/// <summary>
	/// Velocity and position from the end of the previous owned step, used for reflection, ray-hit
	/// normals and cluster direction.
	/// </summary>
	private Vector3 m_oldVelocity = Vector3.zero;
	private Vector3 m_oldPosition = Vector3.zero;
	public bool m_ignoreCollisionWithMyOwnBullets = true;
	public bool m_makeOtherBulletsExplode = true;
	public float m_timerS = 0.0f;
	private float m_startScaleZ = 1.0f;
	private float m_turnSpeed = 250.0f;
	public Transform m_explosionPrefab;
	public bool m_destroyLand = false;
	/// <summary>
	/// Its lowest bit fixes the spin direction for the bullet's whole life.
	/// </summary>
	private int m_staticRandom = 0;
	public Transform m_owner = null;
	/// <summary>
	/// Set on application quit and when a fireball or flamer enters water; NNUKE_Die then skips the
	/// effect and network messages.
	/// </summary>
	private bool m_quit = false;
	private Transform m_transform;
	/// <summary>
	/// Holds off a second reflection for 0.1 s after one.
	/// </summary>
	private float m_skipReflectTimer = 0.0f;
	private bool m_reflect = false;
	/// <summary>
	/// Set to scriptLand.TYPE_WATER while over water, otherwise -1.
	/// </summary>
	private int m_insideLand = -1;
	
	/// <summary>
	/// Runs the death logic whenever the object is disabled, including when Network.Destroy removes
	/// it.
	/// </summary>
	private void OnDisable()
	{
		NNUKE_Die();
	}

	private void OnApplicationQuit()
	{
		m_quit = true;
	}

	/// <summary>
	/// The early returns are ordered: the mine map update happens even on quit, but the effect,
	/// explosion message and fragments do not.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void NNUKE_Die()
	{
		if (m_dead)
		{
			return;
		}
		
		// Set before any return so the second call, e.g. Network.Destroy followed by OnDisable,
		// does nothing.
		m_dead = true;
		
		if (scriptGameController.sm_disabled)
		{
			return;
		}
		
		if (m_type == scriptBullet.TYPE_MINE)
		{
			scriptNavigationEngine.UpdateMap_NNUKE(m_transform.position.x, m_transform.position.y, m_transform.localScale.x);
		}
		
		if (m_quit)
		{
			return;
		}
		
		if (m_explosionPrefab != null)
		{
			// Each copy shows its own effect, which is removed after 5 s.
			Transform t = Instantiate(m_explosionPrefab, GetComponent<Rigidbody>().position, Quaternion.identity) as Transform;
			Destroy(t.gameObject, 5.0f);
		}
		
		// Only the owner sends the explosion and creates fragments, so they happen once across the
		// network.
		if (GetComponent<NetworkView>().isMine)
		{
			string playerIDToSend;
			int localIDToSend;
			scriptNetworkID.NNUKE_GetPlayerAndLocalIDs(m_transform, out playerIDToSend, out localIDToSend);
			Vector3 pos = m_transform.position;
			scriptGameController.SendExplosion(localIDToSend, pos.x, pos.y, m_explosionRadius, m_destroyLand, m_type);
			
			if (m_type == TYPE_CLUSTER_BOMB)
			{				
				// Zeroing z keeps the reflected direction in the play plane.
				m_collisionNormal.z = 0.0f;
				// Example: old velocity (100,0,0) against normal (-1,0,0) reflects to (-100,0,0),
				// times 0.3 gives (-30,0,0); a death by lifetime (m_die false) instead uses the
				// old velocity times 0.3.
				Vector3	initialDirection = Vector3.Reflect(m_oldVelocity, m_collisionNormal) * 0.3f;
				if (!m_die)
				{
					initialDirection = m_oldVelocity * 0.3f;
				}
				// The int overload excludes the upper bound, so 4 or 5 fragments are created.
				int amount = Random.Range(4, 6);
				for (int i = 0; i < amount; ++i)
				{
					// Each fragment is offset by up to ±10 on x and y, turned up to ±15° and
					// scaled to 0.7–1.3 of the base speed.
					Vector3 position = new Vector3(pos.x+Random.Range(-10.0f, 10.0f), pos.y+Random.Range(-10.0f, 10.0f), pos.z);
					float rotationZ = Random.Range(-1.0f, 1.0f) * 15.0f;
					Vector3 direction = (Quaternion.Euler(0.0f, 0.0f, rotationZ) * initialDirection) * Random.Range(0.7f, 1.3f);
					scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, scriptGameController.GUN_CLUSTER_BOMB_FRAGMENT, position, 1.0f, Quaternion.identity, direction, 0, true, playerIDToSend, localIDToSend);
				}
			}
		}
	}

	private void Awake()
	{
		m_transform = transform;
	}

	/// <summary>
	/// Randomises the turn speed by ±5% and the seeker speed by up to +10%, then runs both passes
	/// with zero delta so scale and speed cap apply before the first step.
	/// </summary>
	private void Start()
	{
		m_startScaleZ = m_transform.localScale.z;
		m_staticRandom = Random.Range(0, 1024);
		m_turnSpeed *= Random.Range(0.95f, 1.05f);
		if (m_type == TYPE_SEEKER_MISSILE)
		{
			m_maxSpeed *= Random.Range(1.0f, 1.1f);
		}
		m_runningMaxSpeed = m_maxSpeed;
		if (GetComponent<NetworkView>().isMine)
		{
			// Only the owner simulates the flight, so only it gets continuous collision detection.
			GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
		}
		NNUKE_RunAll(0.0f);
		// With isMine false this only eases and caps the speed.
		NNUKE_RunOwned(0.0f, false);
	}

	private void FixedUpdate()
	{
		float deltaTime = Time.deltaTime;
		
		// A dying non-owner copy does nothing else and is destroyed locally once it has been dying
		// for more than 1 s.
		if (m_dying)
		{
			m_deathClock += deltaTime;
			if (m_deathClock > 1.0f)
			{
				Destroy(gameObject);
			}
			return;
		}
		
		m_timerS += deltaTime;
		m_lifeTimeS -= deltaTime;
		m_skipCollisionsTimeS -= deltaTime;
		
		NNUKE_RunAll(deltaTime);
		
		if (GetComponent<NetworkView>().isMine)
		{			
			if (m_type == TYPE_SEEKER_MISSILE)
			{
				NNUKE_RunSeekerMissile(deltaTime);
			}
			NNUKE_RunOwned(deltaTime, true);
		}
	}

	/// <summary>
	/// Applies type-specific visuals on every copy, then handles death from m_die or expired
	/// lifetime.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void NNUKE_RunAll(float deltaTime)
	{		
		if (m_type == TYPE_FLAMER)
		{	
			float scale = 1.0f;
			if (m_timerS < 0.5f)
			{
				// Flamer grows from 0.5 to 1 over its first 0.5 s: at m_timerS 0.25 the scale is
				// 0.5 + 0.5 * 0.5 = 0.75.
				scale = m_timerS * 2.0f;
				scale = 0.5f + (scale * 0.5f);
			}
			else if (m_lifeTimeS < 0.4f)
			{
				// In the last 0.4 s it shrinks linearly: m_lifeTimeS 0.2 gives 0.5, floored at
				// 0.01.
				scale = m_lifeTimeS * 2.5f;
				if (scale < 0.01f)
				{
					scale = 0.01f;
				}
			}
			// All scales are relative to the starting z scale captured in Start.
			scale *= m_startScaleZ;
			m_transform.localScale = new Vector3(scale, scale, scale);
			
			float spin = deltaTime * 200.0f;
			if ((m_staticRandom & 0x0001) == 0x0000)
			{
				m_transform.Rotate(0.0f, 0.0f, spin);
			}
			else
			{
				m_transform.Rotate(0.0f, 0.0f, -spin);
			}
		}
		else if (m_type == TYPE_MINE)
		{
			float scale = 1.0f;
			if (m_timerS < 0.25f)
			{			
				// Mines and fireballs grow from 0 to full size over the first 0.25 s.
				scale = m_timerS * 4.0f;
				if (scale < 0.01f)
				{
					scale = 0.01f;
				}
			}
			scale *= m_startScaleZ;
			m_transform.localScale = new Vector3(scale, scale, scale);
			
			float spin = deltaTime * 100.0f;
			if ((m_staticRandom & 0x0001) == 0x0000)
			{
				m_transform.Rotate(0.0f, 0.0f, spin);
			}
			else
			{
				m_transform.Rotate(0.0f, 0.0f, -spin);
			}
		}
		else if (m_type == TYPE_RUBBER_BALL)
		{	
			float scale = 1.0f;
			if (m_lifeTimeS < 0.4f)
			{			
				scale = m_lifeTimeS * 2.5f;
				if (scale < 0.01f)
				{
					scale = 0.01f;
				}
			}
			scale *= m_startScaleZ;
			m_transform.localScale = new Vector3(scale, scale, scale);
		}
		else if (m_type == TYPE_FIREBALL)
		{	
			float scale = 1.0f;
			if (m_timerS < 0.25f)
			{			
				scale = m_timerS * 4.0f;
				if (scale < 0.01f)
				{
					scale = 0.01f;
				}
			}
			scale *= m_startScaleZ;
			m_transform.localScale = new Vector3(scale, scale, scale);
		}
				
		if (m_die || m_lifeTimeS <= 0.0f)
		{
			// The owner destroys the networked object and runs the death logic; other copies only
			// start their dying clock.
			if (GetComponent<NetworkView>().isMine)
			{
				Network.Destroy(gameObject);
				NNUKE_Die();
			}
			else
			{
				m_dying = true;
			}
		}
	}
	
	/// <summary>
	/// Every copy that calls this eases and caps speed; ray probing, reflection and death run only
	/// when isMine is true.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void NNUKE_RunOwned(float deltaTime, bool isMine)
	{
		float expectedTopSpeed = m_maxSpeed;
		if (m_insideLand == scriptLand.TYPE_WATER)
		{
			expectedTopSpeed *= 0.65f;
		}
		m_runningMaxSpeed = scriptRocketShip.NNUKE_DampSpeedChange(m_runningMaxSpeed, expectedTopSpeed, deltaTime);
		
		// Compares squared values to avoid a square root; kinematic bodies are not capped.
		if (GetComponent<Rigidbody>().velocity.sqrMagnitude > m_runningMaxSpeed * m_runningMaxSpeed && !GetComponent<Rigidbody>().isKinematic)
		{
			Vector3 normVel = GetComponent<Rigidbody>().velocity.normalized;
			GetComponent<Rigidbody>().velocity = normVel * m_runningMaxSpeed;
		}
		
		if (!isMine)
		{
			return;
		}
		
		// The ray runs from z -100 to +100 through the bullet's x,y, finding anything overlapping
		// that point at any depth.
		Vector3 p1 = GetComponent<Rigidbody>().position;
		p1.z = 100.0f;
		Vector3 p2 = GetComponent<Rigidbody>().position;
		p2.z = -100.0f;
		Vector3 diff = p1 - p2;
		// Reset every step, so the water slowdown holds only while a water hit is found again.
		m_insideLand = -1;
		RaycastHit[] hits = Physics.RaycastAll(p2, diff.normalized, diff.magnitude);
		foreach (RaycastHit hit in hits)
		{
			GameObject other = hit.transform.gameObject;
			if (other == gameObject)
			{
				continue;
			}
			if (other.tag == "Land")
			{
				scriptLand script = other.GetComponent<scriptLand>();
				if (script.m_type == scriptLand.TYPE_WATER)
				{
					m_insideLand = scriptLand.TYPE_WATER;
					if (m_type == TYPE_FIREBALL || m_type == TYPE_FLAMER)
					{
						// Fireballs and flamers die in water with m_quit set, so they vanish
						// without an explosion.
						m_die = true;
						m_quit = true;
					}
					continue;
				}
			}
			
			// Ray hits have no contact normal, so the reverse of the old velocity stands in for
			// it.
			m_collisionNormal = -m_oldVelocity.normalized;
			NNUKE_CollidedWith(other);
			// Only the first qualifying hit in the returned order is handled.
			break;
		}
		
		if (m_reflect)
		{
			m_reflect = false;
			// A reflection restores the last position and reverses the old velocity, turned up to
			// ±45°: (0,-200) with no turn becomes (0,200).
			if (m_skipReflectTimer <= 0.0f)
			{
				scriptSFXManager.PlayRicochet(m_transform.position, 1.0f, 1.0f);
				GetComponent<Rigidbody>().position = m_oldPosition;
				float rotateZ = 45.0f * Random.Range(-1.0f, 1.0f);
				GetComponent<Rigidbody>().velocity = Quaternion.Euler(0.0f, 0.0f, rotateZ) * -m_oldVelocity;
			}
			// Reset even when skipped, so staying in contact keeps further reflections suppressed.
			m_skipReflectTimer = 0.1f;
		}
		m_skipReflectTimer -= deltaTime;
		
		// Snapshot taken after every adjustment, for use in the next step.
		m_oldVelocity = GetComponent<Rigidbody>().velocity;
		m_oldPosition = GetComponent<Rigidbody>().position;
		if (m_die && !m_dead)
		{
			Network.Destroy(gameObject);
			NNUKE_Die();
		}
	}
	
	/// <summary>
	/// Turns toward the visible rocket ship needing the smallest turn and always thrusts along its
	/// current facing.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void NNUKE_RunSeekerMissile(float deltaTime)
	{
		float angle = m_transform.rotation.eulerAngles.z / 180.0f * Mathf.PI;
		// A z rotation of 0° faces (0,1); 90° faces (-1,0).
		Vector3 missileDirection = new Vector3(-Mathf.Sin(angle), Mathf.Cos(angle), 0.0f);
		Vector2 missileDirection2D = new Vector2(missileDirection.x, missileDirection.y);
		Transform enemyToChase = null;
		// Larger than any angle, so the first valid target always wins.
		float bestAngle = 999.0f;
		bool		turnLeft = true;
		
		Vector3 myPos = m_transform.position;
		
		List<Transform> instances = scriptRocketShip.sm_instances;
		foreach (Transform instance in instances)
		{
			// The owner is skipped for the first second so the missile does not chase its
			// launcher.
			if ((m_timerS < 1.0f) && (m_owner == instance))
			{
				continue;
			}
			
			Vector3 dirToEnemy;
			if (!scriptMisc.NNUKE_CanASeeB(m_transform, instance.transform, SEEKER_MISSILE_VISION * SEEKER_MISSILE_VISION, out dirToEnemy))
			{
				continue;
			}
			
			scriptRocketShip script = instance.GetComponent<scriptRocketShip>();
			// Ships where the TYPE_WARP special weapon check returns 0 or more are skipped.
			if (script.NNUKE_IsSpecialWeaponActivated(TYPE_WARP) >= 0)
			{
				continue;
			}
			
			Vector2 dir2DToEnemy = new Vector2(dirToEnemy.x, dirToEnemy.y);
			angle = scriptMisc.GetShortestAngle(missileDirection2D, dir2DToEnemy);
			if (angle < bestAngle)
			{
				enemyToChase = instance;
				bestAngle = angle;
				// The sign of the cross product's z picks the turn direction.
				if (Vector3.Cross(missileDirection, dirToEnemy).z < 0.0f)
				{
					turnLeft = true;
				}
				else
				{
					turnLeft = false;
				}
			}
		}
		
		if (enemyToChase != null)
		{
			float rotateDeg = deltaTime * m_turnSpeed;
			if (turnLeft)
			{
				m_transform.Rotate(0.0f, 0.0f, -rotateDeg);
			}
			else
			{
				m_transform.Rotate(0.0f, 0.0f, rotateDeg);
			}
		}
		
		// Adds 2000 units/s² along the facing, e.g. 40 units/s in a 0.02 s step, which
		// NNUKE_RunOwned then caps.
		GetComponent<Rigidbody>().velocity += missileDirection * 40.0f * deltaTime * 50.0f;
	}

	/// <summary>
	/// Triggers and collisions, on enter and on stay, all go through NNUKE_CollidedWith; collisions
	/// record the contact normal first.
	/// </summary>
	void OnTriggerStay(Collider other)
	{
		NNUKE_CollidedWith(other.gameObject);
	}

	void OnTriggerEnter(Collider other)
	{
		NNUKE_CollidedWith(other.gameObject);
	}

	void OnCollisionStay(Collision collision)
	{
		m_collisionNormal = scriptMisc.GetCollisionNormal(collision);
		NNUKE_CollidedWith(collision.collider.gameObject);
	}

	void OnCollisionEnter(Collision collision)
	{
		m_collisionNormal = scriptMisc.GetCollisionNormal(collision);
		NNUKE_CollidedWith(collision.collider.gameObject);
	}

	/// <summary>
	/// Decides on the owner whether a contact kills the bullet; ignored contacts return early, and
	/// everything else sets m_die.
	/// </summary>
	[Obfuscar.Obfuscate]
	private void NNUKE_CollidedWith(GameObject collider)
	{
		if (m_die)
		{
			return;
		}
		
		if (!GetComponent<NetworkView>().isMine)
		{
			return;
		}
		
		if (!m_explodesOnCollision)
		{
			return;
		}
		
		GameObject other = collider.gameObject;
		string	otherTag = other.tag;
		
		// Spawn grace: within m_skipCollisionsTimeS, locally owned players and same-tag objects
		// are ignored.
		if (m_skipCollisionsTimeS > 0.0f)
		{
			if (otherTag == "Player")
			{
				if ((other.GetComponent<NetworkView>() != null) && other.GetComponent<NetworkView>().isMine)
				{
					return;
				}
			}
			else if (otherTag == gameObject.tag)
			{
				if ((other.GetComponent<NetworkView>() != null) && other.GetComponent<NetworkView>().isMine)
				{
					return;
				}
			}
		}	
		
		if (otherTag == "Bullet")
		{
			scriptBullet otherBullet = other.GetComponent<scriptBullet>();
			int otherType = otherBullet.m_type;
			bool avoidCollision = false;
			// A bullet is spared if the other does not make bullets explode, or if both come from
			// the same player and either the match rule (for non-fireballs) or
			// m_ignoreCollisionWithMyOwnBullets says so.
			if (!otherBullet.m_makeOtherBulletsExplode)
			{
				avoidCollision = true;
			}
			
			bool fromTheSamePlayer = scriptMisc.NNUKE_AreFromTheSamePlayer(transform, other.transform);
			if (fromTheSamePlayer)
			{
				if (!scriptMatchData.sm_ownBulletsCollideWithEachOthers && m_type != TYPE_FIREBALL)
				{
					avoidCollision = true;
				}
				if (m_ignoreCollisionWithMyOwnBullets)
				{
					avoidCollision = true;
				}
			}
			
			// Impulse bullets override this: they hit every foreign bullet and own non-impulse
			// bullets, never own impulse bullets.
			if (m_type == TYPE_IMPULSE)
			{
				if (!fromTheSamePlayer)
				{
					avoidCollision = false;
				}
				else
				{
					if (otherType != TYPE_IMPULSE)
					{
						avoidCollision = false;
					}
					else
					{
						avoidCollision = true;
					}
				}
			}
			
			if (avoidCollision)
			{
				return;
			}
		}
		else if (otherTag == "Heal")
		{
			return;
		}
		else if (otherTag == "PhysicsObject")
		{
			scriptEditorPhysicsObject script = other.GetComponent<scriptEditorPhysicsObject>();
			if (script.m_type == TYPE_MEGATHRUST)
			{
				return;
			}
		}
		else if (otherTag == "Land")
		{
			scriptLand script = other.GetComponent<scriptLand>();
			// Water only marks m_insideLand and reflectors set m_reflect for NNUKE_RunOwned;
			// neither kills the bullet.
			if (script.m_type == scriptLand.TYPE_WATER)
			{
				m_insideLand = scriptLand.TYPE_WATER;
				return;
			}
			else if (script.m_type == scriptLand.TYPE_REFLECTOR)
			{
				m_reflect = true;
				return;
			}
		}
	
		m_die = true;
	}

	/// <summary>
	/// Only the owner applies the push: impulse = radius * impulseMultiplier * mass, e.g. 30 * 2 *
	/// 0.5 = 30, with mass 1 when there is no Rigidbody.
	/// </summary>
	[Obfuscar.Obfuscate]
	public void NNUKE_HandleImpulse(string senderID, int senderLocalID, float pX, float pY, float radius, float impulseMultiplier)
	{
		if (!GetComponent<NetworkView>().isMine)
		{
			return;
		}

		float mass = 1.0f;
		if (GetComponent<Rigidbody>() != null)
		{
			mass = GetComponent<Rigidbody>().mass;
		}
		float impulse = (radius * impulseMultiplier * mass);
		scriptMisc.NNUKE_AddExplosionForce(m_transform, impulse, new Vector3(pX, pY, 0.0f), radius);
	}
	
	IEnumerator _(string s)
	{
		yield return StartCoroutine(ParseDummyValue(s));
	}

	[Obfuscar.Obfuscate]
	IEnumerator ParseDummyValue(string s)
	{
		yield return 0;
		string[] blocks = s.Split('-');
		NNUKE_sm_dummy = int.Parse(blocks[0]);
	}
}
