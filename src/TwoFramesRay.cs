using UnityEngine;

/// <summary>
/// Each physics step, casts a ray from where the object was at the last step to where it is now,
/// so a fast object finds what it passed through between frames.
/// </summary>
public class TwoFramesRay : MonoBehaviour
{
	[HideInInspector]
	public RaycastHit2D[] raycastInfo = new RaycastHit2D[0];

	Vector2 lastPosition;

	void Start ()
	{
		lastPosition = transform.position;
	}

	void FixedUpdate ()
	{
		Vector2 position = transform.position;
		raycastInfo = Physics2D.RaycastAll (lastPosition, position - lastPosition, Vector2.Distance (lastPosition, position));
		lastPosition = position;
	}
}
