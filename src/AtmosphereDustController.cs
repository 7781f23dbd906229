/*
 * Spawns dustAmount dust instances at Start at random points inside a circle of dustSpawningRadius
 * around this object, parents them under dustAccumulator, and gives each one this controller and
 * the reference object whose motion it follows. Each instance calls ResetDustPosition when it
 * drifts past the radius, and that call puts it back near the rim on the side the reference is
 * moving toward. The fade methods loop over the list by dustAmount, so Start must have filled the
 * list before they are called.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtmosphereDustController : MonoBehaviour {

    public int dustAmount = 10;

    public float dustSpawningRadius;
    public float spawnAngleInterval = 45;
    public float excludedAngle = 10;
    public float radiusMaxOffset = 1.5f;

    public GameObject dustPrefab;
    public GameObject dustAccumulator;

    public GameObject referenceVelocityGO;

    // Private Variables
    List<DustInstanceController> dustInstances = new List<DustInstanceController>();

    bool initialized = false;

    // Use this for initialization
    void Start () {
	    for (int i=0; i<dustAmount; i++) {
            dustInstances.Add(Instantiate(dustPrefab).GetComponent<DustInstanceController>());
            dustInstances[i].referenceVelocityGO = referenceVelocityGO;
            dustInstances[i].dustController = this;
            dustInstances[i].transform.parent = dustAccumulator.transform;
            // The Vector2 cast drops z, so every instance starts at z 0 inside the disc.
            dustInstances[i].transform.position = (Vector2)transform.position + Random.insideUnitCircle * dustSpawningRadius;
        }
	}

    public void ResetDustPosition(DustInstanceController dustInstanceController) {
        Vector2 referenceVelocity = dustInstanceController.referenceVelocity;
        // A reference at rest gives no direction to aim at, so the instance is left where it is.
        if (referenceVelocity.magnitude != 0) {
            // The integer overload of Random.Range excludes its maximum, so this yields 0 or 1,
            // which becomes -1 or +1.
            int randomSign = Random.Range(0, 2);
            if (randomSign == 0) {
                randomSign = -1;
            }
            float referenceVelocityAngle = HelperFunctions.RadToDeg(Mathf.Atan2(referenceVelocity.y, referenceVelocity.x));
            // Example: a reference moving along +x (0°) with excludedAngle 10 and
            // spawnAngleInterval 45 gives an angle between 10° and 45° or between -45° and -10°.
            float targetedAngle = HelperFunctions.UnifyAngle(referenceVelocityAngle + randomSign * Random.Range(excludedAngle, spawnAngleInterval));
            // The distance from this object's position is between dustSpawningRadius minus
            // radiusMaxOffset and dustSpawningRadius, so the instance lands just inside the circle
            // that triggered the reset.
            dustInstanceController.transform.localPosition = (Vector2)transform.position + (dustSpawningRadius - Random.Range(0, radiusMaxOffset)) * new Vector2(Mathf.Cos(HelperFunctions.DegToRad(targetedAngle)), Mathf.Sin(HelperFunctions.DegToRad(targetedAngle)));
        }
    }

    public void FadeInDustInstances(float duration) {
        for (int i=0; i<dustAmount; i++) {
            dustInstances[i].FadeIn(duration);
        }
    }

    public void FadeOutDustInstances(float duration) {
        for (int i = 0; i < dustAmount; i++) {
            dustInstances[i].FadeOut(duration);
        }
    }
}
