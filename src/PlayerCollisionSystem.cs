/*
 * Applies hits to the player: damage, a timed flash, slash and shockwave effects, screen shake,
 * invincibility and an optional sound. On death it also freezes time and raises onFatalHit. Start
 * finds its collaborators by component and by scene object name. Hit sets a flash flag that a
 * delayed SetIsFlashingToFalse clears, and Update turns that flag into flash amounts on the main
 * sprite and the extra sprites.
 */
using UnityEngine;
using System.Collections.Generic;
using DarkTonic.MasterAudio;

public class PlayerCollisionSystem : MonoBehaviour 
{
	[Header("Dependencies")]
	private SpriteFlash spriteFlash;
	private GameObject systems;
	private Referencer referencer;
	private TemporaryObjectsCreator temporaryObjectsCreator;
	private TimeFreeze timeFreeze;
	private PauseGame pauseGame;
	private Shaker camerasShaker;
	private PlayerHealthSystem playerHealthSystem;
	private Invincibility invincibility;
	private RippleEffect rippleEffect;

	[Header("Effects Settings")]
	public float flashDuration;
	public float timeFreezeDuration;
	public float shakeIntensity;
	public float shakeTime;
	[Range(0, 3)]
	public int shockwaveStrength = 3;
	public GameObject shockwavePrefab;
	public List<SpriteFlash> extra_spriteFlashes = new List<SpriteFlash> ();

	[Space(10)]
	public ExtendedEvent onFatalHit;

	bool isFlashing;
	bool resetColor;

	void Start ()
	{
		spriteFlash = GetComponent<SpriteFlash> ();
		systems = GameObject.Find ("Systems");
		referencer = systems.GetComponent<Referencer> ();
		temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator> ();
		timeFreeze = systems.GetComponent<TimeFreeze> ();
		camerasShaker = GameObject.Find ("CamerasShaker").GetComponent<Shaker> ();
		playerHealthSystem = GetComponent<PlayerHealthSystem> ();
		invincibility = GetComponent<Invincibility> ();
		pauseGame = GameObject.Find ("PauseGame").GetComponent<PauseGame> ();

		// The ripple camera is chosen by strength, so 2 finds RippleCamera_2. Strength 0 leaves it
		// unset, and Hit then skips ripples.
		if (shockwaveStrength != 0)
			rippleEffect = GameObject.Find ("RippleCamera_" + shockwaveStrength.ToString ()).GetComponent<RippleEffect> ();
	}

	void Update ()
	{
		if (isFlashing) {
			spriteFlash.FlashByDorrorel (1f);
			for (int i = 0; i < extra_spriteFlashes.Count; i++)
				extra_spriteFlashes [i].FlashByDorrorel (1f);
		}
		// resetColor makes the unflash run once after a flash ends, and also once at startup
		// because it begins false.
		if (!isFlashing && !resetColor) {
			spriteFlash.FlashByDorrorel (0f);
			for (int i = 0; i < extra_spriteFlashes.Count; i++)
				extra_spriteFlashes [i].FlashByDorrorel (0f);
			resetColor = true;
		}
	}

	public void Hit(float damage, GameObject hitter, string collisionSoundGroupName = "")
	{
		// Zero or negative damage is ignored entirely, and so is any hit during invincibility.
		if (damage > 0f && !invincibility.invincible) {
			playerHealthSystem.AlterHealth (-damage);
			isFlashing = true;
			// Cancelling first restarts the timer, so a second hit mid-flash extends the flash to
			// a full flashDuration from now.
			CancelInvoke ("SetIsFlashingToFalse");
			Invoke ("SetIsFlashingToFalse", flashDuration);
			// Points from the hitter to the player, so the slash is angled along the direction of
			// the blow.
			Vector2 hitVector = transform.position - hitter.transform.position;
			float slashAngle = HelperFunctions.GetAngle (hitVector);
			temporaryObjectsCreator.Create (referencer.slash, transform.position, slashAngle, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
			temporaryObjectsCreator.Create (shockwavePrefab, transform.position, 0f, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0f);
			if (shockwaveStrength != 0)
				rippleEffect.EmitRipple (transform.position);
			if (playerHealthSystem.health <= 0)
			{
				timeFreeze.FreezeTimeFor (timeFreezeDuration);
				pauseGame.enabled = false;
				onFatalHit.Invoke ();
			}
			camerasShaker.ShakeOrder (shakeIntensity, shakeTime);
			invincibility.Enable ();

			if (collisionSoundGroupName != string.Empty)
				MasterAudio.PlaySound (collisionSoundGroupName);
		}
	}

	public void SetIsFlashingToFalse ()
	{
		isFlashing = false;
		resetColor = false;
	}
}
