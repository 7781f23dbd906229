/*
 * Turns the object in 2D to face its own velocity, the target's velocity, or the target itself,
 * and does nothing for None. When a Rigidbody2D is present and useSelfRigidbodyIfAvailable is set,
 * FixedUpdate turns the body through MoveRotation, limited by angularSpeed for OwnVelocity and
 * Target. Otherwise LateUpdate sets the transform's z angle directly, with no rate limit. Start
 * looks up the target by name when it is unassigned and caches the target's Rigidbody2D for
 * OthersVelocity.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class RotateTowards : MonoBehaviour {
    public enum Heading {
        OwnVelocity,
        OthersVelocity,
        Target,
        None
    }
    public Heading heading = Heading.OwnVelocity;
    /// <summary>
    /// The turn limit is in degrees per second; the large default makes turns effectively
    /// immediate.
    /// </summary>
    public float angularSpeed = 99999f;
    /// <summary>
    /// The resulting angle is multiplied by this factor; 1 leaves it unchanged.
    /// </summary>
    public float angleFactor = 1.0f;

    public GameObject target;
    public string targetName;

    public bool takeIntoAccountTargetScale = false;

    public float angleOffset = 0.0f;

    public bool useSelfRigidbodyIfAvailable = true;

    // Private Values
    private Rigidbody2D selfRigidbody;
    private Rigidbody2D targetRigidbody;
    private VelocityCalculator velocityCalculator;

    // Use this for initialization
	void Start () {
        // Without a Rigidbody2D, or when it is not to be used, OwnVelocity reads a VelocityCalculator
        // on this object, which must then be present.
        selfRigidbody = GetComponent<Rigidbody2D>();
        if (!selfRigidbody || !useSelfRigidbodyIfAvailable) {
            velocityCalculator = GetComponent<VelocityCalculator>();
        }
        if (!target) {
            // If no object has that name the target stays null, and the OthersVelocity and Target
            // headings do nothing.
            target = GameObject.Find(targetName);
        }
        if (target) {
            targetRigidbody = target.GetComponent<Rigidbody2D>();
        }
    }

    void FixedUpdate() {
        if (selfRigidbody && useSelfRigidbodyIfAvailable) {
            if (heading == Heading.OwnVelocity) {
                Vector2 velocity = selfRigidbody.velocity;
                // A body at rest keeps its heading, as in the transform path.
                if (velocity != Vector2.zero) {
                    float targetedAngle = HelperFunctions.RadToDeg(Mathf.Atan2(velocity.y, velocity.x));
                    // MoveTowardsAngle turns the shorter way by at most this many degrees; for
                    // example, angularSpeed 180 with a fixed step of 0.02 s allows 3.6° per step.
                    float angle = Mathf.MoveTowardsAngle(selfRigidbody.rotation, targetedAngle, angularSpeed * Time.fixedDeltaTime);
                    // The offset is added before angleFactor is applied here, while the transform path
                    // in LateUpdate adds it after.
                    selfRigidbody.MoveRotation(angleFactor * (angle + angleOffset));
                }
            }
            // This heading needs the target to carry a Rigidbody2D, which Start caches.
            if (heading == Heading.OthersVelocity && target) {
                // Atan2(0, 0) returns 0, so a target at rest sets this object to angle 0 plus the
                // offset, scaled by angleFactor.
                Vector2 velocity = targetRigidbody.velocity;
                float targetedAngle = HelperFunctions.RadToDeg(Mathf.Atan2(velocity.y, velocity.x));
                // Unlike the other two headings, this rotation has no rate limit.
                selfRigidbody.MoveRotation(angleFactor * (targetedAngle + angleOffset));
            }
            if (heading == Heading.Target && target) {
                // The direction points from this object to the target; converting to Vector2 drops
                // the z difference.
                Vector2 direction = target.transform.position - transform.position;
                float targetedAngle = HelperFunctions.RadToDeg(Mathf.Atan2(direction.y, direction.x));
                float angle = Mathf.MoveTowardsAngle(selfRigidbody.rotation, targetedAngle, angularSpeed * Time.fixedDeltaTime);
                selfRigidbody.MoveRotation(angleFactor * (angle + angleOffset));
            }
        }
    }

    // Update is called once per frame
    void LateUpdate () {
        if (!selfRigidbody || !useSelfRigidbodyIfAvailable) {
            if (heading == Heading.OwnVelocity) {
                Vector2 velocity = velocityCalculator.velocity;
				if (velocity != Vector2.zero) {
				    float angle = HelperFunctions.RadToDeg (Mathf.Atan2 (velocity.y, velocity.x));
                    // Example: angleFactor 2, angle 30 and angleOffset 10 give 70 here, while the
                    // rigidbody path gives 80.
                    transform.eulerAngles = new Vector3 (transform.eulerAngles.x, transform.eulerAngles.y, angleFactor * angle + angleOffset);
                }
            }
            if (heading == Heading.OthersVelocity && target) {
                Vector2 velocity = targetRigidbody.velocity;
                float angle = HelperFunctions.RadToDeg(Mathf.Atan2(velocity.y, velocity.x));
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, angleFactor * angle + angleOffset);
            }
            if (heading == Heading.Target && target) {
                Vector2 direction = target.transform.position - transform.position;
                float angle = HelperFunctions.RadToDeg(Mathf.Atan2(direction.y, direction.x));
                // This heading scales the sum of angle and offset, the same as the rigidbody path.
                transform.eulerAngles = new Vector3(transform.eulerAngles.x, transform.eulerAngles.y, angleFactor * (angle + angleOffset));
            }
        }
	}
}
