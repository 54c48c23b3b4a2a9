/*
 * Names an objective with its root and spawn point; Run and Stop show or hide the root.
 */
using UnityEngine;

public class Objective
{
    public string name;
    public GameObject rootObject;
    public Transform spawnLocation;
    

    public void Run()
    {
        rootObject.SetActive(true);
    }

    public void Stop()
    {
        rootObject.SetActive(false);
    }

}
