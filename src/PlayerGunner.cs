/*
 * Fires projectile prefabs from a list of ejector slots while the fire key is held or a timed fake
 * trigger is on, adding each shot's heat to a HeatSystem and spawning muzzle, cartridge,
 * shockwave, energy-bleeding and fire-burst effects. Each frame, Update clears three shot flags,
 * fires every slot once on the key-down frame, and then fires each slot whenever its accumulated
 * time reaches a period derived from its prefab's rate. FireProjectile instantiates and places
 * each shot relative to the gunner and targetRigidbody's rotation, configures its
 * BulletController, and restarts the timers that tear the effects down. BeganShooting, IsShooting
 * and EndedShooting combine the key state with the flags Update last set. While isVulnerable is
 * set, shots add no heat and become non-colliding fading sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class PlayerGunner : MonoBehaviour
{

	// Dependencies //
	// ------------ //
	[Header("Dependencies")]
	public GameObject accumulator;
	public GameObject systems;
	/// <summary>
	/// OnEnable registers this gunner with it. Its heat drives shot pitch, the effect colours, and
	/// the overheated checks that gate the effects.
	/// </summary>
	public HeatSystem heatSystem;
	public Rigidbody2D targetRigidbody;
	
	// Main Settings //
	// ------------- //
	[Header("Main Settings")]
	public KeyCode keyboardFireKey;
	public float maxHeatSoundPitch = 3f;
	public bool isVulnerable;
	/// <summary>
	/// Replaces each vulnerable projectile's lifeSpan and is also the fade duration of its flash
	/// sprite.
	/// </summary>
	public float vulnerableLifeSpan = 2f;
	public List<Color> vulnerableBullets_Colors = new List<Color>();
	public Ease vulnerableEaseType;
	public GameObject vulnerableBullets_Sound;
	/// <summary>
	/// Lets the vulnerable sound play at most once per frame across all slots; it is cleared at the
	/// end of the shooting branch.
	/// </summary>
	private bool playedVulnerableSound;
	private bool shootAxis;
	/// <summary>
	/// Set by TurnOn_FakeShootAxis and treated like a held fire key, but only for the timed shots,
	/// because the opening shot and the effects read the real key.
	/// </summary>
	private bool fakeShootAxis;                   	   
	/// <summary>
	/// Slot whose prefab has the highest power; its shots play at full volume, while the other
	/// slots play at 0.2.
	/// </summary>
	private int dominatingProjectileIndex;
	/// <summary>
	/// Sum of every slot prefab's heat, computed once in Start.
	/// </summary>
	private float gunnerOverallHeat;
	[System.Serializable]
	public class EjectorSlot
	{
		public GameObject projectile;
		[HideInInspector]public ProjectileIdentifier prefabProjectileIdentifier;
		public float spawnRadius = 2.5f;
		public float visualSize = 0.25f;
		public float spawnAngle;
		public float propulsionAngle;
		[HideInInspector] public float timeSinceLastProjectile;
		[HideInInspector] public float projectilePeriod;
		
		public void Start()
		{
			prefabProjectileIdentifier = projectile.GetComponent<ProjectileIdentifier>();
			// Seconds between timed shots, e.g. rate 40 gives 0.025 s. A rate of 0 gives an
			// infinite period, so that slot only fires its opening shot.
			projectilePeriod = 1f / prefabProjectileIdentifier.rate;
		}
		
		public void Update()
		{
			// Called after the fire check in Update, so each check sees the time accumulated up to
			// the previous frame.
			timeSinceLastProjectile += Time.deltaTime;
		}
	}

	// Visual Effects //
	// -------------- //
	[Header("Visual Effects")]
	private TemporaryObjectsCreator temporaryObjectsCreator;
	public GameObject effects_Accumulator;
	public GameObject effects_Source_1;
	public GameObject effects_Source_2; 
	public GameObject effects_Source_3;
	public GameObject projectileCartridge_prefab;
	public GameObject projectileShockwave_prefab;
	// Special :: Energy Bleeding
	public GameObject projectileEnergyBleeding_prefab;
	GameObject projectileEnergyBleeding_1;
	GameObject projectileEnergyBleeding_2;
	SpriteRenderer projectileEnergyBleeding_1_SP;
	SpriteRenderer projectileEnergyBleeding_2_SP;
	public float energyBleedingAnimationTime = 0.1f;
	// Special :: Fire Burst
	public GameObject fireBurst_prefab;
	public GameObject effects_Source_4;
	public Gradient heatingGradient;
	public GameObject shootingStart_prefab;
	public string shootingStart_soundName;
	List <GameObject> fireBursts = new List<GameObject>();
	public float fireBurstAnimationTime = 0.1f;

	// Screen Shake // 
	// ------------ //
	[Header("Screen Shake")]
	public Shaker cameraShaker;
	public float cameraShaker_intensity;
	public float cameraShaker_duration;

	// Stepping Back Settings
	// ----------------------
	[Header("Stepping Back Settings")]
	public Vector2 steppingBack_offset;
	public float steppingBack_duration;
	public Ease steppingBack_easeType;
	private Tweener steppingBack_tweener;

	// MovementModule
	// --------------
	GameObject player_GO;
	MovementModule player_movementModule;
	[Header("MovementModule")]
	public float switchMovementModuleSpeed_delay = 0.1f;

	// Shooting
	// --------
	bool isRequestingShoot;
	bool isCurrentlyShooting;
	bool hasShotBullet;
	public enum ShootState
	{
		RequestingShoot,
		IsCurrentlyShooting,
		HasShotBullet,
	}
	
	// Ejector
	// -------
	public List <EjectorSlot>   ejectorSlots = new List<EjectorSlot> ();
	/// <summary>
	/// Increased by one for every projectile, so each newer shot renders above the older ones.
	/// </summary>
	private int 				lastSortingOrder;

	
	private void OnEnable()
	{
		// The systems object must carry a TemporaryObjectsCreator, which every effect spawn uses.
		temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
		heatSystem.SetGunner(this);
	}
	
	
	private void Start()
	{
		// Slots must run their own Start first, because the power scan below reads the
		// prefabProjectileIdentifier each slot caches there.
		for (int i = 0; i < ejectorSlots.Count; i++)
		{
			ejectorSlots[i].Start();
		}

		float maximumPower = 0f;
		if (ejectorSlots.Count > 0)
		{
			// The scan is seeded with the slot at the current index and uses a strict
			// greater-than, so ties keep the earlier slot; for example, powers 10, 25, 25 give
			// index 1.
			maximumPower = ejectorSlots[dominatingProjectileIndex].prefabProjectileIdentifier.power;
		}
		for (int i = 0; i < ejectorSlots.Count; i++)
		{
			if (ejectorSlots[i].prefabProjectileIdentifier.power > maximumPower)
			{
				maximumPower = ejectorSlots[i].prefabProjectileIdentifier.power;
				dominatingProjectileIndex = i;
			}
			gunnerOverallHeat += ejectorSlots[i].prefabProjectileIdentifier.heat;
		}

		// MovementModule
		player_GO = GameObject.Find ("Aircraft");
		if (player_GO)
		{
			// player_movementModule stays null when no "Aircraft" object exists; the timed firing
			// path then leaves the movement speed alone.
			player_movementModule = player_GO.GetComponent<MovementModule>();
		}
		 
		
	}
	
	
	/// <summary>
	/// Restarting the timer lets each call extend the fake trigger. For example, a 2 s call
	/// followed by a 1 s call 0.5 s later turns the trigger off at 1.5 s.
	/// </summary>
	public void TurnOn_FakeShootAxis(float duration)
	{
		fakeShootAxis = true;
		CancelInvoke("TurnOff_FakeShootAxis");	
		Invoke("TurnOff_FakeShootAxis", duration);	
	}
	
	void TurnOff_FakeShootAxis()
	{
		fakeShootAxis = false;	
	}
	
	
	void Update()
	{
		// Reseting
		isRequestingShoot = false;
		// These flags describe only the current frame, so any query made before this reset sees
		// the previous frame's values.
		isCurrentlyShooting = false;
		hasShotBullet = false;
		// Heat is divided by 100 to sample the gradient, so a heat of 50 takes the colour at 0.5.
		Color heatSystemColor = heatingGradient.Evaluate(heatSystem.GetHeat() / 100);
		
		shootAxis = Input.GetKey(keyboardFireKey) || fakeShootAxis;
		// The pitch is computed once per frame from the current heat, with maxHeatSoundPitch as
		// one bound, and is shared by every slot's sound.
		if (shootAxis)
		{
			// Requesting to shoot
			isRequestingShoot = true;

			// Adjusting pitch
			float currentPitch = HelperFunctions.ImageOf(heatSystem.GetHeat() , new Vector2(0, 1), new Vector2(110, maxHeatSoundPitch), true, maxHeatSoundPitch, true, 1);

			// Forward the request to each of the cannons
			for (int i = 0; i < ejectorSlots.Count; i++)
			{
				// NOTE: if the Heat System doesnt allow me to shoot, I cant say I'm currently shooting
				if (!heatSystem.IsOverheated())
				{
					isCurrentlyShooting = true;
				}

				// For starting purpouses
				if (BeganShooting(PlayerGunner.ShootState.RequestingShoot))
				{
					// True only on the frame the real key goes down, so each slot fires
					// immediately instead of waiting a full period. A trigger from fakeShootAxis
					// alone skips this shot.
					GameObject bullet = FireProjectile(ejectorSlots[i], i == dominatingProjectileIndex);
					ProjectileIdentifier instanceProjectileIdentifier = bullet.GetComponent<ProjectileIdentifier>();

					PlayFireSound(instanceProjectileIdentifier, i == dominatingProjectileIndex, currentPitch);
					if (!isVulnerable)
					{
						// Each shot adds the prefab's heat; vulnerable shots add none and play the
						// vulnerable sound instead.
						heatSystem.AlterHeat(ejectorSlots[i].prefabProjectileIdentifier.heat);
					}
					else if (isVulnerable && !playedVulnerableSound)
					{
						DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget (vulnerableBullets_Sound.name, 1f, currentPitch);	
						playedVulnerableSound = true;
					}
					hasShotBullet = true;

					if (shootingStart_prefab)
					{
						GameObject newPuff = temporaryObjectsCreator.Create( 
								shootingStart_prefab,
								transform.position, 
					 			transform.eulerAngles.z,
								effects_Accumulator.transform,
								TemporaryObjectsCreator.DestructionMethod.EternalTime,
							   	0f, 
					     		-1, 
							   	-1
							);
						// Parented to the gunner after creation so the puff follows it.
						newPuff.transform.parent = transform;
						// Particle Color
						newPuff.transform.GetChild (0).GetComponent<SpriteRenderer> ().color = heatSystemColor;
						// Sound
						DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget (shootingStart_soundName);
					}


				}

				// Maintaining fire till the end (visual optical)
				if (ejectorSlots[i].timeSinceLastProjectile >= ejectorSlots[i].projectilePeriod)
				{
					// Fire bullet
					GameObject bullet = FireProjectile(ejectorSlots[i], i == dominatingProjectileIndex);
					ProjectileIdentifier instanceProjectileIdentifier = bullet.GetComponent<ProjectileIdentifier>();
					PlayFireSound(instanceProjectileIdentifier, i == dominatingProjectileIndex, currentPitch);
					// Subtracting the period instead of zeroing it keeps the remainder; e.g. 0.03
					// s accumulated with a 0.025 s period leaves 0.005 s. At most one timed shot
					// fires per slot per frame.
					ejectorSlots[i].timeSinceLastProjectile -= ejectorSlots[i].projectilePeriod;

					// Handle heat alteration
					if (!isVulnerable)
					{
						heatSystem.AlterHeat(ejectorSlots[i].prefabProjectileIdentifier.heat);
					}
					else if (isVulnerable && !playedVulnerableSound)
					{
						DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget (vulnerableBullets_Sound.name, 1f, currentPitch);	
						playedVulnerableSound = true;
					}

					// MovementModule
					if (player_movementModule)
					{
						// Each timed shot cancels and restarts the switch-back, so shooting mode
						// ends switchMovementModuleSpeed_delay after the last shot.
						player_movementModule.SwitchToShootingON();
						CancelInvoke("SwitchMovementModuleSpeed");
						Invoke("SwitchMovementModuleSpeed", switchMovementModuleSpeed_delay);
					}
					hasShotBullet = true;
				}
				ejectorSlots[i].Update();
			}

			if (fireBursts.Count > 0)
			{
				// Realigns the bursts with the rotating body. This relies on fireBursts holding
				// one entry per slot at the same index, which CreateFireBursts guarantees.
				UpdateFireBursts();
			}

			
			// The effect checks below go through IsShooting, which reads the real key, so shots
			// made through fakeShootAxis alone do not shake the camera or spawn puffs.
			playedVulnerableSound = false;
		
			// If at least one gun has fired: Shoot effects
			if (IsShooting(PlayerGunner.ShootState.HasShotBullet) && !heatSystem.IsOverheated())
			{
				// Create puff particle effects
				cameraShaker.ShakeOrder(cameraShaker_intensity, cameraShaker_duration);
				if (projectileCartridge_prefab)
				{
					GameObject puff1 = temporaryObjectsCreator.Create(
							projectileCartridge_prefab,
							effects_Source_1.transform.position, 
					 		effects_Source_1.transform.eulerAngles.z,
							effects_Source_1.transform.localScale,
					 		effects_Accumulator.transform,
							TemporaryObjectsCreator.DestructionMethod.EternalTime,
							0f, 
						 	-1, 
							-1
						);
					GameObject puff2 = temporaryObjectsCreator.Create(
							projectileCartridge_prefab,
						 	effects_Source_2.transform.position, 
						 	effects_Source_2.transform.eulerAngles.z,
						 	effects_Source_2.transform.localScale,
						 	effects_Accumulator.transform,
						 	TemporaryObjectsCreator.DestructionMethod.EternalTime,
						 	0f, 
						 	-1, 
						 	-1
						);
					SpriteRenderer puff1_SR = puff1.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer> ();
					SpriteRenderer puff2_SR = puff2.transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer> ();
					// Each puff fades to transparent over a random 0.075–0.2 s.
					puff1_SR.DOFade (0.0f, Random.Range(0.075f, 0.2f)).SetEase(Ease.InQuad);
					puff2_SR.DOFade (0.0f, Random.Range(0.075f, 0.2f)).SetEase(Ease.InQuad);


				}
				// Create shockwave effects
				if (projectileShockwave_prefab)
				{
					temporaryObjectsCreator.Create(
						projectileShockwave_prefab,
						effects_Source_3.transform.position,
						effects_Source_3.transform.eulerAngles.z,
						effects_Accumulator.transform,
						TemporaryObjectsCreator.DestructionMethod.EternalTime,
						0f,
						-1,
						-1
					);
				}
			}
		}
		else
		{
			for (int i = 0; i < ejectorSlots.Count; i++)
			{
				// Releasing the key clears the accumulators, so the next press starts with a full
				// period to wait after the opening shot.
				ejectorSlots[i].timeSinceLastProjectile = 0f;
			}
		}


		// Render - Colour Energy Bleeding Particle Effect - Render
		if (projectileEnergyBleeding_1_SP && projectileEnergyBleeding_2_SP)
		{
			projectileEnergyBleeding_1_SP.color = heatSystemColor;
			projectileEnergyBleeding_2_SP.color = heatSystemColor;
		}

		// Create Energy Bleeding particle effects :: WHILST Not Overheated
		if (IsShooting(PlayerGunner.ShootState.HasShotBullet) && !heatSystem.IsOverheated() && projectileEnergyBleeding_1 == false && projectileEnergyBleeding_2 == false)
		{
			// Unity's overloaded equality treats destroyed objects as false, so a new pair is
			// created once DestroyEnergyBleeding has removed the previous one.
			CreateEnergyBleeding();
		}

		// Create Fire Bursts particle effects :: WHILST Not Overheated
		if (fireBurst_prefab)
		{
			if (IsShooting(PlayerGunner.ShootState.HasShotBullet) && !heatSystem.IsOverheated() && fireBursts.Count == 0)
			{
				// Bursts are created only when the list is empty, i.e. after DestroyFireBursts has
				// cleared it.
				CreateFireBursts();
			}
		}
		
	}

	GameObject FireProjectile (EjectorSlot ejectorSlot, bool isDominatingBullet)
	{
		// Angle adjustments
		float requestedSpawnAngle = HelperFunctions.DegToRad( HelperFunctions.UnifyAngle(ejectorSlot.spawnAngle + targetRigidbody.rotation));
		// Uses the slot angle alone, without body rotation, so the sprite flip below depends only
		// on the slot's setup.
		float constantCorrectedPropulsionAngle = HelperFunctions.UnifyAngle(ejectorSlot.propulsionAngle); 
		float propulsionAngle = HelperFunctions.UnifyAngle(ejectorSlot.propulsionAngle + targetRigidbody.rotation);
		float radAngle = HelperFunctions.DegToRad(propulsionAngle);

		// Bullet & Missile, Instantiating
		GameObject new_projectile = Instantiate ( ejectorSlot.projectile );

		// A. If the GO had a "Gameobject" controller script
		BulletController bulletController = new_projectile.GetComponent<BulletController>();     // Check if it's a bullet
		MissileController missileController = new_projectile.GetComponent<MissileController>(); // Check if it's a missile
		ProjectileIdentifier instanceProjectileIdentifier = new_projectile.GetComponent<ProjectileIdentifier>();
		SpriteRenderer newProjectileSP = new_projectile.GetComponent<SpriteRenderer>();

		// if in Vulnerable stats, Make them Vulnerable
		if (isVulnerable)
		{
			instanceProjectileIdentifier.lifeSpan = vulnerableLifeSpan;
			// The projectile is moved to the layer named "NoCollision", and its TwoFramesRay and
			// normal sprite are turned off, leaving only the fading flash sprite.
			new_projectile.layer = LayerMask.NameToLayer("NoCollision");
			new_projectile.GetComponent<SpriteFlash>().flashColor = vulnerableBullets_Colors[Random.Range(0, vulnerableBullets_Colors.Count)];
			new_projectile.GetComponent<SpriteFlash>().FlashByDorrorel(1);
			new_projectile.GetComponent<TwoFramesRay>().enabled = false;
			newProjectileSP.enabled = false;
			new_projectile.GetComponent<SpriteFlash>().GetFlashVersionSpriteRenderer ().DOFade (0.0f, vulnerableLifeSpan).SetEase(vulnerableEaseType);
		}


		// B. Adjustments
		new_projectile.transform.parent = accumulator.transform;

		// >> Spawning in the right place >> Kind of buggy but works well enough
		float effectiveProjectileSize = ejectorSlot.visualSize;
		float securityMargin = 2 * effectiveProjectileSize;
		// The shot is offset by spawnRadius along the spawn angle plus twice visualSize along the
		// propulsion angle. For example, radius 2.5, size 0.25 and all angles 0 place it at (3, 0)
		// from the gunner.
		new_projectile.transform.position =
			transform.position
			+ new Vector3(ejectorSlot.spawnRadius * Mathf.Cos(requestedSpawnAngle),
			              ejectorSlot.spawnRadius * Mathf.Sin(requestedSpawnAngle),
			              0f)
			+ new Vector3(securityMargin * Mathf.Cos(radAngle),
			              securityMargin * Mathf.Sin(radAngle),
			              0f);
		// Order grows without bound, by one per projectile.
		newProjectileSP.sortingOrder = lastSortingOrder + 1;
		lastSortingOrder = newProjectileSP.sortingOrder;

		// VIP editing >> Small >> if the missile is gonna fire against opposite direction, force its positive Y-axis
		if ((constantCorrectedPropulsionAngle > 90 && constantCorrectedPropulsionAngle < 180) || 
		    (constantCorrectedPropulsionAngle > 270 && constantCorrectedPropulsionAngle < 360))
		{
			// Flips the Y scale when the slot angle lies strictly in (90, 180) or (270, 360), e.g.
			// 135. Exactly 90, 180 or 270 are left unflipped.
			new_projectile.transform.localScale = new Vector3(new_projectile.transform.localScale.x, -new_projectile.transform.localScale.y, new_projectile.transform.localScale.z);
		}


		// if the GO had a bullet or missile controller
		if (bulletController != null)
		{
			// >> Equations to get vector of speed and retrieve Angle from ("Making them Taylored" Lines of code Taylored no more)
			Vector2 velocity = new Vector2(
										   Mathf.Cos(HelperFunctions.DegToRad(propulsionAngle)) * instanceProjectileIdentifier.speed, 
					                       Mathf.Sin(HelperFunctions.DegToRad(propulsionAngle)) * instanceProjectileIdentifier.speed
										   );
			// Send properties to the BulletController
			bulletController.SetPower ( instanceProjectileIdentifier.power );
			bulletController.SetSpeed ( velocity.magnitude );
			// The velocity magnitude equals the prefab speed, and Atan2 returns the angle within
			// -180 to 180, so 200 comes back as -160 before the spread step unifies it.
			bulletController.SetPropulsionAngle ( HelperFunctions.RadToDeg( Mathf.Atan2(velocity.y, velocity.x) ) );
			bulletController.SetSender ( gameObject );
			bulletController.SetLifeSpan (instanceProjectileIdentifier.lifeSpan);
			// Adds a uniform random spread of up to ± imprecision degrees, e.g. imprecision 3
			// gives up to 3 degrees either side.
			bulletController.SetPropulsionAngle(HelperFunctions.UnifyAngle(bulletController.GetPropulsionAngle() + Random.Range(-instanceProjectileIdentifier.imprecision, instanceProjectileIdentifier.imprecision)));


			// Image towards the angle that it had to get
			new_projectile.transform.eulerAngles = new Vector3(new_projectile.transform.eulerAngles.x,
				                                               new_projectile.transform.eulerAngles.y,
				                                               bulletController.GetPropulsionAngle()
				                                              );
			bulletController.SetOffScreenDestroy(true);
		}
		else if (missileController != null)
		{
		}


		// Set Projectile Collision Destruction Animation Systems
		new_projectile.GetComponent<ProjectileCollisionSystem>().systems = systems;
		// The systems object must also carry a Referencer for the collision system.
		new_projectile.GetComponent<ProjectileCollisionSystem>().referencer = systems.GetComponent<Referencer>();
		
		// Bullet senders
		new_projectile.GetComponent<ProjectileCollisionSystem>().sender = gameObject;

		// Add energy bleeding color particle effect color
		if (isVulnerable)
		{
			// Vulnerable shots remove the energy-bleeding and fire-burst effects at once.
			// Otherwise each shot restarts their teardown timers, so the effects last until the
			// animation time after the last shot.
			DestroyEnergyBleeding();
			DestroyFireBursts();
		}
		else
		{
			CancelInvoke("DestroyEnergyBleeding");
			Invoke("DestroyEnergyBleeding", energyBleedingAnimationTime);
			CancelInvoke("DestroyFireBursts");
			Invoke("DestroyFireBursts", fireBurstAnimationTime);
		}

		if (steppingBack_offset != Vector2.zero)
		{
			// Stepping back effect
			steppingBack_tweener.Kill(true); // Asuming on last one to finish
			// Kill(true) completes the previous tween first, so the local position snaps to its
			// end before the new tween starts. The new tween moves the local position to
			// steppingBack_offset and back over two yoyo loops.
			steppingBack_tweener = transform.DOLocalMove(steppingBack_offset, steppingBack_duration, false).SetLoops(2, LoopType.Yoyo).SetEase(steppingBack_easeType);
		}

		return new_projectile;
	}

	void PlayFireSound(ProjectileIdentifier instanceProjectileIdentifier, bool isDominatingBullet, float pitch)
	{
		// The dominating slot plays at full volume except while vulnerable; the other slots play
		// at 0.2 volume even while vulnerable.
		if (isDominatingBullet)
		{
			// Sound thing
			if (instanceProjectileIdentifier.soundGroup && !isVulnerable)
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget (instanceProjectileIdentifier.soundGroup.name, 1f, pitch);	
			}
		}
		else
		{
			// Sound thing
			if (instanceProjectileIdentifier.soundGroup)
			{
				DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget (instanceProjectileIdentifier.soundGroup.name, 0.2f, pitch);	
			}
		}
	}


	void CreateEnergyBleeding()
	{
		if (projectileEnergyBleeding_prefab)
		{
			// Each bleeding effect is parented to its source object, so it follows that muzzle.
			projectileEnergyBleeding_1 = temporaryObjectsCreator.Create(
					projectileEnergyBleeding_prefab,
			 		effects_Source_1.transform.position,
			 		effects_Source_1.transform.eulerAngles.z,
					effects_Source_1.transform.localScale,
			 		effects_Source_1.transform,
			 		TemporaryObjectsCreator.DestructionMethod.EternalTime, 
			 		0f, 
			 		-1, 
			 		-1
				);
			projectileEnergyBleeding_2 = temporaryObjectsCreator.Create(
					projectileEnergyBleeding_prefab,
			 		effects_Source_2.transform.position, 
			 		effects_Source_2.transform.eulerAngles.z,
			 		effects_Source_2.transform.localScale,
			 		effects_Source_2.transform, 
			 		TemporaryObjectsCreator.DestructionMethod.EternalTime, 
			 		0f, 
			 		-1, 
			 		-1
				);
			projectileEnergyBleeding_1_SP = projectileEnergyBleeding_1.transform.GetChild(0).GetComponent<SpriteRenderer>();
			projectileEnergyBleeding_2_SP = projectileEnergyBleeding_2.transform.GetChild(0).GetComponent<SpriteRenderer>();

			// Make sure not to overlap
			if (projectileEnergyBleeding_1.transform.localScale.magnitude > 3.5f)
			{
				// A scale magnitude above 3.5 hides the effect by zeroing its scale; for example,
				// a scale of (3, 3, 1) has a magnitude of about 4.36.
				projectileEnergyBleeding_1.transform.localScale = Vector3.zero;
			}
			if (projectileEnergyBleeding_2.transform.localScale.magnitude > 3.5f)
			{
				projectileEnergyBleeding_2.transform.localScale = Vector3.zero;
			}
		}
	}
	void CreateFireBursts()
	{
		for (int i = 0; i < ejectorSlots.Count; i++)
		{
			// Only called while the list is empty, so the index of each new entry equals its slot
			// index i.
			fireBursts.Add (Instantiate(fireBurst_prefab));
			fireBursts[i].transform.parent = effects_Source_4.transform;

			float requestedSpawnAngle = HelperFunctions.DegToRad( HelperFunctions.UnifyAngle(ejectorSlots[i].spawnAngle + targetRigidbody.rotation));
			float spawnRadius = ejectorSlots[i].spawnRadius;
			// Angle adjustments
			float propulsionAngle = HelperFunctions.UnifyAngle(ejectorSlots[i].propulsionAngle + targetRigidbody.rotation);

			// Fire burst direction
			float effectiveProjectileSize = ejectorSlots[i].visualSize;
			fireBursts[i].transform.position =
				transform.position
				+ new Vector3(spawnRadius * Mathf.Cos(requestedSpawnAngle),
				              spawnRadius * Mathf.Sin(requestedSpawnAngle),
				              0f);
			// Each burst points along the slot's propulsion angle plus the body rotation and is
			// sized by visualSize.
			fireBursts[i].transform.eulerAngles = new Vector3(fireBursts[i].transform.eulerAngles.x,
			                                                   fireBursts[i].transform.eulerAngles.y,
			                                                   HelperFunctions.UnifyAngle(propulsionAngle));
			// Size
			fireBursts[i].transform.localScale = new Vector3(effectiveProjectileSize,
			                                                 effectiveProjectileSize,
			                                                 fireBursts[i].transform.localScale.z);
		}
	}
	void UpdateFireBursts()
	{
		for (int i = 0; i < ejectorSlots.Count; i++)
		{
			// Angle adjustments
			float propulsionAngle = HelperFunctions.UnifyAngle(ejectorSlots[i].propulsionAngle + targetRigidbody.rotation);
			// Image correctioN
			fireBursts[i].transform.eulerAngles = new Vector3(fireBursts[i].transform.eulerAngles.x,
			                                                   fireBursts[i].transform.eulerAngles.y,
			                                                   HelperFunctions.UnifyAngle(propulsionAngle));
			// Fire burst direction
			float requestedSpawnAngle = HelperFunctions.DegToRad( HelperFunctions.UnifyAngle((ejectorSlots[i].spawnAngle) + targetRigidbody.rotation));
			float spawnRadius = ejectorSlots[i].spawnRadius;
			fireBursts[i].transform.position =
				transform.position
				+ new Vector3(spawnRadius * Mathf.Cos(requestedSpawnAngle),
				              spawnRadius * Mathf.Sin(requestedSpawnAngle),
				              0f);
		}
	}
	
	void DestroyEnergyBleeding()
	{
		// Both are set to destroyed, which lets Update recreate them on a later shot.
		Destroy(projectileEnergyBleeding_1);
		Destroy(projectileEnergyBleeding_2);
	}
	void DestroyFireBursts()
	{
		if (fireBurst_prefab)
		{
			for (int i = 0; i < fireBursts.Count; i++)
			{
				Destroy(fireBursts[i]);
			}
			// Clearing the list lets Update recreate the bursts on the next shot.
			fireBursts.Clear();
		}
	}
	
	
	// OTHERS //
	public void Fire(bool isDominatingProjectile)
	{
		// Fires every slot once through FireProjectile, with no heat, sound, timers or shot flags.
		for (int i = 0; i < ejectorSlots.Count; i++)
		{
			FireProjectile(ejectorSlots[i], isDominatingProjectile);
		}
	} 
	
	public bool BeganShooting(ShootState shootState = ShootState.RequestingShoot)
	{
		// True only on the frame the key is pressed, and only if the chosen flag was set this
		// frame.
		bool result = Input.GetKeyDown(keyboardFireKey);

		if (shootState == ShootState.IsCurrentlyShooting)
		{
			return result && isCurrentlyShooting;
		}
		else if (shootState == ShootState.HasShotBullet)
		{
			return result && hasShotBullet;
		}
		else 
		{
			return result && isRequestingShoot;
		}
	}


	public bool IsShooting(ShootState shootState = ShootState.RequestingShoot)
	{
		// Requires the real key to be down or held, so fakeShootAxis alone never satisfies it.
		bool result = Input.GetKeyDown(keyboardFireKey) || Input.GetKey(keyboardFireKey);
		
		if (shootState == ShootState.IsCurrentlyShooting)
		{
			return result && isCurrentlyShooting;
		}
		else if (shootState == ShootState.HasShotBullet)
		{
			return result && hasShotBullet;
		}
		else 
		{
			return result && isRequestingShoot;
		}

	}

	public bool EndedShooting(ShootState shootState = ShootState.RequestingShoot)
	{
		// The IsCurrentlyShooting state also reports true when the heat system reports
		// overheating; HasShotBullet gives the same result as the default.
		bool result = Input.GetKeyUp(keyboardFireKey);
		
		if (shootState == ShootState.IsCurrentlyShooting)
		{
			return result || heatSystem.HasOverheated();
		}
		else if (shootState == ShootState.HasShotBullet)
		{
		}	
		return result;
	}

	void SwitchMovementModuleSpeed()
	{ 
		// Runs through Invoke after the delay set in Update, and only after player_movementModule
		// was found in Start.
		player_movementModule.SwitchToShootingOFF();
	}
} 
