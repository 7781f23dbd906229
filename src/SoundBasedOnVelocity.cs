using UnityEngine;
using DarkTonic.MasterAudio;

public class SoundBasedOnVelocity : MonoBehaviour
{
	[Space (10)]
	public GameObject velocitySoundGroup;
	public bool onStart = true;
	public float velocitySoundVolume = 1;
	public float velocitySoundMaxSpeed = 1000;
	public float velocitySoundMaxPitch = 3;
	public float defaultPitch = 1;

	[Space (10)]
	public bool logSpeed;

	float speed;
	Vector3 lastPosition;
	bool updateSpeed = true;
	PlaySoundResult velocitySoundState;

	void Start ()
	{
		// On Start
		if (onStart) {
			PlaySound ();
		}

		// Get Position
		lastPosition = transform.position;
	}

	public void PlaySound ()
	{
		// Sound
		velocitySoundState = MasterAudio.PlaySound (velocitySoundGroup.name, velocitySoundVolume);
		// Pitch and volume start at zero, and Update ramps them from the measured speed.
		velocitySoundState.ActingVariation.VarAudio.pitch = 0;
		velocitySoundState.ActingVariation.VarAudio.volume = 0; // This is to fix the mute to volume transition abrupt (It was happening 'cause at start there would be one time the actual volume of the speed)
	}

	public void EnableSound ()
	{
		updateSpeed = true;
	}

	public void DisableSound ()
	{
		speed = 0;
		updateSpeed = false;
	}

	void Update ()
	{
		// Logs
		if (logSpeed) {
			HelperFunctions.Log (speed);
		}

		// Sound
		if (velocitySoundState != null && velocitySoundState.ActingVariation != null) {
			// Maps speed 0..velocitySoundMaxSpeed linearly to pitch
			// defaultPitch..velocitySoundMaxPitch. With the defaults 1, 1000 and 3, speed 500
			// gives pitch 2, and the result is clamped at both ends.
			velocitySoundState.ActingVariation.VarAudio.pitch = HelperFunctions.ImageOf (speed, new Vector2 (0, defaultPitch), new Vector2 (velocitySoundMaxSpeed, velocitySoundMaxPitch), true, velocitySoundMaxPitch, true, defaultPitch);
			velocitySoundState.ActingVariation.VarAudio.volume = HelperFunctions.ImageOf (speed, new Vector2 (0, 0), new Vector2 (velocitySoundMaxSpeed, velocitySoundVolume), true, velocitySoundVolume, true, 0);
		}
	}

	void LateUpdate ()
	{		
		// A frame with no time passed (time scale 0) keeps the last speed.
		if (updateSpeed && Time.deltaTime > 0) {
			// Get Speed
			speed = ((lastPosition - transform.position).magnitude / Time.deltaTime);
		}
		// Update Last Position
		lastPosition = transform.position;
	}

	/// <summary>
	/// Pauses the looping sound so it does not outlive this object.
	/// </summary>
	void OnDestroy ()
	{
		if (velocitySoundState != null && velocitySoundState.ActingVariation != null) {
			velocitySoundState.ActingVariation.Pause ();
		}
	}
}
