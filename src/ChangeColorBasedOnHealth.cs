/*
 * Tints an enemy sprite from a gradient according to its current health, reading EnemyHealthSystem
 * every frame rather than reacting to hit events. Start fills any unassigned renderer or health
 * reference from the same object, and Update does nothing until both exist.
 */
using UnityEngine;

public class ChangeColorBasedOnHealth : MonoBehaviour
{
    public Gradient colorGradient;

    [Header("Dependencies")]
    public SpriteRenderer selfSpriteRenderer;
    public EnemyHealthSystem enemyHealthSystem;

    private float maxHealth;
    private float health;

    [Header("Color Settings")]
    public bool ignoreGradientAlpha = true;

    void Start()
    {
        if(!selfSpriteRenderer)
        {
            selfSpriteRenderer = GetComponent<SpriteRenderer>();
        }

        if(!enemyHealthSystem)
        {
            enemyHealthSystem = GetComponent<EnemyHealthSystem>();
        }
    }

    void Update()
    {
        if (enemyHealthSystem && selfSpriteRenderer)
        {
            maxHealth = enemyHealthSystem.maxHealth;
            health = enemyHealthSystem.health;

            // The points passed pair health 0 with gradient position 1 and maxHealth with position
            // 0, and the result goes straight to Gradient.Evaluate.
            float imageOf = HelperFunctions.ImageOf(health, new Vector2(0, 1), new Vector2(maxHealth, 0), true, 1, true, 0);
            Color targetColor = colorGradient.Evaluate(imageOf);

            // Keeps the renderer's current alpha, so any alpha set elsewhere is not replaced by
            // this per-frame write.
            if(ignoreGradientAlpha)
            {
                selfSpriteRenderer.color = new Color(targetColor.r, targetColor.g, targetColor.b, selfSpriteRenderer.color.a);
            }
            else
            {
                selfSpriteRenderer.color = targetColor;
            }
        }       
    }
}
