/*
 * Places an arrow on a circle of radius arrows_radius around this object, in the direction of a
 * target. It gives the target to the arrow's RotateTowards component and plays a sound.
 */
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;

public class RadarSystem : MonoBehaviour
{
	[Header ("Arrows Settings")]
	public GameObject arrow_prefab;
	public GameObject arrows_accumulator;
	public float arrows_radius;

	[Header ("Audio Settings")]
	public GameObject arrowAdd_sound;

	/// <summary>
	/// Holds only the most recently added arrow, since each call overwrites it.
	/// </summary>
	private GameObject arrow;
	
	public void AddArrow (GameObject target)
	{
		arrow = Instantiate (arrow_prefab);
		arrow.transform.parent = arrows_accumulator.transform;

		// Position
		Vector2 angleVector = new Vector2 (target.transform.position.x, target.transform.position.y) - new Vector2 (transform.position.x, transform.position.y);
		// For example, with this object at (0,0), a target at (3,4) and radius 2, the direction
		// normalizes to (0.6,0.8) and the arrow sits at (1.2,1.6). A target at the same spot gives
		// a zero vector, so the arrow stays at the centre.
		arrow.transform.position = new Vector2 (transform.position.x, transform.position.y) + angleVector.normalized * arrows_radius;

		// Rotation
		arrow.transform.localEulerAngles = new Vector3 (arrow.transform.localEulerAngles.x, arrow.transform.localEulerAngles.y, HelperFunctions.GetAngle (angleVector));
		arrow.GetComponent<RotateTowards> ().target = target;

		// Sound
		MasterAudio.PlaySoundAndForget (arrowAdd_sound.name);
	}
}
