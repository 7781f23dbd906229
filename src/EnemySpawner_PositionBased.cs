/*
 * Spawns one enemy, under the "EnemiesAccumulator" object, on the first frame the player aircraft
 * is higher in y than this spawner. The spawn point is fixed in Start: the child's offset from the
 * spawner is added to the camera's position at that moment, with z set to 0.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class EnemySpawner_PositionBased : MonoBehaviour
{
    public GameObject enemy_prefab;

    private bool spawned;

    private GameObject player;
    private GameObject enemiesAccumulator;
    private SpriteRenderer selfSpriteRenderer;
    private SpriteRenderer positionerSpriteRenderer;
    private Transform positioner;
    private Vector3 spawnPosition;
    public bool setPositionToPositioner = true;

    void Start ()
    {
        player = GameObject.Find("Aircraft");
        enemiesAccumulator = GameObject.Find("EnemiesAccumulator");

        positioner = transform.GetChild(0);
        // For example, camera at (0, 0, -10), spawner at (0, 50) and child at (3, 55) give (3, 5,
        // -10), then (3, 5, 0).
        spawnPosition = (Camera.main.transform.position - (transform.position - positioner.position));
        spawnPosition = new Vector3(spawnPosition.x, spawnPosition.y, 0);

        selfSpriteRenderer = GetComponent<SpriteRenderer>();
        // Both sprites serve only as markers; both renderers are required and are hidden on start.
        selfSpriteRenderer.enabled = false;

        positionerSpriteRenderer = positioner.GetComponent<SpriteRenderer>();
        positionerSpriteRenderer.enabled = false;
    }

    void Update()
    {
        if (!spawned && player)
        {
            if (player.transform.position.y > transform.position.y)
            {
                SpawnEnemy();
                spawned = true;
            }
        }
    }

    void SpawnEnemy()
    {
        GameObject enemy_GO;

        if (setPositionToPositioner)
        {
            enemy_GO = Instantiate(enemy_prefab, spawnPosition, enemy_prefab.transform.rotation);
        }
        else
        {
            // Without the positioner, the prefab keeps its own position and rotation.
            enemy_GO = Instantiate(enemy_prefab);
        }

        enemy_GO.transform.parent = enemiesAccumulator.transform;
    }
}
