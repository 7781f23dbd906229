/*
 * Keeps an enemy's health between 0 and the maxHealth taken from EnemyIdentity at Start, and
 * reacts to damage by flashing a scene-wide damage outline and firing hit events. Update calls
 * SelfDestruct every frame that health is 0, which relies on EnemyDestroyer.DestroySelf ignoring
 * calls after the first.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

public class EnemyHealthSystem : MonoBehaviour
{
    [HideInInspector]
    public float maxHealth;

    [HideInInspector]
    public float health;

    [Header("Damage Outline Settings")]
    public float damageOutlineTransitionDuration;
    public float damageOutlineStayDuration;
    public Ease damageOutlineInEaseType;
    public Ease damageOutlineOutEaseType;
    private SpriteRenderer damageOutline;

    [Header("Events Settings")]
    public UnityEvent onHitEvent;
    public UnityEvent onStoppedHitEvent;
    public float onStoppedHitEvent_delay = 1;

    // Use this for initialization
    void Start ()
    {
        maxHealth = GetComponent<EnemyIdentity>().maxHealth;
        health = maxHealth;

        // The outline is one scene object found by name, so every enemy animates the same sprite,
        // its first child.
        GameObject damageOutline_GO = GameObject.Find("DamageOutline");

        if(damageOutline_GO)
        {
            damageOutline = damageOutline_GO.transform.GetChild(0).GetComponent<SpriteRenderer>();
        }
    }

    void Update()
    {
        // Exact comparison works because AlterHealth stores exactly 0 whenever health drops to 0
        // or below.
        if (health == 0)
        {
            SelfDestruct();
        }
    }

    /// <summary>
    /// Negative healthPoints damage and positive ones heal, and the result is clamped: at health 10
    /// of 10, -15 gives 0 and +5 keeps 10.
    /// </summary>
    public void AlterHealth(float healthPoints, bool byAircraft)
    {
        health = health + healthPoints;

        if (health <= 0)
        {
            health = 0;
        }

        if (health > maxHealth)
        {
            health = maxHealth;
        }

        if(healthPoints < 0)
        {
            if(damageOutline)
            {
                damageOutline.gameObject.SetActive(true);
                damageOutline.DOFade(1, damageOutlineTransitionDuration).SetEase(damageOutlineInEaseType);
                damageOutline.transform.DOScale(1, damageOutlineTransitionDuration).SetEase(damageOutlineInEaseType);
                // Cancelling first restarts the timer on every hit, so the outline stays until
                // transition plus stay duration after the last hit, e.g. 0.2 + 0.5 = 0.7 s.
                CancelInvoke("FadeOutDamageOutline");
                Invoke("FadeOutDamageOutline", damageOutlineTransitionDuration + damageOutlineStayDuration);
            }

            if (onHitEvent != null)
            {
                onHitEvent.Invoke();
            }

            if(onStoppedHitEvent != null)
            {
                // Same restart, so onStoppedHitEvent fires once, onStoppedHitEvent_delay seconds
                // after the last hit in a series.
                CancelInvoke("OnStoppedHitEvent");
                Invoke("OnStoppedHitEvent", onStoppedHitEvent_delay);
            }
        }
    }

    void FadeOutDamageOutline()
    {
        if (damageOutline)
        {
            // Fades out while growing to 1.2, then hides the outline; the next hit scales it back
            // to 1.
            damageOutline.DOFade(0, damageOutlineTransitionDuration).SetEase(damageOutlineOutEaseType).OnComplete(DeactivateDamageOutline);
            damageOutline.transform.DOScale(1.2f, damageOutlineTransitionDuration).SetEase(damageOutlineOutEaseType);
        }
    }

    void DeactivateDamageOutline()
    {
        if(damageOutline)
        {
            damageOutline.gameObject.SetActive(false);
        }
    }

    void OnStoppedHitEvent()
    {
        onStoppedHitEvent.Invoke();
    }

    public void SelfDestruct()
    {
        GetComponent<EnemyDestroyer>().DestroySelf();
        DeactivateDamageOutline();
    }
}
