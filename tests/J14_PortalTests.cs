/*
 * Checks that an enemy leaving an OffscreenDestroyer zone makes a single portal under the
 * TemporaryObjectsCreator object. The portal sits on the screen edge matching where the enemy
 * started and is rotated to face the playfield. Leaving builds the camera, a 2-by-2 trigger zone
 * centred on the enemy's start, and the moving enemy that carries the portal prefab.
 */
using UnityEngine;
using Xunit;

public class J14_PortalTests : WorldTest
{
	// Camera at z -10 with a 60 degree view and 16:9: the playfield is 20.528 x 11.547 on z = 0.
	static Rigidbody2D Leaving(float x, float y, float vx, float vy, out Transform systems)
	{
		Rigidbody2D body = null;
		Transform s = null;
		Host.Build(() => {
			new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
			s = new GameObject("Systems").AddComponent<TemporaryObjectsCreator>().transform;
			GameObject zone = new GameObject("Zone") { tag = "OffscreenDestroyer" };
			zone.AddComponent<BoxCollider2D>().isTrigger = true;
			zone.transform.position = new Vector3(x, y, 0);
			zone.transform.localScale = new Vector3(2, 2, 1);
			body = new GameObject("Enemy").AddComponent<Rigidbody2D>();
			body.gameObject.AddComponent<CircleCollider2D>().radius = 0.2f;
			body.position = new Vector2(x, y);
			body.velocity = new Vector2(vx, vy);
			body.gameObject.AddComponent<EnemyPortal>().portalPrefab = Host.Prefab("Portal");
		});
		systems = s;
		return body;
	}

	[Fact]
	public void J14_PortalAppearsOnceOnTheSideTheEnemyLeftByFacingInward()
	{
		Transform systems;
		Rigidbody2D enemy = Leaving(13, 1, -10, 0, out systems);
		// The 0.2-radius enemy clears the zone's edge at x = 12 after moving 1.2 units, about 0.12
		// s at speed 10, so the portal comes between the two checks.
		Host.Run(0.05f);
		Assert.Equal(0, systems.childCount);
		Host.Run(0.2f);
		Transform portal = systems.GetChild(0);
		Assert.Equal("Portal(Clone)", portal.name);
		// 10.264 is half the playfield width, so the portal sits on the right edge at the enemy's
		// height.
		Assert.Equal(10.264, portal.position.x, 3);
		Assert.Equal(1, portal.position.y, 3);
		Assert.Equal(90, portal.eulerAngles.z, 3);
		// Re-entering the zone and leaving it again makes no second portal.
		enemy.position = new Vector2(13, 1);
		Host.Run(0.5f);
		Assert.Equal(1, systems.childCount);
		Assert.Empty(Host.errors);
	}

	[Theory]
	[InlineData(-13, 1, 10, 0, -10.264, 1, 270)]
	[InlineData(1, 8, 0, -10, 1, 5.7735, 180)]
	[InlineData(1, -8, 0, 10, 1, -5.7735, 0)]
	[InlineData(13, 8, 0, -10, 13, 5.7735, 180)]
	public void J14_SideComesFromTheStartAndCornersCountAsTopOrBottom(float x, float y, float vx, float vy, double px, double py, double angle)
	{
		Transform systems;
		// A start past both the right and the top edge still yields a top portal at the start x of
		// 13. Top and bottom portals sit at y ±5.7735, half the playfield height.
		Leaving(x, y, vx, vy, out systems);
		Host.Run(0.3f);
		Transform portal = systems.GetChild(0);
		Assert.Equal(px, portal.position.x, 3);
		Assert.Equal(py, portal.position.y, 3);
		Assert.Equal(angle, portal.eulerAngles.z, 3);
	}
}
