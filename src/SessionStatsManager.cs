/*
 * Accumulates session stats, a shift clock and pay from GenericEventManager events; the session
 * menu and SaveSession read the public counters. Each frame, Update adds elapsed time, adds
 * airtime while flying and not crashed, and adds order time while an order is open. It then counts
 * the shift down and, once the shift ends, counts overtime. Ending the shift sets isOverTime,
 * which switches every payout and crash penalty here to the OT rates. Payouts and penalties post a
 * ScreenMessageManager message.
 */
using UnityEngine;

public class SessionStatsManager : MonoBehaviour
{
    //Stats Stuff
    public int crashes;
    public int respawns;
    public int takeoffs;
    public int landings;
    public float elapsedTime;
    public float airtime;
    public float totalair;

    public float shiftTimeRemaining = 600f; //10 min = 600 s
    public float maxShiftOverTime = 300; // 5 min OT = 300 s
    public int payPerOrder = 100;
    public int payPerItem = 10;
    public int payPerShift = 1500;
    public int payPerOrderOT = 200; // Payraise if Overtime
    public int payPerItemOT = 25; // Payraise if Overtime
    public int payPerCrashOT = 100; // Payraise if Overtime

    /// <summary>
    /// isAirTime is set by a counted liftoff and cleared by a counted landing; isDestroyed is set
    /// by a counted crash and cleared by any respawn.
    /// </summary>
    bool isAirTime;
    bool isDestroyed;
    /// <summary>
    /// Times of the last counted event of each kind. They start at 0, so events in the first 0.2 s
    /// of play are ignored.
    /// </summary>
    float LastDestroyedTime;
    float LastTakeoffTime;
    float LastLandedTime;
    void Start()
    {

    }

    //time related Stuff
    bool isOrderTime;
    /// <summary>
    /// Seconds past the shift end; it stops growing once it reaches maxShiftOverTime.
    /// </summary>
    public float shiftOverTime;
    public float currentOrderTime;
    public float averageOrderTime;
    public float totalOrderTime;
    public int itemsDelivered;
    public int nonOrderItems;
    public int ordersFulfilled;
    public int payPerCrash;
    public AudioClip audioNewOrder, audioOrderComplete, audioItemDelivered, audioWrongItem, audioShiftOver;
    bool isOverTime = false;
    bool shiftOver = false;
    bool overTimeEndTriggered = false;
    public int salary;
    public int penalty;

