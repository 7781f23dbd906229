/*
 * Spawns enemies picked at random from enemy_prefabs at random offsets around this object and
 * parents them under it. Each spawn schedules the next after a random period. StartSpawning begins
 * the chain, optionally from Start after onStart_delay, and StopSpawning cancels the pending call.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using System.Collections.Generic;

public class EnemySpawner_RandomPositionAndTime : MonoBehaviour
{
    [Header("Time Settings")]
    public bool onStart;
    public float onStart_delay;

    [Header("Position Settings")]
    public float spawnPosition_x_offsetMin;
    public float spawnPosition_x_offsetMax;
    [Space(10)]
    public float spawnPosition_y_offsetMin;
    public float spawnPosition_y_offsetMax;

    private GameObject spawnedEnemy_GO;

    [Header("Prefabs Settings")]
    public List<GameObject> enemy_prefabs = new List<GameObject>();
    [Space(10)]
    public float spawnPeriod_min = 1;
    public float spawnPeriod_max = 1;

    private void Start()
    {
        if (onStart)
        {
            Invoke("StartSpawning", onStart_delay);
        }
    }

    /// <summary>
    /// Each call starts a separate chain, since Invoke does not merge schedules; StopSpawning
    /// cancels all of them at once.
    /// </summary>
    public void StartSpawning()
    {
        SpawnEnemy();
    }

    public void StopSpawning()
    {
        CancelInvoke("SpawnEnemy");
    }

    void SpawnEnemy()
    {
        // The int overload of Random.Range excludes the upper bound, so indexes run 0 to Count-1;
        // an empty list throws here.
        GameObject randomEnemyPrefab = enemy_prefabs[Random.Range(0, enemy_prefabs.Count)];

        Vector2 spawnPosition = new Vector2(transform.position.x, transform.position.y) + new Vector2(Random.Range(spawnPosition_x_offsetMin, spawnPosition_x_offsetMax), Random.Range(spawnPosition_y_offsetMin, spawnPosition_y_offsetMax));
        spawnedEnemy_GO = Instantiate(randomEnemyPrefab, spawnPosition, randomEnemyPrefab.transform.rotation);
        spawnedEnemy_GO.transform.parent = this.transform;

        Invoke("SpawnEnemy", Random.Range(spawnPeriod_min, spawnPeriod_max));
    }
}
