/*
 * Resolves a projectile's contacts with enemies, the player aircraft and two optional configurable
 * tags. Contacts come from a TwoFramesRay on each physics step and from Unity's trigger and
 * collision enter and stay callbacks. Every path runs the same tag tests against the sender's tag
 * and routes to one of four Collide methods. Each Collide method spawns impact and spark effects
 * through TemporaryObjectsCreator, fires onCollisionEvent, and then destroys an object or disables
 * the struck collider. Start must run first, because it sets senderTag and the cached components
 * that every path uses.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class ProjectileCollisionSystem : MonoBehaviour 
{
	/// <summary>
	/// Object that fired the projectile; only its tag is read, once in Start.
	/// </summary>
	public GameObject sender;
	/// <summary>
	/// Used when no sender is set; it decides which side the projectile spares.
	/// </summary>
	public string defaultSenderTag = "EnemyGunner";
	string senderTag;

	public GameObject systems;
	public Referencer referencer;
	Shaker camerasShaker;
	Rigidbody2D selfRigidbody;
	TwoFramesRay twoFramesRay;
	BulletController bulletController;
	TemporaryObjectsCreator temporaryObjectsCreator;

	public bool destroyOnCollision = true;
	public float pushForce;
	/// <summary>
	/// Empty turns this check off. Otherwise a collider with this tag, unless it is the sender's
	/// tag, stops the projectile without damage.
	/// </summary>
	public string additionalKillerTag = string.Empty;
	/// <summary>
	/// Empty turns this check off. Otherwise the projectile destroys a collider with this tag when
	/// destroyOnCollision is set.
	/// </summary>
	public string additionalKillableTag = string.Empty;
	public string impactSoundGroupName = "Impact_1";

	/// <summary>
	/// Each prefab here is spawned on an enemy kill, scaled by that enemy's fatalImpact_scale.
	/// </summary>
	[Space(10)]
	public List<GameObject> fatalImpacts = new List<GameObject> ();
	public UnityEngine.Events.UnityEvent onCollisionEvent;

	void Start ()
	{
		camerasShaker = GameObject.Find ("CamerasShaker").GetComponent<Shaker> ();
		if (sender) // sender may be destroyed, so always store senderTag in a variable
			senderTag = sender.tag;
		else
			senderTag = defaultSenderTag;
		selfRigidbody = GetComponent<Rigidbody2D> ();
		twoFramesRay = GetComponent<TwoFramesRay> ();
		bulletController = GetComponent<BulletController> ();
		temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator> ();
	}

	void FixedUpdate ()
	{
		// Handles hits found by the ray over the last two frames. Results are checked in order,
		// and each branch breaks, so only the first matching collider is handled.
		if (twoFramesRay && twoFramesRay.enabled)
			for (int i = 0; i < twoFramesRay.raycastInfo.Length; i++)
			{
				Collider2D returnedCollider = twoFramesRay.raycastInfo [i].collider;
				if (returnedCollider) {
					// && binds tighter than ||, so the sender test applies only to Enemy;
					// projectiles from any sender hit OffscreenDestroyEnemy and
					// GunnerProviderWrapper.
					if (returnedCollider.tag == "Enemy" && senderTag != "EnemyGunner" || returnedCollider.tag == "OffscreenDestroyEnemy" || returnedCollider.tag == "GunnerProviderWrapper") {
						CollideWithEnemy (returnedCollider);
						break;
					} else if (returnedCollider.name == "Aircraft" && senderTag != "PlayerGunner") {
						CollideWithAircraft (returnedCollider);
						break;
					} else if (additionalKillerTag != string.Empty && returnedCollider.tag == additionalKillerTag && senderTag != additionalKillerTag) {
						CollideWithAdditionalKiller (returnedCollider); 
						break;
					} else if (additionalKillableTag != string.Empty && returnedCollider.tag == additionalKillableTag && senderTag != additionalKillableTag) {
						CollideWithAdditionalKillable (returnedCollider); 
						break;
					}	
				}
			}
	}

	void OnTriggerEnter2D (Collider2D returnedCollider)
	{
		// Unlike the ray path, these checks are not exclusive, so a collider that passes several
		// tests runs each matching Collide method. Destroy only takes effect after the frame, so
		// later branches still run.
		if (returnedCollider.tag == "Enemy" && senderTag != "EnemyGunner" || returnedCollider.tag == "OffscreenDestroyEnemy" || returnedCollider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy (returnedCollider);
		}
		if (returnedCollider.name == "Aircraft" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft (returnedCollider);
		}
		if (additionalKillerTag != string.Empty && returnedCollider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller (returnedCollider); 
		}
		if (additionalKillableTag != string.Empty && returnedCollider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable (returnedCollider); 
		}
	}

	void OnCollisionEnter2D (Collision2D returnedCollision)
	{
		if (returnedCollision.collider.tag == "Enemy" && senderTag != "EnemyGunner" || returnedCollision.collider.tag == "OffscreenDestroyEnemy" || returnedCollision.collider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy (returnedCollision.collider);
		}
		if (returnedCollision.collider.tag == "Player" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft (returnedCollision.collider);
		}
		if (additionalKillerTag != string.Empty && returnedCollision.collider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller (returnedCollision.collider); 
		}
		if (additionalKillableTag != string.Empty && returnedCollision.collider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable (returnedCollision.collider); 
		}
	}

	/// <summary>
	/// Repeats the enter checks on every physics step while the trigger contact lasts.
	/// </summary>
	void OnTriggerStay2D (Collider2D returnedCollider)
	{
		if (returnedCollider.tag == "Enemy" && senderTag != "EnemyGunner" || returnedCollider.tag == "OffscreenDestroyEnemy" || returnedCollider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy (returnedCollider);
		}
		if (returnedCollider.name == "Aircraft" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft (returnedCollider);
		}
		if (additionalKillerTag != string.Empty && returnedCollider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller (returnedCollider); 
		}
		if (additionalKillableTag != string.Empty && returnedCollider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable (returnedCollider); 
		}
	}

	void OnCollisionStay2D (Collision2D returnedCollision)
	{
		if (returnedCollision.collider.tag == "Enemy" && senderTag != "EnemyGunner" || returnedCollision.collider.tag == "OffscreenDestroyEnemy" || returnedCollision.collider.tag == "GunnerProviderWrapper")
		{
			CollideWithEnemy (returnedCollision.collider);
		}
		if (returnedCollision.collider.tag == "Player" && senderTag != "PlayerGunner")
		{
			CollideWithAircraft (returnedCollision.collider);
		}
		if (additionalKillerTag != string.Empty && returnedCollision.collider.tag == additionalKillerTag && senderTag != additionalKillerTag)
		{
			CollideWithAdditionalKiller (returnedCollision.collider); 
		}
		if (additionalKillableTag != string.Empty && returnedCollision.collider.tag == additionalKillableTag && senderTag != additionalKillableTag)
		{
			CollideWithAdditionalKillable (returnedCollision.collider); 
		}
	}

	void CollideWithEnemy (Collider2D returnedCollider)
	{
		EnemyCollisionSystem enemyCollisionSystem = returnedCollider.GetComponent<EnemyCollisionSystem> ();
		EnemyHealthSystem enemyHealthSystem = returnedCollider.GetComponent<EnemyHealthSystem> ();
		// A bullet-immune enemy gets nothing: no damage, no effects, and the projectile is neither
		// destroyed nor stopped.
		if (!enemyCollisionSystem.immuneToBullets)
		{
			// Read before Hit; this copy decides below whether shake, push and sound apply.
			float resistance = enemyCollisionSystem.resistance;
			enemyCollisionSystem.Hit (bulletController.GetPower (), true);
			// Health is read after Hit applies the projectile's power, so this choice is between
			// kill effects and an ordinary impact.
			if (enemyHealthSystem.health <= 0)
			{
				for (int i = 0; i < fatalImpacts.Count; i++)
				{
					// Effects take the projectile's z rotation minus 90 degrees, passed through
					// UnifyAngle, so a projectile at z 90 spawns them at 0. The spark below uses
					// minus 180.
					GameObject newFatalImpact = temporaryObjectsCreator.Create (fatalImpacts [i], transform.position, HelperFunctions.UnifyAngle (transform.eulerAngles.z - 90f), TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
					newFatalImpact.transform.localScale = new Vector3 (enemyCollisionSystem.fatalImpact_scale, enemyCollisionSystem.fatalImpact_scale, 1f);
				}
			}
			else 
			{
				temporaryObjectsCreator.Create (referencer.bulletImpact_1, transform.position, HelperFunctions.UnifyAngle (transform.eulerAngles.z - 90f), TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
			}
			temporaryObjectsCreator.Create (referencer.bulletSpark_1, transform.position, HelperFunctions.UnifyAngle (transform.eulerAngles.z - 180f), TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
			// An enemy with resistance below 1 also shakes the cameras and plays the impact sound.
			// If it has a Rigidbody2D, it also gets an impulse of pushForce along the projectile's
			// direction of travel.
			if (resistance < 1)
			{
				camerasShaker.ShakeOrder (.25f, .1f);
				Rigidbody2D returnedCollider_Rigidbody = returnedCollider.GetComponent<Rigidbody2D> ();
				if (returnedCollider_Rigidbody)
					returnedCollider_Rigidbody.AddForce (pushForce * selfRigidbody.velocity.normalized, ForceMode2D.Impulse);
				MasterAudio.PlaySoundAndForget (impactSoundGroupName);
			}
			if (onCollisionEvent != null)
				onCollisionEvent.Invoke ();
			// A projectile that persists disables the struck collider instead, so that collider
			// produces no further contacts.
			if (destroyOnCollision)
				Destroy (gameObject);
			else
				returnedCollider.enabled = false;
		}
	}

	void CollideWithAircraft (Collider2D returnedCollider)
	{
		PlayerCollisionSystem playerCollisionSystem = returnedCollider.GetComponent<PlayerCollisionSystem> ();
		// Deals the bullet's power through the player's Hit, which applies its own damage and
		// invincibility checks.
		playerCollisionSystem.Hit (bulletController.GetPower (), gameObject);
		temporaryObjectsCreator.Create (referencer.bulletImpact_1, transform.position, HelperFunctions.UnifyAngle (transform.eulerAngles.z - 90f), TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
		temporaryObjectsCreator.Create (referencer.bulletSpark_1, transform.position, transform.eulerAngles.z, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
		// Player hits shake harder and longer (0.5 for 0.25) than enemy hits (0.25 for 0.1).
		camerasShaker.ShakeOrder (.5f, .25f);
		MasterAudio.PlaySoundAndForget (impactSoundGroupName);
		if (onCollisionEvent != null)
			onCollisionEvent.Invoke ();
		if (destroyOnCollision)
			Destroy (gameObject);
		else
			returnedCollider.enabled = false;
	}

	/// <summary>
	/// Stops the projectile with effects only; nothing is damaged.
	/// </summary>
	void CollideWithAdditionalKiller (Collider2D returnedCollider)
	{
		temporaryObjectsCreator.Create (referencer.bulletImpact_1, transform.position, HelperFunctions.UnifyAngle (transform.eulerAngles.z - 90f), TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
		temporaryObjectsCreator.Create (referencer.bulletSpark_1, transform.position, transform.eulerAngles.z, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
		if (onCollisionEvent != null)
			onCollisionEvent.Invoke ();
		if (destroyOnCollision)
			Destroy (gameObject);
		else
			returnedCollider.enabled = false;
	}

	void CollideWithAdditionalKillable (Collider2D returnedCollider)
	{
		temporaryObjectsCreator.Create (referencer.bulletImpact_1, transform.position, HelperFunctions.UnifyAngle (transform.eulerAngles.z - 90f), TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
		// The spark appears at the struck object's position and rotation rather than the
		// projectile's.
		temporaryObjectsCreator.Create (referencer.bulletSpark_1, returnedCollider.transform.position, returnedCollider.transform.eulerAngles.z, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);

		if (onCollisionEvent != null)
			onCollisionEvent.Invoke ();

		// Here the struck object is destroyed, not the projectile, and the projectile keeps going.
		if (destroyOnCollision)
			Destroy (returnedCollider.gameObject);
		else
			returnedCollider.enabled = false;
	}
}
