/*
 * Destroys every object tagged Debris when the ClearDebris input fires, one per frame in a
 * coroutine, with on-screen messages before and after.
 */
using System.Collections;
using UnityEngine;

public class DebrisCleaner : MonoBehaviour
{
    private bool isCleaning;
    private DefaultActions inputAction;

    private void Awake()
    {
        inputAction = new DefaultActions();
    }

    private void OnEnable()
    {
        inputAction.Enable();
    }

    private void OnDisable()
    {
        inputAction.Disable();
    }

    private void Update()
    {
        if (inputAction.GALREVIKInput.ClearDebris.triggered)
        {
            ClearDebris();
        }
    }

    public void ClearDebris()
    {
        // Ignores calls while a run is in progress; the flag is cleared only when the coroutine
        // finishes.
        if (isCleaning) return;
        isCleaning = true;
        StartCoroutine("MeisterProper");
        
    }

    IEnumerator MeisterProper()
    {
        
        ScreenMessageManager.PutMessage("Removing Debris",Color.black, Color.white);
        var debris = GameObject.FindGameObjectsWithTag("Debris");
        foreach (var t in debris)
        {
            Destroy(t);
            // Waits one frame after each destroy, so 30 debris objects take 30 frames to clear.
            yield return null;
        }
        ScreenMessageManager.PutMessage("Debris Cleaned",Color.green, Color.black);
        isCleaning = false;
    }
}
