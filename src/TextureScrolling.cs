/*
 * Scrolls the quad's texture offset by the reference object's 2D movement, scaled each frame by a
 * curve evaluated at the tracked object's z. The movement is summed in simulatedPosition, then
 * multiplied by scrollFactor and wrapped.
 */
using UnityEngine;

public class TextureScrolling : MonoBehaviour {
    public GameObject quad;
    public float scrollFactor = 0.01005f;

    public AnimationCurve movementFactorAtHeight;
    public GameObject referenceGO;
    public GameObject trackedHeightGO;

    Material quadMaterial;
    Vector2 simulatedPosition;
    Vector2 lastReferencePosition;

	// Use this for initialization
	void Start () {
        // Reading Renderer.material gives this renderer its own material instance, so the offset
        // does not change other objects that share the material.
        quadMaterial = quad.GetComponent<Renderer>().material;
    }
	
	// Update is called once per frame
	void LateUpdate () {
        if (referenceGO && trackedHeightGO) {
            // lastReferencePosition starts at zero, so the first frame treats the reference's
            // whole position as movement.
            Vector2 referenceMovementDifference = new Vector2(referenceGO.transform.position.x, referenceGO.transform.position.y) - lastReferencePosition;
            float movementFactor = movementFactorAtHeight.Evaluate(trackedHeightGO.transform.position.z);
            simulatedPosition += referenceMovementDifference * movementFactor;
            lastReferencePosition = referenceGO.transform.position;
            // Example: scrollFactor 0.01005 and x 150 give 1.5075, which wraps to 0.5075; C#'s %
            // keeps the sign, so the offset lies between -1 and 1.
            quadMaterial.mainTextureOffset = new Vector2((scrollFactor * simulatedPosition.x) % 1.0f, (scrollFactor * simulatedPosition.y) % 1.0f);
        }
    }
}
