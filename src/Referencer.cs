/*
 * Holds effect prefab references. Start overwrites the spark and slash fields with prefabs loaded
 * by name from Resources, and leaves the impact fields as set in the Inspector.
 */
using UnityEngine;

public class Referencer : MonoBehaviour
{
    public GameObject bulletImpact_1;
    public GameObject bulletImpact_2;
    public GameObject bulletSpark_1;
    public GameObject bulletSpark_2;
    public GameObject slash;

    void Start () {
		bulletSpark_1 = Resources.Load("BulletSpark_1[Prefab]") as GameObject;
        bulletSpark_2 = Resources.Load("BulletSpark_2[Prefab]") as GameObject;
        slash = Resources.Load("Slash[Prefab]") as GameObject;
    }
	
	void Update () {
		
	}
}
