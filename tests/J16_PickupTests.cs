/*
 * Tests the pickups around the player's aircraft. A gunner pickup switches which gunner is active,
 * and a shield pickup spawns only while the shield stays off and then turns it on. Pickup wrappers
 * that touch each other change layer and swap their child objects. Scene builds the camera, the
 * TemporaryObjectsCreator, the Player-tagged aircraft with one active and one inactive gunner, the
 * shield, and a spawner whose pickup homes in on the Aircraft. Pickups created at the origin
 * overlap the aircraft at once.
 */
using UnityEngine;
using Xunit;

public class J16_PickupTests : WorldTest
{
	Transform systems, gunners, spawner;
	PlayerShield shields;

	// The aircraft (tagged Player) at the camera's centre with gunners A (on) and B (off), the shield and its spawner.
	void Scene(bool shieldOn)
	{
		Host.Build(() => {
			new GameObject("Cam") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
			TemporaryObjectsCreator creator = new GameObject("Systems").AddComponent<TemporaryObjectsCreator>();
			systems = creator.transform;
			GameObject aircraft = new GameObject("Aircraft") { tag = "Player" };
			aircraft.AddComponent<Rigidbody2D>();
			aircraft.AddComponent<CircleCollider2D>();
			gunners = new GameObject("Gunners").transform;
			gunners.parent = aircraft.transform;
			new GameObject("GunA").transform.parent = gunners;
			new GameObject("GunB").transform.parent = gunners;
			gunners.GetChild(1).gameObject.SetActive(false);
			shields = new GameObject("Shields").AddComponent<PlayerShield>();
			// The shield and both its sound groups are one object, so the shield's state is read
			// from that object's activeSelf.
			shields.shield = shields.enabling_soundGroup = shields.disabling_soundGroup = new GameObject("Shield");
			shields.shield.transform.parent = shields.transform;
			shields.shield.SetActive(shieldOn);
			shields.movementTrail_shieldON = new GameObject("TrailOn");
			shields.movementTrail_shieldOFF = new GameObject("TrailOff");
			shields.temporaryObjectsCreator = creator;
			shields.loadUp_prefab = Host.Prefab("LoadUp");
			shields.screenLoadUp_prefab = Host.Prefab("ScreenLoadUp");
			shields.shieldActivated = shieldOn;
			ShieldSpawner s = new GameObject("ShieldSpawner").AddComponent<ShieldSpawner>();
			// Equal minimum and maximum give a fixed 1 s spawn delay, which the timing checks rely
			// on.
			s.spawn_minDelay = s.spawn_maxDelay = 1;
			GameObject p = s.shieldProvider_prefab = Pickup("ShieldPickup");
			ShieldProvider provider = p.AddComponent<ShieldProvider>();
			provider.worldCollider = p.AddComponent<BoxCollider2D>();
			provider.attachedSpriteRenderers.Add(p.GetComponent<SpriteRenderer>());
			provider.sucking_duration = 0.2f;
			// With both set to 5, the turn-rate test expects the pickup's rate to top out at 5.
			provider.distanceFromAircraft_2 = provider.velocityShift_2 = 5;
			p.AddComponent<GoToTarget>().targetName = "Aircraft";
			spawner = s.transform;
		});
	}

	static GameObject Pickup(string name)
	{
		GameObject p = Host.Prefab(name);
		p.AddComponent<Rigidbody2D>();
		p.AddComponent<CircleCollider2D>().isTrigger = true;
		p.AddComponent<SpriteRenderer>();
		p.AddComponent<Kick>().strength = 1;
		return p;
	}

	GameObject GunnerPickup(string gunner)
	{
		GameObject p = Pickup("GunnerPickup");
		GunnerProvider g = p.AddComponent<GunnerProvider>();
		g.targetGunnerName = gunner;
		g.sucking_duration = 0.2f;
		g.loadUp_prefab = shields.loadUp_prefab;
		g.screenLoadUp_prefab = shields.screenLoadUp_prefab;
		// Returns a live instance at the origin that shares the shield's load-up prefabs.
		return Object.Instantiate(p);
	}

