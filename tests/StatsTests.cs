/*
 * Checks shift statistics and the two sliding stats panels by running the engine. Each test loads
 * the game, steps frames, presses inputs or triggers named events, then compares counters, timers,
 * messages and panel text and colours with expected values. The helpers find the stats component
 * by tag and crash the drone into the ground. They also build a panel by reflection, so its fields
 * are set before any test reads them.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

public class StatsTests : EngineTest
{
    [Fact]
    public void FlyingCrashingAndAnOrderShowInTheShiftStats()
    {
        LoadGame();
        SessionStatsManager stats = Stats();
        // The forward speed is expected to count as one takeoff. After the crash, airtime is
        // expected back at zero while totalair keeps the time flown.
        GameObject.FindGameObjectWithTag("Player").GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 20f);
        Frames(20);
        EngineHost.Press("NewOrder");
        Frames(10);
        Crash();
        Assert.Equal(1, stats.takeoffs);
        Assert.Equal(1, stats.crashes);
        Assert.Equal(50, stats.penalty);
        Assert.Equal(0f, stats.airtime);
        Assert.InRange(stats.totalair, 0.3f, 0.5f);
        // Ranges allow for frame timing, and the order timer only covers frames after NewOrder.
        Assert.InRange(stats.currentOrderTime, 0.15f, 0.25f);
        Assert.InRange(stats.shiftTimeRemaining, 599f, 599.5f);
        Assert.Equal(new[] { "Order Started", "Crash -50" }, Messages());
    }

    [Fact]
    public void StatsPanelSlidesInOnStatsInfoAndHighlightsCrashAndRespawn()
    {
        LoadGame();
        SessionMenuController menu = Panel<SessionMenuController>();
        Frames(1);
        // The panel starts off screen until StatsInfo is pressed.
        Assert.Equal(new Vector2(900f, 50f), menu.statusPanel.anchoredPosition);
        EngineHost.Press("StatsInfo");
        Frames(40);
        Assert.True(menu.GetState());
        // Position is checked by distance, within one unit, because the slide only ends near its
        // target.
        Assert.True((menu.statusPanel.anchoredPosition - new Vector2(-70f, 50f)).magnitude <= 1f);
        Crash();
        EngineHost.Press("Respawn");
        Frames(15);
        Assert.Equal("1", menu.UICrashes.text);
        Assert.Equal("1", menu.UIRespawns.text);
        Assert.Equal("0:01", menu.UIElapsed.text);
        Assert.Equal(Color.red, menu.UICrashes.color);
        Assert.Equal(Color.yellow, menu.UIRespawns.color);
        Assert.Equal(FontStyle.Bold, menu.UIRespawns.fontStyle);
        Assert.Equal(Color.white, menu.UITakeOffs.color);
    }

    [Fact]
    public void JobPanelOpensOnANewOrderColoursTheShiftTimeAndClosesOnOrderInfo()
    {
        LoadGame();
        SessionStatsManager stats = Stats();
        UIJobStats panel = Panel<UIJobStats>();
        // Setting the closed target here gives the expected return point of (900, 0) on OrderInfo.
        panel.inactivePosition = new Vector3(900f, 0f, 0f);
        // Thirty seconds left is expected to colour the shift time yellow, and five seconds red.
        stats.shiftTimeRemaining = 30f;
        Frames(1);
        EngineHost.Press("NewOrder");
        Frames(40);
        Assert.True(panel.GetState());
        Assert.True(panel.statusPanel.anchoredPosition.magnitude <= 1f);
        Assert.Equal(Color.yellow, panel.UIshiftTime.color);
        Crash();
        Frames(15);
        Assert.Equal("50", panel.UIpenalty.text);
        Assert.Equal(Color.red, panel.UIpenalty.color);
        stats.shiftTimeRemaining = 5f;
        EngineHost.Press("OrderInfo");
        Frames(40);
        Assert.False(panel.GetState());
        Assert.True((panel.statusPanel.anchoredPosition - new Vector2(900f, 0f)).magnitude <= 1f);
        Assert.Equal(Color.red, panel.UIshiftTime.color);
        Assert.Equal("0:04", panel.UIshiftTime.text);
    }

    [Fact]
    public void ShiftEndsOnceThenOvertimeRatesApplyAndOvertimeEndsOnce()
    {
        LoadGame();
        SessionStatsManager stats = Stats();
        // The shift runs out within the first frames. The two items before Frames(10) are expected
        // at regular rates, and the loop's events at overtime rates.
        stats.shiftTimeRemaining = 0.05f;
        // A half-second cap lets overtime end inside the forty frames, and shiftOverTime may pass
        // it slightly.
        stats.maxShiftOverTime = 0.5f;
        int shiftOver = 0;
        int overtimeEnded = 0;
        UnityAction onShiftOver = () => shiftOver++;
        UnityAction onOvertimeEnded = () => overtimeEnded++;
        GenericEventManager.StartListening("ShiftTimeOver", onShiftOver);
        GenericEventManager.StartListening("ShiftOverTimeEnded", onOvertimeEnded);
        GenericEventManager.TriggerEvent("OrderItemReceived");
        GenericEventManager.TriggerEvent("NonOrderItemReceived");
        Frames(10);
        foreach (string name in new[] { "OrderItemReceived", "NonOrderItemReceived", "OrderCompleted", "DroneCrashed" })
        {
            GenericEventManager.TriggerEvent(name);
        }
        Frames(40);
        // Listeners are removed so they don't stay registered after this test.
        GenericEventManager.StopListening("ShiftTimeOver", onShiftOver);
        GenericEventManager.StopListening("ShiftOverTimeEnded", onOvertimeEnded);
        Assert.Equal(1, shiftOver);
        Assert.Equal(1, overtimeEnded);
        Assert.Equal(0f, stats.shiftTimeRemaining);
        Assert.InRange(stats.shiftOverTime, 0.5f, 0.52f);
        // Salary is 10 + 25 + 200 = 235, and penalty is 20 + 50 + 100 = 170.
        Assert.Equal(10 + 25 + 200, stats.salary);
        Assert.Equal(20 + 50 + 100, stats.penalty);
        Assert.Equal(new[] { "Item received +10", "Wrong Item -20", "Item received +25", "Wrong Item -50", "Order Completed +200", "Crash -100" }, Messages());
    }

    [Fact]
    public void CrashesWithinAFifthOfASecondCountAndArePenalisedOnce()
    {
        LoadGame();
        SessionStatsManager stats = Stats();
        // The first crash is expected at the shift rate of 50. The last, about thirty frames in,
        // is expected at 100, giving 150.
        stats.shiftTimeRemaining = 0.5f;
        Frames(15);
        GenericEventManager.TriggerEvent("DroneCrashed");
        // A crash in the same frame, and one five frames later, fall inside the fifth-of-a-second
        // window and add nothing.
        GenericEventManager.TriggerEvent("DroneCrashed");
        Frames(5);
        GenericEventManager.TriggerEvent("DroneCrashed");
        Assert.Equal(1, stats.crashes);
        Assert.Equal(50, stats.penalty);
        Assert.Equal(new[] { "Crash -50" }, Messages());
        // Ten more frames pass the window, so the next crash counts again.
        Frames(10);
        GenericEventManager.TriggerEvent("DroneCrashed");
        Assert.Equal(2, stats.crashes);
        Assert.Equal(150, stats.penalty);
    }

    static SessionStatsManager Stats()
    {
        return GameObject.FindGameObjectWithTag("SessionStatsManager").GetComponent<SessionStatsManager>();
    }

    /// <summary>
    /// Speed is set before the touch so the contact registers as a crash. The final frame lets it
    /// be handled.
    /// </summary>
    static void Crash()
    {
        GameObject drone = GameObject.FindGameObjectWithTag("Player");
        drone.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, 20f);
        EngineHost.Touch(drone, GameObject.Find("Ground"));
        Frames(1);
    }

    /// <summary>
    /// Each public Text field gets a new Text named after the field, and the panel's own
    /// RectTransform becomes statusPanel.
    /// </summary>
    static T Panel<T>() where T : MonoBehaviour
    {
        T panel = null;
        EngineHost.Build(() =>
        {
            GameObject go = new GameObject(typeof(T).Name, typeof(RectTransform));
            panel = go.AddComponent<T>();
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                if (field.FieldType == typeof(Text))
                {
                    field.SetValue(panel, Add<Text>(Make(field.Name)));
                }
            }
            // T must declare public statusPanel, moveSpeed and normalTextColor fields. Otherwise
            // GetField returns null and the SetValue call throws.
            typeof(T).GetField("statusPanel").SetValue(panel, go.GetComponent<RectTransform>());
            typeof(T).GetField("moveSpeed").SetValue(panel, 10f);
            typeof(T).GetField("normalTextColor").SetValue(panel, Color.white);
        });
        return panel;
    }
}
