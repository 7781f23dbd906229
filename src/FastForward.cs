using UnityEngine;

/// <summary>
/// Holds fast-forward settings. Update does nothing, so none of them take effect.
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
	}
}
