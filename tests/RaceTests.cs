/*
 * Tests lap timing on a three-gate track, Gate0 (start and finish), Gate1 and Gate2. Pass controls
 * how many frames pass between gate touches, and the assertions show that each frame adds 0.02 s,
 * so 50 frames make a 1.00 s split. The tests check split and lap messages against the best lap,
 * number formatting under the current culture, lap uploads, the race info panel, which objective
 * is shown, and the top-ten list with its rank row.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RaceTests : EngineTest
{
    /// <summary>
    /// Steps frames - 1 before the touch and one after it, so consecutive Pass calls put exactly
    /// `frames` frames between gate touches.
    /// </summary>
    static void Pass(string gate, int frames)
    {
        Frames(frames - 1);
        EngineHost.Touch(GameObject.Find(gate), GameObject.FindGameObjectWithTag("Player"));
        Frames(1);
    }

    static Text Label(string name)
    {
        return Add<Text>(Make(name));
    }

    [Fact]
    public void LapThroughAllGatesShowsNewBestAndUploadsLapWithSplits()
    {
        // Switches the culture to comma decimals, which is why the best time reads "0:3,00". The
        // lap is 3 × 50 frames = 150 frames = 3 s.
        CommaDecimals();
        PlayToLevel();
        LAPTimeUI ui = Add<LAPTimeUI>(Make("LapUI"), u =>
        {
            u.LAPTimeController = LAPTimeController.instance;
            u.currentTime = Label("Current");
            u.BestTime = Label("Best");
        });
        Pass("Gate0", 1);
        // After the lap starts, the next gate shows its index and the track name.
        Assert.Equal("1", GameObject.Find("Gate1").GetComponent<CheckPointTrigger>().UILeftSide.text);
        Assert.Equal("Easy Track", GameObject.Find("Gate1").GetComponent<CheckPointTrigger>().UIGateName.text);
        Pass("Gate1", 50);
        Pass("Gate2", 50);
        Pass("Gate0", 50);
        Frames(10);

        Assert.Contains("NEW BEST: 0:3,00", Messages());
        Assert.Equal("0:3,00", ui.BestTime.text);
        Assert.Contains(rows, r => r.StartsWith("service_track_lap_insert") && r.Contains("\"track_id\":1"));
        // One lap-point row for each gate between start and finish, Gate1 and Gate2.
        Assert.Equal(2, rows.FindAll(r => r.StartsWith("service_track_lappoint_insert")).Count);
    }

    [Fact]
    public void WrongGateShowsWrongCheckpointAndStartGateBeforeLastGateRestartsUnsaved()
    {
        LoadGame();
        LAPTimeController laps = LAPTimeController.instance;
        Pass("Gate0", 1);
        // Jumping ahead to Gate2 shows a message and is not counted as a checkpoint.
        Pass("Gate2", 5);
        Assert.Contains("Wrong Checkpoint", Messages());
        Assert.Equal(0, laps.statsCheckPoints);
        Pass("Gate1", 5);
        Assert.Equal(1, laps.statsCheckPoints);

        // Passing the start gate before the last gate starts a new lap. Nothing is saved, and the
        // skipped Gate2 still does not count.
        Pass("Gate0", 5);
        Pass("Gate2", 5);
        Assert.Equal(1, laps.statsCheckPoints);
        Pass("Gate1", 5);
        Assert.Equal(2, laps.statsCheckPoints);
        Assert.Equal(2, laps.statsStartedLAPs);
        Assert.Equal(0, laps.statsFinishedLAPs);
        Assert.DoesNotContain(Messages(), m => m.StartsWith("NEW BEST") || m.StartsWith("LAP TIME"));
    }

    [Fact]
    public void SlowerLapShowsPlusDeltaAndLapTimeFasterLapShowsNewBest()
    {
        PlayToLevel();
        Pass("Gate0", 1);
        Pass("Gate1", 50);
        // Deltas compare each split with the matching split of the best lap. The first lap has no
        // best yet and shows 0.00, and the second shows 1.20 - 1.00 = +0.20. Without CommaDecimals
        // the text uses dots.
        Assert.Contains("0:1.00   0.00", Messages());
        Pass("Gate2", 50);
        Pass("Gate0", 50);

        Pass("Gate1", 60);
        Assert.Contains("0:1.20   +0.20", Messages());
        Pass("Gate2", 60);
        Pass("Gate0", 60);
        Assert.Contains("LAP TIME: 0:3.60", Messages());
        // A slower lap reports LAP TIME and does not replace the best.
        Assert.DoesNotContain("NEW BEST: 0:3.60", Messages());

        Pass("Gate1", 40);
        Assert.Contains("0:0.80   -0.20", Messages());
        Pass("Gate2", 40);
        Pass("Gate0", 40);
        // Three 0.80 s splits make 2.40 s, faster than the 3.00 s best, so it becomes the new
        // best.
        Assert.Contains("NEW BEST: 0:2.40", Messages());
        Assert.Equal("0:2.40", LAPTimeController.instance.GetBestTime());
    }

    [Fact]
    public void RaceInfoPanelSlidesInOnLapStartAndRaceInfoInputSlidesItOut()
    {
        LoadGame();
        RectTransform panel = new GameObject("RacePanel", typeof(RectTransform)).GetComponent<RectTransform>();
        RaceInfoMenu menu = null;
        EngineHost.Build(() => menu = Add<RaceInfoMenu>(Make("RaceInfo"), m =>
        {
            m.statusPanel = panel;
            m.moveSpeed = 25f;
            m.UICurrentLAP = Label("CurrentLap");
            m.UIBestLAP = Label("BestLap");
            m.UILAPsStarted = Label("Started");
            m.UILAPsFinished = Label("Finished");
        }));
        Frames(1);
        // The panel starts at (900, 50) before any lap has started.
        Assert.Equal(new Vector2(900f, 50f), panel.anchoredPosition);

        Pass("Gate0", 1);
        Frames(1);
        // Starting a lap highlights the started counter in green bold.
        Assert.Equal(Color.green, menu.UILAPsStarted.color);
        Assert.Equal(FontStyle.Bold, menu.UILAPsStarted.fontStyle);
        Frames(30);
        Assert.True(menu.GetState());
        // Thirty frames at moveSpeed 25 bring the panel within one unit of its active position.
        Assert.True(Vector3.Distance(panel.anchoredPosition, menu.activePosition) <= 1f);
        Assert.Equal("1", menu.UILAPsStarted.text);
        Assert.Equal("0", menu.UILAPsFinished.text);
        Assert.StartsWith("0:0.", menu.UICurrentLAP.text);

        // The RaceInfo input toggles the panel back, and after 31 frames it sits at its inactive
        // position.
        EngineHost.Press("RaceInfo");
        Frames(31);
        Assert.False(menu.GetState());
        Assert.True(Vector3.Distance(panel.anchoredPosition, menu.inactivePosition) <= 1f);
    }

    [Fact]
    public void ObjectivesStartHiddenAndOnlyTheActiveOneShows()
    {
        LoadGame();
        CheckPointTrigger start = GameObject.Find("Gate0").GetComponent<CheckPointTrigger>();
        OrderZone zone = GameObject.Find("OrderZone").GetComponent<OrderZone>();
        // Both objectives start hidden.
        Assert.False(start.trackRoot.activeSelf);
        Assert.False(zone.objectiveRoot.activeSelf);

        Pass("Gate0", 1);
        Assert.True(start.trackRoot.activeSelf);
        Assert.Same(start.spawnLocation, ObjectiveManager.GetCurrentSpawnLocation());

        // Opening an order switches objectives. The track hides, the order zone shows, and the
        // current spawn point moves to the zone.
        EngineHost.Press("NewOrder");
        Frames(1);
        Assert.False(start.trackRoot.activeSelf);
        Assert.True(zone.objectiveRoot.activeSelf);
        Assert.Same(zone.objectiveSpawn, ObjectiveManager.GetCurrentSpawnLocation());

        // Once the track objective, registered under the gate's track name, is unregistered,
        // passing the start gate hides the order objective and shows nothing else, leaving no
        // current spawn point.
        ObjectiveManager.UnRegisterObjective("Easy Track");
        Pass("Gate0", 1);
        Assert.False(start.trackRoot.activeSelf);
        Assert.False(zone.objectiveRoot.activeSelf);
        Assert.Null(ObjectiveManager.GetCurrentSpawnLocation());
    }

    [Fact]
    public void BestLapsKeepTheTenFastestAndRankRowShowsThem()
    {
        BestLAPTimes best = Add<BestLAPTimes>(Make("Best"));
        for (int i = 20; i >= 10; i--)
        {
            // Eleven saves from 20.5 s down to 10.5 s. Only the ten fastest stay, sorted
            // ascending, so Pilot20 is dropped. The list is also round-tripped through JsonHelper.
            best.SaveLAPTime("Pilot" + i, i + 0.5f);
        }
        LAPTimeEntry[] read = JsonHelper.FromJson<LAPTimeEntry>(JsonHelper.ToJson(best.top10));
        Assert.Equal(10, read.Length);
        Assert.Equal("Pilot10", read[0].pilot);
        Assert.Equal("Pilot19", read[9].pilot);

        UIRankEntry row = Add<UIRankEntry>(Make("Row"), r =>
        {
            r.rankNo = 3;
            r.rank = Label("Rank");
            r.pilot = Label("Pilot");
            r.time = Label("Time");
        });
        row.SetRankEntry(read[0]);
        Assert.Equal("#3", row.rank.text);
        Assert.Equal("Pilot10", row.pilot.text);
        // 10.5 s is shown as minutes:seconds with two decimals, and the rank as "#" followed by
        // rankNo.
        Assert.Equal("0:10.50", row.time.text);
        row.SetRankEntry(new LAPTimeEntry { pilot = "X", lap_time = "n/a" });
        // A lap_time that does not parse as a number does not throw. It is shown as a fixed large
        // time.
        Assert.Equal("1666666:40.00", row.time.text);

        CommaDecimals();
        best.SaveLAPTime("Pilot9", 9.5f);
        // Under comma decimals the stored lap_time still uses a dot, so saved strings do not
        // depend on the culture.
        Assert.Equal("9.5", best.top10[0].lap_time);
        row.SetRankEntry(JsonHelper.FromJson<LAPTimeEntry>("{\"Items\":[{\"pilot\":\"Y\",\"lap_time\":\"61.25\"}]}")[0]);
        // Parsing "61.25" gives 1 minute 1.25 s. The seconds are not zero-padded, and the decimal
        // mark follows the display culture.
        Assert.Equal("1:1,25", row.time.text);
    }
}
