using System.Linq;
using UnityEngine;
using Xunit;
using static InGameScene;
using static scriptGameController;

// A local match (tests/InGameScene.cs builds sceneInGame): one test per job.
public class InGameTests : GameTest
{
	// Test levels: the view, gravity 40 and a stone floor, then what each test needs.
	const string FLOOR = "cam;0;0;1600;scr;1;1;gra;40;bim;0;bgm;0;aA;0;-1000;2;0;4;-2000;-100;2000;-100;2000;100;-2000;100;";

	// Level load: the built-in level's polygons become land pieces, its bases, spawn points and
	// objects appear, each local player gets a ship at a spawn point with the camera on it, and
	// gravity is the level's; a generated level loads the same way.
	[Fact]
	public void ABuiltInAndAGeneratedLevelLoadWithShipsAtSpawnPoints()
	{
		StartLocalMatch(2, 0, 1);
		Engine.Run(2);
		// Each land piece is a quad of two triangles.
		Assert.Equal(10, scriptLand.sm_instances.Count);
		Assert.All(scriptLand.sm_instances, t => Assert.Equal(6, t.GetComponent<MeshCollider>().sharedMesh.triangles.Length));
		Assert.All(scriptLand.sm_instances, t => Assert.Equal(t.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, t.GetComponent<scriptLand>().m_aabb.width, 1));
		// The source polygons are removed once they become land.
		Assert.Empty(GameObject.FindGameObjectsWithTag("Polygon"));
		Assert.Equal(new[] { 0, 0, 1 }, scriptBase.sm_instances.Select(b => b.GetComponent<scriptBase>().m_type).OrderBy(x => x));
		Assert.All(scriptBase.sm_instances, b => Assert.NotNull(b.GetComponent<scriptBase>().m_building));
		Assert.Equal(8, scriptSpawnPoint.sm_instancesPlayer.Count);
		Assert.Equal(new[] { 0, 6, 7, 8 }, scriptEditorPhysicsObject.sm_instances.Select(o => o.GetComponent<scriptEditorPhysicsObject>().m_type).OrderBy(x => x));
		for (int seat = 0; seat < 2; seat++)
		{
			Transform ship = Player(seat).m_rocketShip;
			// Only x is compared, since the ship may already have dropped.
			Assert.Contains(scriptSpawnPoint.sm_instancesPlayer, sp => sp.position.x == ship.position.x);
			Assert.True(Vector2.Distance(ship.position, Player(seat).m_camera.position) < 5f);
		}
		Assert.NotEqual(Ship(0).transform.position, Ship(1).transform.position);
		Assert.Equal(new Vector3(0f, -40f, 0f), Physics.gravity);

		StartLocalMatch(1, 0, -100, "0;2;2;1;1;0");
		Engine.Run(2);
		Assert.True(scriptLand.sm_instances.Count > 10);
		Assert.True(scriptSpawnPoint.sm_instancesPlayer.Count >= 2);
		Assert.Contains(scriptEditorPhysicsObject.sm_instances, o => o.GetComponent<scriptEditorPhysicsObject>().m_type == 13);
		Assert.NotNull(Ship(0));
		// The generated level sets gravity 60.
		Assert.Equal(new Vector3(0f, -60f, 0f), Physics.gravity);
		Assert.Empty(Engine.Exceptions);
	}

