/*
 * Turns the player's shield on and off with a scale tween, spawned visual effects, sounds, and a
 * swap between two movement-trail objects. shieldActivated is the guard that lets EnableShield and
 * DisableShield act only when the state actually changes, and other components read it. Enabling
 * activates the shield object before growing it. Disabling shrinks it and deactivates the object
 * only when the tween completes.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class PlayerShield : MonoBehaviour
{
	[Header ("Dependencies")]
	public GameObject shield;
	public TemporaryObjectsCreator temporaryObjectsCreator;
	[Header ("Effects")]
	public GameObject loadUp_prefab;
	public GameObject screenLoadUp_prefab;

	[Header ("Enabling Tween")]
	public Vector2 enabling_destination;
	public float enabling_duration;
	public Ease enabling_tweenType;

	[Header ("Disabling Tween")]
	public Vector2 disabling_destination;
	public float disabling_duration;
	public Ease disabling_tweenType;

	public float consecutiveEnableEffects_delay = 0.1f;

	[Header ("Screen Outline")]
	public GameObject screenOutline;

	[Header ("Audio Settings")]
	public GameObject enabling_soundGroup;
	/// <summary>
	/// Only the object's name is used, as the MasterAudio sound group to play.
	/// </summary>
	public GameObject disabling_soundGroup;

	[Header ("Movement Trail Settings")]
	public GameObject movementTrail_shieldON;
	public GameObject movementTrail_shieldOFF;

	[Space (10)]
	public bool shieldActivated = true;

	void Start ()
	{
		if (shieldActivated) {
			EnableShield ();
		} else {
			DisableShield ();
		}
	}

	void Update ()
	{
		
	}

	public void EnableShield () // can be also called by events
	{
		if (shieldActivated == false) {
			// Flag
			shieldActivated = true;

			// Shield
			shield.SetActive (true);
			// The tween starts from the shield's current scale, for example the
			// disabling_destination left by an earlier disable.
			shield.transform.DOScale (enabling_destination, enabling_duration).SetEase (enabling_tweenType);

			// Effects
			Launch_EnableEffects ();
			// The effects play three times: now, after the delay, and after twice the delay. With
			// the default of 0.1 that is at 0, 0.1 and 0.2 seconds.
			Invoke ("Launch_EnableEffects", consecutiveEnableEffects_delay);
			Invoke ("Launch_EnableEffects", consecutiveEnableEffects_delay + consecutiveEnableEffects_delay);

			// Movement Trail
			movementTrail_shieldON.SetActive (true);
			movementTrail_shieldOFF.SetActive (false);
		}
	}

	void Launch_EnableEffects ()
	{
		GameObject temporaryObject;

		// Load Up
		temporaryObjectsCreator.Create (loadUp_prefab, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0, -1, -1);

		// Spawned at the main camera's position; the -1 Y scale then mirrors the spawned object
		// vertically.
		temporaryObject = temporaryObjectsCreator.Create (screenLoadUp_prefab, Camera.main.transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0, -1, -1);
		temporaryObject.transform.localScale = new Vector3 (1f, -1f, 1f);

		// Sound
		MasterAudio.PlaySoundAndForget (enabling_soundGroup.name);
	}

	/// <summary>
	/// The shield object stays active until the shrink tween finishes and DeactivateShieldGO runs
	/// in OnComplete. The screen effect plays once here, not three times as when enabling.
	/// </summary>
	public void DisableShield () // can be also called by events
	{
		if (shieldActivated == true) {
			// Flag
			shieldActivated = false;

			// Shield
			shield.transform.DOScale (disabling_destination, disabling_duration).SetEase (disabling_tweenType).OnComplete (DeactivateShieldGO);

			// Effects
			temporaryObjectsCreator.Create (screenLoadUp_prefab, Camera.main.transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0, -1, -1);

			// Sound
			MasterAudio.PlaySoundAndForget (disabling_soundGroup.name);

			// Movement Trail
			movementTrail_shieldON.SetActive (false);
			movementTrail_shieldOFF.SetActive (true);
		}
	}

	void DeactivateShieldGO ()
	{
		shield.SetActive (false);
	}
}
