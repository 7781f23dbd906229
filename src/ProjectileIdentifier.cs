using UnityEngine;

/// <summary>
/// Per-prefab projectile stats; PlayerGunner reads rate, heat and power from the prefab and speed,
/// lifeSpan and imprecision from each copy.
/// </summary>
public class ProjectileIdentifier: MonoBehaviour
{
	public float power = 10;
	/// <summary>
	/// Shots per second per slot; the slot period is 1 / rate.
	/// </summary>
	public float rate = 40; 		// Rate Of Fire
	public float speed = 150;
	public float lifeSpan = 5.0f;
	public float heat = 0.5f;
	public float imprecision;
	public string soundGroupName;	// This gotta be an actual name in the groups
	[HideInInspector]public GameObject soundGroup;	// Gotta find it in the scene
	public string vulnerableSoundGroupName;	// This gotta be an actual name in the groups
	public float offscreenDestructionDelay = 0.05f;
	public float periodSoundFactor = 3;

	void Awake()
	{
		// Error :: Missing Reference: Couldnt find the group (doenst exist?)
		soundGroup = GameObject.Find (soundGroupName);
	}
}
