using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// AI bots in a local match (tests/InGameScene.cs builds sceneInGame): one test per job.
public class BotTests : GameTest
{
	/// <summary>
	/// Width of one navigation cell. Cell() and the coordinate maths in these tests divide by it.
	/// </summary>
	const float CELL = scriptNavigationEngine.CELL_RADIUS * 2f;

	// Cell centres of this level's grid fall on x = 40 + 160 i, y = 80 + 160 j (the floor's box
	// and two cells round it): a stone floor, a thin grass bar, a water pool, a star, a mine and a gravity field.
	const string GRID_LEVEL = "cam;0;0;1600;scr;1;1;gra;40;bim;0;bgm;4;aA;0;-700;1;1;4;-1000;-100;1000;-100;1000;100;-1000;100;" +
		"aA;-440;80;0;1;4;-60;-20;60;-20;60;20;-60;20;aA;520;80;6;1;4;-100;-100;100;-100;100;100;-100;100;" +
		"a3+;40;400;9;30;0;2;a3+;-760;400;12;20;0;2;a3+;40;-240;11;40;0;2;a1+;-800;-500;0;a1+;800;-500;0;";

	// A box of border stone with a pillar up from the middle of the floor, and one base on the left.
	const string ARENA = "cam;0;0;1600;scr;1;1;gra;40;bim;0;bgm;4;aA;0;-800;2;1;4;-1500;-100;1500;-100;1500;100;-1500;100;" +
		"aA;0;800;2;1;4;-1500;-100;1500;-100;1500;100;-1500;100;aA;-1400;0;2;1;4;-100;-700;100;-700;100;700;-100;700;" +
		"aA;1400;0;2;1;4;-100;-700;100;-700;100;700;-100;700;aA;0;-300;2;1;4;-100;-400;100;-400;100;400;-100;400;" +
		"a2;-1000;-692;0;50;!b;a1+;-800;300;0;a1+;1200;-600;0;";

	/// <summary>
	/// Row-major index into the grid arrays. A point 2.5 cells right of m_mapMinX and 1.2 cells
	/// above m_mapMinY is row 1, column 2, so index m_mapNX + 2. The int cast truncates toward
	/// zero, so the point must lie inside the grid.
	/// </summary>
	static int Cell(scriptNavigationEngine nav, float x, float y)
	{
		return (int)((y - nav.m_mapMinY) / CELL) * nav.m_mapNX + (int)((x - nav.m_mapMinX) / CELL);
	}

	/// <summary>
	/// The button is held for two frames, then released, so the next Fire starts a new press.
	/// </summary>
	static void Fire(int seat, int gun)
	{
		InGameScene.Player(seat).SetGun1(gun);
		InGameScene.Press(seat, "buttonWeapon1", true);
		Engine.Run(2);
		InGameScene.Press(seat, "buttonWeapon1", false);
	}

