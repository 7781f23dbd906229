/*
 * Spawns objects on a circle around a moving reference object as it travels, and removes those
 * that fall outside that circle. Start builds an optional pool of inactive instances and draws a
 * first spawn spacing. FixedUpdate records whether the inclusive area touches the spawning circle.
 * Update recomputes the spacing range from the reference's position between two perimeters,
 * recycles far objects, adds up the distance travelled and calls InstantiatePrefab once per
 * spacing covered. The pool scan in Update also picks the slot that InstantiatePrefab fills, and
 * an optional step switches the sorting layer of the pooled renderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomObjectsSpawner : MonoBehaviour
{
    [Header("Game Objects Settings")]
    public GameObject referenceGO;
    /// <summary>
    /// Its velocity sets the direction around which new objects are placed, so the reference object
    /// needs a Rigidbody2D.
    /// </summary>
    Rigidbody2D referenceRigidbody;
    /// <summary>
    /// The pool scan in Update sets this and InstantiatePrefab reads it. It starts at 0.
    /// </summary>
    int availablePoolIndex;

    public bool assignRandomRotation;

    public bool changeSortingLayerIfInsideExcludedAreas;
    public string exclusive_sortingLayerName;
    public string NOT_exclusive_sortingLayerName;
    string sortingLayerName;
    string lastSortingLayerName;

    [Header("Areas Settigs")]
    public CircleCollider2D spawningPerimeter;
    /// <summary>
    /// Stored squared so the despawn checks can compare it with sqrMagnitude without taking a
    /// square root.
    /// </summary>
    float spawningCircleSqrRadius;
    public Collider2D inclusive_SpawnArea;

    /// <summary>
    /// Bounds for the random spacing between spawns, refreshed every Update from the reference
    /// object's position between the two perimeters.
    /// </summary>
    float minTraveledDistanceOnSpawn;
    float maxTraveledDistanceOnSpawn;

    /// <summary>
    /// Given the points passed in Start and Update, the _onPerimeter_min values apply when the
    /// reference is TDOS_perimeter_max's radius from the centre, and the _onPerimeter_max values
    /// apply at TDOS_perimeter_min's radius.
    /// </summary>
    public float minTDOS_onPerimeter_min;
    public float maxTDOS_onPerimeter_min;
    public float minTDOS_onPerimeter_max;
    public float maxTDOS_onPerimeter_max;

    public CircleCollider2D TDOS_perimeter_min;
    public CircleCollider2D TDOS_perimeter_max;

    bool isInsideSpawningArea;
    bool isWaitingToSpawn;

    Vector2 currentPos;
    Vector2 lastPos;
    /// <summary>
    /// Distance added up since the last spawn and carried over between frames. It is counted only
    /// while isInsideSpawningArea is true.
    /// </summary>
    float traveledDistance;
    /// <summary>
    /// The spacing that traveledDistance must reach before the next spawn.
    /// </summary>
    float spawnAfterDistance;

    public List<GameObject> prefabs = new List<GameObject>();
    public bool usePool = true;
    public uint poolSize = 150;
    /// <summary>
    /// Pooled instances, parented to the spawner and inactive until used. poolSpriteRenderers holds
    /// their renderers at the same indices.
    /// </summary>
    List<GameObject> pool = new List<GameObject>();
    List<SpriteRenderer> poolSpriteRenderers = new List<SpriteRenderer>();

    public float perlinNoiseScale = 1f;

    public List<Collider2D> exclusive_SpawnAreas = new List<Collider2D>();

    [Header("Spawn Frequency Settings")]
    public float spawningAngle = 90f;

    /// <summary>
    /// Instances created while usePool is off, kept so they can be destroyed once they leave the
    /// spawning circle.
    /// </summary>
    List<GameObject> spawnedGOs = new List<GameObject>();

    /// <summary>
    /// Starts true, so the first Update inside the area draws a fresh spacing even before any
    /// spawn.
    /// </summary>
    bool resetSpawnDistance = true;

    void Start ()
    {
        referenceRigidbody = referenceGO.GetComponent<Rigidbody2D>();
        spawningCircleSqrRadius = spawningPerimeter.radius * spawningPerimeter.radius;

        // Maps the reference object's distance from the centre of TDOS_perimeter_min onto
        // 0..perimeterGap. This value then interpolates the min/max spawn spacing between the two
        // perimeter settings, clamped at both ends.
        float perimeterGap = TDOS_perimeter_min.radius - TDOS_perimeter_max.radius;
        // Only the centre of TDOS_perimeter_min, plus its collider offset, is measured.
        // TDOS_perimeter_max contributes only its radius.
        float distBetweenCenters = Vector2.Distance(referenceGO.transform.position, (new Vector2(TDOS_perimeter_min.transform.position.x, TDOS_perimeter_min.transform.position.y)) + TDOS_perimeter_min.offset);
        float positionBetweenPerimeters = HelperFunctions.ImageOf(distBetweenCenters, new Vector2(TDOS_perimeter_max.radius, 0f), new Vector2(TDOS_perimeter_min.radius, perimeterGap), true, perimeterGap, true, 0f);

        // Example: radii of 50 and 20 give a gap of 30. A reference 35 units from the centre sits
        // at 15, halfway, so with minTDOS_onPerimeter_min 2 and minTDOS_onPerimeter_max 8 the
        // minimum spacing is 5.
        minTraveledDistanceOnSpawn = HelperFunctions.ImageOf(positionBetweenPerimeters, new Vector2(0f, minTDOS_onPerimeter_min), new Vector2(perimeterGap, minTDOS_onPerimeter_max), true, minTDOS_onPerimeter_max, true, minTDOS_onPerimeter_min);
        maxTraveledDistanceOnSpawn = HelperFunctions.ImageOf(positionBetweenPerimeters, new Vector2(0f, maxTDOS_onPerimeter_min), new Vector2(perimeterGap, maxTDOS_onPerimeter_max), true, maxTDOS_onPerimeter_max, true, maxTDOS_onPerimeter_min);
        spawnAfterDistance = Random.Range(minTraveledDistanceOnSpawn, maxTraveledDistanceOnSpawn);

        // Seeding lastPos here keeps the first Update from counting the distance from the origin
        // to the reference object.
        lastPos = referenceGO.transform.position;

        if (usePool)
        {
            // A poolSize of zero still creates a single pooled object, always from the first
            // prefab.
            if (poolSize == 0)
            {
                pool.Add(Instantiate(prefabs[0]));
                pool[0].SetActive(false);

                pool[0].transform.parent = transform;
                pool[0].transform.localPosition = Vector3.zero;
            }
            else
            {
                for (int i = 0; i < poolSize; i++)
                {
                    // Each slot gets a random prefab once, so the mix of prefabs in the pool is
                    // fixed for the rest of the run.
                    pool.Add(Instantiate(prefabs[Random.Range(0, prefabs.Count)]));
                    pool[i].SetActive(false);

                    pool[i].transform.parent = transform;
                    pool[i].transform.localPosition = Vector3.zero;
                }
            }

            for (int i = 0; i < poolSize; i++)
            {
                poolSpriteRenderers.Add(pool[i].GetComponent<SpriteRenderer>());
            }
        }
    }

    void FixedUpdate()
    {
        if(referenceGO)
        {
            isInsideSpawningArea = true;
            // IsTouching reports contacts from the last physics step, so the flag is refreshed
            // here in step with the physics.
            if(inclusive_SpawnArea.IsTouching(spawningPerimeter) == false)
            {
                isInsideSpawningArea = false;
            }
        }
    }

    void Update ()
    {
        if(referenceGO)
        {
            // The same spacing-range calculation as in Start, repeated every frame so the range
            // follows the reference object as it moves.
            float perimeterGap = TDOS_perimeter_min.radius - TDOS_perimeter_max.radius;
            float distBetweenCenters = Vector2.Distance(referenceGO.transform.position, (new Vector2(TDOS_perimeter_min.transform.position.x, TDOS_perimeter_min.transform.position.y)) + TDOS_perimeter_min.offset);
            float positionBetweenPerimeters = HelperFunctions.ImageOf(distBetweenCenters, new Vector2(TDOS_perimeter_max.radius, 0f), new Vector2(TDOS_perimeter_min.radius, perimeterGap), true, perimeterGap, true, 0f);

            minTraveledDistanceOnSpawn = HelperFunctions.ImageOf(positionBetweenPerimeters, new Vector2(0f, minTDOS_onPerimeter_min), new Vector2(perimeterGap, minTDOS_onPerimeter_max), true, minTDOS_onPerimeter_max, true, minTDOS_onPerimeter_min);
            maxTraveledDistanceOnSpawn = HelperFunctions.ImageOf(positionBetweenPerimeters, new Vector2(0f, maxTDOS_onPerimeter_min), new Vector2(perimeterGap, maxTDOS_onPerimeter_max), true, maxTDOS_onPerimeter_max, true, maxTDOS_onPerimeter_min);

            if (usePool)
            {
                for (int i = 0; i < poolSize; i++)
                {
                    // Every inactive slot overwrites availablePoolIndex, so the highest-indexed
                    // free slot wins. A slot deactivated later in this same loop is not recorded
                    // until the next frame.
                    if(pool[i].activeInHierarchy == false)
                    {
                        availablePoolIndex = i;
                    }

                    else if(pool[i].activeInHierarchy == true)
                    {
                        Vector2 v1 = new Vector2(pool[i].transform.position.x, pool[i].transform.position.y);
                        Vector2 v2 = new Vector2(referenceGO.transform.position.x, referenceGO.transform.position.y);
                        // Distance is measured in x and y only, and anything beyond the spawning
                        // radius is deactivated and becomes reusable.
                        if ((v1 - v2).sqrMagnitude > spawningCircleSqrRadius)
                        {
                            pool[i].SetActive(false);
                        }
                    }
                }
            }

            else
            {
                // Walking backwards keeps RemoveAt from shifting entries that have not been
                // visited yet.
                for (int i = spawnedGOs.Count - 1; i >= 0; i--)
                {
                    // Unity's overloaded comparison makes a destroyed object equal false, so
                    // entries destroyed elsewhere are dropped here.
                    if(spawnedGOs[i] == false)
                    {
                        spawnedGOs.RemoveAt(i);
                    }

                    else if (spawnedGOs[i] != null)
                    {
                        Vector2 v1 = new Vector2(spawnedGOs[i].transform.position.x, spawnedGOs[i].transform.position.y);
                        Vector2 v2 = new Vector2(referenceGO.transform.position.x, referenceGO.transform.position.y);
                        if ((v1 - v2).sqrMagnitude > spawningCircleSqrRadius)
                        {
                            // Destroy takes effect at the end of the frame, so the list entry is
                            // removed at once.
                            Destroy(spawnedGOs[i]);
                            spawnedGOs.RemoveAt(i);
                        }
                    }
                }
            }

            currentPos = referenceGO.transform.position;
            if (isInsideSpawningArea)
            {
                traveledDistance += Vector2.Distance(currentPos, lastPos);
                // A large move can cover several spacings in one frame. Each spawn subtracts the
                // same spacing and the remainder carries over: a spacing of 3 and 7.5 travelled
                // give two spawns with 1.5 left.
                while (traveledDistance >= spawnAfterDistance)
                {
                    InstantiatePrefab();
                    traveledDistance -= spawnAfterDistance;
                    resetSpawnDistance = true;
                }

                // A new random spacing is drawn only after at least one spawn, and it applies from
                // the next frame.
                if (resetSpawnDistance)
                {
                    spawnAfterDistance = Random.Range(minTraveledDistanceOnSpawn, maxTraveledDistanceOnSpawn);
                    resetSpawnDistance = false;
                }
            }

            // Updated whether or not the reference is inside the area, so distance covered outside
            // is never counted later.
            lastPos = currentPos;

            if(changeSortingLayerIfInsideExcludedAreas)
            {
                bool isInside = false;

                // The reference counts as inside when any collider at its position is one of
                // exclusive_SpawnAreas, and the loops stop at the first match.
                Collider2D[] hits = Physics2D.OverlapPointAll(referenceGO.transform.position);
                for(int i = 0; i < hits.Length && isInside == false; i++)
                {
                    for(int j = 0; j < exclusive_SpawnAreas.Count && isInside == false; j++)
                    {
                        if(hits[i] == exclusive_SpawnAreas[j])
                        {
                            isInside = true;
                        }
                    }
                }

                if (isInside)
                {
                    sortingLayerName = exclusive_sortingLayerName;
                }
                else
                {
                    sortingLayerName = NOT_exclusive_sortingLayerName;
                }

                // Renderers are changed only when the layer name changes. lastSortingLayerName
                // starts null, so the first run applies the name. Only pooled renderers are
                // listed, so objects made with usePool off keep their layer.
                if(sortingLayerName != lastSortingLayerName)
                {
                    for(int i = 0; i < poolSpriteRenderers.Count; i++)
                    {
                        poolSpriteRenderers[i].sortingLayerName = sortingLayerName;
                    }
                }

                lastSortingLayerName = sortingLayerName;
            }
        }
    }

    void InstantiatePrefab()
    {
        // New objects go on the spawning circle, within spawningAngle on either side of the angle
        // of the reference object's velocity.
        float refAngle = HelperFunctions.GetAngle(referenceRigidbody.velocity);
        float angleMin = refAngle - spawningAngle;
        float angleMax = refAngle + spawningAngle;

        // Perlin noise sampled at the reference position picks the point in that window, so nearby
        // positions give nearby angles. Example: a velocity angle of 30 and a spawningAngle of 90
        // give a window from -60 to 120, and noise of 0.5 lands at 30.
        float pNoise = Mathf.PerlinNoise(referenceGO.transform.position.x * perlinNoiseScale, referenceGO.transform.position.y * perlinNoiseScale);
        float angle = HelperFunctions.DegToRad(HelperFunctions.UnifyAngle(HelperFunctions.ImageOf(pNoise, new Vector2(0f, angleMin), new Vector2(1f, angleMax), true, angleMax, true, angleMin)));

        // The point is offset from the reference object by the spawning radius, with z taken from
        // the spawner.
        Vector3 newPos = new Vector3(referenceGO.transform.position.x, referenceGO.transform.position.y, transform.position.z) + spawningPerimeter.radius * new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));

        bool isInside = false;
        // A point is accepted only if it lies inside inclusive_SpawnArea and inside none of
        // exclusive_SpawnAreas. A rejected point spawns nothing and is not retried, because Update
        // has already subtracted the spacing.
        Collider2D[] hits = Physics2D.OverlapPointAll(newPos);
        for (int i = 0; i < hits.Length && !isInside; i++)
        {
            if (hits[i] == inclusive_SpawnArea)
            {
                isInside = true;
            }
        }

        if(isInside)
        {
            for (int i = 0; i < hits.Length && isInside; i++)
            {
                for (int j = 0; j < exclusive_SpawnAreas.Count && isInside; j++)
                {
                    if (hits[i] == exclusive_SpawnAreas[j])
                    {
                        isInside = false;
                    }
                }
            }
        }

        if (isInside)
        {
            if (usePool)
            {
                // A slot taken by an earlier spawn in this frame is swapped for a free one, if any.
                for (int i = 0; i < poolSize && pool[availablePoolIndex].activeInHierarchy; i++)
                {
                    if (pool[i].activeInHierarchy == false)
                    {
                        availablePoolIndex = i;
                    }
                }
                // If every slot is active, availablePoolIndex keeps its value and that object is
                // moved to the new point.
                pool[availablePoolIndex].SetActive(true);
                pool[availablePoolIndex].transform.position = newPos;

                if(assignRandomRotation)
                {
                    // Only the z rotation is randomised, and x and y keep their values.
                    pool[availablePoolIndex].transform.localEulerAngles = new Vector3(pool[availablePoolIndex].transform.localEulerAngles.x, pool[availablePoolIndex].transform.localEulerAngles.y, Random.Range(0f, 360f));
                }
            }

            else
            {
                // With pooling off, a random prefab is instantiated for each spawn and tracked in
                // spawnedGOs until Update destroys it.
                spawnedGOs.Add(Instantiate(prefabs[Random.Range(0, prefabs.Count)]));
                spawnedGOs[spawnedGOs.Count-1].transform.parent = transform;
                spawnedGOs[spawnedGOs.Count - 1].transform.position = newPos;
                if (assignRandomRotation)
                {
                    spawnedGOs[spawnedGOs.Count - 1].transform.localEulerAngles = new Vector3(spawnedGOs[spawnedGOs.Count - 1].transform.localEulerAngles.x, spawnedGOs[spawnedGOs.Count - 1].transform.localEulerAngles.y, Random.Range(0f, 360f));
                }
            }

            isWaitingToSpawn = false;
        }
    }
}
