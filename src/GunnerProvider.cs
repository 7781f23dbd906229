/*
 * A pickup that, on first contact with the player, swaps the aircraft's active gunner for the one
 * named by targetGunnerName and plays a load-up effect. Start looks up the target gunner under the
 * aircraft and the TemporaryObjectsCreator on "Systems". Both the collision and the trigger
 * callbacks feed ProcessSucking, and a flag lets it run once. The pickup then scales and fades
 * over sucking_duration, spawns two effect prefabs and plays a sound. It destroys itself when the
 * scale tween completes.
 */
using UnityEngine;
using DG.Tweening;
using DarkTonic.MasterAudio;

public class GunnerProvider : MonoBehaviour {

	#region Inspector Variables

    // Gunner Settings
	[Header("Gunner Settings")]
    public string targetGunnerName;



    // Spawn Settings
    [Header("Spawn Settings")]
    public float spawningRadius;

    // Velocity Shift Settings
    [Header("Velocity Shift Settings")]
    public float distanceFromAircraft_1;
    public float velocityShift_1;
    public float distanceFromAircraft_2;
    public float velocityShift_2;

    // Tween Settings
    [Header("Tween Settings")]
    public float sucking_scaleDestination;
    public float sucking_duration;
    public Ease sucking_easeType;

    // Effects
    [Header("Effects")]
    public GameObject loadUp_prefab;
    public GameObject screenLoadUp_prefab;

    // Audio Settings
    [Header("Audio Settings")]
    public string loadUp_soundGroupName;
    #endregion

    #region Private Variables
    private GameObject aircraft;
    private GameObject targetGunner;

    private SpriteRenderer selfSpriteRenderer;
    private Kick kick;

    private TemporaryObjectsCreator temporaryObjectsCreator;

    private bool suckingInvoked;
    #endregion

	void Start () {

        aircraft = GameObject.Find("Aircraft");
        if(aircraft) {
            // This needs the aircraft to have a "Gunners" child that holds a child named
            // targetGunnerName. If either is missing, the chained lookup has no object to take
            // .gameObject from.
            targetGunner = aircraft.transform.FindChild("Gunners").FindChild(targetGunnerName).gameObject;
        }

        selfSpriteRenderer = GetComponent<SpriteRenderer>();

        // Temporary objects creator
        GameObject systems = GameObject.Find("Systems");
        if (systems) {
            temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
        }
        kick = GetComponent<Kick>();
    }

    void OnCollisionEnter2D(Collision2D returnedCollision) {
        ProcessSucking(returnedCollision.collider);
    }

    void OnTriggerEnter2D(Collider2D returnedCollider) {
        ProcessSucking(returnedCollider);
    }

    void ProcessSucking(Collider2D returnedCollider) {
        if(!suckingInvoked) {
            // A match on either the exact collider name or the Player tag is enough.
            if(returnedCollider.name == "Player_WorldCollider" || returnedCollider.tag == "Player") {
                transform.DOScale(sucking_scaleDestination, sucking_duration).SetEase(sucking_easeType).OnComplete(DestroySelf);
                selfSpriteRenderer.DOFade(0f, sucking_duration).SetEase(sucking_easeType);
                if (targetGunner) {
                    Transform previousGunners = aircraft.transform.FindChild("Gunners");
                    // The loop stops at the first active gunner, so it switches off at most one.
                    // If the target gunner was that one, it is switched off here and back on at
                    // 122.
                    for (int i = 0; i < previousGunners.childCount; i++) {
                        GameObject previousGunner = previousGunners.GetChild(i).gameObject;
                        if (previousGunner.activeInHierarchy) {
                            previousGunner.SetActive(false);
                            break;
                        }
                    }
                    targetGunner.SetActive(true);
                }
                // The flag is set in the same call that starts the tweens. A trigger or collision
                // that arrives while the pickup shrinks then does nothing.
                suckingInvoked = true;

                temporaryObjectsCreator.Create(loadUp_prefab, transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0, -1, -1);
                // This effect is placed at the camera's position at the moment of pickup, not at
                // the pickup.
                GameObject screenLoadUp = temporaryObjectsCreator.Create(screenLoadUp_prefab, Camera.main.transform.position, 0, TemporaryObjectsCreator.DestructionMethod.EternalTime, 0, -1, -1);
                // A Y scale of -1 mirrors the screen effect vertically.
                screenLoadUp.transform.localScale = new Vector3(1, -1, 1);

                MasterAudio.PlaySoundAndForget(loadUp_soundGroupName);
            }
        }
    }

    void DestroySelf() {
        Destroy(gameObject);
    }
}