	// The grid, built in steps while a bot plays: land other than water, stars and mines block
	// their cells; a gravity field costs 100 over a disc of 13 x its scale; an explosion that carves
	// land and a mine's death re-test their cells, and the gravity field's cost stays.
	[Fact]
	public void TheGridBlocksLandStarsAndMinesAndIsRetestedAfterExplosions()
	{
		InGameScene.StartLocalMatch(1, 1, -1, GRID_LEVEL);
		scriptNavigationEngine nav = Object.FindObjectOfType<scriptNavigationEngine>();
		// Restarting the build from its first state lets the loop below record every step of it.
		nav.m_state = scriptNavigationEngine.STATE_INIT_0;
		List<int> states = new List<int>();
		for (int i = 0; i < 5; i++)
		{
			Engine.Step(Time.fixedDeltaTime);
			states.Add(nav.m_state);
		}
		Assert.Equal(new[] { 1, 1, 1, 2, 3 }, states);	// allocated, then 16 x 11 cells at 64 a step, then the costs
		Assert.Equal(16 * 11, nav.m_map.Length);
		// These read the fields on each call, so later checks see the grid as it is at that
		// moment.
		System.Func<float, float, bool> blocked = (x, y) => nav.m_map[Cell(nav, x, y)];
		System.Func<float, float, float> expense = (x, y) => nav.m_expense[Cell(nav, x, y)];
		Assert.True(blocked(0f, -720f) && blocked(-440f, 80f) && blocked(40f, 400f) && blocked(-760f, 400f));
		Assert.False(blocked(520f, 80f) || blocked(40f, -240f) || blocked(-440f, 240f) || blocked(0f, -400f));
		Assert.Equal(100f, expense(40f, -240f));
		// The offsets are whole cells from the field's centre cell. 3 across and (-2, 2), about
		// 2.8 cells away, are inside the disc. 4 across and (-3, 2), about 3.6 cells away, are
		// outside. So the radius lies between 3 and 3.6 cells.
		Assert.Equal(100f, expense(40f + 3f * CELL, -240f));
		Assert.Equal(100f, expense(40f - 2f * CELL, -240f + 2f * CELL));
		Assert.Equal(0f, expense(40f + 4f * CELL, -240f));
		Assert.Equal(0f, expense(40f - 3f * CELL, -240f + 2f * CELL));

		// A big rocket from above takes the grass bar away; the cells round the blast are re-tested.
		InGameScene.Put(InGameScene.Ship(0), new Vector3(-440f, 300f, 0f), Vector3.zero, 180f);
		Fire(0, scriptGameController.GUN_BIG_ROCKET);
		Engine.Run(30);
		Assert.DoesNotContain(scriptLand.sm_instances, t => t.GetComponent<scriptLand>().m_type == scriptLand.TYPE_GRASS);
		Assert.False(blocked(-440f, 80f));
		Assert.Equal(100f, expense(40f - 2f * CELL, -240f + 2f * CELL));

		// A ship touching the mine sets it off; its cell is free.
		InGameScene.Put(InGameScene.Ship(0), new Vector3(-760f, 340f, 0f), new Vector3(0f, 200f, 0f));
		Engine.Run(20);
		Assert.DoesNotContain(InGameScene.All<scriptEditorPhysicsObject>(), o => o.m_type == scriptEditorPhysicsObject.TYPE_MINE);
		Assert.False(blocked(-760f, 400f));
		Assert.Empty(Engine.Exceptions);
	}

