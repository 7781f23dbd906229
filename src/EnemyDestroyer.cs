/*
 * Removes an enemy from the scene with optional explosions, camera effects, sound, area damage to
 * the player aircraft and score. DestroySelf acts only on its first call. It copies the requested
 * flags into fields, then either runs DestroySelfWithSomeEffects at once or, when
 * useMiniExplosionsForStandardDestroy is set, starts a chain of mini explosions scheduled with
 * Invoke that ends by invoking DestroySelfWithSomeEffects. The flags live in fields because
 * methods called through Invoke take no arguments. Start must have run first, since it looks up
 * scene objects, loads the explosion prefabs by name and copies harmful-destruction settings from
 * EnemyIdentity.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.Events;
using System.Collections.Generic;

public class EnemyDestroyer : MonoBehaviour
{
    /// <summary>
    /// The player aircraft, found by name; while it is missing, DestroySelfWithSomeEffects skips
    /// every effect.
    /// </summary>
    private GameObject aircraft;
    private Shaker camerasShaker;
    private RippleEffect rippleEffect;
    /// <summary>
    /// Static, so every instance shares it and each Start reassigns it with the same scene lookup.
    /// </summary>
    private static GameObject systems;
    private TemporaryObjectsCreator temporaryObjectsCreator;
    private EnemyIdentity enemyIdentity;

    private bool harmfulDestruction;
    private float harmfulDestructionRadius;
    private float harmfulDestructionDamage;

    private GameObject explosionPrefab;
    public UnityEvent onExplosionEvent;
    public Vector2 explosionOffset;
    [Header("Mini Explosions Settings")]
    public bool useMiniExplosionsForStandardDestroy;
    private GameObject miniExplosionPrefab;
    public float explosionDelayAfterMini;
    public UnityEvent onMiniExplosionsEvent;
    [Header("Score Settings")]
    public ScorePointsEmitter scorePointsEmitter;

    /// <summary>
    /// Set after the first DestroySelf, so later calls do nothing, such as the per-frame call from
    /// EnemyHealthSystem while health is 0.
    /// </summary>
    private bool destructionInvoked;
    private bool explode;
    private bool useTimeFreeze;
    private bool shake;
    private bool useGlitchEffect;
    private bool useNegativeEffect;
    private bool useGrayscaleEffect;
    private bool emitExplosionSound;
    private bool emitMiniExplosionsSound;
    private bool harmfulDestructionIfAvailable;
    private bool executeExplosionsEvent;
    private bool useShockwave;
    private bool emitScore;

    /// <summary>
    /// Counts mini explosions already launched; LaunchMiniExplosion compares it with
    /// miniExplosionsNumber to decide when the chain ends.
    /// </summary>
    private int launchedMiniExplosions;

    public float freezeTime = 0.1f;
    public float shakeTime = 0.25f;
    public float glitchTime = 0.25f;
    public float negativeTime = 0.05f;
    public float grayscaleTime = 0.05f;
    public float shakeIntensity = 0.5f;

    /// <summary>
    /// Chooses which scene object named "RippleCamera_&lt;n&gt;" supplies the ripple effect; 0
    /// turns the shockwave off.
    /// </summary>
    [Range(0, 3)]
    public int shockwaveStrength = 3;

    /// <summary>
    /// Objects destroyed together with this enemy; EnemyTarget adds its marker here, so the marker
    /// goes when its targeter does.
    /// </summary>
    public List<GameObject> attachedGameObjects = new List<GameObject>();
    /// <summary>
    /// Lists that hold this enemy; on destruction it removes itself from each, so they keep no
    /// reference to the destroyed object.
    /// </summary>
    public List<List<GameObject>> attachedArrays = new List<List<GameObject>>();

    //these get overwritten
    [Header("Explosion Settings")]
    public string explosionPrefabName = "EnemyExplosion_1[Prefab]";
    public int explosionsNumber = 3;
    public float explosionsExtent = 3;
    public string explosionSoundGroupName = "Explosion_1";
    public string miniExplosionPrefabName = "EnemyExplosion_1[Prefab]";
    public int miniExplosionsNumber = 3;
    public float miniExplosionsTime = 1f;
    public float miniExplosionsExtent = 3;
    public string miniExplosionSoundGroupName = "Explosion_1";

    // Use this for initialization
    void Start()
    {
        systems = GameObject.Find("Systems");
        aircraft = GameObject.Find("Aircraft");
        enemyIdentity = GetComponent<EnemyIdentity>();

        if (enemyIdentity)
        {
            harmfulDestruction = enemyIdentity.harmfulDestruction;
            harmfulDestructionRadius = enemyIdentity.harmfulDestructionRadius;
            harmfulDestructionDamage = enemyIdentity.harmfulDestructionDamage;
        }

        temporaryObjectsCreator = systems.GetComponent<TemporaryObjectsCreator>();
        // "as GameObject" yields null when the resource is missing or is not a GameObject.
        explosionPrefab = Resources.Load(explosionPrefabName) as GameObject;
        miniExplosionPrefab = Resources.Load(miniExplosionPrefabName) as GameObject;
        // GameObject.Find returns null when no object has this name, so a scene without
        // "CamerasShaker" throws here.
        camerasShaker = GameObject.Find("CamerasShaker").GetComponent<Shaker>();

        if(shockwaveStrength != 0)
        {
            // For example, strength 3 looks up "RippleCamera_3". If none exists, rippleEffect
            // stays null and the shockwave is skipped.
            GameObject rippleCamera = GameObject.Find("RippleCamera_" + shockwaveStrength.ToString());

            if (rippleCamera)
            {
                rippleEffect = rippleCamera.GetComponent<RippleEffect>();
            }
        }
    }

    public void DestroySelf(
        bool requested_explode = true,
        bool requested_useTimeFreeze = true,
        bool requested_shake = true,
        bool requested_useGlitchEffect = true,
        bool requested_useNegativeEffect = true,
        bool requested_useGrayscaleEffect = true,
        bool requested_emitExplosionSound = true,
        bool requested_harmfulDestructionIfAvailable = true,
        bool requested_executeExplosionsEvent = true,
        bool requested_useShockwave = true,
        bool requested_emitScore = true)
    {
        if(!destructionInvoked)
        {
            explode = requested_explode;
            useTimeFreeze = requested_useTimeFreeze;
            shake = requested_shake;
            useGlitchEffect = requested_useGlitchEffect;
            useNegativeEffect = requested_useNegativeEffect;
            useGrayscaleEffect = requested_useGrayscaleEffect;
            emitExplosionSound = requested_emitExplosionSound;
            harmfulDestructionIfAvailable = requested_harmfulDestructionIfAvailable;
            executeExplosionsEvent = requested_executeExplosionsEvent;
            useShockwave = requested_useShockwave;
            emitScore = requested_emitScore;

            if (useMiniExplosionsForStandardDestroy)
            {
                // The requested flags carry over; the mini-explosion sounds follow the explosion sound.
                DestroySelfWithMiniExplosions(explode, useTimeFreeze, shake, useGlitchEffect, useNegativeEffect, useGrayscaleEffect, emitExplosionSound, emitExplosionSound, harmfulDestructionIfAvailable, useShockwave, emitScore, executeExplosionsEvent);
            }
            else
            {
                DestroySelfWithSomeEffects();
            }

            destructionInvoked = true;
        }
    }

    /// <summary>
    /// Final stage, reached directly from DestroySelf or by Invoke at the end of the mini-explosion
    /// chain; it reads only the flags stored in fields.
    /// </summary>
    private void DestroySelfWithSomeEffects()
    {
        // With no player aircraft in the scene the effects are skipped, but the object is still destroyed.
        if (aircraft)
        {
            if (explode)
            {
                // Places explosionsNumber explosions at random points within explosionsExtent of
                // the position shifted by explosionOffset. With extent 3 and offset (0, 1), each
                // lands within 3 units of the point one unit above the enemy.
                for (int i = 0; i < explosionsNumber; i++)
                {
                    Vector2 randomOffset = explosionOffset + explosionsExtent * Random.insideUnitCircle;

                    temporaryObjectsCreator.Create(explosionPrefab,
                    new Vector2(transform.position.x, transform.position.y) + randomOffset,
                        0f,
                        TemporaryObjectsCreator.DestructionMethod.EternalTime,
                        -1f,
                        0,
                        12);
                }
            }

            if (useTimeFreeze)
            {
                systems.GetComponent<TimeFreeze>().FreezeTimeFor(freezeTime);
            }

            if (shake)
            {
                if (harmfulDestruction)
                {
                    // Harmful destructions shake three times as hard: 1.5 instead of 0.5 with the
                    // default intensity.
                    camerasShaker.ShakeOrder(shakeIntensity * 3, shakeTime);
                }
                else
                {
                    camerasShaker.ShakeOrder(shakeIntensity, shakeTime);
                }
            }

            if (useGlitchEffect)
            {
                Camera.main.GetComponent<CameraEffectsTriggerer>().UseEffect("Glitch", glitchTime);
            }

            if (useNegativeEffect)
            {
                Camera.main.GetComponent<CameraEffectsTriggerer>().UseEffect("Negative", negativeTime);
            }

            if (useGrayscaleEffect)
            {
                Camera.main.GetComponent<CameraEffectsTriggerer>().UseEffect("Grayscale", grayscaleTime);
            }

            // Damages the aircraft only when it is strictly closer than harmfulDestructionRadius,
            // so a radius of 0 never hits.
            if (harmfulDestructionIfAvailable && harmfulDestruction && aircraft && Vector2.Distance(aircraft.transform.position, transform.position) < harmfulDestructionRadius)
            {
                aircraft.GetComponent<PlayerCollisionSystem>().Hit(harmfulDestructionDamage, gameObject, string.Empty);
            }

            // This cleanup sits inside the aircraft check, so with no aircraft the attached
            // objects and list memberships are left as they are.
            for (int i = 0; i < attachedGameObjects.Count; i++)
            {
                Destroy(attachedGameObjects[i]);
            }

            for (int i = 0; i < attachedArrays.Count; i++)
            {
                attachedArrays[i].Remove(gameObject);
            }

            if (emitExplosionSound)
            {
                // An empty group name turns the explosion sound off.
                if (explosionSoundGroupName != string.Empty)
                {
                    MasterAudio.PlaySoundAndForget(explosionSoundGroupName);
                }
            }

            if(executeExplosionsEvent)
            {
                if (onExplosionEvent != null)
                {
                    onExplosionEvent.Invoke();
                }
            }

            if(shockwaveStrength != 0)
            {
                if(useShockwave)
                {
                    if(rippleEffect)
                    {
                        rippleEffect.EmitRipple(transform.position);
                    }
                }
            }

            // With emitsTimeSpan 0 the full score is emitted here. Otherwise the plain path uses
            // EmitScore(false), and with useMiniExplosionsForStandardDestroy only the multiplier
            // text is shown, because DestroySelfWithMiniExplosions already emitted the score when
            // the chain began.
            if(emitScore)
            {
                if(scorePointsEmitter != null)
                {
                    if(scorePointsEmitter.emitsTimeSpan == 0 && scorePointsEmitter != null)
                    {
                        scorePointsEmitter.EmitScore();
                    }

                    if(!useMiniExplosionsForStandardDestroy && scorePointsEmitter.emitsTimeSpan != 0)
                    {
                        scorePointsEmitter.EmitScore(false);
                    }

                    if(useMiniExplosionsForStandardDestroy && scorePointsEmitter.emitsTimeSpan != 0)
                    {
                        scorePointsEmitter.ShowDestroyedMultiplierText();
                    }
                }
            }
        }

        // Runs even without an aircraft, so the enemy is always removed once this stage is
        // reached.
        Destroy(gameObject);
    }

    /// <summary>
    /// Every flag is false except executeExplosionsEvent, so besides removal only onExplosionEvent
    /// runs. On the mini-explosion path onMiniExplosionsEvent still fires, the collider is still
    /// disabled and the chain still takes its full time, without prefabs or sound.
    /// </summary>
    public void DestroySelfWithoutEffects()
    {
        DestroySelf(false, false, false, false, false, false, false, false, true, false, false);
    }

    /// <summary>
    /// With all flags false, removal remains, plus the attached-object and list cleanup while the
    /// aircraft exists.
    /// </summary>
    public void DestroySelfWithoutEffects_NoEvents()
    {
        DestroySelf(false, false, false, false, false, false, false, false, false, false, false);
    }

    public void DestroySelfWithoutEffectsDelayed(float delay)
    {
        // Invoke calls by name, so renaming DestroySelfWithoutEffects needs this string changed
        // too. A call after destruction has begun is ignored by the DestroySelf guard.
        Invoke("DestroySelfWithoutEffects", delay);
    }

    public void DestroySelfWithAllEffects()
    {
        DestroySelf(true, true, true, true, true, true, true, true, true, true, true);
    }

    public void DestroySelfWithAllEffects_NoEvents()
    {
        // Clearing both events makes the null checks before each Invoke skip them, so no listeners
        // run.
        onMiniExplosionsEvent = null;
        onExplosionEvent = null;
        DestroySelf(true, true, true, true, true, true, true, true, true, true, true);
    }

    /// <summary>
    /// Public entry for the mini-explosion path, also used by DestroySelf; the mini-explosion sound
    /// has its own flag here.
    /// </summary>
    public void DestroySelfWithMiniExplosions(bool requested_explode = true, bool requested_useTimeFreeze = true, bool requested_shake = true, bool requested_useGlitchEffect = true, bool requested_useNegativeEffect = true, bool requested_useGrayscaleEffect = true, bool requested_emitExplosionSound = true, bool requested_emitMiniExplosionsSound = true, bool requested_harmfulDestructionIfAvailable = true, bool requested_useShockwave = true, bool requested_emitScore = true, bool requested_executeExplosionsEvent = true)
    {
        explode = requested_explode;
        useTimeFreeze = requested_useTimeFreeze;
        shake = requested_shake;
        useGlitchEffect = requested_useGlitchEffect;
        useNegativeEffect = requested_useNegativeEffect;
        useGrayscaleEffect = requested_useGrayscaleEffect;
        emitExplosionSound = requested_emitExplosionSound;
        emitMiniExplosionsSound = requested_emitMiniExplosionsSound;
        harmfulDestructionIfAvailable = requested_harmfulDestructionIfAvailable;
        useShockwave = requested_useShockwave;
        emitScore = requested_emitScore;
        executeExplosionsEvent = requested_executeExplosionsEvent;

        // Disabling the collider stops further collisions and triggers while the chain plays out.
        Collider2D collider = GetComponent<Collider2D>();

        if(collider)
        {
            collider.enabled = false;
        }

        if (onMiniExplosionsEvent != null)
        {
            onMiniExplosionsEvent.Invoke();
        }

        if(emitScore)
        {
            // Emitters with a time span score here, before the chain, after
            // PreventSwitchingToNextMultiplier; later, DestroySelfWithSomeEffects only shows their
            // multiplier text.
            if(scorePointsEmitter != null && scorePointsEmitter.emitsTimeSpan != 0)
            {
                scorePointsEmitter.PreventSwitchingToNextMultiplier();
                scorePointsEmitter.EmitScore();
            }
        }

        LaunchMiniExplosion();
    }

    /// <summary>
    /// Each call launches at most one mini explosion and reschedules itself, spaced by
    /// miniExplosionsTime/miniExplosionsNumber. With the defaults 1 and 3, calls at about 0, 0.33
    /// and 0.67 s launch explosions, and the call at 1 s schedules the final stage after
    /// explosionDelayAfterMini.
    /// </summary>
    private void LaunchMiniExplosion()
    {
        // With miniExplosionsNumber 0 or less, the final stage is scheduled at once and the
        // division below is never reached.
        if(launchedMiniExplosions < miniExplosionsNumber)
        {
            if (explode)
            {
                Vector2 randomOffset = explosionOffset + miniExplosionsExtent * Random.insideUnitCircle;

                temporaryObjectsCreator.Create(miniExplosionPrefab,
                new Vector2(transform.position.x, transform.position.y) + randomOffset,
                    0f,
                    TemporaryObjectsCreator.DestructionMethod.EternalTime,
                    -1f,
                    0,
                    12);
            }

            if (emitMiniExplosionsSound)
            {
                if(miniExplosionSoundGroupName != string.Empty)
                {
                    MasterAudio.PlaySoundAndForget(miniExplosionSoundGroupName);
                }
            }

            launchedMiniExplosions++;
            Invoke("LaunchMiniExplosion", miniExplosionsTime/miniExplosionsNumber);
        }
        else
        {
            Invoke("DestroySelfWithSomeEffects", explosionDelayAfterMini);
        }
    }
}
