/*
 * Each left mouse press spawns shotPrefab at shotSpawnLocation's position and rotation, then sets
 * the new shot's parent to none.
 */
using UnityEngine;

public class ShootScript : MonoBehaviour
{
    public GameObject shotPrefab;

    public Transform shotSpawnLocation;

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            FirePrimary();
        }
    }

    void FirePrimary()
    {
        var createdShot = Instantiate(shotPrefab, shotSpawnLocation.position, shotSpawnLocation.rotation);
        createdShot.transform.SetParent(null);
    }
}
