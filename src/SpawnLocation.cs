/*
 * Reports empty once no collider has stayed inside its trigger for 0.2 s; ItemSpawner reads
 * isEmpty when it spawns only at empty locations.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class SpawnLocation : MonoBehaviour
{
    private float LastContact;
    private bool empty;
    public void FixedUpdate()
    {
        if (LastContact + 0.2f <= Time.time)
        {
            empty = true;
        }
    }
    public bool isEmpty()
    {
        return empty;
    }
    public void OnTriggerStay(Collider other)
    {
        LastContact = Time.time;
        empty = false;
    }
}
