/*
 * Sets the object's scale to its z distance from the main camera divided by the camera's distance
 * from z = 0, so an object at z = 0 keeps scale one and farther objects grow in proportion. Start
 * scales once. Update rescales only when the object's or the camera's z differs from the values
 * cached after the last rescale.
 */
using UnityEngine;

public class MaintainPixelPerfectScale : MonoBehaviour
{
    RectTransform rectTransform;
    Vector3 desiredScale;
    float desiredDistance;

    float lastDist;
	float lastZPos;
	float lastCameraZPos;

    void Start ()
    {
        ExecuteScaling();
    }

    void Update ()
    {
    	// The cached z values start at 0, so the first Update after Start rescales again unless
    	// both the object and the camera sit at z = 0.
    	if(transform.position.z != lastZPos || Camera.main.transform.position.z != lastCameraZPos)
    	{
	        ExecuteScaling();
	        lastZPos = transform.position.z;
	        lastCameraZPos = Camera.main.transform.position.z;
        }
    }

    void ExecuteScaling()
    {
        rectTransform = GetComponent<RectTransform>();
        if (!rectTransform)
        {
            desiredScale = Vector3.one;
            desiredDistance = -Camera.main.transform.position.z;

            float currentDist = transform.position.z - Camera.main.transform.position.z;
            // The two distances are equal exactly when the object's z is 0, and that case sets
            // scale one directly instead of going through the division.
            if (currentDist != desiredDistance)
            {
                // Example: camera at z = -10 gives desiredDistance 10; an object at z = 10 is 20
                // away, so it is scaled to 2. An object at z = 0 gets 1:1.
                transform.localScale = (desiredScale / desiredDistance) * currentDist;
            }
            else
            {
                transform.localScale = desiredScale;
            }
        }

        else
        {
            desiredScale = Vector3.one;
            desiredDistance = -Camera.main.transform.position.z;

            // A RectTransform's position is the same world position as transform.position, so this
            // branch gives the same scale as the one above.
            float currentDist = rectTransform.position.z - Camera.main.transform.position.z;
            if (currentDist != desiredDistance)
            {
                rectTransform.localScale = (desiredScale / desiredDistance) * currentDist;
            }
            else
            {
                rectTransform.localScale = desiredScale;
            }
        }
    }
}
