/*
 * Exercises the player gunner through its whole behaviour. It covers slots firing at their rate
 * along their angle, with recoil, shake and shockwaves, and heat rising into overheating with
 * vulnerable bullets, then cooling after a delay. It also covers the timed fake shoot axis, slots
 * turning with the aircraft, and per-slot sounds. Scene builds the camera, systems, sound groups
 * and the aircraft with its gunner in one Host.Build, Bullet supplies each slot's prefab, and a
 * following frame starts it all.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class J07_ShootingTests : WorldTest
{
	/// <summary>
	/// Sound groups are children of the MasterAudio object, and tests later find them by this name
	/// with GameObject.Find.
	/// </summary>
	static GameObject Sound(GameObject ma, string name)
	{
		GameObject g = new GameObject(name);
		g.transform.parent = ma.transform;
		g.AddComponent<SoundGroupVariation>();
		return g;
	}

	static GameObject Bullet(float rate, float heat)
	{
		GameObject b = Host.Prefab("Bullet");
		b.AddComponent<SpriteRenderer>();
		b.AddComponent<Rigidbody2D>();
		b.AddComponent<CircleCollider2D>().isTrigger = true;
		ProjectileIdentifier id = b.AddComponent<ProjectileIdentifier>();
		id.rate = rate;
		id.heat = heat;
		id.speed = 10;
		// The group name follows the rate, matching the group Scene makes per slot: rate 20 uses
		// "Shot20".
		id.soundGroupName = "Shot" + rate;
		b.AddComponent<BulletController>();
		b.AddComponent<ProjectileCollisionSystem>();
		b.AddComponent<TwoFramesRay>();
		b.AddComponent<SpriteFlash>();
		return b;
	}

	// The aircraft with its gunner (one slot per rate, the first aimed up, each next 45 degrees further left)
	// and heat system, plus the systems, shaker, camera and sound groups the level holds.
	static PlayerGunner Scene(float heat, params float[] rates)
	{
		LayerMask.names["NoCollision"] = 9;
		PlayerGunner g = null;
		Host.Build(() => {
			new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);
			GameObject systems = new GameObject("Systems"), ma = new GameObject("MasterAudio"), aircraft = new GameObject("Aircraft");
			systems.AddComponent<TemporaryObjectsCreator>();
			systems.AddComponent<Referencer>();
			aircraft.AddComponent<MovementModule>();
			GameObject go = new GameObject("Gunner") { tag = "PlayerGunner" };
			go.transform.parent = aircraft.transform;
			go.AddComponent<SpriteRenderer>();
			HeatSystem h = go.AddComponent<HeatSystem>();
			h.heatSound = Sound(ma, "Heat");
			h.overheated_Sound = Sound(ma, "Overheated");
			h.cooledDown_Sound = Sound(ma, "CooledDown");
			h.overheatExplosion_Sound = Sound(ma, "OverheatBoom");
			h.heatOverlay_SP = new GameObject("Overlay").AddComponent<SpriteRenderer>();
			h.colorHeatGradient.SetKeys(new[] { new GradientColorKey(Color.black, 0), new GradientColorKey(Color.red, 1) }, new[] { new GradientAlphaKey(1, 0) });
			h.cooledDownEffect = Host.Prefab("Cooled");
			h.overheatExplosion = Host.Prefab("Boom");
			h.overheatExplosionsNumber = 3;
			h.coolingDownDelay = 0.5f;
			h.coolingDownSpeed = 100;
			h.overheatColorFlashingDuration = 0.1f;
			g = go.AddComponent<PlayerGunner>();
			g.heatSystem = h;
			g.systems = systems;
			g.accumulator = g.effects_Accumulator = new GameObject("Accumulator");
			g.targetRigidbody = aircraft.AddComponent<Rigidbody2D>();
			g.keyboardFireKey = KeyCode.Space;
			g.cameraShaker = new GameObject("CamerasShaker").AddComponent<Shaker>();
			g.cameraShaker_intensity = 0.2f;
			g.cameraShaker_duration = 0.1f;
			g.projectileShockwave_prefab = Host.Prefab("Shockwave");
			g.effects_Source_3 = go;
			g.steppingBack_offset = new Vector2(0, -0.3f);
			g.steppingBack_duration = 0.05f;
			g.vulnerableBullets_Sound = Sound(ma, "Vulnerable");
			g.vulnerableBullets_Colors.Add(Color.red);
			for (int i = 0; i < rates.Length; i++) {
				// Slot i aims at 90 + 45·i degrees, so with two rates the first fires up at 90 and
				// the second at 135.
				g.ejectorSlots.Add(new PlayerGunner.EjectorSlot { projectile = Bullet(rates[i], heat), propulsionAngle = 90 + 45 * i });
				Sound(ma, "Shot" + rates[i]);
			}
		});
		Host.Frame();
		return g;
	}

	static BulletController[] Bullets(float angle)
	{
		return Host.FindAll<BulletController>().Where(b => b.GetPropulsionAngle() == angle).ToArray();
	}

	static int Count(string name) { return Host.FindAll<Transform>().Count(t => t.name == name + "(Clone)"); }

	[Fact]
	public void J07_Shooting_SlotsFireAtTheirRateAlongTheirAngleWithEffects()
	{
		// At rates 20 and 40 the 135 degree slot is expected to fire about twice the bullets of
		// the 90 degree one over 25 frames.
		PlayerGunner g = Scene(0.5f, 20, 40);
		Transform shaker = g.cameraShaker.transform;
		Host.Press(KeyCode.Space);
		float low = 0;
		bool shook = false;
		for (int i = 0; i < 25; i++) {
			Host.Frame();
			// Tracks the gunner's lowest local y to catch the step-back toward its -0.3 offset.
			low = Mathf.Min(low, g.transform.localPosition.y);
			shook |= shaker.localPosition != Vector3.zero;
		}
		Assert.InRange(low, -0.3f, -0.1f);
		Assert.True(shook);
		Assert.InRange(Bullets(90).Length, 8, 10);
		Assert.InRange(Bullets(135).Length, 16, 18);
		BulletController b = Bullets(135)[0];
		// Speed 10 along 135 degrees gives (10·cos 135°, 10·sin 135°) ≈ (-7.071, 7.071).
		Assert.True((b.GetComponent<Rigidbody2D>().velocity - new Vector2(-7.071f, 7.071f)).magnitude < 0.01f);
		Assert.True(b.transform.position.y > 3);
		Assert.True(Count("Shockwave") > 10);
		Host.Release(KeyCode.Space);
		// After release every bullet, the shake offset and the step-back are expected gone within
		// 1.5 s.
		Host.Run(1.5f);
		Assert.Empty(Host.FindAll<BulletController>());
		Assert.Equal(Vector3.zero, shaker.localPosition);
		Assert.Equal(Vector3.zero, g.transform.localPosition);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void J08_Heat_RisesPerShotOverheatsFlashesAndCoolsAfterTheDelay()
	{
		// At 30 heat per shot and rate 10 there is one shot on the first held frame and another
		// after 0.1 s, giving 60. Two more within 0.25 s reach 120, where the gunner turns
		// vulnerable.
		PlayerGunner g = Scene(30, 10);
		HeatSystem h = g.heatSystem;
		Host.Press(KeyCode.Space);
		Host.Frame();
		Assert.Equal(30, h.GetHeat());
		Host.Run(0.1f);
		Assert.Equal(60, h.GetHeat());
		Assert.False(g.isVulnerable);
		Host.Frame();
		AudioSource loop = GameObject.Find("Heat").GetComponent<AudioSource>();
		Assert.Equal(60 / 110f, loop.volume, 4);
		Assert.Equal(1 + 120 / 110f, loop.pitch, 4);
		Host.Run(0.25f);
		Assert.Equal(120, h.GetHeat());
		Assert.True(g.isVulnerable);
		Assert.Equal(3, Count("Boom"));
		Assert.True(GameObject.Find("Overheated").GetComponent<AudioSource>().isPlaying);
		SpriteRenderer sprite = g.GetComponent<SpriteRenderer>();
		Color[] looks = new Color[6];
		for (int i = 0; i < 6; i++) {
			Host.Frame();
			looks[i] = sprite.color;
		}
		Assert.True(looks.Distinct().Count() > 3);
		// Heat stays at 120 while firing on; the latest bullet sits on layer 9 with its own sprite
		// hidden and its flash copy red with alpha between 0.5 and 1.
		BulletController b = Bullets(90).Last();
		Assert.Equal(120, h.GetHeat());
		Assert.Equal(9, b.gameObject.layer);
		Assert.False(b.GetComponent<SpriteRenderer>().enabled);
		Color flash = b.GetComponent<SpriteFlash>().GetFlashVersionSpriteRenderer().color;
		Assert.True(flash.r == 1 && flash.g == 0 && flash.a > 0.5f && flash.a < 1);
		Host.Release(KeyCode.Space);
		// With coolingDownDelay 0.5, heat holds at 0.3 s after release and is falling by 0.6 s; at
		// coolingDownSpeed 100 it is expected at zero by 1.8 s, with one cooled effect and its
		// sound.
		Host.Run(0.3f);
		Assert.Equal(120, h.GetHeat());
		Host.Run(0.3f);
		Assert.InRange(h.GetHeat(), 1, 119);
		Host.Run(1.2f);
		Assert.Equal(0, h.GetHeat());
		Assert.False(g.isVulnerable);
		Assert.Equal(1, Count("Cooled"));
		Assert.True(GameObject.Find("CooledDown").GetComponent<AudioSource>().isPlaying);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void FakeShootAxisFiresTheTimedStreamUntilTheLastCallEndsItAndSlowsTheAircraft()
	{
		PlayerGunner g = Scene(1, 20);
		Transform aircraft = g.transform.parent;
		Host.SetAxis("Horizontal", 1);
		// The second call's 0.5 s replaces the first's 2 s, so the stream ends after half a
		// second.
		g.TurnOn_FakeShootAxis(2);
		g.TurnOn_FakeShootAxis(0.5f);
		Host.Frame();
		Assert.Equal(0, g.heatSystem.GetHeat());
		float x = aircraft.position.x;
		Host.Run(0.5f);
		// With 1 heat per shot the heat counts shots, about ten in half a second at rate 20. Full
		// axis covers 2.5 per half second, so 1.2–1.5 shows the shooting slowdown; afterwards no
		// shots are added and the move is close to full speed again.
		float shots = g.heatSystem.GetHeat();
		Assert.InRange(shots, 9, 10);
		Assert.InRange(aircraft.position.x - x, 1.2f, 1.5f);
		Assert.Equal(0, Count("Shockwave"));
		x = aircraft.position.x;
		Host.Run(0.5f);
		Assert.Equal(shots, g.heatSystem.GetHeat());
		Assert.InRange(aircraft.position.x - x, 2.1f, 2.4f);
	}

	[Fact]
	public void WithoutAnAircraftTheTimedStreamStillFires()
	{
		PlayerGunner g = Scene(1, 20);
		// Renaming the parent and copying the gunner to the scene root leaves the copy with no
		// aircraft parent and nothing named Aircraft in the scene.
		g.transform.parent.name = "Ship";
		PlayerGunner loose = Object.Instantiate(g.gameObject).GetComponent<PlayerGunner>();
		Host.Press(KeyCode.Space);
		Host.Run(0.5f);
		Assert.InRange(loose.heatSystem.GetHeat(), 9, 12);
		Assert.Empty(Host.errors);
	}

	static void Tap()
	{
		Host.Press(KeyCode.Space);
		Host.Run(0.05f);
		Host.Release(KeyCode.Space);
	}

	[Fact]
	public void ShotsRestartTheCoolingDelayAndHaltCoolingAndTheCustomTimeCooledEffectGoesAfterItsTime()
	{
		// The first tap's shot makes 30 and the second tap makes 60, restarting the 0.5 s delay.
		// Heat therefore still reads 60 at 0.45 s and is falling 0.3 s later, and the next shot
		// halts cooling again.
		HeatSystem h = Scene(30, 10).heatSystem;
		Tap();
		Host.Run(0.4f);
		Tap();
		Host.Run(0.45f);
		Assert.Equal(60, h.GetHeat());
		Host.Run(0.3f);
		Assert.InRange(h.GetHeat(), 25, 55);
		Tap();
		float hot = h.GetHeat();
		Assert.InRange(hot, 55, 85);
		Host.Run(0.4f);
		Assert.Equal(hot, h.GetHeat());
		for (int i = 0; i < 120 && Count("Cooled") == 0; i++)
			Host.Frame();
		Assert.Equal(0, h.GetHeat());
		Assert.Equal(1, Count("Cooled"));
		Host.Run(1.9f);
		Assert.Equal(1, Count("Cooled"));
		Host.Run(0.2f);
		Assert.Equal(0, Count("Cooled"));
		Host.Run(2);
		Assert.Equal(0, Count("Cooled"));
	}

	[Fact]
	public void ReleasingTheKeyDropsLeftoverTimeSoEachBurstOpensWithAShotAndAFullPeriod()
	{
		// The tap fires one shot, and pressing again fires at once for 2. The next shot waits a
		// full 0.1 s period, so heat is still 2 at 0.07 s and 3 at 0.12 s.
		HeatSystem h = Scene(1, 10).heatSystem;
		Tap();
		Host.Frame();
		Host.Press(KeyCode.Space);
		Host.Frame();
		Assert.Equal(2, h.GetHeat());
		Host.Run(0.07f);
		Assert.Equal(2, h.GetHeat());
		Host.Run(0.05f);
		Assert.Equal(3, h.GetHeat());
	}

	[Fact]
	public void SlotAnglesTurnWithTheAircraft()
	{
		// Rotating the rigidbody by 90 turns the slots from 90 and 135 to 180 and 225; the 180
		// bullet flies at (-10, 0), and the two bullets get opposite localScale.y signs.
		PlayerGunner g = Scene(1, 20, 20);
		g.targetRigidbody.rotation = 90;
		Host.Press(KeyCode.Space);
		Host.Frame();
		BulletController left = Bullets(180)[0];
		Assert.True((left.transform.position - new Vector3(-0.5f, 2.5f, 0)).magnitude < 0.01f);
		Host.Frame();
		Assert.True((left.GetComponent<Rigidbody2D>().velocity - new Vector2(-10, 0)).magnitude < 0.01f);
		Assert.True(left.transform.localScale.y > 0 && Bullets(225)[0].transform.localScale.y < 0);
	}

	static AudioSource Audio(string group) { return GameObject.Find(group).GetComponent<AudioSource>(); }

	[Fact]
	public void OnlyTheDominatingSlotSoundsFullAndItFallsSilentWhileVulnerable()
	{
		// The first slot's group is expected at volume 1 and the second's at 0.2; once vulnerable,
		// only the second slot's group restarts, at pitch 3, alongside the vulnerable sound.
		PlayerGunner g = Scene(30, 10, 20);
		Host.Press(KeyCode.Space);
		Host.Frame();
		Assert.Equal(1, Audio("Shot10").volume);
		Assert.Equal(0.2f, Audio("Shot20").volume);
		Host.Run(0.15f);
		Assert.True(g.isVulnerable);
		Audio("Shot10").Stop();
		Audio("Shot20").Stop();
		Host.Run(0.1f);
		Assert.False(Audio("Shot10").isPlaying);
		Assert.True(Audio("Shot20").isPlaying && Audio("Vulnerable").isPlaying);
		Assert.Equal(3, Audio("Shot20").pitch);
	}
}