	// Flying: the thrust button and the keyboard axis accelerate the ship along its heading by the
	// fuel they burn; with no fuel the thrust is a fifth; the turn button and axis turn it.
	[Fact]
	public void ThrustBurnsFuelAlongTheHeadingAndTheShipTurns()
	{
		StartLocalMatch(1, 0);
		scriptRocketShip ship = Ship(0);
		Rigidbody body = ship.GetComponent<Rigidbody>();
		float thrust = ship.m_thrustPower * 100f;

		Put(ship, Vector3.zero, Vector3.zero, 90f);	// heading left
		float fuel = ship.m_fuel, time = Time.time;
		Hold("buttonThrust", 20);
		float burnt = fuel - ship.m_fuel;
		// Fuel burns at one unit per second of thrust, so the fuel burnt also measures the time.
		Assert.Equal(Time.time - time, burnt, 3);
		Assert.Equal(-thrust * burnt, body.velocity.x, 0);
		// There is no thrust upward, so gravity 40 alone acts for the burn time.
		Assert.Equal(-40f * burnt, body.velocity.y, 1);

		Put(ship, Vector3.zero, Vector3.zero, 0f);	// heading up, by the keyboard
		fuel = ship.m_fuel;
		time = Time.time;
		Axis("Keyboard - Vertical", 1f, 20);
		burnt = fuel - ship.m_fuel;
		Assert.True(burnt > 0.2f);
		Assert.Equal(thrust * burnt - 40f * (Time.time - time), body.velocity.y, 0);

		Put(ship, Vector3.zero, Vector3.zero, 0f);
		ship.m_fuel = 0f;
		time = Time.time;
		Hold("buttonThrust", 20);
		// With an empty tank the upward acceleration is a fifth of the thrust minus gravity. For
		// example, with a thrust of 500 it is 100 − 40 = 60 per second.
		Assert.Equal((thrust * 0.2f - 40f) * (Time.time - time), body.velocity.y, 0);

		float angle = ship.transform.eulerAngles.z;
		time = Time.time;
		Hold("buttonTurnLeft", 10);
		// The turn rate is m_turnSpeed per frame at 60 frames a second.
		Assert.Equal(angle + ship.m_turnSpeed * 60f * (Time.time - time), ship.transform.eulerAngles.z, 1);
		angle = ship.transform.eulerAngles.z;
		Axis("Keyboard - Horizontal", 1f, 10);
		// A keyboard axis of +1 turns the other way, lowering the angle.
		Assert.True(ship.transform.eulerAngles.z < angle - 20f);
		Assert.Empty(Engine.Exceptions);
	}

	// Seat 0's HUD button held for that many frames, or tapped; a key or gamepad axis held.
	static void Hold(string button, int frames)
	{
		Press(0, button, true);
		Engine.Run(frames);
		Press(0, button, false);
	}

	static void Tap(string button)
	{
		Press(0, button);
		Engine.Run(3);
	}

	static void Axis(string axis, float value, int frames)
	{
		Input.SetAxis(axis, value);
		Engine.Run(frames);
		Input.SetAxis(axis, 0f);
	}

	static int Explosions() { return All<Transform>().Count(t => t.name == "Explosion(Clone)"); }

	// Fires gun 1 of seat 0 for that many frames; returns the bullets it made.
	static System.Collections.Generic.List<scriptBullet> Fire(int frames)
	{
		// These settle frames come before the snapshot so earlier shots are not counted as new.
		// Only bullets still alive at the end are counted, so one that dies during the hold is
		// missed.
		Engine.Run(2);
		var before = All<scriptBullet>();
		Hold("buttonWeapon1", frames);
		// This lets the bullet of the last held frame appear.
		Engine.Run(1);
		return All<scriptBullet>().Except(before).ToList();
	}

