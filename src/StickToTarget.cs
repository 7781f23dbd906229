/*
 * Makes this object follow a target by adding the target's per-frame movement on the selected axes
 * to its own position, and by rotating it around the target by the change in the target's local z
 * angle. It keeps its existing offset from the target instead of snapping to it, unless
 * moveToTargetFirst or rotateToTargetFirst align it once in Start. Each LateUpdate compares the
 * target against the last position and angle it recorded; the first LateUpdate and SetTarget reset
 * those baselines.
 */
using UnityEngine;

public class StickToTarget : MonoBehaviour {

	public GameObject target;
	/// <summary>
	/// The name is used only when no target is assigned and the name is not empty.
	/// </summary>
	public string targetName = string.Empty;

	public bool position = true;
	public bool x = true;
	public bool y = true;
	public bool z = true;

	public bool rotation = false;
	public bool moveToTargetFirst = false;
    public bool rotateToTargetFirst = false;

    private Vector3 lastTargetPosition;
    private Vector3 actualTargetPosition;

	private Vector3 positionOffset = Vector3.zero;

	private float lastTargetRotation;
    private float actualTargetRotation;
	private float angleOffset;

	private bool lastPositionInitialized = false;
	private bool lastRotationInitialized = false;

    private Rigidbody2D selfRigidbody;
	// Use this for initialization
	void Start () {
		if (!target && targetName.Length != 0) {
			target = GameObject.Find (targetName);
		}
		// Both alignment options need a target by this point; they read its transform without
		// checking for null.
		if (moveToTargetFirst) {
			Vector3 transformPosition = transform.position;
			if (x) {
				// Only the selected axes take the target's coordinate; the others keep this
				// object's value.
				transformPosition = new Vector3 (target.transform.position.x, transformPosition.y, transformPosition.z);
			}
			if (y) {
				transformPosition = new Vector3 (transformPosition.x, target.transform.position.y, transformPosition.z);
			}
			if (z) {
				transformPosition = new Vector3 (transformPosition.x, transformPosition.y, target.transform.position.z);
			}
			transform.position = transformPosition;
		}
        if (rotateToTargetFirst) {
			transform.localEulerAngles = new Vector3 (transform.localEulerAngles.x, transform.localEulerAngles.y, target.transform.localEulerAngles.z);
        }
        if (target) {

			// Unselected axes stay 0 here and in actualTargetPosition, so their part of the offset
			// is always 0 and movement along them is ignored.
			Vector3 initTargetPosition = Vector3.zero;
			if (x) {
				initTargetPosition = new Vector3 (target.transform.position.x, initTargetPosition.y, initTargetPosition.z);
			}
			if (y) {
				initTargetPosition = new Vector3 (initTargetPosition.x, target.transform.position.y, initTargetPosition.z);
			}
			if (z) {
				initTargetPosition = new Vector3 (initTargetPosition.x, initTargetPosition.y, target.transform.position.z);
			}
				
            lastTargetPosition = initTargetPosition;
            lastTargetRotation = target.transform.localEulerAngles.z;
        }
		selfRigidbody = GetComponent<Rigidbody2D> ();
	}

	// Update is called once per frame
	void LateUpdate () {
        if (target) {
			if (position) {
				// Because this flag starts false, the first LateUpdate takes a new baseline, and
				// any target movement between Start and that frame is not applied.
				if (!lastPositionInitialized) {
					Vector3 initTargetPosition = Vector3.zero;
					if (x) {
						initTargetPosition = new Vector3 (target.transform.position.x, initTargetPosition.y, initTargetPosition.z);
					}
					if (y) {
						initTargetPosition = new Vector3 (initTargetPosition.x, target.transform.position.y, initTargetPosition.z);
					}
					if (z) {
						initTargetPosition = new Vector3 (initTargetPosition.x, initTargetPosition.y, target.transform.position.z);
					}

					lastTargetPosition = initTargetPosition;
					lastPositionInitialized = true;
				}


                actualTargetPosition = Vector3.zero;
				if (x) {
					actualTargetPosition = new Vector3 (target.transform.position.x, actualTargetPosition.y, actualTargetPosition.z);
				}
				if (y) {
					actualTargetPosition = new Vector3 (actualTargetPosition.x, target.transform.position.y, actualTargetPosition.z);
				}
				if (z) {
					actualTargetPosition = new Vector3 (actualTargetPosition.x, actualTargetPosition.y, target.transform.position.z);
				}
                // Example: with only x selected, a target moving by (3, 2, 0) moves this object by
                // (3, 0, 0).
                positionOffset = actualTargetPosition - lastTargetPosition;
                transform.position = transform.position + positionOffset;
                lastTargetPosition = actualTargetPosition;
            }

            if (rotation) {
                if (!lastRotationInitialized) {
                    lastTargetRotation = target.transform.localEulerAngles.z;
                    lastRotationInitialized = true;
                }

                actualTargetRotation = target.transform.localEulerAngles.z;
                // The raw difference of Euler angles can wrap; a change from 359 to 1 gives -358,
                // which rotates the same as +2.
                angleOffset = actualTargetRotation - lastTargetRotation;
                // The object turns about the target's world position around its own forward axis,
                // which changes its position and its rotation.
                transform.RotateAround(target.transform.position, transform.forward, angleOffset);
                lastTargetRotation = actualTargetRotation;
            }
        }
	}

    /// <summary>
    /// Baselines are taken from the new target now, so switching does not jump by the distance
    /// between old and new targets. As in Start, unselected axes are recorded as zero.
    /// </summary>
    public void SetTarget(GameObject requestedTarget) {
        target = requestedTarget;
        lastTargetPosition = new Vector3 (x ? target.transform.position.x : 0, y ? target.transform.position.y : 0, z ? target.transform.position.z : 0);
        lastTargetRotation = target.transform.localEulerAngles.z;
        // Marking both baselines as set keeps the next LateUpdate from taking them again;
        // requestedTarget must not be null.
        lastPositionInitialized = true;
        lastRotationInitialized = true;
    }
}
