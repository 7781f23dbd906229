/*
 * A shield pickup that spawns on a circle around the camera, changes its drift with its distance
 * to the aircraft, and turns on the PlayerShield at first contact with the player. Start places it
 * and caches the shield, Kick and GoToTarget. Update feeds the distance into GoToTarget's
 * velocityDriftAngularSpeed each frame. When the player collects it, the world collider is
 * disabled and every attached sprite fades while the pickup scales. It destroys itself when the
 * scale tween ends.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class ShieldProvider : MonoBehaviour {

	#region Inspector Variables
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

    // Dependencies
	[Header("Dependencies")]
    public Collider2D worldCollider;
    #endregion
    
    #region Private Variables
    private GameObject aircraft;

    public List<SpriteRenderer> attachedSpriteRenderers = new List<SpriteRenderer>();

    private PlayerShield playerShield;
    private Kick kick;
    private GoToTarget goToTarget;

    private bool suckingInvoked;
    private Tweener suckingMovementTween;

    #endregion



    #region General Methods
    void Start () {

        aircraft = GameObject.Find("Aircraft");
		if(aircraft) {
			// "Shields" is only looked up when "Aircraft" exists, so playerShield stays null
			// without an aircraft.
			playerShield = GameObject.Find("Shields").GetComponent<PlayerShield>();
		}

        kick = GetComponent<Kick>();
        goToTarget = GetComponent<GoToTarget>();

        // INITIAL SPAWN - Random point on a circle around the camera
        Vector3 spawn = Random.insideUnitCircle.normalized * spawningRadius;
        // z is forced to 0 whatever the camera's depth is.
        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, 0) + spawn;
    }
    #endregion

    #region Coliders Reenable
		void OnTriggerExit2D(Collider2D returnedCollider) {
			if(returnedCollider.tag == "Border") {
				// Leaving a "Border" trigger re-enables the world collider one second later
				// through EnableWorldCollider.
				Invoke("EnableWorldCollider", 1);
			}
		}
    #endregion

	#region Suck By Player
		void OnTriggerEnter2D(Collider2D returnedCollider) {
			if(!suckingInvoked)	{
				if(returnedCollider.name == "Player_WorldCollider" || returnedCollider.tag == "Player") {
					// The world collider is switched off while the pickup shrinks. The flag set
					// below blocks any further collection.
					worldCollider.enabled = false;
					transform.DOScale(sucking_scaleDestination, sucking_duration).SetEase(sucking_easeType).OnComplete(DestroySelf);
                    for (int i = 0; i < attachedSpriteRenderers.Count; i++) {
                        attachedSpriteRenderers[i].DOFade(0f, sucking_duration).SetEase(sucking_easeType);
                    }
					playerShield.EnableShield();
					suckingInvoked = true;
				}
			}
		}

    #endregion

	#region Velocity Shift

    #region Update
    void Update() {
        if(aircraft) {
                            float distance = Vector2.Distance(transform.position, aircraft.transform.position);
                            // The distance is mapped through the two (distance, shift) points,
                            // with the larger and smaller of the two shifts passed as the bounds.
                            goToTarget.velocityDriftAngularSpeed = HelperFunctions.ImageOf(distance, new Vector2(distanceFromAircraft_1, velocityShift_1), new Vector2(distanceFromAircraft_2, velocityShift_2), true, Mathf.Max(velocityShift_1, velocityShift_2), true, Mathf.Min(velocityShift_1, velocityShift_2));
        }
        
    }
    #endregion
	#endregion

	void DestroySelf() {
		Destroy(gameObject);
	}

	void EnableWorldCollider() {
		worldCollider.enabled = true;
	}
}
