/*
 * Switches the live camera by tag: each tag in cameraTags names an object whose Camera and
 * AudioListener are enabled or disabled together. Input actions step forward or back through the
 * list with wraparound, or jump straight to the first- or third-person camera, and crash or
 * respawn events force the third-person camera. currentActive is the index of the live tag.
 * Because the direct jumps set it to 0 and 1, the list is expected to hold the third-person tag
 * first and the first-person tag second.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

public class MainCameraSwaper : MonoBehaviour
{
    public List<string> cameraTags = new List<string>();
    int currentActive = 0;
    DefaultActions inputAction;


    private void Awake()
    {

        inputAction = new DefaultActions();

        // Turns on the object tagged MainCamera and sets the index to 0 without turning any other
        // camera off.
        SetCameraState("MainCamera", true);
        currentActive = 0;
    }

    // Update is called once per frame
    void Update()
    {
        if (inputAction.GALREVIKInput.NextCamera.triggered)
        {
            NextCamera();
        }

        if (inputAction.GALREVIKInput.PreviousCamera.triggered)
        {
            PrevCamera();
        }

        if (inputAction.GALREVIKInput.FPCamera.triggered)
        {
            SetCameraState(cameraTags[currentActive], false);
            SetCameraState("Cam1stPerson", true);
            currentActive = 1;
        }

        if (inputAction.GALREVIKInput._3rdPCamera.triggered)
        {
            SetCameraState(cameraTags[currentActive], false);
            SetCameraState("Cam3rdPerson", true);
            currentActive = 0;
        }
    }

    private void OnEnable()
    {
        GenericEventManager.StartListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StartListening("Respawned", OnRespawned);
        // inputAction exists here because Awake runs before OnEnable.
        inputAction.Enable();
    }

    private void OnDisable()
    {
        GenericEventManager.StopListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StopListening("Respawned", OnRespawned);
        inputAction.Disable();
    }
    void OnDroneCrashed()
    {
        // The camera at the current index is turned off before the third-person one is turned on,
        // so only one listener stays enabled.
        SetCameraState(cameraTags[currentActive], false);
        SetCameraState("Cam3rdPerson", true);
        currentActive = 0;
    }

    void OnRespawned()
    {
        SetCameraState(cameraTags[currentActive], false);
        SetCameraState("Cam3rdPerson", true);
        currentActive = 0;
    }



    public void PrevCamera()
    {
        int lastActive = currentActive;

        // With three tags, stepping back from 0 wraps to 2.
        if (currentActive - 1 >= 0)
        {
            currentActive--;
        }
        else
        {
            currentActive = cameraTags.Count - 1;
        }

        SetCameraState(cameraTags[lastActive], false);
        // If no object carries the target tag, the previous camera is re-enabled and stays the
        // current one.
        if (!SetCameraState(cameraTags[currentActive], true))
        {
            SetCameraState(cameraTags[lastActive], true);
            currentActive = lastActive;
        }
    }

    public void NextCamera()
    {
        int lastActive = currentActive;

        // With three tags, stepping forward from 2 wraps to 0.
        if (cameraTags.Count > currentActive + 1)
        {
            currentActive++;
        }
        else
        {
            currentActive = 0;
        }

        SetCameraState(cameraTags[lastActive], false);
        if (!SetCameraState(cameraTags[currentActive], true))
        {
            SetCameraState(cameraTags[lastActive], true);
            currentActive = lastActive;
        }
    }

    /// <summary>
    /// Returns false when no active object carries the tag, since FindGameObjectWithTag finds only
    /// active objects. When several carry it, only one of them is switched. It throws if the found
    /// object has no Camera or no AudioListener on itself or its children.
    /// </summary>
    bool SetCameraState(string tag, bool state)
    {
        GameObject obj = GameObject.FindGameObjectWithTag(tag);
        if (obj != null)
        {
            obj.GetComponentInChildren<Camera>().enabled = state;
            obj.GetComponentInChildren<AudioListener>().enabled = state;
            return true;
        }

        return false;
    }
}
