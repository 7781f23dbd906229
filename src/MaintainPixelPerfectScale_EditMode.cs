/*
 * Sets the object's scale to its z distance from the main camera divided by the camera's distance
 * from z = 0, but only while the editor is not in play mode. ExecuteInEditMode makes Start and
 * Update run in the editor, and the isPlaying checks stop them once play begins.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaintainPixelPerfectScale_EditMode : MonoBehaviour
{
    RectTransform rectTransform;
    Vector3 desiredScale;
    float desiredDistance;

    float lastDist;
	float lastZPos;
	float lastCameraZPos;

    void Start ()
    {
        if(!Application.isPlaying)
        {
            ExecuteScaling();
        }
    }

    void Update ()
    {
        if(!Application.isPlaying)
        {
	    	// In edit mode Unity calls Update only when something in the scene changes, so moving
	    	// the object or the camera along z triggers the rescale here.
	    	if(transform.position.z != lastZPos || Camera.main.transform.position.z != lastCameraZPos)
    		{
		        ExecuteScaling();
		        lastZPos = transform.position.z;
		        lastCameraZPos = Camera.main.transform.position.z;
    	    }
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
            if (currentDist != desiredDistance)
            {
                // Example: a camera at z = -5 gives desiredDistance 5, so an object at z = 5 is 10
                // away and gets scale 2, and one at z = -2.5 is 2.5 away and gets 0.5.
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
