/*
 * Pause menu controller: the Pause input raises the shared "Paused" or "UnPaused" event, and this
 * component's own handlers react to it along with any other listeners. Pausing frees and shows the
 * cursor, hides the listed objects, sets Time.timeScale to 0 and slides the panel to
 * activePosition; unpausing reverses each step. displayState holds the result of the last finished
 * slide and decides which event the next key press raises. The other public methods open external
 * pages, raise an unpause from a button or pass quitting to the webservice controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

public class UIEscapeMenuHandler : MonoBehaviour
{
    public RectTransform statusPanel;
    private bool displayState;
    private bool isMoving;
    private bool setState;
    public Vector3 activePosition;
    public Vector3 inactivePosition;
    public float moveSpeed;

    public List<GameObject> objectsDisabledOnPause = new List<GameObject>();
    /// <summary>
    /// Created in Awake so it exists before OnEnable enables it; the event listeners and the input
    /// are switched on and off together with this component.
    /// </summary>
    private DefaultActions inputAction;


    private void Awake()
    {
        inputAction = new DefaultActions();
    }

    private void OnEnable()
    {
        GenericEventManager.StartListening("UnPaused", OnUnPaused);
        GenericEventManager.StartListening("Paused", OnPaused);
        inputAction.Enable();
    }

    private void OnDisable()
    {
        GenericEventManager.StopListening("UnPaused", OnUnPaused);
        GenericEventManager.StopListening("Paused", OnPaused);
        inputAction.Disable();
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

        // Acts on displayState, which changes only at the end of a slide, so a press during a
        // slide raises the event for the state the last finished slide reached.
        if(inputAction.GALREVIKInput.Pause.triggered)
        {
            if (displayState)
            {
                GenericEventManager.TriggerEvent("UnPaused");
            }
            else
            {
                GenericEventManager.TriggerEvent("Paused");
            }
        }

    }

    public void JoinDiscord()
    {
        Application.OpenURL("https://discord.gg/example");
    }

    public void OpenWebsite()
    {
        Application.OpenURL("https://www.studio.example");
    }

    public void OpenFaceBook()
    {
        Application.OpenURL("https://www.facebook.com/example-studio/");
    }

    public void OpenTutorialVideo()
    {
        Application.OpenURL("https://youtu.be/example");
    }

    public void OpenRankings()
    {
        Application.OpenURL("https://www.studio.example/?page_id=828");
    }

    public void Unpause()
    {
        GenericEventManager.TriggerEvent("UnPaused");
    }

    public void OnPaused()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
        setState = true;
        // If a slide is running, MoveMenu waits for it to end and then slides to this state.
        StartCoroutine(MoveMenu());
    }

    public void OnUnPaused()
    {
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
        setState = false;
        StartCoroutine(MoveMenu());
    }

    public void QuitGame()
    {
        GALREVIKWebserviceController.instance.QuitGame();

    }

    private IEnumerator MoveMenu()
    {
        // A request made mid-slide waits for that slide to end, then slides to its own state.
        while (isMoving) yield return null;
        isMoving = true;
        float remainingDistance = 999;

        // Pausing deactivates every listed object and unpausing reactivates them, and this happens
        // before the slide starts rather than after it.
        toggleObjects(!setState);

        Vector3 targetPosition;
        if (setState)
        {
            targetPosition = activePosition;
            Time.timeScale = 0f; //pause game time

        }
        else
        {
            targetPosition = inactivePosition;
            Time.timeScale = 1f; //resume game time
        }


        while (remainingDistance > 1f)
        {

            remainingDistance = Vector3.Distance(statusPanel.anchoredPosition, targetPosition);
            // The step is a fixed fraction of the remaining gap and is not scaled by
            // Time.deltaTime, which is 0 once timeScale is 0, so the panel still moves while
            // paused; with moveSpeed 0.2 a gap of 100 becomes 80, then 64.
            statusPanel.anchoredPosition = Vector3.Lerp(statusPanel.anchoredPosition, targetPosition, moveSpeed);

            yield return null;
        }


        displayState = setState;

        isMoving = false;
    }

    private void toggleObjects(bool newState)
    {
        for (int i = 0; i < objectsDisabledOnPause.Count; i++)
        {
            objectsDisabledOnPause[i].SetActive(newState);
        }
    }

}
