/*
 * Spawns or activates one enemy after a computed delay and schedules a radar arrow relative to
 * that spawn. With GO_offsets empty, the timers start in Start. Otherwise LateUpdate waits until
 * every listed spawner has spawned its enemy and seen it destroyed, then starts the same timers.
 * Other spawners read this one's destroyedAfterSpawn for that chaining.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Linq;
using System.Collections.Generic;

public class EnemySpawner_TimeBased : MonoBehaviour
{
    [Header("Enemy Prefab")]
    public GameObject enemy_prefab;
    public bool enableRatherThanInstantiate;

    [Header("Time Settings")]
    public List<EnemySpawner_TimeBased> GO_offsets = new List<EnemySpawner_TimeBased>();
    [Space(10)]
    public float scale = 1f;
    public float gameStartupDelay;
    public float delay = 2f;
    public float[] offsets;

    private float processedDelay;
    private float processedOffset;

    [Header("Debug Settings")]
    public bool debugMode;
    public float[] debugOffsets;

    [Header("Radar System Settings")]
    public bool radar_addArrow = true;
    public float radar_addArrow_delay = -0.5f;

    [Header("Events Settings")]
    public ExtendedEvent onSpawn_event;

    private RadarSystem radarSystem;
    private GameObject positioner;
    private Vector3 localSpawnPosition;
    private GameObject spawnedEnemy_GO;
    private bool spawned;
    private bool spawnInvoked;
    private bool destroyedAfterSpawn;

    void Start()
    {
        processedOffset = offsets.Sum();

        if (debugMode)
        {
            processedOffset = 0;
            GO_offsets.Clear();
        }

        // Example: gameStartupDelay 1, offsets {2, 3}, no debugOffsets, delay 2 and scale 1 give
        // (1 + 5 + 0 + 2) × 1 = 8 s. In debug mode offsets count as 0 and the wait on other
        // spawners is dropped, giving 3 s. A negative result means no spawn is ever scheduled.
        processedDelay = (gameStartupDelay + processedOffset + debugOffsets.Sum() + delay) * scale;

        positioner = transform.GetChild(0).gameObject;
        localSpawnPosition = positioner.transform.localPosition;

        if (GO_offsets.Count == 0 && processedDelay >= 0)
        {
            Invoke("SpawnEnemy", processedDelay);
            // The arrow comes radar_addArrow_delay seconds from the spawn, clamped so it is never
            // scheduled before now; with the default -0.5 and a 0.3 s delay it is added at once.
            Invoke("RadarAddArrow", Mathf.Max(processedDelay + radar_addArrow_delay, 0));
            spawnInvoked = true;
        }

        // Found after the Invoke calls above, which works because invoked methods run only after
        // Start returns.
        radarSystem = GameObject.Find("RadarSystem").GetComponent<RadarSystem>();
    }

    void Update()
    {
        // A destroyed object compares equal to null in Unity, so this flags destruction; a
        // deactivated enemy does not count.
        if(spawned && !spawnedEnemy_GO)
        {
            destroyedAfterSpawn = true;
        }
    }

    void LateUpdate()
    {
        if (GO_offsets.Count > 0)
        {
            bool awaitedEnemiesDestroyed = true;

            for (int i = 0; i < GO_offsets.Count; i++)
            {
                if(!GO_offsets[i].destroyedAfterSpawn)
                {
                    awaitedEnemiesDestroyed = false;
                    break;
                }
            }

            if (awaitedEnemiesDestroyed && !spawnInvoked && processedDelay >= 0)
            {
                Invoke("SpawnEnemy", processedDelay);
                Invoke("RadarAddArrow", Mathf.Max(processedDelay + radar_addArrow_delay, 0));
                spawnInvoked = true;
            }
        }
    }

    void SpawnEnemy()
    {
        if(enableRatherThanInstantiate)
        {
            // Here enemy_prefab is an existing scene object, moved to the child's local position
            // under its own parent and activated, not copied.
            spawnedEnemy_GO = enemy_prefab;
            spawnedEnemy_GO.transform.localPosition = localSpawnPosition;
            spawnedEnemy_GO.SetActive(true);
        }
        else
        {
            spawnedEnemy_GO = Instantiate(enemy_prefab, transform.TransformPoint(localSpawnPosition), enemy_prefab.transform.rotation);
            spawnedEnemy_GO.transform.parent = this.transform;
        }

        if(onSpawn_event != null)
        {
            onSpawn_event.Invoke();
        }

        spawned = true;
    }

    void RadarAddArrow()
    {
        if(radar_addArrow)
        {
            if (radarSystem)
            {
                // A negative delay means the arrow appears before the enemy exists, so it points
                // at the positioner; otherwise it points at the spawned enemy.
                if(radar_addArrow_delay < 0)
                {
                    radarSystem.AddArrow(positioner);
                }

                if(radar_addArrow_delay >= 0)
                {
                    radarSystem.AddArrow(spawnedEnemy_GO);
                }
            }
        }
    }

    public bool EnemySpawned()
    {
        return spawned;
    }
}