	// Weapons: each gun fires its bullet ahead with its launch speed, recoil and overheat, at its
	// interval and spread, not when overheated; the electrifier zaps a ship in range; the special
	// weapons toggle on and off, and warp times out.
	[Fact]
	public void EachGunFiresItsBulletAndTheSpecialWeaponsToggle()
	{
		StartLocalMatch(2, 0);
		scriptPlayer player = Player(0);
		scriptRocketShip ship = Ship(0), other = Ship(1);
		Rigidbody body = ship.GetComponent<Rigidbody>();
		foreach (int gun in new[] { 0, 1, 2, 3, 4, 5, 7, 9 })
		{
			Put(ship, Vector3.zero, Vector3.zero);
			ship.m_gunOverheat1 = 0f;
			player.SetGun1(gun);
			scriptBullet bullet = Fire(2).Single();
			Assert.Equal(gun, bullet.m_type);
			Assert.Same(ship.transform, bullet.m_owner);
			// Gun 7's bullet is left below the ship at about zero speed; every other gun launches
			// its bullet ahead, above y 50.
			Assert.True(gun == 7 ? bullet.transform.position.y < 0f : bullet.transform.position.y > 50f);
			Assert.True(Mathf.Abs((gun == 7 ? 0f : GUN_BULLET_LAUNCH_SPEED[gun]) - bullet.GetComponent<Rigidbody>().velocity.magnitude) < 5f);
			// The slack of 5 covers gravity only: Fire runs about 5 frames, and at 60 frames a
			// second gravity 40 takes about 3.3 off the vertical speed after the recoil kick.
			Assert.InRange(body.velocity.y, -FIRE_RECOIL[gun] * 5f - 5f, -FIRE_RECOIL[gun] * 5f);
			// One shot adds the gun's multiplier, and cooling over the few frames takes off less
			// than 0.05.
			Assert.InRange(ship.m_gunOverheat1, GUN_OVERHEAT_MULTIPLIER[gun] - 0.05f, GUN_OVERHEAT_MULTIPLIER[gun]);
		}
		Put(ship, new Vector3(-450f, 0f, 0f), Vector3.zero);	// away from those bullets
		ship.m_gunOverheat1 = 0f;
		player.SetGun1(0);
		// 60 frames is one second, so the machine gun fires about ten shots a second.
		Assert.InRange(Fire(60).Count, 9, 11);
		// Above the maximum, nothing fires.
		ship.m_gunOverheat1 = ship.m_gunOverheatMax1 + 0.5f;
		Assert.Empty(Fire(10));
		Put(ship, new Vector3(450f, 0f, 0f), Vector3.zero);
		ship.m_gunOverheat1 = 0f;
		player.SetGun1(4);
		var rockets = Fire(60);
		Assert.InRange(rockets.Count, 5, 6);
		var angles = rockets.Select(b => Vector3.Angle(Vector3.up, b.GetComponent<Rigidbody>().velocity)).ToList();
		// The spread is at most 5 degrees, and the angles are not all equal.
		Assert.All(angles, a => Assert.InRange(a, 0f, 5.01f));
		Assert.True(angles.Distinct().Count() > 1);

		Put(ship, new Vector3(0f, -300f, 0f), Vector3.zero);
		Put(other, new Vector3(200f, -300f, 0f), Vector3.zero);
		float health = other.m_health;
		player.SetGun1(8);
		Fire(2);
		// The electrifier takes 15 health, within half a unit, from a ship 200 away.
		Assert.Equal(health - 0.05f * 300f, other.m_health, 0);
		Assert.Single(GameObject.FindObjectsOfType<Transform>(), t => t.name == "EffectElectrifierHit(Clone)");

		player.SetGun1(10);
		Put(ship, Vector3.zero, new Vector3(0f, 150f, 0f));
		Fire(2);
		// NNUKE_IsSpecialWeaponActivated gives 0 while the weapon is on and −1 while it is off.
		// While warp is on, the ship is on layer 9.
		Assert.Equal(0, ship.NNUKE_IsSpecialWeaponActivated(10));
		Assert.Equal(9, ship.gameObject.layer);
		Fire(2);
		Assert.Equal(-1, ship.NNUKE_IsSpecialWeaponActivated(10));
		Fire(2);
		// The third press turns warp on again, and it must switch itself off within 7.6 s.
		Engine.RunSeconds(7.6f);
		Assert.Equal(-1, ship.NNUKE_IsSpecialWeaponActivated(10));
		Assert.Equal(8, ship.gameObject.layer);

		player.SetGun1(11);
		Put(ship, Vector3.zero, Vector3.zero);
		Fire(2);
		Assert.Equal(0, ship.NNUKE_IsSpecialWeaponActivated(11));
		Hold("buttonTurnLeft", 10);
		// While gun 11 is on, the turn button does not turn the ship and the ship climbs fast.
		Assert.Equal(0f, ship.transform.eulerAngles.z);
		Assert.True(body.velocity.y > 200f);
		Fire(2);
		Assert.Equal(-1, ship.NNUKE_IsSpecialWeaponActivated(11));

		player.SetGun1(12);
		ship.m_gunOverheat1 = 0f;	// megathrust overheats the gun
		Fire(2);
		Assert.StartsWith("CamouflageOthers", ship.NNUKE_GetVisualization().GetComponent<Renderer>().material.name);
		Fire(2);
		Assert.StartsWith("Ship1", ship.NNUKE_GetVisualization().GetComponent<Renderer>().material.name);

		player.SetGun1(13);
		Put(ship, Vector3.zero, new Vector3(0f, 100f, 0f));
		ship.m_health = 50f;
		Fire(2);
		Engine.RunSeconds(1f);
		Transform heal = GameObject.FindGameObjectsWithTag("Heal").Single().transform;
		// The heal effect follows the ship. After 1 s it has restored between 3.5% and 5% of the
		// maximum health.
		Assert.Equal(ship.transform.position, heal.position);
		Assert.InRange(ship.m_health - 50f, ship.m_healthMax * 0.035f, ship.m_healthMax * 0.05f);
		Fire(2);
		Assert.Empty(GameObject.FindGameObjectsWithTag("Heal"));

		player.SetGun1(6);
		Put(ship, Vector3.zero, Vector3.zero);
		Assert.Equal(scriptBullet.TYPE_SEEKER_MISSILE, Fire(2).Single().m_type);
		Assert.Empty(Engine.Exceptions);
	}

