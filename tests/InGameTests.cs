using System.Linq;
using UnityEngine;
using Xunit;

// A local match (tests/InGameScene.cs builds sceneInGame): one test per job.
public class InGameTests : GameTest
{
	// Level load: the built-in level's polygons become land pieces, its bases, spawn points and
	// objects appear, each local player gets a ship at a spawn point with the camera on it, and
	// gravity is the level's; a generated level loads the same way.
	[Fact]
	public void ABuiltInAndAGeneratedLevelLoadWithShipsAtSpawnPoints()
	{
		InGameScene.StartLocalMatch(2, 0, 1);
		Engine.Run(2);
		Assert.Equal(10, scriptLand.sm_instances.Count);
		foreach (Transform t in scriptLand.sm_instances)
		{
			Mesh mesh = t.GetComponent<MeshFilter>().sharedMesh;
			Assert.Equal(6, mesh.triangles.Length);
			Assert.Equal(6, t.GetComponent<MeshCollider>().sharedMesh.triangles.Length);
			Assert.Equal(mesh.bounds.size.x, t.GetComponent<scriptLand>().m_aabb.width, 1);
		}
		Assert.Empty(GameObject.FindGameObjectsWithTag("Polygon"));
		Assert.Equal(new[] { 0, 0, 1 }, scriptBase.sm_instances.Select(b => b.GetComponent<scriptBase>().m_type).OrderBy(x => x));
		Assert.All(scriptBase.sm_instances, b => Assert.NotNull(b.GetComponent<scriptBase>().m_building));
		Assert.Equal(8, scriptSpawnPoint.sm_instancesPlayer.Count);
		Assert.Equal(new[] { 0, 6, 7, 8 }, scriptEditorPhysicsObject.sm_instances.Select(o => o.GetComponent<scriptEditorPhysicsObject>().m_type).OrderBy(x => x));
		for (int seat = 0; seat < 2; seat++)
		{
			Transform ship = InGameScene.Player(seat).m_rocketShip;
			Assert.Contains(scriptSpawnPoint.sm_instancesPlayer, sp => sp.position.x == ship.position.x);
			Assert.True(Vector2.Distance(ship.position, InGameScene.Player(seat).m_camera.position) < 5f);
		}
		Assert.NotEqual(InGameScene.Ship(0).transform.position.x + InGameScene.Ship(0).transform.position.y * 7, InGameScene.Ship(1).transform.position.x + InGameScene.Ship(1).transform.position.y * 7);
		Assert.Equal(new Vector3(0f, -40f, 0f), Physics.gravity);

		InGameScene.StartLocalMatch(1, 0, -100, "0;2;2;1;1;0");
		Engine.Run(2);
		Assert.True(scriptLand.sm_instances.Count > 10);
		Assert.True(scriptSpawnPoint.sm_instancesPlayer.Count >= 2);
		Assert.Contains(scriptEditorPhysicsObject.sm_instances, o => o.GetComponent<scriptEditorPhysicsObject>().m_type == 13);
		Assert.NotNull(InGameScene.Ship(0));
		Assert.Equal(new Vector3(0f, -60f, 0f), Physics.gravity);
		Assert.Empty(Engine.Exceptions);
	}

	// Flying: the thrust button and the keyboard axis accelerate the ship along its heading by the
	// fuel they burn; with no fuel the thrust is a fifth; the turn button and axis turn it.
	[Fact]
	public void ThrustBurnsFuelAlongTheHeadingAndTheShipTurns()
	{
		InGameScene.StartLocalMatch(1, 0);
		scriptRocketShip ship = InGameScene.Ship(0);
		Rigidbody body = ship.GetComponent<Rigidbody>();
		float thrust = ship.m_thrustPower * 100f;

		InGameScene.Put(ship, Vector3.zero, Vector3.zero, 90f);	// heading left
		float fuel = ship.m_fuel, time = Time.time;
		InGameScene.Press(0, "buttonThrust", true);
		Engine.Run(20);
		InGameScene.Press(0, "buttonThrust", false);
		float burnt = fuel - ship.m_fuel;
		Assert.Equal(Time.time - time, burnt, 3);
		Assert.Equal(-thrust * burnt, body.velocity.x, 0);
		Assert.Equal(-40f * burnt, body.velocity.y, 1);

		InGameScene.Put(ship, Vector3.zero, Vector3.zero, 0f);	// heading up, by the keyboard
		fuel = ship.m_fuel;
		time = Time.time;
		Input.SetAxis("Keyboard - Vertical", 1f);
		Engine.Run(20);
		Input.SetAxis("Keyboard - Vertical", 0f);
		burnt = fuel - ship.m_fuel;
		Assert.True(burnt > 0.2f);
		Assert.Equal(thrust * burnt - 40f * (Time.time - time), body.velocity.y, 0);

		InGameScene.Put(ship, Vector3.zero, Vector3.zero, 0f);
		ship.m_fuel = 0f;
		time = Time.time;
		InGameScene.Press(0, "buttonThrust", true);
		Engine.Run(20);
		InGameScene.Press(0, "buttonThrust", false);
		Assert.Equal((thrust * 0.2f - 40f) * (Time.time - time), body.velocity.y, 0);

		float angle = ship.transform.eulerAngles.z;
		time = Time.time;
		InGameScene.Press(0, "buttonTurnLeft", true);
		Engine.Run(10);
		InGameScene.Press(0, "buttonTurnLeft", false);
		Assert.Equal(angle + ship.m_turnSpeed * 60f * (Time.time - time), ship.transform.eulerAngles.z, 1);
		angle = ship.transform.eulerAngles.z;
		Input.SetAxis("Keyboard - Horizontal", 1f);
		Engine.Run(10);
		Input.SetAxis("Keyboard - Horizontal", 0f);
		Assert.True(ship.transform.eulerAngles.z < angle - 20f);
		Assert.Empty(Engine.Exceptions);
	}
}
