/*
 * Holds the openness value that OpenObject reads from each collider at its position that carries
 * this component.
 */
using UnityEngine;

public class OpenArea : MonoBehaviour {
    public float opennessValue = 1;
}