	// Explosions: a big rocket dying on a grass bar splits it round a hole, throws rubble that fades,
	// and damages the ship and the rock near it; a hole through a short bar leaves only slivers,
	// which are removed; a bullet dies on the ship it hits.
	[Fact]
	public void ABulletDyingOnLandOrAShipExplodesCarvingTheLandAndDamaging()
	{
		StartLocalMatch(2, 0, -1, FLOOR + "aA;0;0;0;1;4;-300;-30;300;-30;300;30;-300;30;aA;-800;0;0;1;4;-100;-30;100;-30;100;30;-100;30;a1+;-1500;-800;0;a1+;1500;-800;0;a3+;100;100;0;100;0;0;");
		scriptRocketShip ship = Ship(0), other = Ship(1);
		scriptEditorPhysicsObject rock = All<scriptEditorPhysicsObject>().Single();
		float rockHealth = rock.m_health;
		// The ray runs along z through the level plane, so it hits any land at that x with y 0.
		System.Func<float, bool> landAt = x => Physics.RaycastAll(new Vector3(x, 0f, -100f), Vector3.forward, 200f).Any(h => h.transform.tag == "Land");
		Put(ship, new Vector3(0f, 200f, 0f), Vector3.zero, 180f);
		Put(other, new Vector3(-100f, 80f, 0f), Vector3.zero);
		Player(0).SetGun1(GUN_BIG_ROCKET);
		Fire(2);
		Engine.Run(30);
		// The hole splits the long bar in two, which with the short bar makes three grass pieces.
		Assert.Equal(3, scriptLand.sm_instances.Count(t => t.GetComponent<scriptLand>().m_type == scriptLand.TYPE_GRASS));
		Assert.False(landAt(0f));
		Assert.True(landAt(-250f) && landAt(250f));
		Assert.True(other.m_health < other.m_healthMax);
		Assert.True(rock.m_health < rockHealth);
		// The firing ship, 200 above the hole, is unharmed.
		Assert.Equal(ship.m_healthMax, ship.m_health);
		Assert.NotEmpty(All<scriptLandRubble>());

		Put(ship, new Vector3(-800f, 200f, 0f), Vector3.zero, 180f);
		Fire(2);
		Engine.Run(30);
		// Both halves of the short bar are too small to keep, so only the long bar's two halves
		// remain.
		Assert.Equal(2, scriptLand.sm_instances.Count(t => t.GetComponent<scriptLand>().m_type == scriptLand.TYPE_GRASS));
		Assert.False(landAt(-890f) || landAt(-710f));

		// At 270 degrees the ship faces right, towards the other ship.
		Put(ship, new Vector3(-300f, 400f, 0f), Vector3.zero, 270f);
		Put(other, new Vector3(0f, 400f, 0f), Vector3.zero);
		float health = other.m_health;
		Player(0).SetGun1(GUN_MACHINE_GUN);
		scriptBullet bullet = Fire(2).Single();
		Engine.Run(30);
		// Unity's == null is true for a destroyed object.
		Assert.True(bullet == null);
		Assert.True(other.m_health < health);
		// All rubble is gone within about 12 s of the explosions.
		Engine.RunSeconds(11.5f);
		Assert.Empty(All<scriptLandRubble>());
		Assert.Empty(Engine.Exceptions);
	}

	/// <summary>
	/// A 200 by 200 square of the given land type centred at x.
	/// </summary>
	static string Block(int x, int type) { return "aA;" + x + ";0;" + type + ";1;4;-100;-100;100;-100;100;100;-100;100;"; }

	// Whether a sound of one of these IDs is playing.
	static bool Heard(int first, int count = 3)
	{
		// Sources are named "SFX = " plus the ID. The default count checks the ID and the two
		// after it.
		return All<AudioSource>().Any(a => Enumerable.Range(first, count).Any(id => a.name == "SFX = " + id));
	}

