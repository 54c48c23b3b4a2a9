/*
 * Shows lap stats read from LAPTimeController.instance on a panel that slides between
 * inactivePosition and activePosition. FixedUpdate refreshes the texts at most every
 * internalUpdateRate seconds. Lap events from GenericEventManager flash the matching text through
 * BlinkAndFadeUIText, and the RaceInfo input toggles the panel. SetActive stores the wanted state
 * and starts MoveMenu, which commits it to displayState when the slide ends. Awake must create
 * inputAction before OnEnable enables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RaceInfoMenu : MonoBehaviour
{
    public RectTransform statusPanel;
    bool displayState;
    public float highlightDuration = 1f;
    public float fadeSpeed = 0.5f;
    public float fadeDuration = 3f;
    bool isMoving;
    /// <summary>
    /// Target chosen by the latest SetActive call; a waiting MoveMenu reads it only once any
    /// earlier slide has ended.
    /// </summary>
    bool setState;
    public Vector3 activePosition = new Vector3(-70f, 50f, 0f);
    public Vector3 inactivePosition = new Vector3(900f, 50f, 0f);
    public float moveSpeed;
    private float internalUpdateRate = 0.1f;
    public Text UICurrentLAP, UIBestLAP;
    public Text UILAPsStarted, UILAPsFinished;
    public Color normalTextColor;
    float lastUIUpdate;

    private DefaultActions inputAction;

    void Awake()
    {
        inputAction = new DefaultActions();
    }

    void OnEnable()
    {
        GenericEventManager.StartListening("LAPFinished", OnLAPFinished);
        GenericEventManager.StartListening("LAPStarted", OnLAPStarted);
        GenericEventManager.StartListening("NewBestTime", OnNewBestTime);
        inputAction.Enable();
    }
    void OnDisable()
    {
        GenericEventManager.StopListening("LAPFinished", OnLAPFinished);
        GenericEventManager.StopListening("LAPStarted", OnLAPStarted);
        GenericEventManager.StopListening("NewBestTime", OnNewBestTime);
        inputAction.Disable();
    }
    void Start()
    {
        UICurrentLAP.color = normalTextColor;
        UIBestLAP.color = normalTextColor;
        UILAPsStarted.color = normalTextColor;
        UILAPsFinished.color = normalTextColor;

        statusPanel.anchoredPosition = inactivePosition;
    }
    void Update()
    {
        if (inputAction.GALREVIKInput.RaceInfo.triggered)
        {
            ToggleMenu();
        }
    }
    void OnLAPStarted()
    {
        StopCoroutine(BlinkAndFadeUIText(UILAPsStarted, Color.green, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UILAPsStarted, Color.green, highlightDuration, fadeDuration));
        // A started lap slides the panel in; if it is already sliding out, that slide finishes
        // first and the panel then slides back in.
        SetActive(true);
    }
    void OnLAPFinished()
    {
        StopCoroutine(BlinkAndFadeUIText(UILAPsFinished, Color.green, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UILAPsFinished, Color.green, highlightDuration, fadeDuration));
    }
    void OnNewBestTime()
    {
        SetActive(true);
        StopCoroutine(BlinkAndFadeUIText(UIBestLAP, Color.green, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIBestLAP, Color.green, highlightDuration, fadeDuration));
    }
    //Fixed Update for preformance
    void FixedUpdate()
    {
        // Time.time inside FixedUpdate advances in fixed steps, so with a 0.02 s step the texts
        // refresh about every fifth step.
        if (lastUIUpdate + internalUpdateRate <= Time.time)
        {
            UpdateUI();
        }
    }
    public void UpdateUI()
    {
        LAPTimeController lc = LAPTimeController.instance;
        UICurrentLAP.text = lc.GetCurrentTime();
        UIBestLAP.text = lc.GetBestTime();
        // N0 formats with no decimals and with the current culture's group separators, such as
        // 1234 as 1,234.
        UILAPsStarted.text = lc.statsStartedLAPs.ToString("N0");
        UILAPsFinished.text = lc.statsFinishedLAPs.ToString("N0");
        lastUIUpdate = Time.time;
    }

    /// <summary>
    /// Holds the text bold in blinkColor for highlightTime seconds, then at normal weight while it
    /// eases back for fadeTime seconds; both phases are timed from one startTime.
    /// </summary>
    IEnumerator BlinkAndFadeUIText(Text UIText, Color blinkColor, float highlightTime, float fadeTime)
    {
        float startTime = Time.time;
        while (startTime + highlightTime > Time.time)
        {
            UIText.fontStyle = FontStyle.Bold;
            UIText.color = blinkColor;
            yield return null;
        }
        while (startTime + highlightTime + fadeTime > Time.time)
        {
            UIText.fontStyle = FontStyle.Normal;
            // Each frame closes fadeSpeed times deltaTime of the remaining gap; at 0.5 and 60
            // frames per second that is under one percent per frame.
            UIText.color = Color.Lerp(UIText.color, normalTextColor, fadeSpeed * Time.deltaTime);
            yield return null;
        }
        // The eased fade stops short of the normal color, so it is set once the fade time is over.
        UIText.color = normalTextColor;
    }
    IEnumerator MoveMenu()
    {
        // A request made mid-slide waits for that slide to end, then slides to its own state.
        while (isMoving == true)
        {
            yield return null;
        }
        isMoving = true;
        // Seeded above 1 so that the loop body runs at least once.
        float remainingDistance = 999;
        Vector3 targetPosition;
        if (setState)
        {
            targetPosition = activePosition;
        }
        else     //switched statement set to inactive
        {
            targetPosition = inactivePosition;
        }

        while (remainingDistance > 1)
        {
            // The distance is measured before this frame's step, so one more step is still applied
            // after the panel comes within 1 unit.
            remainingDistance = Vector3.Distance(statusPanel.anchoredPosition, targetPosition);
            // Each frame closes deltaTime times moveSpeed of the gap; moveSpeed 5 at 60 frames per
            // second closes about 8 percent per frame.
            statusPanel.anchoredPosition = Vector3.Lerp(statusPanel.anchoredPosition, targetPosition, Time.deltaTime * moveSpeed);
            yield return null;
        }
        displayState = setState; //Confirm the new display state
        isMoving = false;
    }
    public void SetActive(bool newState)
    {
        setState = newState;
        StartCoroutine("MoveMenu");
    }
    public bool GetState()
    {
        return displayState;
    }
    /// <summary>
    /// Two presses during one slide both read the same displayState, so both request the same
    /// opposite state.
    /// </summary>
    public void ToggleMenu()
    {
        SetActive(!displayState);
    }
}
