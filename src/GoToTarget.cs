using UnityEngine;

/// <summary>
/// Steers the rigidbody's velocity toward the target by at most velocityDriftAngularSpeed degrees
/// per second, keeping its speed, so the object curves in rather than snapping round.
/// </summary>
public class GoToTarget : MonoBehaviour
{
	public GameObject target;
	public string targetName = string.Empty;
	public float velocityDriftAngularSpeed = 90f;

	Rigidbody2D selfRigidbody;

	void Start ()
	{
		// Only searched once, at Start; a target set from outside wins.
		if (!target && targetName.Length != 0)
			target = GameObject.Find (targetName);
		selfRigidbody = GetComponent<Rigidbody2D> ();
	}

	void FixedUpdate ()
	{
		if (target)
		{
			Vector2 velocity = selfRigidbody.velocity;
			float targetAngle = HelperFunctions.GetAngle (target.transform.position - transform.position);
			float angle = Mathf.MoveTowardsAngle (HelperFunctions.GetAngle (velocity), targetAngle, velocityDriftAngularSpeed * Time.deltaTime);
			selfRigidbody.velocity = velocity.magnitude * HelperFunctions.GetVector (angle);
		}
	}
}