	// Collisions: land damages a ship by its speed over the threshold; lava always; water slows it
	// and splashes; rubber bounces it back unharmed; a reflector makes a bullet ricochet.
	[Fact]
	public void LandDamagesBySpeedAndLavaWaterRubberAndReflectorsActTheirWay()
	{
		StartLocalMatch(1, 0, -1, FLOOR + Block(-1200, 1) + Block(-600, 9) + "aA;0;0;6;1;4;-200;-200;200;-200;200;200;-200;200;" + Block(600, 7) + Block(1200, 5) + "a1+;-1500;-800;0;");
		scriptRocketShip ship = Ship(0);
		Rigidbody body = ship.GetComponent<Rigidbody>();
		Put(ship, new Vector3(-1200f, 300f, 0f), new Vector3(0f, -600f, 0f));
		Engine.Run(30);
		// The damage is 0.01 per unit of speed over 200. The upper bound allows for the fall from
		// 300 onto the block top at 100: √(600² + 2·40·200) ≈ 613.
		Assert.InRange(ship.m_healthMax - ship.m_health, (600f - 200f) * 0.01f, (620f - 200f) * 0.01f);
		Assert.True(Heard(scriptSFXManager.SFX_COLLISION_5, 1));
		float health = ship.m_health;
		Put(ship, new Vector3(-1200f, 160f, 0f), new Vector3(0f, -150f, 0f));
		Engine.Run(30);
		// At 150, below the threshold of 200, the land does no damage.
		Assert.Equal(health, ship.m_health);

		// Lava does damage even at a speed of 50.
		Put(ship, new Vector3(-600f, 130f, 0f), new Vector3(0f, -50f, 0f));
		Engine.Run(30);
		Assert.InRange(health - ship.m_health, 50f, 60f);

		health = ship.m_health;
		Put(ship, new Vector3(0f, 240f, 0f), new Vector3(0f, -100f, 0f));
		Engine.Run(20);
		Assert.True(Heard(scriptSFXManager.SFX_WATER_SPLASH_1));
		Engine.RunSeconds(1f);
		// In water the top speed is scaled by SPEED_IN_WATER_MULTIPLIER, and the ship takes no
		// damage.
		Assert.Equal(500f * ship.MODIFIER_SPEED_MAX[ship.m_type] * 0.01f * scriptRocketShip.SPEED_IN_WATER_MULTIPLIER, ship.m_speedMax, 0);
		Assert.Equal(health, ship.m_health);

		Put(ship, new Vector3(600f, 300f, 0f), new Vector3(0f, -400f, 0f));
		Engine.Run(30);
		Assert.True(body.velocity.y > 100f);
		Assert.True(Heard(scriptSFXManager.SFX_BOING_1));
		Assert.Equal(health, ship.m_health);

		// The bullet flies right at the block at 1200 and must come back moving left.
		Put(ship, new Vector3(900f, 0f, 0f), Vector3.zero, 270f);
		Player(0).SetGun1(GUN_MACHINE_GUN);
		scriptBullet bullet = Fire(2).Single();
		Engine.Run(25);
		Assert.True(bullet != null && bullet.GetComponent<Rigidbody>().velocity.x < -300f);
		Assert.True(Heard(scriptSFXManager.SFX_RICOCHET_1));
		Assert.Empty(Engine.Exceptions);
	}

	static scriptEditorPhysicsObject Object(int type)
	{
		return All<scriptEditorPhysicsObject>().FirstOrDefault(o => o.m_type == type);
	}

	static bool Bullet(int type, System.Func<Vector3, bool> where)
	{
		return All<scriptBullet>().Any(b => b.m_type == type && where(b.transform.position));
	}