	[Fact]
	public void J16_GunnerPickupSwapsTheGunner_ShieldPickupSpawnsWhileOffAndTurnsItOn()
	{
		Scene(false);
		GameObject pickup = GunnerPickup("GunB");
		// Within 0.05 s the pickup makes GunB the active gunner in place of GunA, and it is gone
		// after its 0.2 s suck.
		Host.Run(0.05f);
		Assert.False(gunners.GetChild(0).gameObject.activeSelf);
		Assert.True(gunners.GetChild(1).gameObject.activeSelf);
		Host.Run(0.3f);
		Assert.True(pickup == null);
		Assert.False(shields.shield.activeSelf);
		Assert.Equal(0, spawner.childCount);
		// One second after the start the shield pickup appears under the spawner, because the
		// shield is off. On the next frame its touch turns the shield and its on-trail on.
		Host.Run(0.75f);
		Assert.Equal(1, spawner.childCount);
		Host.Frame();
		Assert.True(shields.shieldActivated);
		Assert.True(shields.shield.activeSelf);
		Assert.True(shields.movementTrail_shieldON.activeSelf);
		Assert.False(shields.movementTrail_shieldOFF.activeSelf);
		Host.Run(0.5f);
		Assert.Equal(0, spawner.childCount);
		// A gunner pickup leaves two objects under Systems, as the next test shows, which leaves
		// six for the shield pickup.
		Assert.Equal(2 + 6, systems.childCount);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J16_APickupTouchedTwiceAtOnceIsTakenOnce_AndReactivatesAnAlreadyActiveTarget()
	{
		Scene(true);
		// A second aircraft collider lets the pickup touch the aircraft twice in one step.
		GameObject second = new GameObject("Player_WorldCollider");
		second.AddComponent<CircleCollider2D>();
		second.transform.parent = gunners.parent;
		gunners.GetChild(0).gameObject.SetActive(false);
		gunners.GetChild(1).gameObject.SetActive(true);
		GunnerPickup("GunB");
		Host.Run(0.05f);
		Assert.False(gunners.GetChild(0).gameObject.activeSelf);
		Assert.True(gunners.GetChild(1).gameObject.activeSelf);
		// Two objects under Systems show the pickup was taken only once, and GunB, already active,
		// stays active.
		Assert.Equal(2, systems.childCount);
	}

	[Fact]
	public void J16_ShieldSpawnsOnlyWhileTheShieldStaysOff()
	{
		Scene(true);
		Host.Run(2);
		// While the shield is on, nothing spawns and Systems stays empty for 2 s.
		Assert.Equal(0, spawner.childCount + systems.childCount);
		shields.DisableShield();
		Host.Run(0.5f);
		// Re-enabling after 0.5 s cancels the pending spawn, so nothing has come 1.1 s after the
		// first disable.
		shields.EnableShield();
		Host.Run(0.6f);
		Assert.Equal(0, spawner.childCount);
		shields.DisableShield();
		// The 1 s delay restarts at each disable: nothing at 0.9 s, and a pickup at 1.1 s.
		Host.Run(0.9f);
		Assert.Equal(0, spawner.childCount);
		Host.Run(0.2f);
		Assert.Equal(1, spawner.childCount);
	}

	[Fact]
	public void J16_ShieldPickupTurnRateFollowsDistanceClamped_WorldColliderBackASecondAfterLeavingABorder()
	{
		Scene(true);
		GameObject prefab = spawner.GetComponent<ShieldSpawner>().shieldProvider_prefab;
		prefab.GetComponent<Kick>().strength = 0;
		// With no kick to move them, near's turn rate matches its spawn radius of 3, while far's
		// radius of 9 is capped at 5.
		prefab.GetComponent<ShieldProvider>().spawningRadius = 3;
		GoToTarget near = Object.Instantiate(prefab).GetComponent<GoToTarget>();
		prefab.GetComponent<ShieldProvider>().spawningRadius = 9;
		ShieldProvider far = Object.Instantiate(prefab).GetComponent<ShieldProvider>();
		Host.Frame();
		Assert.Equal(3, near.velocityDriftAngularSpeed, 3);
		Assert.Equal(5, far.GetComponent<GoToTarget>().velocityDriftAngularSpeed);
		// Far sits inside a Border trigger, then moves 5 up out of it with its world collider off.
		// The collider comes back between 0.9 s and 1.1 s after leaving.
		new GameObject("B") { tag = "Border" }.AddComponent<BoxCollider2D>().isTrigger = true;
		GameObject.Find("B").transform.position = far.transform.position;
		Host.Run(0.05f);
		far.worldCollider.enabled = false;
		far.transform.position += new Vector3(0, 5, 0);
		Host.Run(0.9f);
		Assert.False(far.worldCollider.enabled);
		Host.Run(0.2f);
		Assert.True(far.worldCollider.enabled);
	}

	[Fact]
	public void J16_WrappersMatureOnTouchingEachOtherAndReleaseTheirProvider()
	{
		// Registers layer 9 under the name the wrappers switch to.
		LayerMask.names["Mature"] = 9;
		GunnerProviderWrapper[] w = new GunnerProviderWrapper[2];
		Transform holder = null;
		Host.Build(() => {
			holder = new GameObject("Holder").transform;
			for (int i = 0; i < 2; i++) {
				w[i] = new GameObject("W") { tag = "GunnerProviderWrapper" }.AddComponent<GunnerProviderWrapper>();
				w[i].gameObject.AddComponent<Rigidbody2D>();
				w[i].gameObject.AddComponent<CircleCollider2D>();
				w[i].transform.parent = holder;
				// The wrappers are 0.5 apart with default radii of 0.5, so they overlap from the
				// start.
				w[i].transform.position = new Vector3(i * 0.5f, 2, 0);
				w[i].immature_GO = new GameObject("Immature");
				w[i].mature_GO = new GameObject("Mature");
				w[i].mature_GO.SetActive(false);
				w[i].mature_collisionLayerName = "Mature";
				w[i].gunnerProvider_prefab = Host.Prefab("GP");
			}
		});
		Host.Run(0.05f);
		Assert.All(w, x => Assert.Equal(9, x.gameObject.layer));
		Assert.All(w, x => Assert.False(x.immature_GO.activeSelf));
		Assert.All(w, x => Assert.True(x.mature_GO.activeSelf));
		// The provider appears under the wrapper's parent, at the wrapper's position.
		w[1].InstantiateGunnerProvider();
		Transform provider = holder.FindChild("GP(Clone)");
		Assert.Equal(new Vector3(0.5f, 2, 0), provider.position);
	}
}
