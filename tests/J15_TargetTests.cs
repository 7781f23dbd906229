/*
 * Tests how an EnemyTarget marker links a steering enemy to a targeted object. The marker takes
 * its name from the targeter and becomes that enemy's GoToTarget goal. It follows the targeted
 * object either while stuck to it or as a child of its marker holder, and it goes away with the
 * targeter. Probe runs its step on every Update, so a per-frame query can be sampled during a run.
 */
using UnityEngine;
using Xunit;

public class J15_TargetTests : WorldTest
{
	class Probe : MonoBehaviour
	{
		public System.Action step;
		void Update() { step(); }
	}

	[Fact]
	public void J15_TargeterSteersToItsMarkerWhichSticksFollowsReportsEntryAndDiesWithIt()
	{
		Rigidbody2D drone = null;
		Transform boss = null, bossMarkers = null;
		Host.Build(() => {
			new GameObject("EnemiesTargetsAccumulator_World");
			new GameObject("Systems").AddComponent<TemporaryObjectsCreator>();
			new GameObject("Aircraft");
			new GameObject("CamerasShaker").AddComponent<Shaker>();
			drone = new GameObject("Drone").AddComponent<Rigidbody2D>();
			drone.velocity = new Vector2(0, 5);
			drone.gameObject.AddComponent<GoToTarget>().velocityDriftAngularSpeed = 720;
			drone.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
			drone.gameObject.AddComponent<EnemyDestroyer>();
			boss = new GameObject("Boss").transform;
			boss.position = new Vector3(5, 0, 0);
			bossMarkers = new GameObject("EnemiesTargetsAccumulator_Boss").transform;
			bossMarkers.parent = boss;
		});
		Host.Frame();
		GameObject marker = new GameObject("Marker");
		marker.AddComponent<CircleCollider2D>().isTrigger = true;
		EnemyTarget target = marker.AddComponent<EnemyTarget>();
		target.SetTargeter(drone.gameObject);
		target.SetTargeted(boss.gameObject);
		Host.Frame();
		Assert.Equal("Drone_Target", marker.name);
		Assert.Same(marker, drone.GetComponent<GoToTarget>().target);
		Assert.Equal("EnemiesTargetsAccumulator_World", marker.transform.parent.name);
		target.UseStickToTarget(true);
		target.SetPosition(new Vector2(5, 3));
		Host.Frame();
		boss.position = new Vector3(6, 0, 0);
		// Stuck to the boss, the marker keeps its (0, 3) offset, so moving the boss to (6, 0)
		// carries it to (6, 3).
		Host.Frame();
		Assert.Equal(new Vector3(6, 3, 0), marker.transform.position);
		int entries = 0;
		drone.gameObject.AddComponent<Probe>().step = () => entries += target.TargeterHasEnteredTarget() ? 1 : 0;
		// The drone turns at up to 720 degrees per second toward the marker. The test expects it
		// to be inside on at least one sampled frame, but not once the run is over.
		Host.Run(1.5f);
		Assert.True(entries > 0);
		Assert.False(target.TargeterHasEnteredTarget());
		// Unsticking moves the marker under the boss's holder and removes StickToTarget, so it now
		// follows as a child: the boss at (6, 2) puts it at (6, 5).
		target.UseStickToTarget(false);
		Host.Frame();
		Assert.Same(bossMarkers, marker.transform.parent);
		Assert.Null(marker.GetComponent<StickToTarget>());
		boss.position = new Vector3(6, 2, 0);
		Host.Frame();
		Assert.Equal(new Vector3(6, 5, 0), marker.transform.position);
		drone.GetComponent<EnemyDestroyer>().DestroySelfWithoutEffects();
		Host.Frame();
		// A destroyed Unity object compares equal to null, so this confirms the marker went away
		// with its targeter.
		Assert.True(marker == null);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J15_GoToTargetTurnsAtMostItsRateKeepingSpeed_FindsItsTargetByName_MarkerPlacedRelative_UnstuckBeforeStartFollows()
	{
		Rigidbody2D body = null;
		Transform far = null, boss = null, bossMarkers = null;
		EnemyTarget target = null;
		Host.Build(() => {
			new GameObject("EnemiesTargetsAccumulator_World");
			far = new GameObject("Far").transform;
			far.position = new Vector3(0, 1000, 0);
			body = new GameObject("Drone").AddComponent<Rigidbody2D>();
			body.velocity = new Vector2(5, 0);
			GoToTarget go = body.gameObject.AddComponent<GoToTarget>();
			go.targetName = "Far";
			boss = new GameObject("Boss").transform;
			boss.position = new Vector3(-4, 0, 0);
			bossMarkers = new GameObject("EnemiesTargetsAccumulator_Boss").transform;
			bossMarkers.parent = boss;
		});
		// Far lies 90 degrees off the drone's heading. With no rate set, reaching 45 degrees after
		// 0.5 s at an unchanged speed of 5 is a turn of 90 degrees per second.
		Host.Run(0.5f);
		Assert.Equal(5, body.velocity.magnitude, 3);
		Assert.Equal(45, HelperFunctions.GetAngle(body.velocity), 1);
		target = new GameObject("M").AddComponent<EnemyTarget>();
		target.SetTargeter(body.gameObject);
		target.SetTargeted(boss.gameObject);
		// This call places the point relative to the targeted boss, (-4, 0) plus (1, 1); the next
		// places it relative to the targeter.
		target.SetPosition(new Vector2(1, 1), true, false, false);
		Assert.Equal(new Vector3(-3, 1, 0), target.transform.position);
		target.SetPosition(new Vector2(0, 2), false, true, false);
		Assert.Equal(body.transform.position + new Vector3(0, 2, 0), target.transform.position);
		// Unsticking before any frame has run the marker's Start still moves it under the boss's
		// holder.
		target.UseStickToTarget(false);
		Host.Frame();
		Assert.Same(bossMarkers, target.transform.parent);
	}
}
