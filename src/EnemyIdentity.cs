/*
 * Holds an enemy's health and damage settings for the health and destroyer components, and numbers
 * enemies 1, 2, 3 in Start order through a shared static counter.
 */
using UnityEngine;

public class EnemyIdentity : MonoBehaviour
{
    private int ID;

	public int maxHealth;
    public int contactDamage;

    public bool harmfulDestruction;
    public int harmfulDestructionDamage;
    public float harmfulDestructionRadius;

    private static int instantiatedEnemies = 0;

    // Use this for initialization
    void Start ()
    {
        instantiatedEnemies++;
        ID = instantiatedEnemies;
    }
	
    public int GetID()
    {
        return ID;
    }
}
