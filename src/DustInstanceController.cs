/*
 * Moves one dust particle each frame against the reference object's measured velocity, scaled by
 * velocityScale, and asks its AtmosphereDustController to respawn it once it drifts outside the
 * controller's radius. Trail widths are randomized once in Start, and the fades tween them between
 * zero and those stored widths. The controller sets referenceVelocityGO and dustController right
 * after instantiating, before Start runs.
 */
using UnityEngine;
using DG.Tweening;

public class DustInstanceController : MonoBehaviour {
    GameObject motionTrailGO;
    TrailRenderer motionTrail;

    float initialMotionTrailTime;

    [HideInInspector]
    public AtmosphereDustController dustController;

    float initialTrailStartWidth;
    float initialTrailEndWidth;

    public float velocityScale;
    public float speedAtFullScale;

    [HideInInspector]
    public Vector3 referenceVelocity;
    [HideInInspector]
    public GameObject referenceVelocityGO;

    Vector3 referenceVelocityGO_lastPosition;

    bool reactivateMotionTrailGO = false;

    // Use this for initialization
    void Start () {
        motionTrailGO = transform.FindChild("MotionTrail").gameObject;
        motionTrail = motionTrailGO.GetComponent<TrailRenderer>();
        initialMotionTrailTime = motionTrail.time;
        // The same factor scales both ends, so the trail keeps its taper; a factor of 0.5 halves
        // both widths.
        float startAndEndWidthFactor = Random.Range(0.1f, 1.0f);
        initialTrailStartWidth = motionTrail.startWidth = motionTrail.startWidth * startAndEndWidthFactor;
        initialTrailEndWidth = motionTrail.endWidth = motionTrail.endWidth * startAndEndWidthFactor;
        referenceVelocityGO_lastPosition = referenceVelocityGO.transform.position;
	}

    void LateUpdate() {
        // A zero deltaTime, as with a time scale of 0, would divide by zero below, so such frames
        // are skipped.
        if (Time.deltaTime > 0) {
            if (referenceVelocityGO) {
                // The velocity is the reference's displacement since the last frame divided by the
                // frame time.
                referenceVelocity = (referenceVelocityGO.transform.position - referenceVelocityGO_lastPosition) / Time.deltaTime;
                referenceVelocityGO_lastPosition = referenceVelocityGO.transform.position;
                transform.position -= new Vector3(referenceVelocity.x, referenceVelocity.y, 0) * velocityScale * Time.deltaTime;
                // The trail time was set to -1 on the reset frame and is restored here on the
                // following frame, after the move has taken place.
                if (reactivateMotionTrailGO) {
                    motionTrail.time = initialMotionTrailTime;
                    reactivateMotionTrailGO = false;
                }
                // Distance is measured in 2D, so a z difference is ignored.
                if (Vector2.Distance(transform.position, dustController.transform.position) > dustController.dustSpawningRadius) {
                    motionTrail.time = -1;
                    dustController.ResetDustPosition(this);
                    reactivateMotionTrailGO = true;
                }
            }
        }
    }


    public void FadeIn(float duration) {
        // FadeIn returns the widths to the values chosen in Start; FadeOut tweens them to zero
        // while the particle keeps moving.
        DOTween.To(() => motionTrail.startWidth, x => motionTrail.startWidth = x,initialTrailStartWidth, duration).SetEase(Ease.InOutQuad);
        DOTween.To(() => motionTrail.endWidth, x => motionTrail.endWidth = x, initialTrailEndWidth, duration).SetEase(Ease.InOutQuad);
    }

    public void FadeOut(float duration) {
        DOTween.To(() => motionTrail.startWidth, x => motionTrail.startWidth = x,0, duration).SetEase(Ease.InOutQuad);
        DOTween.To(() => motionTrail.endWidth, x => motionTrail.endWidth = x, 0, duration).SetEase(Ease.InOutQuad);
    }
}
