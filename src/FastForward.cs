using UnityEngine;

/// <summary>
/// While fastForwardKey is held, time runs at fastForward_factor and, if enabled, the aircraft is
/// invincible; releasing the key returns time to normal and ends the invincibility.
/// </summary>
public class FastForward : MonoBehaviour
{
	[Header ("Keyboard Settings")]
	public KeyCode fastForwardKey;

	[Header ("Aircraft Invincibility")]
	public bool enableAircraftInvincibility;
	public Invincibility aircraftInvincibility;

	[Header ("Time Settings")]
	public float fastForward_factor = 15f;
	
	private float factor = 1f;

	void Update ()
	{
		if (Input.GetKeyDown (fastForwardKey)) {
			Time.timeScale = fastForward_factor;
			if (enableAircraftInvincibility)
				aircraftInvincibility.EnablePermanently ();
		}
		if (Input.GetKeyUp (fastForwardKey)) {
			Time.timeScale = 1f;
			if (enableAircraftInvincibility)
				aircraftInvincibility.Disable ();
		}
	}
}
