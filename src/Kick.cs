using UnityEngine;

/// <summary>
/// Gives the rigidbody one impulse of the given strength in a random direction at Start, so
/// pickups and points set off before anything steers them.
/// </summary>
public class Kick : MonoBehaviour
{
	public float strength = 10f;

	void Start ()
	{
		GetComponent<Rigidbody2D> ().AddForce (strength * HelperFunctions.GetVector (Random.Range (0f, 360f)), ForceMode2D.Impulse);
	}
}