	// The path finder on a grid of 40 x 30 cells made here: a wall across all but the top two rows
	// between start and goal. The search takes several fixed steps (state 1), then gives the path
	// goal first (state 2): neighbouring free cells over the wall's end to the start's cell; with the
	// wall closed it reports no path (state 3).
	[Fact]
	public void AStarFindsAPathRoundAWallOverSeveralStepsOrReportsNone()
	{
		scriptNavigationEngine nav = null;
		scriptAStar aStar = null;
		Engine.Build(() =>
		{
			nav = InGameScene.Go("NavigationEngine").AddComponent<scriptNavigationEngine>();
			aStar = InGameScene.Go("Player").AddComponent<scriptAStar>();
		});
		// This grid is built by hand and marked ready, so the path finder uses it with no
		// grid-building steps.
		nav.m_mapNX = 40;
		nav.m_mapNY = 30;
		nav.m_mapMinX = -3200f;
		nav.m_mapMinY = -2400f;
		nav.m_map = new bool[40 * 30];
		nav.m_expense = new float[40 * 30];
		nav.m_state = scriptNavigationEngine.STATE_READY;
		// The wall fills column 20 in rows 0 to 27, leaving rows 28 and 29 as the only way past.
		for (int y = 0; y < 28; y++)
			nav.m_map[y * 40 + 20] = true;
		// These give the centre of a column or row.
		System.Func<int, float> cx = x => -3200f + x * CELL + CELL * 0.5f;
		System.Func<int, float> cy = y => -2400f + y * CELL + CELL * 0.5f;

		aStar.FindPath(cx(5) + 30f, cy(2) - 20f, cx(35) + 10f, cy(2) + 5f);
		// FindPath only starts the search. It is still running right after the call and after one
		// step.
		Assert.Equal(scriptAStar.STATE_SEARCHING, aStar.m_state);
		Engine.Step(Time.fixedDeltaTime);
		Assert.Equal(scriptAStar.STATE_SEARCHING, aStar.m_state);
		Assert.True(Engine.RunUntil(() => aStar.m_state != scriptAStar.STATE_SEARCHING, 30));
		Assert.Equal(scriptAStar.STATE_FOUND, aStar.m_state);
		int n = aStar.m_pathLength;
		Assert.Equal(new Vector2(cx(35) + 10f, cy(2) + 5f), new Vector2(aStar.m_pathX[0], aStar.m_pathY[0]));
		Assert.Equal(new Vector2(cx(5), cy(2)), new Vector2(aStar.m_pathX[n - 1], aStar.m_pathY[n - 1]));
		// Point 0 is the exact goal, not a cell centre. It is left out of the cell test, and the
		// step from it to point 1 is left out of the neighbour test.
		for (int i = 1; i < n; i++)
		{
			int x = (int)((aStar.m_pathX[i] + 3200f) / CELL), y = (int)((aStar.m_pathY[i] + 2400f) / CELL);
			Assert.False(nav.m_map[y * 40 + x]);
			if (i > 1)
				Assert.True(Mathf.Abs(aStar.m_pathX[i] - aStar.m_pathX[i - 1]) <= CELL && Mathf.Abs(aStar.m_pathY[i] - aStar.m_pathY[i - 1]) <= CELL);
		}
		// Somewhere on the path, it crosses the wall's column in row 28 or 29.
		Assert.Contains(Enumerable.Range(0, n), i => aStar.m_pathX[i] == cx(20) && aStar.m_pathY[i] >= cy(28));
		// Each step moves at most one row. The path climbs from row 2 to row 28 and comes back
		// down, so it takes at least 52 steps. The upper bound allows ten points of slack.
		Assert.InRange(n, 2 * 26, 2 * 26 + 10);

		// Closing rows 28 and 29 seals the wall from floor to top, so no path exists.
		nav.m_map[28 * 40 + 20] = nav.m_map[29 * 40 + 20] = true;
		aStar.FindPath(cx(5), cy(2), cx(35), cy(2));
		Assert.True(Engine.RunUntil(() => aStar.m_state != scriptAStar.STATE_SEARCHING, 30));
		Assert.Equal(scriptAStar.STATE_FAILED, aStar.m_state);
		Assert.Empty(Engine.Exceptions);
	}

