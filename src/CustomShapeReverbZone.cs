/*
 * Enables the AudioReverbZone on this object only while the target object is inside this object's
 * 2D trigger collider, and disables it again when the target leaves.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class CustomShapeReverbZone : MonoBehaviour {
    [Header("Trigger Settings")]
    public GameObject target;

    [Header("Dependencies")]
    AudioReverbZone reverbZone;

    // Use this for initialization
    void Start () {
        reverbZone = GetComponent<AudioReverbZone>();
        // The zone starts disabled, so reverb applies only after an enter event.
        reverbZone.enabled = false;
    }

    /* Enter 2D */
    void OnTriggerEnter2D(Collider2D returnedCollider) {
        if (returnedCollider.gameObject == target) {
            reverbZone.enabled = true;
        }

    }

    /* Exit 2D */
    void OnTriggerExit2D(Collider2D returnedCollider) {
        if (returnedCollider.gameObject == target) {
            reverbZone.enabled = false;
        }
    }
}