	// Physics objects, run by the server: a balloon rises and pops, a turret aims and fires, a UFO
	// moves, fires and comes back at its spawn point, a fireball emitter fires (the fireball turned
	// to its travel direction), a barrel and a gas tank explode, a breakable rock splits in three, a
	// turret takes the hits of its pieces, a gravity field pulls and a mine kills.
	[Fact]
	public void PhysicsObjectsExplodeSplitRisePopPullFireAndKill()
	{
		StartLocalMatch(1, 0, -1, FLOOR + "a1+;0;-800;0;a1+;1500;-200;1;a3+;-1200;300;7;40;0;0;a3+;-600;300;8;30;0;0;a3+;-540;300;1;40;0;0;a3+;0;300;0;100;0;0;a3+;600;300;6;15;0;1;" +
			"a3+;1200;-600;12;30;0;0;a3+;-1200;-600;11;100;0;0;a3+;1200;300;10;100;0;0;a3+;-600;-875;13;30;0;0;a3+;1000;-200;15;30;0;0;");
		scriptRocketShip ship = Ship(0);
		Put(ship, new Vector3(0f, -875f, 0f), Vector3.zero);
		float balloonY = Object(6).transform.position.y;
		Vector3 ufo = Object(15).transform.position;
		Engine.RunSeconds(1f);
		Assert.True(Object(6).transform.position.y > balloonY + 1f);
		Assert.NotEqual(ufo, Object(15).transform.position);
		// Waits up to 300 frames (5 s) each.
		Assert.True(Engine.RunUntil(() => Bullet(scriptBullet.TYPE_TURRET_GUN, p => p.x < -300f), 300));
		Assert.True(Engine.RunUntil(() => Bullet(scriptBullet.TYPE_TURRET_GUN, p => p.x > 300f), 300));
		Assert.True(Engine.RunUntil(() => Bullet(scriptBullet.TYPE_FIREBALL, p => p.x > 1000f), 300));
		// The fireball points 90 degrees from its emitter.
		Assert.Equal(Object(10).transform.eulerAngles.z + 90f, All<scriptBullet>().First(b => b.m_type == scriptBullet.TYPE_FIREBALL).transform.eulerAngles.z, 0.01);

		int explosions = Explosions();
		SendExplosion(0, -1200f, 300f, 100f, false, scriptBullet.TYPE_BIG_ROCKET);
		SendExplosion(0, -660f, 300f, 60f, false, scriptBullet.TYPE_BIG_ROCKET);
		Engine.Run(3);
		Assert.Null(Object(7));
		Assert.Null(Object(8));
		Assert.True(Explosions() >= explosions + 2);
		Assert.True(Object(1).GetComponent<Rigidbody>().velocity.x > 10f);

		SendExplosion(0, 0f, 300f, 300f, false);
		Engine.Run(3);
		// The rock splits into three pieces, each of scale 46.4.
		Assert.Equal(3, All<scriptEditorPhysicsObject>().Count(o => o.m_type == 0 && Mathf.Abs(o.m_scale - 46.4f) < 0.01f));

		SendExplosion(0, Object(6).transform.position.x, Object(6).transform.position.y, 50f, false);
		Engine.Run(3);
		Assert.Null(Object(6));
		Assert.NotEmpty(All<scriptMeshExplosion>());
		Engine.RunSeconds(1f);
		Assert.Empty(All<scriptMeshExplosion>());

		SendExplosion(0, Object(15).transform.position.x, Object(15).transform.position.y, 300f, false);
		Engine.Run(3);
		// The destroyed UFO reappears within 50 of its spawn point.
		Assert.True(Vector3.Distance(Object(15).transform.position, new Vector3(1500f, -200f, 0f)) < 50f);

		float turretHealth = Object(13).m_health;
		SendExplosion(0, -600f, -875f, 30f, false);
		Engine.Run(3);
		Assert.True(Object(13).m_health < turretHealth);

		Put(ship, new Vector3(-1100f, -600f, 0f), Vector3.zero);
		Engine.Run(10);
		// The object at −1200 pulls the ship left.
		Assert.True(ship.GetComponent<Rigidbody>().velocity.x < -5f);

		Put(ship, new Vector3(1200f, -525f, 0f), new Vector3(0f, -100f, 0f));
		Engine.Run(20);
		Assert.True(ship == null);
		Assert.Null(Object(12));
		Assert.Empty(Engine.Exceptions);
	}

	static string Label(string name) { return Hud(0, name).GetComponent<UILabel>().text; }

	// Bases: a ship resting on a base for 2 s lands, is righted, refuelled and repaired; it cannot fire
	// (fire shows the gun in the info box); the buttons and axes change both guns (0-6, 0-13 after
	// the unlock) and the ship type, with the info box; thrust takes it off.
	[Fact]
	public void AShipLandsOnABaseRefuelsChangesGunsAndShipAndLeavesByThrust()
	{
		StartLocalMatch(1, 0);
		scriptNetworkManager.NNUKE_sm_gunLastAdder = 0;
		scriptPlayer player = Player(0);
		scriptRocketShip ship = Ship(0);
		// The ship is tilted 20 degrees on a base. It has not landed by 1.9 s but has by 2.5 s.
		Put(ship, new Vector3(-1600f, -1241f, 0f), Vector3.zero, 20f);
		ship.m_fuel = 10f;
		ship.m_health = 50f;
		Engine.RunSeconds(1.9f);
		Assert.False(ship.m_landed);
		Engine.RunSeconds(0.6f);
		Assert.True(ship.m_landed);
		Assert.Equal(0f, ship.transform.eulerAngles.z);
		Assert.True(ship.m_fuel > 10f && ship.m_health > 50f);
		Assert.Equal("RETRO ROCKET", Label("infoBoxTitle"));
		Assert.True(Hud(0, "buttonShip_up").activeInHierarchy);

		// A landed ship cannot fire. The fire button only names the gun.
		Assert.Empty(Fire(5));
		Assert.Equal("BIG ROCKET", Label("infoBoxTitle"));
		for (int i = 0; i < 5; i++)
		{
			Tap("buttonWeapon1_up");
		}
		Assert.Equal(6, player.GetGun1());
		Assert.Equal("SEEKER MISSILE", Label("infoBoxTitle"));
		Assert.Equal("NetThrust-WeaponIcons-05-06", Hud(0, "iconWeapon1").GetComponent<UISprite>().spriteName);
		// While NNUKE_sm_gunLastAdder is 0 the guns are 0 to 6, so going up from 6 wraps to 0.
		Tap("buttonWeapon1_up");
		Assert.Equal(0, player.GetGun1());
		scriptNetworkManager.NNUKE_sm_gunLastAdder = 7;	// as the main menu's unlock leaves it
		Tap("buttonWeapon1_down");
		// After the unlock, going down from 0 wraps to 13.
		Assert.Equal(13, player.GetGun1());
		Assert.Equal("HEAL", Label("infoBoxTitle"));
		Axis("Joy1 - Axis7", 1f, 5);
		Assert.Equal(1, player.GetGun2());
		// The new gun is also stored in the profile for seat 0.
		Assert.Equal(1, scriptPlayerProfiles.sm_currentGun2[0]);

		int explosions = Explosions();
		// Changing the ship type replaces the ship without an explosion.
		Tap("buttonShip_up");
		Assert.True(ship == null);
		ship = Ship(0);
		Assert.Equal(0, ship.m_type);
		Assert.Equal(0, scriptPlayerProfiles.sm_currentRocketShipType[0]);
		Assert.Equal(explosions, Explosions());
		Engine.RunSeconds(3.5f);	// it appears higher up (types differ in size), falls and lands
		Assert.True(ship.m_landed);
		Assert.Equal("CUTTLEFISH", Label("infoBoxTitle"));

		Hold("buttonThrust", 10);
		Assert.False(ship.m_landed);
		Assert.True(ship.GetComponent<Rigidbody>().velocity.y > 50f);
		// The ship button hides once the ship leaves the base.
		Assert.False(Hud(0, "buttonShip_up").activeInHierarchy);
		Assert.Empty(Engine.Exceptions);
	}

