/*
 * Compares the current run against the saved high score held by GlobalHighScoreManager. Start
 * copies the saved score. HasBeatenHighScore marks the run, and RegisterHighScore then stores the
 * given score and saves it through the global manager. ShowHighScoreObject tweens the sprite
 * upward, to full scale and to full opacity. When the move ends, the sprite is reparented and gets
 * a fixed local transform on the next Update.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;

public class HighScoreManager : MonoBehaviour {

    #region Inspector Variables
    // Accumulation variables
    public long highScore;
    public bool currentScoreIsHighScore;



    // Dependencies
    [Header("Dependencies")]
    public ScorePointsAccumulator scorePointsAccumulator;
    public SpriteRenderer highScoreObject_SP;

    // Creation Tweens
    [Header("Creation Tweens")]
    public float creationTween_destinationYPosition;
    public float creationTween_duration;
    public Ease creationTween_easeType;
    public UnityEvent onShowHighScoreObject_event;

    // Finished Creation
    [Header("Finished Creation")]
    public UnityEvent onHasFinishedCreationTween;
    public RectTransform newHighScoreObject_parent;
    public Vector3 newHighScoreObject_position;
    public Vector3 newHighScoreObject_scale;
    #endregion

    #region Private Variables
    private GlobalHighScoreManager globalHighScoreManager;

    /// <summary>
    /// Set when the creation tween finishes and cleared once Update has applied the new local
    /// transform, so that transform is applied once per finished tween.
    /// </summary>
    bool setHighScoreObjectToNewTransform;
    #endregion

    void Start () {
        GameObject globalHighScoreManagerGO = GameObject.Find("GlobalHighScoreManager");
        if(globalHighScoreManagerGO) {
            globalHighScoreManager = globalHighScoreManagerGO.GetComponent<GlobalHighScoreManager>();
        }

        if(globalHighScoreManager) {
            highScore = globalHighScoreManager.highScore;
        }
    }

    void Update() {
        if(setHighScoreObjectToNewTransform) {
            highScoreObject_SP.transform.localScale = newHighScoreObject_scale;
            highScoreObject_SP.transform.localPosition = newHighScoreObject_position;

            setHighScoreObjectToNewTransform = false;
        }
    }

    public void HasBeatenHighScore() {
        currentScoreIsHighScore = true;
    }

    public void ShowHighScoreObject() {
        // Only the move tween carries the completion callback. Scale and fade share its duration
        // and ease, so all three end together.
        highScoreObject_SP.transform.DOLocalMoveY(creationTween_destinationYPosition, creationTween_duration).SetEase(creationTween_easeType).OnComplete(FinishedCreationTween);
        highScoreObject_SP.transform.DOScale(Vector3.one, creationTween_duration).SetEase(creationTween_easeType);
        highScoreObject_SP.DOFade(1, creationTween_duration).SetEase(creationTween_easeType);
        onShowHighScoreObject_event.Invoke();
    }

    void FinishedCreationTween() {
        onHasFinishedCreationTween.Invoke();
        // SetParent keeps the world position by default. The local scale and position set in
        // Update then replace it with values relative to the new parent.
        highScoreObject_SP.transform.SetParent(newHighScoreObject_parent);
        setHighScoreObjectToNewTransform = true;
    }

    public void RegisterHighScore(long currentScorePoints) {
        // Nothing is written unless HasBeatenHighScore ran earlier. The flag is not cleared here,
        // so later calls keep overwriting the stored score.
        if(currentScoreIsHighScore) {
            highScore = currentScorePoints;
            if(globalHighScoreManager) {
                globalHighScoreManager.SetHighScoreToPlayerPrefs(highScore);
            }
        }
    }
}
