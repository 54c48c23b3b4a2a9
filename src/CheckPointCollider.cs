/*
 * Logs a message whenever this object's collider hits an object tagged "CheckPoint".
 */
using UnityEngine;

public class CheckPointCollider : MonoBehaviour
{
    public void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "CheckPoint")
        {
            Debug.Log("Drone collides with checkpoint!");
        }
    }
}