	// Death and respawn: a ship with no health explodes (a suicide when nobody hit it), is removed,
	// the health bar empties, and after 2 s a new ship appears at a spawn point away from the other
	// ship; self-destruct kills it with a double explosion that hurts a ship next to it.
	[Fact]
	public void ADeadShipExplodesAndRespawnsAndSelfDestructWorks()
	{
		StartLocalMatch(2, 0);
		scriptRocketShip ship = Ship(0), other = Ship(1);
		scriptRemotePlayer record = scriptMatchData.GetPlayerWithID(Network.player.ToString(), 0);
		int explosions = Explosions();
		ship.m_health = 0f;
		Engine.Run(5);
		Assert.True(ship == null);
		Assert.Null(Player(0).m_rocketShip);
		Assert.True(Explosions() > explosions);
		// With nobody hitting the ship, its death counts as a suicide and costs one point.
		Assert.Equal(1, record.m_suicides);
		Assert.Equal(-1, record.m_score);
		Assert.Equal(0f, Hud(0, "healthBox").GetComponent<UISlicedSprite>().color.a);
		Engine.RunSeconds(1.5f);
		Assert.Null(Player(0).m_rocketShip);
		// The ship respawns between 1.5 s and 2.1 s after death, more than 500 from the other
		// ship.
		Engine.RunSeconds(0.6f);
		ship = Ship(0);
		Assert.Contains(scriptSpawnPoint.sm_instancesPlayer, sp => sp.position.x == ship.transform.position.x);
		Assert.True(Vector3.Distance(ship.transform.position, other.transform.position) > 500f);
		Assert.Equal(ship.m_healthMax, ship.m_health);

		Engine.RunSeconds(0.5f);
		Put(ship, Vector3.zero, Vector3.zero);
		Put(other, new Vector3(100f, 0f, 0f), Vector3.zero);
		Tap("buttonSuicide");
		Assert.True(ship == null);
		Assert.Equal(2, record.m_suicides);
		// The blast takes more than 20 from a ship 100 away.
		Assert.True(other.m_health < other.m_healthMax - 20f);
		Assert.Empty(Engine.Exceptions);
	}

	static Rect View(int seat) { return Player(seat).m_camera.GetComponent<Camera>().rect; }


