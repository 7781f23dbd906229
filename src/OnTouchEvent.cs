/*
 * Reacts to 2D collisions and trigger contacts with objects on layers in layerMask by spawning a
 * prefab, playing a sound, raising a UnityEvent and shaking the camera. The physics callbacks only
 * record a flag, a position, and an angle taken from a body's velocity. Update then fires all
 * reactions and clears the flag. Several contacts before one Update therefore fire once, using the
 * values from the last callback.
 */
using UnityEngine;
using UnityEngine.Events;
using DarkTonic.MasterAudio;

public class OnTouchEvent : MonoBehaviour
{
	public bool onStay;
	public bool onExit;

	[Header ("Event Settings")]
	public bool includesColliders = true;
	public bool includesTriggers = true;
	public bool onEnter = true;

	[Header ("Actor Settings")]
	public LayerMask layerMask;

	[Header ("Fired GameObject")]
	public GameObject firedPrefab;
	/// <summary>
	/// Used only when firedPrefab is unassigned; Start loads it from a Resources folder by this
	/// path.
	/// </summary>
	public string firedPrefab_name;

	[Header ("Fired Sound")]
	public GameObject firedSound;
	/// <summary>
	/// Used only when firedSound is unassigned. The found object's name is what MasterAudio
	/// receives as the sound group name.
	/// </summary>
	public string firedSound_name;

	[Header ("Fired Event")]
	public UnityEvent firedEvent;

	[Header ("Camera Shake Effect")]
	public float shakeIntensity;
	public float shakeDuration;

	TemporaryObjectsCreator temporaryObjectsCreator;
	Shaker camerasShaker;
	bool touched;
	Vector2 touchPosition;
	/// <summary>
	/// Set from HelperFunctions.GetAngle of a body's velocity, or 0 when neither object has a
	/// Rigidbody2D. It is passed to the spawn as its angle.
	/// </summary>
	float touchAngle;

	void Start ()
	{
		// Get Fired Prefab And Sound
		if (firedPrefab == null) {
			// The as cast leaves firedPrefab null when nothing loads or the asset is not a
			// GameObject, and Update then skips spawning.
			firedPrefab = Resources.Load (firedPrefab_name) as GameObject;
		}
		if (firedSound == null) {
			firedSound = GameObject.Find (firedSound_name);
		}

		// Get Temporary Objects Creator
		GameObject systems = GameObject.Find ("Systems");
		// Update calls temporaryObjectsCreator whenever firedPrefab is set, so spawning depends on
		// an object named Systems being found here.
		if (systems) {
			temporaryObjectsCreator = systems.GetComponent <TemporaryObjectsCreator> ();
		}

		//Get CamerasShaker
		GameObject camerasShakerObject = GameObject.Find ("CamerasShaker");
		if (camerasShakerObject) {
			camerasShaker = camerasShakerObject.GetComponent <Shaker> ();
		}
	}

	void OnCollisionEnter2D (Collision2D returnedCollision)
	{
		// Collisions count only when includesColliders and onEnter are on and the other collider's
		// layer is in layerMask. Inside this block touched is always set, and the first contact
		// point becomes the spawn position.
		if (includesColliders && onEnter && ((layerMask.value & (1 << returnedCollision.collider.gameObject.layer)) != 0)) {
			// Flag
			if (includesColliders && onEnter) {
				touched = true;
			}

			// Position
			touchPosition = returnedCollision.contacts [0].point;

			// Angle
			Rigidbody2D otherRigidbody = returnedCollision.collider.GetComponent <Rigidbody2D> ();
			// Prefers the other body's velocity and falls back to this object's own Rigidbody2D. A
			// static obstacle struck by this object therefore yields this object's motion.
			if (otherRigidbody == null) {
				otherRigidbody = GetComponent <Rigidbody2D> ();
			}

			if (otherRigidbody != null) {
				touchAngle = HelperFunctions.GetAngle (otherRigidbody.velocity);
			} else {
				touchAngle = 0;
			}
		}
	}

