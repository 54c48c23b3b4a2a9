/*
 * Spawns itemPrefab at one of spawnLocations, either when SpawnItem is called or, with autoSpawn,
 * once every spawnInterval seconds from Update. GetNextSpawnLocation either returns the first
 * location that reports empty or cycles through the list in order. When it returns null, SpawnItem
 * spawns nothing and returns null.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemSpawner : MonoBehaviour
{
    public GameObject itemPrefab;

    public List<SpawnLocation> spawnLocations;
    public bool spawnAtEmptyLocationsOnly = true;
    public bool autoSpawn = false;
    public float spawnInterval;
    private float lastSpawnTime;
    private int lastSpawnID;

    void Update()
    {
        if (autoSpawn && lastSpawnTime + spawnInterval <= Time.time)
        {
            lastSpawnTime = Time.time;
            SpawnItem();
        }
    }

    public SpawnLocation GetNextSpawnLocation()
    {
        if (spawnLocations.Count == 0)
        {
            return null;
        }

        if (spawnAtEmptyLocationsOnly)
        {
            for (int i = 0; i < spawnLocations.Count; i++)
            {
                if (spawnLocations[i].isEmpty())
                {
                    return spawnLocations[i];
                }
            }
            return null;
        }
        else
        {
            // lastSpawnID starts at 0 and is advanced before it is used, so with three locations
            // the cycle returns indices 1, 2, 0, 1 and so on.
            if (lastSpawnID + 1 < spawnLocations.Count)
            {
                lastSpawnID++;
            }
            else
            {
                lastSpawnID = 0;
            }
            return spawnLocations[lastSpawnID];
        }
    }

    public GameObject SpawnItem()
    {
        SpawnLocation sl = GetNextSpawnLocation();
        if (sl == null)
        {
            return null;
        }
        else
        {
            return Instantiate(itemPrefab, sl.gameObject.transform.position, sl.gameObject.transform.rotation);
        }
    }
}