	// A bot waits its start time, gets a path to the enemy (goal end first), follows it over the
	// pillar, faces the enemy and fires; short of fuel it flies to the level's one base, docks until
	// full and goes for the enemy again; held still for 10 s it self-destructs, and in an internet
	// match (the host's bots share its network ID) its death is marked where the bot died.
	[Fact]
	public void ABotChasesAndFiresRefuelsAtTheBaseAndSelfDestructsWhenStuck()
	{
		InGameScene.StartLocalMatch(1, 1, -1, ARENA);
		scriptPlayer bot = InGameScene.Player(1);
		scriptRocketShip ship = InGameScene.Ship(1), enemy = InGameScene.Ship(0);
		enemy.GetComponent<Rigidbody>().isKinematic = true;	// a sitting target
		InGameScene.Put(enemy, new Vector3(1200f, -675f, 0f), Vector3.zero);
		InGameScene.Put(ship, new Vector3(-800f, 300f, 0f), Vector3.zero);
		Assert.True(bot.m_ai);
		Assert.InRange(bot.m_aiStartWaitS, 2f, 4f);
		Assert.True(Engine.RunUntil(() => bot.m_aiState != 0, 300));
		// The ship's alive time shows that the bot leaves state 0 within 0.05 s of its wait
		// running out.
		Assert.InRange(ship.m_aliveTimeS, bot.m_aiStartWaitS, bot.m_aiStartWaitS + 0.05f);

		Assert.True(Engine.RunUntil(() => bot.m_aiState == 3, 10));
		int n = bot.m_pathLength;
		Assert.Equal(new Vector2(1200f, -675f), new Vector2(bot.m_pathX[0], bot.m_pathY[0]));
		Assert.True(Vector2.Distance(new Vector2(bot.m_pathX[n - 1], bot.m_pathY[n - 1]), ship.transform.position) < CELL);
		Assert.Contains(Enumerable.Range(0, n), i => Mathf.Abs(bot.m_pathX[i]) < CELL && bot.m_pathY[i] > 100f);
		// This records the height at the moment the ship first crosses near x = 0, which is where
		// it passes over the pillar.
		float fuel = ship.m_fuel, yOverPillar = float.NaN;
		Assert.True(Engine.RunUntil(() =>
		{
			if (float.IsNaN(yOverPillar) && Mathf.Abs(ship.transform.position.x) < 20f)
				yOverPillar = ship.transform.position.y;
			return bot.m_aiState == 4;
		}, 600));
		Assert.True(yOverPillar > 125f);
		Assert.True(ship.m_fuel < fuel);
		Assert.True(Vector3.Distance(ship.transform.position, enemy.transform.position) < 1300f);
		Assert.True(Engine.RunUntil(() => InGameScene.All<scriptBullet>().Any(b => b.m_owner == ship.transform), 300));
		// The angle wraps at 360. Within 5 degrees either side of the nose reads as below 5 or
		// above 355.
		float aim = scriptMisc.GetAngle(enemy.transform.position - ship.transform.position, ship.transform.up);
		Assert.True(aim < 5f || aim > 355f);

		// Setting fuel to a fifth of the maximum makes the bot switch to going for the base (state
		// 7).
		ship.m_fuel = ship.m_fuelMax * 0.2f;
		scriptBase.sm_instances.Single().GetComponent<scriptBase>().m_refuelHealthSpeed = 10f;	// a dock of over 10 s is not being stuck
		Assert.True(Engine.RunUntil(() => bot.m_aiState == 7, 10));
		Assert.Equal(scriptBase.sm_instances.Single(), bot.m_aiTargetBase);
		Assert.True(Engine.RunUntil(() => ship.m_landed, 900));
		Assert.True(Vector2.Distance(ship.transform.position, bot.m_aiTargetBase.position) < 80f);
		// A state below 5 means the bot has left the base and gone back to hunting.
		Assert.True(Engine.RunUntil(() => bot.m_aiState < 5, 600));
		Assert.InRange(ship.m_fuel, ship.m_fuelMax - 0.1f, ship.m_fuelMax);
		Assert.Equal(ship.m_healthMax, ship.m_health);
		Assert.True(Engine.RunUntil(() => bot.m_aiState == 3, 30));

		ship.GetComponent<Rigidbody>().isKinematic = true;	// wedged
		// In internet mode the death is written to the match data, which the last assert reads.
		scriptPlayTypeSelectionManager.sm_mode = scriptPlayTypeSelectionManager.MODE_INTERNET;
		Vector3 wedged = ship.transform.position;
		float time = Time.time;
		Assert.True(Engine.RunUntil(() => ship == null, 700));
		// The ship is held still for 10 s before it self-destructs. The extra 0.2 s allows for the
		// step on which it is destroyed.
		Assert.InRange(Time.time - time, 10f, 10.2f);
		// The ship now compares equal to null, yet this line still reads its fields.
		Assert.True(ship.m_suicidePressed);
		Assert.True(Vector3.Distance(wedged, scriptMatchData.GetPlayerWithID(Network.player.ToString(), 1).m_lastKilledPosition) < 1f);
		Assert.Empty(Engine.Exceptions);
	}
}
