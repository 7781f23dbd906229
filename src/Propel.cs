/*
 * On a collision with an object whose layer is in the mask, turns that collider's transform about
 * z to the angle computed from its rigidbody's velocity.
 */
using UnityEngine;

public class Propel : MonoBehaviour
{
    /// <summary>
    /// The default mask 1 &lt;&lt; 10 selects layer 10 only.
    /// </summary>
    public LayerMask layerMask = 1 << 10;

	void Start ()
	{
	}

    void OnCollisionEnter2D(Collision2D returnedCollision)
    {
        // Shifting 1 by the other object's layer index and ANDing it with the mask tests
        // membership: for layer 10 this is 1024 & 1024, which is nonzero.
        if (((layerMask.value & (1 << returnedCollision.gameObject.layer)) != 0))
        {
            Rigidbody2D otherRB = returnedCollision.collider.GetComponent<Rigidbody2D>();
            if (otherRB)
            {
                float angle = HelperFunctions.GetAngle(otherRB.velocity);
                // Only the z rotation changes, and x and y keep their current values.
                returnedCollision.collider.transform.eulerAngles = new Vector3(returnedCollision.collider.transform.eulerAngles.x, returnedCollision.collider.transform.eulerAngles.y, angle);
            }
        }
    }
}
