/*
 * A score point that reports itself to the ScorePointsAccumulator on "ScoreSucker" whenever it is
 * within nearPlayerDistance of "Aircraft". Start caches the accumulator and several of its own
 * components. Update measures the distance each frame and retries the accumulator lookup while it
 * is missing. The multiplier is 3 unless it is set, and SetMultiplier and GetMultiplier expose it.
 */
using UnityEngine;

public class ScorePointController : MonoBehaviour {
    
    #region Inspector Variables
    // Near Player Settings

    public float nearPlayerDistance;
    public bool fadeNearVehicle;
    public bool scaleNearVehicle;
    public bool skewNearVehicle;

    [HideInInspector] public string scoreEarned_sound;
    #endregion

    #region Private Variables
    private GameObject player;
    private ScorePointsAccumulator scorePointsAccumulator;
    private CircleCollider2D scoreSuckerCollider;
    private SpriteRenderer visualRepresentation_SP;

    private GoToTarget goToTarget;
    private TwoFramesRay twoFramesRay;
    private Rigidbody2D selfRigidbody;

    private CircleCollider2D circleCollider;

    private bool driftIncreased;
    private int multiplier = 3;
    #endregion

    public void SetMultiplier(int requestedMultiplier) {
        multiplier = requestedMultiplier;
    }

    public int GetMultiplier() {
        return multiplier;
    }

    void Start() {
        player = GameObject.Find("Aircraft");
        GameObject scoreSucker = GameObject.Find("ScoreSucker");
        if(scoreSucker) {
            scorePointsAccumulator = scoreSucker.GetComponent<ScorePointsAccumulator>();
        }

        if(scorePointsAccumulator) {
            scoreSuckerCollider = scorePointsAccumulator.GetComponent<CircleCollider2D>();
        }

        // This requires a child named "ScorePoint_VisualRepresentation" with a SpriteRenderer.
        // Without one, the chained GetComponent has no transform to call on.
        visualRepresentation_SP = transform.FindChild("ScorePoint_VisualRepresentation").GetComponent<SpriteRenderer>();

        goToTarget = GetComponent<GoToTarget>();
        circleCollider = GetComponent<CircleCollider2D>();
        twoFramesRay = GetComponent<TwoFramesRay>();
        selfRigidbody = GetComponent<Rigidbody2D>();
    }

    void Update() {
        if(player) {
            // Converting to Vector2 drops z, so only the x and y distance counts.
            float distance = Vector2.Distance(transform.position, player.transform.position);
            // The check includes the boundary: with nearPlayerDistance 2, a distance of exactly 2
            // reports, and a distance of 2.01 does not.
            if(distance <= nearPlayerDistance) {
                if (scorePointsAccumulator == null) {
                    // Retries the lookup in case "ScoreSucker" appeared after Start; while it is
                    // absent the point waits.
                    GameObject scoreSucker = GameObject.Find("ScoreSucker");
                    if(scoreSucker) {
                        scorePointsAccumulator = scoreSucker.GetComponent<ScorePointsAccumulator>();
                    }
                }
                
                if (scorePointsAccumulator != null) {
                    // This method calls IncrementScore on every frame the point stays in range,
                    // passing itself so the accumulator can read its multiplier.
                    scorePointsAccumulator.IncrementScore(this);
                }
            }
        }
    }

}
