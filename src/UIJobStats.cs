/*
 * Shift statistics panel: a FixedUpdate timer copies the SessionStatsManager's figures into the
 * text fields about every 0.25 seconds, while game events flash individual fields. A red or green
 * blink coroutine shows a field in bold, then eases it back to normalTextColor. The panel slides
 * between inactivePosition and activePosition when the OrderInfo input toggles it or a new order
 * is created, and displayState holds the result of the last finished slide. After the
 * ShiftTimeOver event, the shift clock shows overtime in red instead of the time remaining.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIJobStats : MonoBehaviour
{

    public RectTransform statusPanel;
    private bool displayState;
    private bool isMoving;
    private bool setState;
    public Vector3 activePosition;
    public Vector3 inactivePosition;
    public float moveSpeed;

    public Text UIshiftTime;
    public Text UIcurrentOrderTime;
    public Text UIaverageOrderTime;
    public Text UIorders;
    public Text UIitems;
    public Text UIerrors;
    public Text UIpenalty;
    public Text UIsalary;

    public float highlightDuration = 1f;
    public float fadeSpeed = 0.5f;
    public float fadeDuration = 3f;
    /// <summary>
    /// Set by ShiftTimeOver and cleared nowhere in this class, so once it is true the clock stays
    /// in overtime mode.
    /// </summary>
    private bool isOverTime;

    public Color normalTextColor;

    private float internalUpdateRate = 0.25f;//only internal refresh the UI every 0.25 sec
    /// <summary>
    /// Starts at 0, so the first FixedUpdate refreshes the panel; UpdateUI resets it whenever it
    /// runs, including when it is called directly.
    /// </summary>
    private float lastUIUpdate;

    private SessionStatsManager myManager;
    private DefaultActions inputAction;

    private void Awake()
    {
        inputAction = new DefaultActions();
    }

    void Start()
    {
        // Looked up once by tag; UpdateUI reads every figure it shows from this component.
        myManager = GameObject.FindGameObjectWithTag("SessionStatsManager").GetComponent<SessionStatsManager>();

        UIshiftTime.color = normalTextColor;
        UIcurrentOrderTime.color = normalTextColor;
        UIaverageOrderTime.color = normalTextColor;
        UIorders.color = normalTextColor;
        UIitems.color = normalTextColor;
        UIerrors.color = normalTextColor;
        UIsalary.color = normalTextColor;
        UIpenalty.color = normalTextColor;

        // The panel starts hidden and appears once an order is created or the input toggles it.
        statusPanel.anchoredPosition = inactivePosition;
    }

    private void Update()
    {
        if (inputAction.GALREVIKInput.OrderInfo.triggered) ToggleMenu();
    }

    private void OnEnable()
    {
        GenericEventManager.StartListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StartListening("OrderCreated", OnOrderCreated);
        GenericEventManager.StartListening("OrderCompleted", OnOrderCompleted);
        GenericEventManager.StartListening("OrderItemReceived", OnOrderItemReceived);
        GenericEventManager.StartListening("NonOrderItemReceived", OnNonOrderItemReceived);
        GenericEventManager.StartListening("ShiftTimeOver", OnShiftTimeOver);
        inputAction.Enable();
    }
    private void OnDisable()
    {
            GenericEventManager.StopListening("DroneCrashed", OnDroneCrashed);
            GenericEventManager.StopListening("OrderCreated", OnOrderCreated);
            GenericEventManager.StopListening("OrderCompleted", OnOrderCompleted);
            GenericEventManager.StopListening("OrderItemReceived", OnOrderItemReceived);
            GenericEventManager.StopListening("NonOrderItemReceived", OnNonOrderItemReceived);
            GenericEventManager.StopListening("ShiftTimeOver", OnShiftTimeOver);
        
        inputAction.Disable();
    
    }

    private void OnShiftTimeOver()
    {
        isOverTime = true;
    }

    private void OnDroneCrashed()
    {
        StopCoroutine(BlinkAndFadeUIText(UIpenalty, Color.red, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIpenalty, Color.red, highlightDuration, fadeDuration));
    }

    /// <summary>
    /// Completion flashes the order count and salary green and leaves the current order time green
    /// until OnOrderCreated resets it.
    /// </summary>
    private void OnOrderCompleted()
    {
        StopCoroutine(BlinkAndFadeUIText(UIorders, Color.green, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIorders, Color.green, highlightDuration, fadeDuration));
        StopCoroutine(BlinkAndFadeUIText(UIsalary, Color.green, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIsalary, Color.green, highlightDuration, fadeDuration));
        UIcurrentOrderTime.color = Color.green;
    }

    private void OnOrderCreated()
    {
        // A new order resets the order clock colour and slides the panel in, whatever state it was
        // in.
        UIcurrentOrderTime.color = normalTextColor;
        SetActive(true);
    }

    private void OnOrderItemReceived()
    {
        StopCoroutine(BlinkAndFadeUIText(UIitems, Color.green, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIitems, Color.green, highlightDuration, fadeDuration));
        StopCoroutine(BlinkAndFadeUIText(UIsalary, Color.green, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIsalary, Color.green, highlightDuration, fadeDuration));
    }

    private void OnNonOrderItemReceived()
    {
        StopCoroutine(BlinkAndFadeUIText(UIerrors, Color.red, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIerrors, Color.red, highlightDuration, fadeDuration));
        StopCoroutine(BlinkAndFadeUIText(UIpenalty, Color.red, highlightDuration, fadeDuration));
        StartCoroutine(BlinkAndFadeUIText(UIpenalty, Color.red, highlightDuration, fadeDuration));
    }

    private void FixedUpdate() {
        // FixedUpdate runs on the fixed timestep, so a refresh lands on the first fixed step at
        // least 0.25 s after the last one; after an update at 10.0 the next one happens at the
        // first step at or after 10.25.
        if (lastUIUpdate + internalUpdateRate <= Time.time) {
            UpdateUI();
        }
    }

    public void UpdateUI()
    {
        // Clock colour rules: overtime is red; 60 > t > 10 gives yellow and 10 >= t > 0 gives red,
        // so 45 s is yellow and 8 s is red. Outside those bands, including exactly 60, the colour
        // is left as it was.
        if (isOverTime)
        {
            UIshiftTime.color = Color.red;
        }
        else
        {
            if (myManager.shiftTimeRemaining < 60f && myManager.shiftTimeRemaining > 10f)
            {
                UIshiftTime.color = Color.yellow;
            }
            
            if (myManager.shiftTimeRemaining <= 10f && myManager.shiftTimeRemaining > 0f)
            {
                UIshiftTime.color = Color.red;
            }
        }

        if (isOverTime)
        {
            // Minutes and whole seconds. For 125.7 s, Floor(125.7 / 60) is 2 and Floor(125.7 % 60)
            // is 5, which formats as "2:05"; seconds never round up to 60.
            UIshiftTime.text = string.Format("{0:0}:{1:00}", Mathf.Floor(myManager.shiftOverTime / 60f), Mathf.Floor(myManager.shiftOverTime % 60f));
        }
        else
        {
            // A remaining time of 75.3 s gives Floor(1.255) = 1 and Floor(15.3) = 15, shown as
            // "1:15".
            UIshiftTime.text = string.Format("{0:0}:{1:00}", Mathf.Floor(myManager.shiftTimeRemaining / 60f), Mathf.Floor(myManager.shiftTimeRemaining % 60f));
        }
        UIcurrentOrderTime.text = string.Format("{0:0}:{1:00}", Mathf.Floor(myManager.currentOrderTime / 60f), Mathf.Floor(myManager.currentOrderTime % 60f));
        UIaverageOrderTime.text = string.Format("{0:0}:{1:00}", Mathf.Floor(myManager.averageOrderTime / 60f), Mathf.Floor(myManager.averageOrderTime % 60f));
        // N0 prints whole numbers with the current culture's group separator, so 12345 shows as
        // "12,345" under an English culture.
        UIorders.text = myManager.ordersFulfilled.ToString("N0");
        UIitems.text = myManager.itemsDelivered.ToString("N0");
        UIerrors.text = myManager.nonOrderItems.ToString("N0");
        UIpenalty.text = myManager.penalty.ToString("N0");
        UIsalary.text = myManager.salary.ToString("N0");
        lastUIUpdate = Time.time;
    }

    /// <summary>
    /// Each call runs on its own, so several fields can flash at once; fadeSpeed is read from the
    /// field every frame rather than passed in.
    /// </summary>
    private IEnumerator BlinkAndFadeUIText(Text UIText, Color blinkColor, float highlightTime, float fadeTime)
    {
        float startTime = Time.time;
        // Bold blink color for highlightTime, then a fade toward normalTextColor over fadeTime.
        // The fade moves fadeSpeed * deltaTime of the gap each frame.
        while (startTime + highlightTime > Time.time)
        {
            UIText.fontStyle = FontStyle.Bold;
            UIText.color = blinkColor;
            yield return null;
        }
        while (startTime + highlightTime + fadeTime > Time.time)
        {
            UIText.fontStyle = FontStyle.Normal;
            // With fadeSpeed 0.5 at 60 fps, each frame closes about 0.8% of the remaining colour
            // difference.
            UIText.color = Color.Lerp(UIText.color, normalTextColor, fadeSpeed * Time.deltaTime);
            yield return null;
        }
        // The eased fade stops short of the normal color, so it is set once the fade time is over.
        UIText.color = normalTextColor;
    }

    private IEnumerator MoveMenu()
    {
        // A request made mid-slide waits for that slide to end, then slides to its own state.
        while (isMoving) yield return null;
        isMoving = true;
        float remainingDistance = 999;

        Vector3 targetPosition;
        if (setState)
        {
            targetPosition = activePosition;
        }
        else
        {
            targetPosition = inactivePosition;
        }


        while (remainingDistance > 1f)
        {

            remainingDistance = Vector3.Distance(statusPanel.anchoredPosition, targetPosition);
            // The step scales with Time.deltaTime, so with moveSpeed 5 at 60 fps about 8% of the
            // gap closes each frame. The gap is measured before each step, and the loop ends once
            // it is 1 unit or less; the starting value of 999 forces at least one step.
            statusPanel.anchoredPosition = Vector3.Lerp(statusPanel.anchoredPosition, targetPosition, Time.deltaTime * moveSpeed);

            yield return null;
        }


        displayState = setState;

        isMoving = false;
    }

    public void SetActive(bool newState)
    {
        setState = newState;
        // The call is made by name; while a slide is running it waits for that slide to end.
        StartCoroutine("MoveMenu");

    }

    /// <summary>
    /// Reports the last finished slide, so it keeps the old value while a slide is still under way.
    /// </summary>
    public bool GetState()
    {
        return displayState;
    }

    /// <summary>
    /// Chooses the opposite of the last finished slide, not of a request that is still pending.
    /// </summary>
    public void ToggleMenu()
    {
        SetActive(!displayState);
    }

}
