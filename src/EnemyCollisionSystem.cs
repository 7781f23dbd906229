using System.Collections.Generic;
using UnityEngine;

public class EnemyCollisionSystem : MonoBehaviour
{
	bool aircraftHit;
	bool isFlashing;
	bool resetColor;

	public float flashDuration;

	GameObject player;
	SpriteFlash spriteFlash;
	EnemyIdentity enemyIdentity;
	EnemyHealthSystem enemyHealthSystem;
	PlayerCollisionSystem playerCollisionSystem;

	public string collisionSoundGroupName;
	public float resistance;
	/// <summary>
	/// Lists extra flash targets whose renderers the main spriteFlash does not cover.
	/// </summary>
	public List<SpriteFlash> extra_spriteFlashes = new List<SpriteFlash> (); // This is because DOFlashSprite does not affect the material properties aka _FillAmount of the skeleton renderer (but instead the mesh renderers)
	/// <summary>
	/// While aircraftHit is set, further player contacts are ignored, so contact damage lands at
	/// most once per 0.5 s.
	/// </summary>
	float aircraftInvincibilityTime = 0.5f;
	public bool immuneToBullets;
	public float fatalImpact_scale = 0.45f;

	void Start ()
	{
		player = GameObject.Find ("Aircraft");
		spriteFlash = GetComponent <SpriteFlash> ();

		enemyIdentity = GetComponent <EnemyIdentity> ();
		enemyHealthSystem = GetComponent <EnemyHealthSystem> ();
		if (player) {
			playerCollisionSystem = player.GetComponent <PlayerCollisionSystem> ();
		}
	}

	void OnTriggerEnter2D (Collider2D returnedCollider)
	{
		// Aircraft collision
		if (aircraftHit == false) {
			if (returnedCollider.tag == "Player") {
				CollideWithAircraft ();
				aircraftHit = true;
				Invoke ("ResetAircraftHit", aircraftInvincibilityTime);
			}
		}
	}

	void OnCollisionEnter2D (Collision2D returnedCollision)
	{
		// Aircraft collision
		if (aircraftHit == false) {
			if (returnedCollision.collider.tag == "Player") {
				CollideWithAircraft ();
				aircraftHit = true;
				Invoke ("ResetAircraftHit", aircraftInvincibilityTime);
			}
		}
	}
		
	void Update ()
	{
		// Flash
		if (isFlashing == true && spriteFlash != null) {
			// The flash is re-applied every frame while isFlashing is set.
			spriteFlash.FlashByDorrorel (1);

			// This is because DOFlashSprite does not affect the material properties aka _FillAmount of the skeleton renderer (but instead the mesh renderers)
			for (int i = 0; i < extra_spriteFlashes.Count; i++) {
				extra_spriteFlashes [i].FlashByDorrorel (1);
			}
		}
		// resetColor makes the unflash run once per flash instead of every frame.
		if (isFlashing == false && resetColor == false && spriteFlash != null) {
			spriteFlash.FlashByDorrorel (0);

			// This is because DOFlashSprite does not affect the material properties aka _FillAmount of the skeleton renderer (but instead the mesh renderers)
			for (int i = 0; i < extra_spriteFlashes.Count; i++) {
				extra_spriteFlashes [i].FlashByDorrorel (0);
			}

			resetColor = true;
		}
	}

	void CollideWithAircraft ()
	{
		// Assumes the "Aircraft" object exists and carries PlayerCollisionSystem whenever contact
		// damage is positive.
		if (enemyIdentity != null && enemyIdentity.contactDamage > 0) {
			playerCollisionSystem.Hit (enemyIdentity.contactDamage, gameObject, collisionSoundGroupName);
		}
	}

	/// <summary>
	/// With resistance 0.25, damage 8 becomes 6. Resistance of 1 or more removes all damage and the
	/// flash.
	/// </summary>
	public void Hit (float damage, bool byAircraft) // called by projectiles to decrease the health, the boolean states whether the projectile is from the player; the damage is reduced by the resistance
	{		
		if (immuneToBullets == false) {
			damage = damage * (1 - resistance);

			if (damage > 0 && enemyHealthSystem != null) {
				enemyHealthSystem.AlterHealth (-damage, byAircraft);

				isFlashing = true;
				// Restarts the timer, so repeated hits keep the enemy flashing until flashDuration
				// after the last hit.
				CancelInvoke ("SetIsFlashingToFalse");
				Invoke ("SetIsFlashingToFalse", flashDuration);
			}
		}
	}

	public void SetIsFlashingToFalse ()
	{
		isFlashing = false;
		resetColor = false;
	}

	void ResetAircraftHit ()
	{
		aircraftHit = false;
	}
}
