/*
 * Adds 90 degrees to the object's z rotation when its parent's y scale turns negative, and removes
 * them when the scale returns to zero or above.
 */
using UnityEngine;


public class RotateBasedOnParentScale : MonoBehaviour
{
    /// <summary>
    /// Cached once in Start, so a later reparenting is not followed.
    /// </summary>
    Transform parent;

    /// <summary>
    /// Records that the 90 degrees are applied, so each change of sign rotates the object only
    /// once.
    /// </summary>
    bool isAdjusted;
    void Start ()
    {
        parent = transform.parent;
    }
		
	void Update ()
    {
	    if(parent.localScale.y < 0f && isAdjusted == false)
        {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + 90f);
            isAdjusted = true;
        }
        if (parent.localScale.y >= 0f && isAdjusted == true)
        {
            transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z - 90f);
            isAdjusted = false;
        }
    }
}
