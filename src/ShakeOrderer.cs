/*
 * Passes its own intensity and duration to the assigned Shaker, and skips the request when no
 * Shaker is set or either value is not positive.
 */
using UnityEngine;

public class ShakeOrderer : MonoBehaviour {
    public Shaker shaker;
    public float shakeIntensity = 0.1f;
    public float shakeDuration = 0.1f;

	// Use this for initialization
	void Start () {
	
	}

    public void ShakeOrder() {
        if (shaker && shakeDuration>0 && shakeIntensity>0) {
            shaker.ShakeOrder(shakeIntensity, shakeDuration);
        }
    }
	
}