	// HUD: viewports per player count and tablet mode, the bars, low health and fuel warnings, names
	// over ships and off-screen indicators, zoom, each camera's own light and hidden warped ships,
	// and Exit to the results screen.
	[Fact]
	public void TheHudShowsBarsWarningsLabelsIndicatorsZoomsAndExits()
	{
		// These flags are set before each StartLocalMatch that should use them.
		scriptPlayTypeSelectionManager.sm_rotateOtherScreen180 = true;	// tablet mode
		scriptPlayTypeSelectionManager.sm_verticalSplit = false;
		StartLocalMatch(2, 0);
		Assert.Equal(new Rect(0f, 0f, 0.5f, 1f), View(0));
		Assert.Equal(90f, Player(0).m_camera.eulerAngles.z, 1);
		Assert.Equal(270f, Player(1).m_camera.eulerAngles.z, 1);
		Assert.Equal(UIAnchor.Side.Left, Hud(0, "Anchor, bottom").GetComponent<UIAnchor>().side);
		StartLocalMatch(3, 0);
		// Three views leave the top corners uncovered, which the clear camera fills.
		Assert.Equal(new[] { new Rect(0f, 0f, 0.5f, 0.5f), new Rect(0.5f, 0f, 0.5f, 0.5f), new Rect(0.25f, 0.5f, 0.5f, 0.5f) }, new[] { View(0), View(1), View(2) });
		Assert.True(sm_this.m_clearCamera.GetComponent<Camera>().enabled);
		StartLocalMatch(4, 0);
		Assert.Equal(new Rect(0.5f, 0.5f, 0.5f, 0.5f), View(3));

		scriptPlayTypeSelectionManager.sm_rotateOtherScreen180 = false;
		scriptPlayTypeSelectionManager.sm_verticalSplit = true;
		StartLocalMatch(2, 0);
		Assert.Equal(new Rect(0.5f, 0f, 0.5f, 1f), View(1));
		scriptRocketShip ship = Ship(0), other = Ship(1);
		Put(ship, new Vector3(-1500f, 0f, 0f), Vector3.zero);
		Put(other, new Vector3(-1300f, 0f, 0f), Vector3.zero);
		ship.m_fuel = ship.m_fuelMax * 0.5f;
		ship.m_health = ship.m_healthMax * 0.15f;
		ship.m_gunOverheat1 = ship.m_gunOverheatMax1 * 0.5f;
		Engine.Run(3);
		// Half fuel gives a width of 100 and 15% health gives 30, so a full bar is 200 wide. Half
		// overheat is just under 20 tall because of cooling.
		Assert.Equal(100f, Hud(0, "fuelBox").transform.localScale.x, 0);
		Assert.Equal(30f, Hud(0, "healthBox").transform.localScale.x, 0);
		Assert.InRange(Hud(0, "gunOverheatBox1").transform.localScale.y, 19f, 20f);
		// Health at 15% warns; fuel at 50% does not.
		Assert.True(Hud(0, "SpriteWarningHealthLow").activeSelf);
		Assert.False(Hud(0, "SpriteWarningFuelLow").activeSelf);
		Assert.True(Heard(scriptSFXManager.SFX_WARNING_HEALTH_LOW, 1));
		Engine.RunSeconds(1.1f);
		Assert.False(Hud(0, "SpriteWarningHealthLow").activeSelf);
		Assert.Equal("PLAYER 2", Hud(0, "ShipLabel(Clone)").GetComponentInChildren<UILabel>().text);

		Put(other, new Vector3(1500f, 0f, 0f), Vector3.zero);
		Engine.Run(3);
		GameObject indicator = Hud(0, "ShipIndicator(Clone)");
		Assert.True(indicator.activeInHierarchy);
		Assert.Equal(scriptPlayerProfiles.sm_colors[1], indicator.transform.Find("Icon").GetComponent<UISprite>().color);
		// "[-]" is NGUI's colour reset after the distance.
		Assert.EndsWith(" m[-]", Hud(0, "DistanceLabel(Clone)").GetComponentInChildren<UILabel>().text);

		Camera camera = Player(0).m_camera.GetComponent<Camera>();
		float size = camera.orthographicSize;
		Hold("buttonZoomIn", (int)(60 * 5f));
		Assert.Equal(500f, camera.orthographicSize);
		Hold("buttonZoomOut", (int)(60 * 5f));
		// Zooming out for 5 s returns to the starting size.
		Assert.Equal(size, camera.orthographicSize);

		Assert.True(Player(1).m_light.gameObject.activeSelf && !Player(0).m_light.gameObject.activeSelf);
		ship.m_gunOverheat1 = 0f;
		Player(0).SetGun1(GUN_WARP);
		Fire(2);
		// A warped ship is hidden from the other player's camera.
		Assert.Contains(ship.transform, Player(1).m_camera.GetComponent<scriptCameraLightManager>().m_hiddenTransforms);

		Press(0, "buttonExit");
		Assert.True(Engine.RunUntil(() => Application.loadedLevelName == "sceneResultsScreen", 10));
		// Exit goes through the loading screen to the results and stops the server.
		Assert.Equal("sceneLoadingScreen", Engine.LoadedScenes[Engine.LoadedScenes.Count - 2]);
		Assert.False(Network.isServer);
		Assert.Empty(Engine.Exceptions);
	}
}
