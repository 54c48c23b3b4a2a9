using UnityEngine;

public class RespawnManager : MonoBehaviour
{
    public GameObject playerPrefab;
    public GameObject camRigPrefab;
    public Transform respawnLocation; // point, where respawn happens, put it to checkpoint location
    bool jumpHeld;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Reads the legacy Input Manager axis "Jump", which must be defined. It fires once when the
        // axis leaves zero, so a tap or a hold respawns one time.
        bool jump = Input.GetAxis("Jump") != 0f;
        if (jump && !jumpHeld)
        {
            Respawn();
        }
        jumpHeld = jump;
    }

    void Respawn()
    {

        // Destroy takes effect at the end of the frame, so old and new objects coexist until then.
        GameObject.Destroy(GameObject.FindGameObjectWithTag("CamRig"));
        foreach (GameObject g in GameObject.FindGameObjectsWithTag("Player"))
        {
            GameObject.Destroy(g);
        }

        GameObject.Instantiate(playerPrefab, respawnLocation.position, respawnLocation.rotation);
        GameObject.Instantiate(camRigPrefab, respawnLocation.position, respawnLocation.rotation);
    }
}
