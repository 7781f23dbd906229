/*
 * Checks enemy destruction: hits lower health and show a damage outline. The final hit brings
 * explosions, a time freeze, camera shake, glitch, ripple, explosion sound and a blast that hurts
 * the aircraft inside its radius. The quiet destroy and the timed mini-explosion chain are covered
 * too. Scene runs inside Host.Build and adds camera effects, audio, outline, prefabs, a hurtable
 * aircraft and a pause object on top of LevelSystems. Enemy builds one at (x, 0) with 10 health
 * and a 20 damage, radius 3 blast.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class J10_EnemyDestructionTests : WorldTest
{
	// Systems, shaker, ripple camera, main camera with effects, audio, and an aircraft that can be hit.
	static void Scene()
	{
		LevelSystems();
		GameObject cam = new GameObject("Camera") { tag = "MainCamera" };
		cam.AddComponent<Camera>();
		CameraEffectsTriggerer fx = cam.AddComponent<CameraEffectsTriggerer>();
		(fx.glitchComponent = cam.AddComponent<Colorful.Glitch>()).enabled = false;
		(fx.negativeComponent = cam.AddComponent<Colorful.Negative>()).enabled = false;
		(fx.grayscaleComponent = cam.AddComponent<Colorful.Grayscale>()).enabled = false;
		GameObject ma = new GameObject("MasterAudio");
		ma.AddComponent<MasterAudio>();
		new GameObject("Explosion_1").transform.parent = ma.transform;
		ma.transform.GetChild(0).gameObject.AddComponent<SoundGroupVariation>();
		GameObject outline = new GameObject("DamageOutline");
		new GameObject("Outline").AddComponent<SpriteRenderer>().transform.parent = outline.transform;
		// The outline starts inactive; a hit is expected to show it and destruction to hide it.
		outline.transform.GetChild(0).gameObject.SetActive(false);
		Host.RegisterPrefab("EnemyExplosion_1[Prefab]", Host.Prefab("Boom"));
		Host.RegisterPrefab("Mini", Host.Prefab("Mini"));
		Host.RegisterPrefab("Slash[Prefab]", Host.Prefab("Slash"));

		GameObject aircraft = new GameObject("Aircraft") { tag = "Player" };
		new GameObject("Gunners").transform.parent = aircraft.transform;
		aircraft.AddComponent<CircleCollider2D>();
		aircraft.AddComponent<SpriteRenderer>();
		aircraft.AddComponent<SpriteFlash>();
		aircraft.AddComponent<PlayerHealthSystem>();
		aircraft.AddComponent<Invincibility>().fadeOut_duration = 0.5f;
		aircraft.AddComponent<PlayerCollisionSystem>().shockwavePrefab = Host.Prefab("Shockwave");
		PauseGame pause = new GameObject("PauseGame").AddComponent<PauseGame>();
		pause.pauseText_1 = new GameObject("PauseText").AddComponent<SpriteRenderer>();
	}

	static EnemyDestroyer Enemy(float x)
	{
		GameObject e = new GameObject("Enemy");
		e.transform.position = new Vector3(x, 0, 0);
		e.AddComponent<SpriteRenderer>();
		e.AddComponent<CircleCollider2D>().isTrigger = true;
		EnemyIdentity id = e.AddComponent<EnemyIdentity>();
		id.maxHealth = 10;
		// 20 damage within 3 units: against the aircraft at the origin, enemies at x 1 and 2 are
		// inside and those at -4 and -5 outside.
		id.harmfulDestruction = true;
		id.harmfulDestructionDamage = 20;
		id.harmfulDestructionRadius = 3;
		EnemyHealthSystem hs = e.AddComponent<EnemyHealthSystem>();
		hs.damageOutlineTransitionDuration = 0.1f;
		hs.damageOutlineStayDuration = 1;
		e.AddComponent<EnemyCollisionSystem>();
		return e.AddComponent<EnemyDestroyer>();
	}

	/// <summary>
	/// Counts only direct children of Systems, where the effect copies are expected.
	/// </summary>
	static int Count(string name) { return GameObject.Find("Systems").transform.Cast<Transform>().Count(t => t.name == name + "(Clone)"); }
	static float Health() { return GameObject.Find("Aircraft").GetComponent<PlayerHealthSystem>().health; }

	[Fact]
	public void J10_EnemyHitToZeroFlashesThenBlowsUpWithAllEffects()
	{
		EnemyDestroyer enemy = null;
		GameObject attached = null;
		Host.Build(() => {
			Scene();
			enemy = Enemy(2);
			attached = new GameObject("Attached");
			enemy.attachedGameObjects.Add(attached);
		});
		Host.Frame();
		int hits = 0, booms = 0;
		enemy.GetComponent<EnemyHealthSystem>().onHitEvent.AddListener(() => hits++);
		enemy.onExplosionEvent.AddListener(() => booms++);
		SpriteRenderer outline = GameObject.Find("DamageOutline").transform.GetChild(0).GetComponent<SpriteRenderer>();
		// A transparent start makes the outline's fade to full alpha measurable.
		outline.color = new Color(1, 1, 1, 0);

		// 10 − 4 leaves 6; the next hit of 6 brings health to 0, and the enemy and its attached
		// object are gone a frame later.
		enemy.GetComponent<EnemyCollisionSystem>().Hit(4, true);
		Host.Run(0.1f);
		Assert.Equal(6, enemy.GetComponent<EnemyHealthSystem>().health);
		Assert.True(outline.gameObject.activeSelf);
		Assert.Equal(1, outline.color.a, 3);
		Assert.Equal(1, hits);
		Assert.True(enemy);

		enemy.GetComponent<EnemyCollisionSystem>().Hit(6, true);
		Host.Frame();
		Assert.False(enemy);
		Assert.False(attached);
		Assert.False(outline.gameObject.activeSelf);
		Assert.Equal(3, Count("Boom"));
		// Time is frozen right after the blast and back to 1 after 0.15 s; the aircraft took 100 −
		// 20 = 80, and a ripple sits at the enemy's (2, 0).
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(1.5f, GameObject.Find("CamerasShaker").GetComponent<Shaker>().intensity);
		Assert.True(Camera.main.GetComponent<Colorful.Glitch>().enabled);
		Assert.Equal(80, Health());
		Assert.True(GameObject.Find("Explosion_1").GetComponent<AudioSource>().isPlaying);
		Assert.Equal(1, booms);
		Assert.Contains(new Vector2(2, 0), GameObject.Find("RippleCamera_3").GetComponent<RippleEffect>().ripples);
		Host.Run(0.15f);
		Assert.Equal(1, Time.timeScale);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void HarmfulBlastHurtsOnlyInsideItsRadiusAndTimeComesBackToItsScale()
	{
		EnemyDestroyer far = null, near = null, quiet = null;
		Host.Build(() => { Scene(); far = Enemy(-4); near = Enemy(2); quiet = Enemy(1); });
		Host.Frame();
		// Starting from 0.5 shows the freeze restores the earlier scale, not 1.
		Time.timeScale = 0.5f;
		far.DestroySelf();
		Host.Frame();
		Assert.Equal(100, Health());
		Assert.Equal(0, Time.timeScale);
		Host.Run(0.15f);
		Assert.Equal(0.5f, Time.timeScale);

		// Without effects only the explosion event is left: no blast, no freeze, no explosions.
		int booms = 0;
		quiet.onExplosionEvent.AddListener(() => booms++);
		quiet.DestroySelfWithoutEffects();
		Host.Frame();
		Assert.False(quiet);
		Assert.Equal(1, booms);
		Assert.Equal(100, Health());
		Assert.Equal(0.5f, Time.timeScale);
		// Still only the three copies from the far enemy.
		Assert.Equal(3, Count("Boom"));

		near.DestroySelf();
		Host.Frame();
		Assert.Equal(80, Health());
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void MiniExplosionChainRunsOverItsTimeBeforeTheFinalBlast()
	{
		EnemyDestroyer enemy = null;
		Host.Build(() => {
			Scene();
			// At x = -5 the final blast misses the aircraft.
			enemy = Enemy(-5);
			enemy.useMiniExplosionsForStandardDestroy = true;
			enemy.miniExplosionPrefabName = "Mini";
			enemy.miniExplosionsTime = 0.6f;
			enemy.explosionDelayAfterMini = 0.3f;
		});
		Host.Frame();
		int minis = 0;
		enemy.onMiniExplosionsEvent.AddListener(() => minis++);
		// Health at zero starts the chain: one event, the collider off, and a mini explosion at
		// once, with the third by about 0.75 s. The final explosions and destruction follow the
		// 0.3 s delay.
		enemy.GetComponent<EnemyHealthSystem>().AlterHealth(-10, true);
		Host.Frame();
		Assert.Equal(1, minis);
		Assert.False(enemy.GetComponent<Collider2D>().enabled);
		Assert.Equal(1, Count("Mini"));
		Host.Run(0.25f);
		Assert.Equal(2, Count("Mini"));
		Host.Run(0.5f);
		Assert.Equal(3, Count("Mini"));
		Assert.Equal(0, Count("Boom"));
		Assert.True(enemy);
		Host.Run(0.2f);
		Assert.False(enemy);
		Assert.Equal(3, Count("Boom"));
		Assert.Equal(3, Count("Mini"));
		Assert.Equal(1, minis);

		// A quiet destroy of a mini-chain enemy keeps its flags: no blasts and no damage.
		Host.Build(() => enemy = Enemy(-1));
		enemy.useMiniExplosionsForStandardDestroy = true;
		enemy.miniExplosionPrefabName = "Mini";
		Host.Frame();
		float health = Health();
		enemy.DestroySelfWithoutEffects();
		Host.Run(1.5f);
		Assert.False(enemy);
		Assert.Equal(3, Count("Mini"));
		Assert.Equal(3, Count("Boom"));
		Assert.Equal(health, Health());
	}
}
