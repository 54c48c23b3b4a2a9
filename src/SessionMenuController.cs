/*
 * Shows SessionStatsManager counters on a panel that slides between inactivePosition and
 * activePosition. Start finds the manager by its tag, and FixedUpdate refreshes the texts at most
 * every 0.25 s. Crash and respawn events flash their texts through BlinkAndFadeUIText, and the
 * StatsInfo input toggles the panel. Neither subscribed event slides the panel. SetActive stores
 * the wanted state and starts MoveMenu, which commits displayState when the slide ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SessionMenuController : MonoBehaviour
{
    public RectTransform statusPanel;
    /// <summary>
    /// Committed only when MoveMenu finishes, so ToggleMenu pressed during a slide flips from the
    /// state the panel had before that slide.
    /// </summary>
    bool displayState;
    public float highlightDuration = 1f;
    public float fadeSpeed = 0.5f;
    public float fadeDuration = 3f;
    bool isMoving;
    bool setState;
    public Vector3 activePosition = new Vector3(-70f, 50f, 0f);
    public Vector3 inactivePosition = new Vector3(900f, 50f, 0f);
    public float moveSpeed;
    private float internalUpdateRate = 0.25f;
    public Text UIElapsed, UIAirTime, UITotalAir;
    public Text UITakeOffs, UILandings, UIRespawns, UICrashes;
    public Color normalTextColor;
    float lastUIUpdate;
    SessionStatsManager myManager;

    private DefaultActions inputAction;

    void Awake()
    {
        inputAction = new DefaultActions();
    }
    void OnEnable()
    {
        GenericEventManager.StartListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StartListening("Respawned", OnRespawned);
        inputAction.Enable();
    }
    void OnDisable()
    {
        GenericEventManager.StopListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StopListening("Respawned", OnRespawned);
        inputAction.Disable();
    }
    void Start()
    {
        // Needs a GameObject tagged SessionStatsManager that carries that component. If none is
        // tagged, the lookup returns null and GetComponent throws, which leaves myManager unset
        // for UpdateUI.
        myManager = GameObject.FindGameObjectWithTag("SessionStatsManager").GetComponent<SessionStatsManager>();

        UIElapsed.color = normalTextColor;
        UIAirTime.color = normalTextColor;
        UITotalAir.color = normalTextColor;
        UITakeOffs.color = normalTextColor;
        UILandings.color = normalTextColor;
        UIRespawns.color = normalTextColor;
        UICrashes.color = normalTextColor;

        // Starting at inactivePosition keeps the position in step with displayState, which
        // defaults to false.
        statusPanel.anchoredPosition = inactivePosition;
    }
    void Update()
    {
        if (inputAction.GALREVIKInput.StatsInfo.triggered)
        {
            ToggleMenu();
        }
    }
    /// <summary>
    /// Crashes flash the crash count red for highlightDuration, then fade it back over
    /// fadeDuration.
    /// </summary>
    void OnDroneCrashed()
    {
        StopCoroutine(BlinkAndFadeUIText(UICrashes, Color.red, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UICrashes, Color.red, highlightDuration, fadeDuration));
    }
    /// <summary>
    /// Respawns flash the respawn count yellow.
    /// </summary>
    void OnRespawned()
    {
        StopCoroutine(BlinkAndFadeUIText(UICrashes, Color.yellow, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIRespawns, Color.yellow, highlightDuration, fadeDuration));
    }
    //Fixed Update for preformance
    void FixedUpdate()
    {
        if (lastUIUpdate + internalUpdateRate <= Time.time)
        {
            UpdateUI();
        }
    }
    public void UpdateUI()
    {
        // Seconds are shown as m:ss in whole seconds; 125.4 s gives "2:05", and 59.6 s "0:59".
        UIElapsed.text = string.Format("{0:0}:{1:00}", Mathf.Floor(myManager.elapsedTime / 60), Mathf.Floor(myManager.elapsedTime % 60));
        // airtime is the current flight and is reset by takeoff, landing, crash and respawn, while
        // totalair keeps growing; both use the same m:ss format.
        UIAirTime.text = string.Format("{0:0}:{1:00}", Mathf.Floor(myManager.airtime / 60), Mathf.Floor(myManager.airtime % 60));
        UITotalAir.text = string.Format("{0:0}:{1:00}", Mathf.Floor(myManager.totalair / 60), Mathf.Floor(myManager.totalair % 60));
        // Counts use N0: no decimals and the culture's group separators, e.g. 1234 as 1,234.
        UITakeOffs.text = myManager.takeoffs.ToString("N0");
        UILandings.text = myManager.landings.ToString("N0");
        UIRespawns.text = myManager.respawns.ToString("N0");
        UICrashes.text = myManager.crashes.ToString("N0");
        lastUIUpdate = Time.time;
    }

    /// <summary>
    /// The text is bold in blinkColor for highlightTime, then at normal weight easing back for
    /// fadeTime, with both phases measured from one startTime.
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
            // This is an exponential approach toward normalTextColor.
            UIText.color = Color.Lerp(UIText.color, normalTextColor, fadeSpeed * Time.deltaTime);
            yield return null;
        }
        // The eased fade stops short of the normal color, so it is set once the fade time is over.
        UIText.color = normalTextColor;
    }
    IEnumerator MoveMenu()
    {
        // Only one slide runs at a time; a SetActive during a slide waits for it to end, then
        // slides to its own state.
        while (isMoving == true)
        {
            yield return null;
        }
        isMoving = true;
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
            // The distance is measured before this frame's step, so one more step is applied after
            // the panel comes within 1 unit.
            remainingDistance = Vector3.Distance(statusPanel.anchoredPosition, targetPosition);
            // Each frame closes deltaTime times moveSpeed of the gap, about 8 percent for
            // moveSpeed 5 at 60 frames per second.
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
    public void ToggleMenu()
    {
        // Two presses during one slide both read the same displayState, so both request the same
        // state.
        SetActive(!displayState);
    }
}
