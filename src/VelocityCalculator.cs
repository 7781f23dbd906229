using UnityEngine;

/// <summary>
/// Measures the velocity of an object without a rigidbody: its position change over the frame's
/// time. A frame with no time passing (frozen time) keeps the last value.
/// </summary>
public class VelocityCalculator : MonoBehaviour
{
	[HideInInspector]
	public Vector2 velocity;

	Vector3 lastPosition;

	void Start ()
	{
		lastPosition = transform.position;
	}

	void Update ()
	{
		if (Time.deltaTime > 0f)
			velocity = (transform.position - lastPosition) / Time.deltaTime;
		lastPosition = transform.position;
	}
}
