/*
 * Checks what a bullet does on contact: damage cut by the enemy's resistance, impact and spark
 * effects under Systems, knockback, camera shake, impact sound and a fading flash. Full resistance
 * and bullet immunity are the exceptions. Further tests cover fast bullets caught by TwoFramesRay,
 * piercing bullets hitting each target once, enemy fire hurting only the aircraft, and the extra
 * killer and killable tags. Level registers prefabs and builds the shared systems, then Enemy and
 * Fire each add objects in their own Host.Build.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class J09_ProjectileHitTests : WorldTest
{
	// The level's systems, shaker, impact sound and effect prefabs; returns the player's gunner.
	static GameObject Level()
	{
		GameObject gunner = null;
		// Copies of these registered prefabs are expected under Systems with names such as
		// "Spark(Clone)".
		Host.RegisterPrefab("BulletSpark_1[Prefab]", Host.Prefab("Spark"));
		Host.RegisterPrefab("Slash[Prefab]", Host.Prefab("Slash"));
		Host.Build(() => {
			GameObject systems = new GameObject("Systems");
			systems.AddComponent<TemporaryObjectsCreator>();
			systems.AddComponent<Referencer>().bulletImpact_1 = Host.Prefab("Impact");
			new GameObject("CamerasShaker").AddComponent<Shaker>();
			GameObject sound = new GameObject("Impact_1");
			sound.transform.parent = new GameObject("MasterAudio").transform;
			sound.AddComponent<SoundGroupVariation>();
			gunner = new GameObject("Gunner") { tag = "PlayerGunner" };
		});
		Host.Frame();
		return gunner;
	}

	static GameObject Target(string name, string tag, float x, float y)
	{
		GameObject e = new GameObject(name) { tag = tag };
		e.transform.position = new Vector3(x, y, 0);
		e.AddComponent<SpriteRenderer>();
		e.AddComponent<Rigidbody2D>();
		e.AddComponent<CircleCollider2D>().radius = 0.3f;
		e.AddComponent<SpriteFlash>();
		return e;
	}

	static EnemyCollisionSystem Enemy(float x, float y, float resistance, bool immune = false)
	{
		EnemyCollisionSystem c = null;
		Host.Build(() => {
			GameObject e = Target("Enemy", "Enemy", x, y);
			e.AddComponent<EnemyIdentity>().maxHealth = 100;
			e.AddComponent<EnemyHealthSystem>();
			c = e.AddComponent<EnemyCollisionSystem>();
			c.resistance = resistance;
			c.immuneToBullets = immune;
			// A flash of 1 s: full alpha right after the hit and zero 1.2 s later.
			c.flashDuration = 1;
		});
		return c;
	}

	static float Health(Component c) { return c.GetComponent<EnemyHealthSystem>().health; }

	// A bullet of power 8 sent along +x from (-3, y), set up as a gunner sets up its shots.
	static ProjectileCollisionSystem Fire(GameObject sender, float speed, float y = 0, bool destroyOnCollision = true)
	{
		ProjectileCollisionSystem p = null;
		Host.Build(() => {
			GameObject b = new GameObject("Bullet");
			b.transform.position = new Vector3(-3, y, 0);
			b.AddComponent<Rigidbody2D>();
			CircleCollider2D c = b.AddComponent<CircleCollider2D>();
			c.isTrigger = true;
			c.radius = 0.05f;
			b.AddComponent<TwoFramesRay>();
			p = b.AddComponent<ProjectileCollisionSystem>();
			p.sender = sender;
			p.systems = GameObject.Find("Systems");
			p.referencer = p.systems.GetComponent<Referencer>();
			p.pushForce = 2;
			// False makes a piercing bullet, as used in the TwoFramesRay test.
			p.destroyOnCollision = destroyOnCollision;
			BulletController bc = b.AddComponent<BulletController>();
			// Power 8 and a 5 s life are the figures the damage and lifespan asserts rely on.
			bc.SetPower(8);
			bc.SetSpeed(speed);
			bc.SetLifeSpan(5);
		});
		return p;
	}

	static int Effects() { return GameObject.Find("Systems").transform.childCount; }

	[Fact]
	public void J09_ProjectileHits_DamageLessResistanceEffectsKnockbackAndBulletGone()
	{
		GameObject gunner = Level();
		EnemyCollisionSystem e = Enemy(0, 0, 0.25f);
		ProjectileCollisionSystem p = Fire(gunner, 10);
		// A destroyed Unity object compares false, so this runs until the bullet is gone, at most
		// 30 frames.
		for (int i = 0; i < 30 && p; i++)
			Host.Frame();
		Assert.False(p);
		// Power 8 less 25% resistance is 6 damage: 100 − 6 = 94.
		Assert.Equal(94, Health(e));
		Transform systems = GameObject.Find("Systems").transform;
		Assert.Equal(new[] { "Impact(Clone)", "Spark(Clone)" }, new[] { systems.GetChild(0).name, systems.GetChild(1).name });
		// Knockback is pushForce 2 along the bullet's +x travel.
		Assert.Equal(new Vector2(2, 0), e.GetComponent<Rigidbody2D>().velocity);
		Assert.Equal(0.25f, GameObject.Find("CamerasShaker").GetComponent<Shaker>().intensity);
		Assert.True(GameObject.Find("Impact_1").GetComponent<SoundGroupVariation>().IsPlaying);
		Assert.Equal(1, e.GetComponent<SpriteFlash>().GetFlashVersionSpriteRenderer().color.a);
		Host.Run(1.2f);
		Assert.Equal(0, e.GetComponent<SpriteFlash>().GetFlashVersionSpriteRenderer().color.a);
		Assert.Empty(Host.errors);
	}

	[Fact]
	public void FullResistanceBlocksDamageAndKnockbackAndImmuneEnemiesLetBulletsPass()
	{
		GameObject gunner = Level();
		EnemyCollisionSystem armoured = Enemy(0, 0, 1), immune = Enemy(0, 2, 0, true);
		ProjectileCollisionSystem a = Fire(gunner, 10), b = Fire(gunner, 10, 2);
		Host.Run(0.5f);
		Assert.False(a);
		Assert.Equal(2, Effects());
		// The immune enemy's bullet passes through and is past x = 1; neither enemy loses health,
		// moves or flashes.
		Assert.True(b && b.transform.position.x > 1);
		foreach (EnemyCollisionSystem e in new[] { armoured, immune }) {
			Assert.Equal(100, Health(e));
			Assert.Equal(Vector2.zero, e.GetComponent<Rigidbody2D>().velocity);
			Assert.Equal(0, e.GetComponent<SpriteFlash>().GetFlashVersionSpriteRenderer().color.a);
		}
		Assert.False(GameObject.Find("Impact_1").GetComponent<SoundGroupVariation>().IsPlaying);
	}

	[Fact]
	public void TwoFramesRayCatchesWhatAFastBulletSkipsAndAPiercingBulletHitsEachTargetOnceUntilItsLifeEnds()
	{
		GameObject gunner = Level();
		EnemyCollisionSystem[] enemies = { Enemy(0, 0, 0), Enemy(3, 0, 0), Enemy(0, 2, 0) };
		// The fast bullet crosses the enemies at x 0 and 3 on y 0, and the slow one the enemy at
		// (0, 2). Each enemy is expected hit exactly once, 100 − 8 = 92, with its collider then
		// off.
		ProjectileCollisionSystem fast = Fire(gunner, 120, 0, false), slow = Fire(gunner, 2, 2, false);
		Host.Run(2);
		Assert.True(fast && slow);
		foreach (EnemyCollisionSystem e in enemies) {
			Assert.Equal(92, Health(e));
			Assert.False(e.GetComponent<Collider2D>().enabled);
		}
		// The slow bullet outlives the 2 s but not its 5 s lifespan.
		Host.Run(3.1f);
		Assert.False(slow);
	}

	[Fact]
	public void EnemyFireSparesEnemiesAndHitsTheAircraftAndExtraTagsKillTheBulletOrTheTarget()
	{
		GameObject gunner = Level();
		EnemyCollisionSystem enemy = Enemy(0, 0, 0);
		PlayerHealthSystem aircraft = null;
		GameObject shield = null, rock = null;
		Host.Build(() => {
			new GameObject("PauseGame").AddComponent<PauseGame>().enabled = false;
			GameObject a = Target("Aircraft", "Player", 2, 0);
			aircraft = a.AddComponent<PlayerHealthSystem>();
			aircraft.maxHealth = 20;
			a.AddComponent<Invincibility>().fadeOut_duration = 0.5f;
			PlayerCollisionSystem pc = a.AddComponent<PlayerCollisionSystem>();
			pc.shockwaveStrength = 0;
			pc.shockwavePrefab = Host.Prefab("Wave");
			shield = Target("Shield", "Shield", 0, 2);
			rock = Target("Rock", "Rock", 0, -2);
		});
		// No sender marks enemy fire: it spares the enemy at the origin and hits the aircraft at
		// (2, 0), 20 − 8 = 12.
		ProjectileCollisionSystem enemyShot = Fire(null, 10), killer = Fire(gunner, 10, 2), killable = Fire(gunner, 10, -2);
		// The killer bullet dies on the shield and leaves it standing; the killable bullet
		// destroys the rock and carries on.
		killer.additionalKillerTag = "Shield";
		killable.additionalKillableTag = "Rock";
		Host.Run(1);
		Assert.Equal(100, Health(enemy));
		Assert.Equal(12, aircraft.health);
		Assert.False(enemyShot);
		Assert.True(shield && !killer);
		Assert.True(!rock && killable);
		Assert.Empty(Host.errors);
	}
}
