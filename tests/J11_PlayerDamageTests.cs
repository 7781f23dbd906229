/*
 * Checks damage to the aircraft: an enemy flying into it costs its contact damage. It also brings
 * a red flash, slash and shockwave effects, a ripple, camera shake, a crash sound and an
 * invincibility window with the collider off and the sprite dimmed. A second test has
 * invincibility swallowing a hit, and a fatal hit raising onFatalHit, freezing time for
 * timeFreezeDuration and disabling the pause object.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using Xunit;

public class J11_PlayerDamageTests : WorldTest
{
	// The aircraft with its damage parts, and the scene objects PlayerCollisionSystem looks up.
	static PlayerCollisionSystem Aircraft()
	{
		LevelSystems();
		GameObject ma = new GameObject("MasterAudio");
		ma.AddComponent<MasterAudio>();
		new GameObject("Crash").transform.parent = ma.transform;
		ma.transform.GetChild(0).gameObject.AddComponent<SoundGroupVariation>();
		Host.RegisterPrefab("Slash[Prefab]", Host.Prefab("Slash"));
		PauseGame pause = new GameObject("PauseGame").AddComponent<PauseGame>();
		pause.pauseText_1 = new GameObject("PauseText").AddComponent<SpriteRenderer>();

		GameObject aircraft = new GameObject("Aircraft") { tag = "Player" };
		new GameObject("Gunners").transform.parent = aircraft.transform;
		aircraft.AddComponent<CircleCollider2D>();
		aircraft.AddComponent<SpriteRenderer>();
		aircraft.AddComponent<SpriteFlash>().flashColor = Color.red;
		aircraft.AddComponent<PlayerHealthSystem>();
		Invincibility inv = aircraft.AddComponent<Invincibility>();
		inv.invincibilty_duration = 1;
		inv.fadeOut_duration = 0.25f;
		inv.flashingEaseType = Ease.Flash;
		PlayerCollisionSystem pcs = aircraft.AddComponent<PlayerCollisionSystem>();
		pcs.shockwavePrefab = Host.Prefab("Shockwave");
		pcs.flashDuration = 0.2f;
		pcs.shakeIntensity = 0.3f;
		pcs.shakeTime = 0.5f;
		pcs.timeFreezeDuration = 0.5f;
		return pcs;
	}

	/// <summary>
	/// Finds the first effect copy made directly under Systems, or null.
	/// </summary>
	static Transform Made(string name) { return GameObject.Find("Systems").transform.Cast<Transform>().FirstOrDefault(t => t.name == name + "(Clone)"); }

	[Fact]
	public void J11_EnemyTouchingTheAircraftHurtsFlashesAndMakesItInvincibleForAWhile()
	{
		PlayerCollisionSystem pcs = null;
		Host.Build(() => {
			pcs = Aircraft();
			GameObject enemy = new GameObject("Enemy");
			enemy.transform.position = new Vector3(3, 0, 0);
			// Starting 3 units away at 10 units per second, the enemy reaches the aircraft well
			// within the 0.3 s run.
			enemy.AddComponent<Rigidbody2D>().velocity = new Vector2(-10, 0);
			enemy.AddComponent<CircleCollider2D>().isTrigger = true;
			enemy.AddComponent<EnemyIdentity>().contactDamage = 30;
			enemy.AddComponent<EnemyCollisionSystem>().collisionSoundGroupName = "Crash";
		});
		Host.Run(0.3f);
		PlayerHealthSystem health = pcs.GetComponent<PlayerHealthSystem>();
		Invincibility inv = pcs.GetComponent<Invincibility>();
		SpriteRenderer flash = pcs.GetComponent<SpriteFlash>().GetFlashVersionSpriteRenderer();
		// Contact damage 30 from 100 leaves 70.
		Assert.Equal(70, health.health);
		Assert.Equal(Color.red, flash.color);
		Assert.Equal(180, Made("Slash").eulerAngles.z, 3);
		Assert.NotNull(Made("Shockwave"));
		Assert.Single(GameObject.Find("RippleCamera_3").GetComponent<RippleEffect>().ripples);
		Assert.NotEqual(Vector3.zero, GameObject.Find("CamerasShaker").transform.localPosition);
		Assert.True(GameObject.Find("Crash").GetComponent<AudioSource>().isPlaying);
		Assert.True(inv.invincible);
		Assert.False(pcs.GetComponent<Collider2D>().enabled);

		// By 0.6 s the 0.2 s flash has faded, while invincibility still dims the sprite.
		Host.Run(0.3f);
		Assert.Equal(0, flash.color.a);
		Assert.True(pcs.GetComponent<SpriteRenderer>().color.a < 1);
		// By 1.4 s the 1 s invincibility and its 0.25 s fade-out are over.
		Host.Run(0.8f);
		Assert.False(inv.invincible);
		Assert.True(pcs.GetComponent<Collider2D>().enabled);
		Assert.Equal(1, pcs.GetComponent<SpriteRenderer>().color.a);
		Assert.Equal(70, health.health);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void InvincibilityBlocksASecondHitAndTheFatalHitFreezesTimeAndStopsPause()
	{
		PlayerCollisionSystem pcs = null;
		GameObject hitter = null;
		Host.Build(() => { pcs = Aircraft(); hitter = new GameObject("Bullet"); });
		Host.Frame();
		int deaths = 0;
		pcs.onFatalHit.AddListener(() => deaths++);
		PlayerHealthSystem health = pcs.GetComponent<PlayerHealthSystem>();
		// The second identical hit lands during invincibility and is ignored.
		pcs.Hit(30, hitter);
		pcs.Hit(30, hitter);
		Assert.Equal(70, health.health);
		Host.Run(1.1f);
		// After invincibility a 60 hit leaves 10, not yet fatal; the next 60 takes health to 0,
		// not below.
		pcs.Hit(60, hitter);
		Assert.Equal(10, health.health);
		Assert.Equal(0, deaths);
		Host.Run(1.1f);

		pcs.Hit(60, hitter);
		Assert.Equal(0, health.health);
		Assert.Equal(1, deaths);
		// Time stays frozen at 0.4 s and is back to 1 by 0.6 s, matching timeFreezeDuration 0.5.
		Assert.Equal(0, Time.timeScale);
		Assert.False(GameObject.Find("PauseGame").GetComponent<PauseGame>().enabled);
		Host.Run(0.4f);
		Assert.Equal(0, Time.timeScale);
		Host.Run(0.2f);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Host.errors);
	}
}
