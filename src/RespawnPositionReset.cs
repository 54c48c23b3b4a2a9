/*
 * Puts the player drone back at a spawn point, either by replacing it with a fresh prefab instance
 * or by moving it and zeroing its velocities, then raises the Respawned event. The spawn point is
 * the current objective's spawn when spawnByObjective is on and one exists, otherwise
 * respawnLocation. With RespawnDelay 0 the Respawn input fires once per press. With a nonzero
 * delay it must be held for that many seconds and then repeats at that interval.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class RespawnPositionReset : MonoBehaviour
{
    public Transform respawnLocation; // point, where respawn happens, put it to checkpoint location
    public GameObject playerDrone;
    public GameObject playerDronePrefab;
    public float RespawnDelay;
    private float NextRespawnTime;
    DefaultActions inputAction;

    public bool spawnByObjective = true;


    private void Awake()
    {
        inputAction = new DefaultActions();
    }

    void OnEnable()
    {
        inputAction.Enable();
    }


    private void OnDisable()
    {
        inputAction.Disable();
    }

    void Start()
    {
        
    }

    void Update()
    {
        if (RespawnDelay == 0f)
        {
            if (inputAction.GALREVIKInput.Respawn.triggered)
            {
                Respawn();
            }
        }
        else
        {
            // Values above 0.1 count as pressed.
            if (inputAction.GALREVIKInput.Respawn.ReadValue<float>() > 0.1f)
            {
                if (NextRespawnTime <= Time.time)
                {
                    Respawn();
                    NextRespawnTime = Time.time + RespawnDelay;
                }
            }
            else
            {
                // While released, the deadline keeps moving ahead. With RespawnDelay 2, a release
                // at t=10 sets it to 12, and holding from then respawns at 12 and again at 14.
                NextRespawnTime = Time.time + RespawnDelay;
            }

        }

    }

    public void Respawn()
    {
        // set the player drone to the spawn location position
        Transform spawnLocation = GetSpawnLocation();
        
        // Assigning a prefab selects replacement; otherwise the existing playerDrone object is
        // reused.
        if (playerDronePrefab != null)
        {
            // Path 1: re-create the drone
            SpawnNewDrone(spawnLocation);
        }
        else
        {
            // Path 2: reset in place
            playerDrone.transform.position = spawnLocation.position;
            playerDrone.transform.rotation = spawnLocation.rotation;
            Rigidbody droneRB = playerDrone.GetComponent<Rigidbody>();
            // Velocities are zeroed so the drone does not carry its old motion from the new
            // position.
            droneRB.velocity = new Vector3(0, 0, 0);
            droneRB.angularVelocity = new Vector3(0, 0, 0);
        }
        // reset the camera state
        GenericEventManager.TriggerEvent("Respawned");
        

    }

    Transform GetSpawnLocation()
    {
        if (spawnByObjective)
        {
            // Path 1: 
            // find the current objective spawn in the collection of objectives
            Transform spawn = ObjectiveManager.GetCurrentSpawnLocation();
            // Falls back to respawnLocation when the objective has no spawn.
            if (spawn != null)
            {
                return spawn;
            }
        }
        // Default:
        return respawnLocation;
    }

    void DestroyCurrentDrone(GameObject drone)
    {
        Destroy(drone);
    }

    public void SpawnNewDrone(Transform spawnLocation)
    {
        // Instantiating with a parent places the drone relative to the spawn transform, using the
        // prefab's local position and rotation. Setting the parent to null then detaches it and
        // keeps its world pose.
        GameObject newDrone = Instantiate(playerDronePrefab, spawnLocation);
        newDrone.transform.parent = null;

        // The old drone is destroyed only after the new one exists, and the field then points at
        // the new one so the next respawn replaces it.
        DestroyCurrentDrone(playerDrone);
        playerDrone = newDrone;
    }
}
