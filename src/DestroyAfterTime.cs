/*
 * Destroys this GameObject lifetime seconds after Start when onStart is set; DestroySelf schedules
 * it with any delay.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
	public float lifetime;
	public bool onStart = true;
	
	// Use this for initialization
	void Start ()
	{
		if (onStart)
			DestroySelf (lifetime);
	}
	
	public void DestroySelf (float delay)
	{
		Destroy (gameObject, delay);
	}
}
