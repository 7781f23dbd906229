/*
 * Jiggles the object's local position around a saved rest position every timeBetweenJiggles
 * seconds, for shakeTime seconds or without end, then returns it to rest. A ShakeOrder call
 * restarts the timer, and the overload with arguments replaces intensity and duration until the
 * shake ends. LateUpdate then restores the values saved in Awake. Time comes from Time.deltaTime,
 * or from real time when ignoreTimeScale is set, so shaking continues while the time scale is 0.
 */
using UnityEngine;

public class Shaker : MonoBehaviour {

    public bool shakeOnStart;
    public bool shakeInfinitely;
    public bool ignoreTimeScale;

    [HideInInspector]
    public bool currentlyUsingCustomIntensity = false;

    bool shake;
	bool resetToInitialPosition;
    Vector3 initialPos;

	float initialShakeTime;
	float initialShakeIntensity;

	float timeSinceShakeOrder;
	float timeSincelastJiggle;
	float lastRealtimeSinceStartup;

	public float shakeTime = 1;
	public float intensity = 0.1f;
	public float timeBetweenJiggles = 0.01f;

	[Space(10)]
	public Vector2 shakeAxis = Vector2.one;

	// Use this for initialization
	void Awake () {
        // save the inital values
		initialShakeTime = shakeTime;
		initialShakeIntensity = intensity;

        // save the initial position
        initialPos = transform.localPosition;

        // set shake
        shake = shakeOnStart;

		// This baseline keeps the first real-time delta from counting the whole time since
		// startup.
		lastRealtimeSinceStartup = Time.realtimeSinceStartup;
	}

	public void ShakeOrder(){
        // The rest position is captured only when idle, so an order during a shake does not take a
        // displaced position as rest.
        if (!shake) {
            initialPos = transform.localPosition;
        }
		shake = true;
		timeSinceShakeOrder = 0;
	}

	public void ShakeOrder(float requestedIntensity, float requestedShakeTime = 1){
        // A weaker request than the running shake is ignored, so a running strong shake is never
        // downgraded; an idle shaker takes any request.
        if (requestedIntensity >= intensity || !shake) {
            if (!shake) {
                initialPos = transform.localPosition;
            }
            shake = true;
            timeSinceShakeOrder = 0;
            intensity = requestedIntensity;
            shakeTime = requestedShakeTime;
            currentlyUsingCustomIntensity = true;
        }
	}

    /// <summary>
    /// The return to rest happens in the next LateUpdate.
    /// </summary>
    public void StopShaking() {
        shake = false;
        resetToInitialPosition = true;
    }
	
	// Update is called once per frame
	void LateUpdate () {
		float deltaTime = 0.0f;
		if (!ignoreTimeScale) {
			deltaTime = Time.deltaTime;
		} else {
			deltaTime = Time.realtimeSinceStartup - lastRealtimeSinceStartup;
			lastRealtimeSinceStartup = Time.realtimeSinceStartup;
		}


		if(shake){
            // When shakeInfinitely is set the timer stays at 0, so for a non-negative shakeTime
            // the end test below never passes.
            if (!shakeInfinitely) {
                timeSinceShakeOrder += deltaTime;
            }
			timeSincelastJiggle += deltaTime;

			if(timeSinceShakeOrder > shakeTime){
				shake = false;
				timeSincelastJiggle = 0.0f;
                if (!shakeInfinitely) {
                    timeSinceShakeOrder += deltaTime;
                }
				resetToInitialPosition = true;
			}
		}

		if(shake && timeSincelastJiggle > timeBetweenJiggles){
			// The offset lies inside a circle of radius intensity and is then scaled per axis; a
			// shakeAxis of (1, 0) shakes only horizontally.
			Vector3 randomPoint = Random.insideUnitCircle * intensity;

			randomPoint = new Vector3(randomPoint.x*shakeAxis.x, randomPoint.y*shakeAxis.y, 0);

			transform.localPosition = initialPos + randomPoint;
			timeSincelastJiggle = 0.0f;
		}

		// The reset runs after the jiggle step, so on the frame a shake ends the object is left at
		// rest.
		if(resetToInitialPosition){
            transform.localPosition = initialPos;
			resetToInitialPosition = false;
		}
		// Restoring the defaults on every idle frame limits a custom intensity and duration to the
		// shake that requested them.
		if (!shake) {
			shakeTime = initialShakeTime;
			intensity = initialShakeIntensity;
            currentlyUsingCustomIntensity = false;
		}
	}
}