	void OnCollisionExit2D (Collision2D returnedCollision)
	{
		// Uses the same filter and angle rules as the enter handler, but it is gated by onExit
		// instead of onEnter.
		if (includesColliders && onExit && ((layerMask.value & (1 << returnedCollision.collider.gameObject.layer)) != 0)) {
			// Flag
			if (includesColliders && onExit) {
				touched = true;
			}

			// Position (an exit carries no contact points)
			touchPosition = returnedCollision.collider.transform.position;

			// Angle
			Rigidbody2D otherRigidbody = returnedCollision.collider.GetComponent <Rigidbody2D> ();
			if (otherRigidbody == null) {
				otherRigidbody = GetComponent <Rigidbody2D> ();
			}

			if (otherRigidbody != null) {
				touchAngle = HelperFunctions.GetAngle (otherRigidbody.velocity);
			} else {
				touchAngle = 0;
			}
		}
	}

	void OnTriggerEnter2D (Collider2D returnedCollider)
	{
		// A trigger gives no contact point, so the position starts at the other object's centre
		// and a raycast below refines it.
		if (includesTriggers && onEnter && ((layerMask.value & (1 << returnedCollider.gameObject.layer)) != 0)) {
			// Flag
			if (includesTriggers && onEnter) {
				touched = true;
			}

			// Position
			touchPosition = returnedCollider.transform.position;
			Rigidbody2D otherRigidbody = returnedCollider.GetComponent <Rigidbody2D> ();
			if (otherRigidbody == null) {
				otherRigidbody = GetComponent <Rigidbody2D> ();
			}

			// Angle
			if (otherRigidbody == null) {
				touchAngle = 0;
			} else {
				touchAngle = HelperFunctions.GetAngle (otherRigidbody.velocity);

				// Calculate Better Position
				RaycastHit2D[] hitColliders = Physics2D.RaycastAll (returnedCollider.transform.position, otherRigidbody.velocity, 10, 1 << gameObject.layer);
				for (int i = 0; i < hitColliders.Length; i++) {
					// Assure That The Hit Collider Is The One Pertaining To This Script
					if (hitColliders [i].collider.gameObject == gameObject) {
						touchPosition = hitColliders [i].point;
						break;
					}
				}
			}
		}
	}

	void OnTriggerExit2D (Collider2D returnedCollider)
	{
		if (includesTriggers && onExit && ((layerMask.value & (1 << returnedCollider.gameObject.layer)) != 0)) {
			// Flag
			if (includesTriggers && onExit) {
				touched = true;
			}

			// Position
			touchPosition = returnedCollider.transform.position;
			Rigidbody2D otherRigidbody = returnedCollider.GetComponent <Rigidbody2D> ();
			if (otherRigidbody == null) {
				otherRigidbody = GetComponent <Rigidbody2D> ();
			}
			// Angle
			if (otherRigidbody != null) {
				touchAngle = HelperFunctions.GetAngle (otherRigidbody.velocity);
			} else {
				touchAngle = 0;
			}

			// Calculate Better Position
			if (otherRigidbody != null) {
				// On exit the ray points along -velocity, back the way the object came.
				RaycastHit2D[] hitColliders = Physics2D.RaycastAll (returnedCollider.transform.position, -otherRigidbody.velocity, 10, 1 << gameObject.layer);
				for (int i = 0; i < hitColliders.Length; i++) {
					// Assure That The Hit Collider Is The One Pertaining To This Script
					if (hitColliders [i].collider.gameObject == gameObject) {
						touchPosition = hitColliders [i].point;
						break;
					}
				}
			}
		}
	}

	void Update ()
	{
		// Reactions run at most once per frame, so they follow the physics callbacks and several
		// touches recorded in between produce one set of reactions.
		if (touched) {
			// Instantiate Fired Prefab
			if (firedPrefab != null) {
				temporaryObjectsCreator.Create (firedPrefab, touchPosition, touchAngle, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0, -1, -1);
			}

			// Play Fired Sound
			if (firedSound != null) {
				// Plays the group whose name equals the assigned or found object's name, at volume
				// 1 and pitch 1.
				MasterAudio.PlaySoundAndForget (firedSound.name, 1, 1);
			}

			// Fired Event
			firedEvent.Invoke ();

			// Camera Shake
			if (camerasShaker && shakeDuration > 0 && shakeIntensity > 0) {
				// The shake is skipped unless a CamerasShaker object was found and both intensity
				// and duration are above 0.
				camerasShaker.ShakeOrder (shakeIntensity, shakeDuration);
			}

			// Finally
			touched = false;
		}
	}
}
