/*
 * Scales an enemy in x and y according to its current health, read from EnemyHealthSystem each
 * frame, leaving z scale unchanged. Start falls back to a health system on the same object.
 */
using UnityEngine;

public class ChangeScaleBasedOnHealth : MonoBehaviour
{
    [Header("Color Settings")]
    public float scale_maxHealth;
    public float scale_zeroHealth;

    [Header("Dependencies")]
    public EnemyHealthSystem enemyHealthSystem;

    private float maxHealth;
    private float health;

    void Start()
    {
        if (!enemyHealthSystem)
        {
            enemyHealthSystem = GetComponent<EnemyHealthSystem>();
        }
    }

    void Update()
    {
        if (enemyHealthSystem)
        {
            maxHealth = enemyHealthSystem.maxHealth;
            health = enemyHealthSystem.health;

            // Points pair health 0 with scale_zeroHealth and maxHealth with scale_maxHealth. The
            // larger and smaller scale are passed after the true flags, whichever order they are
            // configured in.
            float imageOf = HelperFunctions.ImageOf(health, new Vector2(0, scale_zeroHealth), new Vector2(maxHealth, scale_maxHealth), true, Mathf.Max(scale_maxHealth, scale_zeroHealth), true, Mathf.Min(scale_maxHealth, scale_zeroHealth));

            transform.localScale = new Vector3(imageOf, imageOf, transform.localScale.z);
        }
    }
}
