/*
 * Moves the object toward a target with a speed-based DOTween tween created once in Start. Each
 * Update resets the tween's start and end to the current position and the target's current
 * position, so the motion follows a moving target.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class TweenToTargetPosition : MonoBehaviour {

    [Header("Target Settings")]
    public GameObject target;
    public string targetName;

    [Header("Tween Settings")]
    public float speed;
    public Ease easeType;

    Tweener movementTweener;


    // Use this for initialization
    void Start () {
        if (!target) {
            target = GameObject.Find(targetName);
        }

        // SetSpeedBased makes speed a rate in units per second rather than a duration;
        // SetAutoKill(false) keeps the tweener alive after it completes so Update can keep
        // changing it. The target must exist here.
        movementTweener = transform.DOMove(target.transform.position, speed).SetSpeedBased(true).SetEase(easeType).SetAutoKill(false);
    }

    void Update() {
        if (movementTweener != null) {
            // A negative duration tells ChangeValues to keep the current duration.
            movementTweener.ChangeValues(transform.position, target.transform.position, -1f);
        }
    }
}
