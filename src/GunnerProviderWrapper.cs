/*
 * Switches an object from its immature to its mature look and collision layer once it collides
 * with another "GunnerProviderWrapper". It can also spawn a gunner provider beside itself, under
 * the same parent.
 */
using UnityEngine;

public class GunnerProviderWrapper : MonoBehaviour {

    // Gunner Provider Settings
    [Header("Gunner Provider Settings")]
    public GameObject gunnerProvider_prefab;

    // Visual Representation Settings
    [Header("Visual Representation Settings")]
    public GameObject immature_GO;
    public GameObject mature_GO;

    // Collision Settings
    [Header("Collision Settings")]
    public string mature_collisionLayerName;
    
    private bool applicationIsQuitting;

    void OnCollisionEnter2D(Collision2D returnedCollision) {
        if(returnedCollision.gameObject.tag == "GunnerProviderWrapper") {
            gameObject.layer = LayerMask.NameToLayer(mature_collisionLayerName);
            immature_GO.SetActive(false);
            mature_GO.SetActive(true);
        }
    }

    public void InstantiateGunnerProvider() {
        GameObject gunnerProvider = Instantiate(gunnerProvider_prefab);
        gunnerProvider.transform.parent = transform.parent;
        // Position is set in world space after reparenting, so the provider lands on the wrapper
        // whatever the parent's transform is.
        gunnerProvider.transform.position = transform.position;
    }
}
