/*
 * Exercises the time-based, position-based and random enemy spawners together with the radar in a
 * built test world. Timed builds a spawner whose child marks the spawn point and whose wait list
 * names spawners whose enemy must be gone before it counts down. Radar builds a radar that gathers
 * its arrows under one object. Each test advances the clock with Host.Run or Host.Frame and checks
 * arrows and spawned enemies between steps.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class J13_SpawningTests : WorldTest
{
	RadarSystem radar;

	/// <summary>
	/// The prefab is named "E" plus the spawner's name so Enemy can find its clone, and waits lists
	/// the spawners this one waits on.
	/// </summary>
	static EnemySpawner_TimeBased Timed(string name, float x, float y, float delay, float lead, params EnemySpawner_TimeBased[] waits)
	{
		EnemySpawner_TimeBased s = new GameObject(name).AddComponent<EnemySpawner_TimeBased>();
		new GameObject("Pos").transform.parent = s.transform;
		s.transform.GetChild(0).localPosition = new Vector3(x, y, 0);
		s.enemy_prefab = Host.Prefab("E" + name);
		s.delay = delay;
		s.radar_addArrow_delay = lead;
		s.GO_offsets.AddRange(waits);
		return s;
	}

	void Radar()
	{
		radar = new GameObject("RadarSystem").AddComponent<RadarSystem>();
		radar.arrow_prefab = Host.Prefab("Arrow");
		radar.arrow_prefab.AddComponent<RotateTowards>().heading = RotateTowards.Heading.Target;
		// One object both collects the arrows and serves as the add sound, so Arrows reads its
		// children. With radius 2 an arrow sits 2 units out toward its spawn point: for (3, 4),
		// which is 5 away, that gives (1.2, 1.6).
		radar.arrows_accumulator = radar.arrowAdd_sound = new GameObject("Arrows");
		radar.arrows_radius = 2;
	}

	Transform[] Arrows() { return radar.arrows_accumulator.transform.Cast<Transform>().ToArray(); }
	/// <summary>
	/// Spawned enemies are looked up as clones parented under their own spawner.
	/// </summary>
	static Transform Enemy(Component s) { return s.transform.FindChild("E" + s.name + "(Clone)"); }

	[Fact]
	public void J13_EnemiesSpawnAtTheirDelayAfterAwaitedOnesWithRadarArrows()
	{
		EnemySpawner_TimeBased a = null, b = null;
		int events = 0;
		Host.Build(() => {
			Radar();
			a = Timed("A", 3, 4, 1, -0.5f);
			b = Timed("B", -2, 0, 0.5f, 0, a);
		});
		a.onSpawn_event.AddListener(() => events++);
		// A has delay 1 and lead -0.5, so its arrow is expected between 0.45 s and 0.55 s, half a
		// second before its enemy.
		Host.Run(0.45f);
		Assert.Empty(Arrows());
		Host.Run(0.1f);
		Transform arrow = Arrows().Single();
		Assert.Equal(new Vector3(1.2f, 1.6f, 0), arrow.position);
		// 53.13 degrees is the heading of (3, 4) from the origin, so the arrow points at its spawn
		// point.
		Assert.Equal(53.13, arrow.eulerAngles.z, 1);
		Assert.Null(Enemy(a));
		Host.Run(0.5f);
		Assert.Equal(new Vector3(3, 4, 0), Enemy(a).position);
		Assert.Equal(1, events);
		// B waits for A's enemy, so it stays away for as long as that enemy lives.
		Host.Run(1);
		Assert.Null(Enemy(b));
		Object.Destroy(Enemy(a).gameObject);
		// B's 0.5 s delay counts from the removal of A's enemy: B is still missing at 0.5 s and
		// present 0.05 s later.
		Host.Run(0.5f);
		Assert.Null(Enemy(b));
		Host.Run(0.05f);
		Transform enemy = Enemy(b);
		Assert.Equal(new Vector3(-2, 0, 0), enemy.position);
		arrow = Arrows()[1];
		Assert.Equal(new Vector3(-2, 0, 0), arrow.position);
		// The arrow turns to 90 degrees after one frame, so it keeps facing the enemy as the enemy
		// moves.
		enemy.position = new Vector3(-2, 5, 0);
		Host.Frame();
		Assert.Equal(90, arrow.eulerAngles.z, 3);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J13_WaitsForEveryAwaitedEnemy_LeadClampedAtZero_NegativeTotalNeverSpawns_DebugSkipsWaits_SpawnsAtItsMarker()
	{
		EnemySpawner_TimeBased c = null, d = null, w = null, x = null;
		Host.Build(() => {
			Radar();
			c = Timed("C", 0, -1, 0.3f, -0.5f);
			d = Timed("D", 1, 0, -1, 0);
			w = Timed("W", 1, 1, 0, 0, c, d);
			x = Timed("X", 2, 0, 0.2f, 0, d);
			x.debugMode = true;
			x.transform.position = new Vector3(5, 1, 0);
		});
		// C's lead of -0.5 outweighs its 0.3 delay but is clamped at zero, so its arrow is up
		// after one frame, and it sits at radius 2 even though C's point is only 1 away.
		Host.Frame();
		Assert.Equal(new Vector3(0, -2, 0), Arrows().Single().position);
		Host.Run(0.4f);
		Assert.NotNull(Enemy(c));
		// X waits for D, but debugMode skips the waits, so its enemy appears at its marker: (5, 1)
		// plus the local (2, 0).
		Assert.Equal(new Vector3(7, 1, 0), Enemy(x).position);
		Object.Destroy(Enemy(c).gameObject);
		// D's negative delay means it never spawns, which also holds W back after C's enemy is
		// gone, so there are two arrows in all.
		Host.Run(2);
		Assert.Null(Enemy(d));
		Assert.Null(Enemy(w));
		Assert.Equal(2, Arrows().Length);
	}

	[Fact]
	public void J13_PositionSpawnerFiresOncePastItsHeight_RandomSpawnerUntilStopped()
	{
		GameObject player = null, enemies = null;
		EnemySpawner_RandomPositionAndTime r = null;
		Host.Build(() => {
			Camera cam = new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>();
			cam.transform.position = new Vector3(0, 1, -10);
			player = new GameObject("Aircraft");
			enemies = new GameObject("EnemiesAccumulator");
			EnemySpawner_PositionBased p = new GameObject("P").AddComponent<EnemySpawner_PositionBased>();
			p.gameObject.AddComponent<SpriteRenderer>();
			p.transform.position = new Vector3(0, 5, 0);
			new GameObject("Pos").AddComponent<SpriteRenderer>().transform.position = new Vector3(1, 7, 3);
			GameObject.Find("Pos").transform.parent = p.transform;
			p.enemy_prefab = Host.Prefab("Enemy");
			r = new GameObject("R").AddComponent<EnemySpawner_RandomPositionAndTime>();
			r.transform.position = new Vector3(10, 0, 0);
			r.onStart = true;
			r.onStart_delay = 0.5f;
			r.spawnPosition_x_offsetMin = -1;
			r.spawnPosition_x_offsetMax = 1;
			r.enemy_prefabs.Add(Host.Prefab("E1"));
			r.enemy_prefabs.Add(Host.Prefab("E2"));
			r.spawnPeriod_min = 1;
			r.spawnPeriod_max = 2;
		});
		Host.Frame();
		Assert.False(GameObject.Find("Pos").GetComponent<SpriteRenderer>().enabled);
		player.transform.position = new Vector3(0, 6, 0);
		Host.Run(1);
		// The position spawner puts its enemy under EnemiesAccumulator, not under itself, and
		// fires only once.
		Assert.Equal(new Vector3(1, 3, 0), enemies.transform.GetChild(0).position);
		Assert.Equal(1, enemies.transform.childCount);
		Assert.Equal(1, r.transform.childCount);
		// Random spawns begin at 0.5 s and repeat every 1 to 2 s, so by 4 s there are 2 (0.5, 2.5)
		// to 4 (0.5, 1.5, 2.5, 3.5), each within 1 of x = 10 and using both prefabs.
		Host.Run(3);
		Transform[] spawned = r.transform.Cast<Transform>().ToArray();
		Assert.InRange(spawned.Length, 2, 4);
		Assert.All(spawned, e => Assert.InRange(e.position.x, 9, 11));
		Assert.Equal(2, spawned.Select(e => e.name).Distinct().Count());
		r.StopSpawning();
		Host.Run(3);
		Assert.Equal(spawned.Length, r.transform.childCount);
	}
}
