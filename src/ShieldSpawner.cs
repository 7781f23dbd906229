/*
 * While the player's shield is off, schedules one spawn of the shield-provider prefab as a child
 * of this object. The delay is random, between spawn_minDelay and spawn_maxDelay.
 */
using UnityEngine;

public class ShieldSpawner : MonoBehaviour
{
	[Header ("Dependencies")]
	private PlayerShield playerShield;
	public GameObject shieldProvider_prefab;

	[Header ("Spawn Settings")]
	public float spawn_minDelay;
	public float spawn_maxDelay;

	private bool spawningInvoked;

	void Start ()
	{
		// Needs an object named Shields that carries a PlayerShield, because Update reads it every
		// frame.
		playerShield = GameObject.Find ("Shields").GetComponent<PlayerShield> ();
	}

	void Update ()
	{
		// spawningInvoked allows one pending spawn for each shield-off period. It resets only
		// after the shield turns back on.
		if (spawningInvoked == false && playerShield.shieldActivated == false) {
			Invoke ("SpawnShield", Random.Range (spawn_minDelay, spawn_maxDelay));
			spawningInvoked = true;
		}
		if (spawningInvoked && playerShield.shieldActivated) {
			spawningInvoked = false;
		}
	}

	void SpawnShield ()
	{
		// Checked again because the shield may have turned back on during the delay.
		if (playerShield.shieldActivated == false) {
			// Create Object
			GameObject go = Instantiate (shieldProvider_prefab);

			// Set Parent
			go.transform.parent = transform;
		}
	}
}