    void Update()
    {
        elapsedTime += Time.deltaTime;
        // Airtime pauses between a crash and the next respawn, even while isAirTime is still set.
        if (isAirTime && !isDestroyed)
        {
            airtime += Time.deltaTime;
            totalair += Time.deltaTime;
        }
        if (isOrderTime)
        {
            totalOrderTime += Time.deltaTime;
            currentOrderTime += Time.deltaTime;
        }
        // With the default 600 s, ShiftTimeOver fires once, on the frame the countdown drops below
        // zero. The clamp to 0 then fails the outer check, so the countdown stops.
        if (shiftTimeRemaining > 0f)
        {
            shiftTimeRemaining -= Time.deltaTime;
            if (shiftTimeRemaining < 0)
            {
                if (!shiftOver)
                {
                    GenericEventManager.TriggerEvent("ShiftTimeOver");
                    AudioManager.PlaySound(audioShiftOver, AudioSystem.ClipType.Notifications);
                    shiftOver = true;
                    isOverTime = true;
                }
                shiftTimeRemaining = 0f;
            }
        }
        // With the default 300 s, ShiftOverTimeEnded fires once, five minutes after the shift
        // ends. isOverTime stays set, so OT rates still apply afterward.
        if (isOverTime && !overTimeEndTriggered)
        {
            shiftOverTime += Time.deltaTime;
            if (shiftOverTime >= maxShiftOverTime)
            {
                overTimeEndTriggered = true;
                GenericEventManager.TriggerEvent("ShiftOverTimeEnded");
                AudioManager.PlaySound(audioShiftOver, AudioSystem.ClipType.Notifications);
            }
        }
    }
    void OnEnable()
    {
        GenericEventManager.StartListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StartListening("Respawned", OnRespawned);
        GenericEventManager.StartListening("Landed", OnLanded);
        GenericEventManager.StartListening("LiftOff", OnLiftOff);
        GenericEventManager.StartListening("OrderCreated", OnOrderCreated);
        GenericEventManager.StartListening("OrderCompleted", OnOrderCompleted);
        GenericEventManager.StartListening("OrderItemReceived", OnOrderItemReceived);
        GenericEventManager.StartListening("NonOrderItemReceived", OnNonOrderItemReceived);
    }
    void OnDisable()
    {
        GenericEventManager.StopListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StopListening("Respawned", OnRespawned);
        GenericEventManager.StopListening("Landed", OnLanded);
        GenericEventManager.StopListening("LiftOff", OnLiftOff);
        GenericEventManager.StopListening("OrderCreated", OnOrderCreated);
        GenericEventManager.StopListening("OrderCompleted", OnOrderCompleted);
        GenericEventManager.StopListening("OrderItemReceived", OnOrderItemReceived);
        GenericEventManager.StopListening("NonOrderItemReceived", OnNonOrderItemReceived);
    }
    /// <summary>
    /// Hands only the elapsed time, total airtime and crash count to the web service, along with
    /// the caller's callback.
    /// </summary>
    public void SaveSession(LanriVik.WSResultCallback callback)
    {
        GALREVIKWebserviceController.instance.SaveSession(elapsedTime, totalair, crashes, callback);
    }
    void OnDroneCrashed()
    {
        // Crash events within 0.2 s of the last counted crash are dropped, and only counted
        // crashes move that window: events at 1.0, 1.1 and 1.25 s count at 1.0 and 1.25.
        if (LastDestroyedTime + 0.2f < Time.time)
        {
            crashes++;
            airtime = 0f;
            LastDestroyedTime = Time.time;
            isDestroyed = true;
            // The penalty goes with the counted crash, so repeats inside the window cost nothing.
            if (isOverTime)
            {
                penalty += payPerCrashOT;
                ScreenMessageManager.PutMessage("Crash -" + payPerCrashOT.ToString(), Color.black, Color.red);
            } else
            {
                penalty += payPerCrash;
                ScreenMessageManager.PutMessage("Crash -" + payPerCrash.ToString(), Color.black, Color.red);
            }
        }
    }
    void OnRespawned()
    {
        // Respawn leaves isAirTime as it was, so flight time resumes at once if the drone was
        // flying when it crashed.
        isDestroyed = false;
        airtime = 0f;
        respawns++;
    }
    void OnLanded()
    {
        if (LastLandedTime + 0.2f < Time.time)
        {
            landings++;
            airtime = 0f;
            LastLandedTime = Time.time;
            isAirTime = false;
        }
    }
    void OnLiftOff()
    {
        if (LastTakeoffTime + 0.2f < Time.time)
        {
            takeoffs++;
            airtime = 0f;
            LastTakeoffTime = Time.time;
            isAirTime = true;
        }
    }
    void OnOrderCreated()
    {
        isOrderTime = true;
        // Only the current order's timer restarts; totalOrderTime keeps the sum across orders.
        currentOrderTime = 0f;
        ScreenMessageManager.PutMessage("Order Started", Color.white, Color.black);
        AudioManager.PlaySound(audioNewOrder, AudioSystem.ClipType.Notifications);
    }

    void OnOrderCompleted()
    {
        isOrderTime = false;
        ordersFulfilled++;
        // ordersFulfilled is raised first, so the divisor is at least 1; three orders totalling
        // 180 s give 60 s. Time is counted only while an order is open.
        averageOrderTime = totalOrderTime / ordersFulfilled;
        if (isOverTime)
        {
            salary += payPerOrderOT;
            ScreenMessageManager.PutMessage("Order Completed +" + payPerOrderOT.ToString(), Color.green, Color.black);
        } else
        {
            salary += payPerOrder;
            ScreenMessageManager.PutMessage("Order Completed +" + payPerOrder.ToString(), Color.green, Color.black);
        }
        AudioManager.PlaySound(audioOrderComplete, AudioSystem.ClipType.Notifications);
    }

    void OnOrderItemReceived()
    {
        itemsDelivered++;
        if (isOverTime)
        {
            salary += payPerItemOT;
            ScreenMessageManager.PutMessage("Item received +" + payPerItemOT.ToString(), Color.green, Color.black);
        } else
        {
            salary += payPerItem;
            ScreenMessageManager.PutMessage("Item received +" + payPerItem.ToString(), Color.green, Color.black);
        }
        AudioManager.PlaySound(audioItemDelivered, AudioSystem.ClipType.Notifications);
    }

    /// <summary>
    /// A wrong item costs twice the item pay: 20 normally or 50 in overtime with the defaults.
    /// </summary>
    void OnNonOrderItemReceived()
    {
        nonOrderItems++;
        if (isOverTime)
        {
            penalty += payPerItemOT*2;
            ScreenMessageManager.PutMessage("Wrong Item -" + (payPerItemOT*2).ToString(), Color.red, Color.black);
        } else
        {
            penalty += payPerItem*2;
            ScreenMessageManager.PutMessage("Wrong Item -" + (payPerItem*2).ToString(), Color.red, Color.black);
        }
        AudioManager.PlaySound(audioWrongItem, AudioSystem.ClipType.Notifications);
    }
}
