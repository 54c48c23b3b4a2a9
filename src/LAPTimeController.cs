/*
 * Times laps over numbered checkpoints on the active track and reports each split against that
 * track's best lap. SetActiveTrack finds or creates the track's LAPTimeData by name. Touching
 * checkpoint 0 starts the timer, and checkpoints 1 to lastCheckPointNo must then be touched in
 * order; touching 0 after the last one finishes the lap and starts the next. A finished lap
 * replaces the best time and best splits when faster, then is sent to the webservice, followed by
 * its splits one at a time. Crash and respawn events stop the timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Per-track record. bestLAPTime starts at 3599 s, so the first finished lap faster than that
/// becomes the best. A track with no finished lap shows that start value as 59:59.00.
/// </summary>
public class LAPTimeData
{
    public string trackName = "";
    public List<float> checkPointTimes = new List<float>();
    public float bestLAPTime = 3599;
    /// <summary>
    /// Splits of the best lap, indexed by checkpoint number minus one, in the same layout as
    /// checkPointTimes.
    /// </summary>
    public List<float> bestCheckPointTimes = new List<float>();
    public int statsStartedLAPs = 0;
    public int statsFinishedLAPs = 0;
    public int statsCheckPoints = 0;
}

public class LAPTimeController : MonoBehaviour
{
    /// <summary>
    /// Searched by track name; each name appears at most once because GetRegisteredLAP adds an
    /// entry only when none matches.
    /// </summary>
    public List<LAPTimeData> LAPdata = new List<LAPTimeData>();
    private static LAPTimeController timeController;
    private float currentStartTime;
    private LAPTimeData activeLAP;
    /// <summary>
    /// Number of the final checkpoint; touching it makes checkpoint 0 the next one expected, which
    /// finishes the lap.
    /// </summary>
    public int lastCheckPointNo = 1;

    public AudioClip checkPointSound;

    public bool isRunning = false;
    /// <summary>
    /// 0 means the start/finish checkpoint is expected next.
    /// </summary>
    private int nextCheckPointNo = 0;
    public int statsStartedLAPs = 0;
    public int statsFinishedLAPs = 0;
    public int statsCheckPoints = 0;

    /// <summary>
    /// Finds the controller in the scene on first use and caches it. When there is none, it logs an
    /// error and returns null, and the static methods that use it then throw.
    /// </summary>
    public static LAPTimeController instance
    {

        get
        {
            if (!timeController)
            {
                timeController = FindObjectOfType(typeof(LAPTimeController)) as LAPTimeController;
                if (!timeController)
                {
                    Debug.LogError("There needs to be one active LAPTimeController script on a GameObject in your scene.");
                }
                else
                {
                    timeController.Init();
                }
            }
            return timeController;
        }
    }

    void OnEnable()
    {
        GenericEventManager.StartListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StartListening("Respawned", OnRespawned);
    }

    void OnDisable()
    {
        GenericEventManager.StopListening("DroneCrashed", OnDroneCrashed);
        GenericEventManager.StopListening("Respawned", OnRespawned);
    }

    void OnDroneCrashed()
    {
        // Stops the lap without saving; until checkpoint 0 is touched again, other checkpoints are
        // ignored.
        isRunning = false;
        nextCheckPointNo = 0;
    }

    void OnRespawned()
    {
        isRunning = false;
        nextCheckPointNo = 0;
    }

    void Init()
    {
        
    }

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        GetCurrentTime();
    }

    /// <summary>
    /// Must run before any checkpoint is touched, because the timing methods use activeLAP without
    /// a null check.
    /// </summary>
    public static void SetActiveTrack(string name, int setLastGateNo)
    {
        LAPTimeController controller = instance;
        controller.lastCheckPointNo = setLastGateNo;
        controller.activeLAP = controller.GetRegisteredLAP(name);
    }

    LAPTimeData GetRegisteredLAP(string name)
    {
        for (int i = 0; i < LAPdata.Count; i++)
        {
            if (LAPdata[i].trackName == name)
            {
                return LAPdata[i];
            }
        }

        LAPTimeData newLAPTime = new LAPTimeData() {trackName = name };

        LAPdata.Add(newLAPTime);

        return newLAPTime;
    }

    public static void TouchCheckPoint(int no)
    {
        LAPTimeController controller = instance;

        // timer gestartet?
        if (no == 0)
        {
            // Only a lap whose final checkpoint was passed is stopped and saved. Otherwise
            // touching 0 just restarts the timer and the partial lap is dropped.
            if (controller.isRunning && controller.nextCheckPointNo == 0)
            {
                // End current Time
                controller.StopLAPTime();
            }

            // Start Time
            controller.StartLAPTime();
            controller.nextCheckPointNo = 1;
            AudioManager.PlaySound(controller.checkPointSound, AudioSystem.ClipType.Notifications);
        }
        else
        {
            if (!controller.isRunning)
            {
                return;
            }

            // A checkpoint out of order shows a message and is ignored; the expected number stays
            // the same.
            if (no != controller.nextCheckPointNo)
            {
                ScreenMessageManager.PutMessage("Wrong Checkpoint", Color.white, Color.red);
                return;
            }

            // With lastCheckPointNo 3, the touches go 0, 1, 2, 3, and then 0 finishes the lap.
            if (no == controller.lastCheckPointNo)
            {
                controller.nextCheckPointNo = 0;
            }
            else
            {
                controller.nextCheckPointNo++;
            }

            // Splits are measured from the lap start, so they are cumulative. They are appended in
            // touch order, which puts checkpoint n at index n-1.
            float cpTime = Time.time - controller.currentStartTime;
            controller.activeLAP.checkPointTimes.Add(cpTime);
            string timeS = controller.GetCurrentTime();
            // A negative delta means faster than the best lap at this checkpoint; zero also counts
            // as a best split.
            float deltaTime = controller.GetCheckPointDeltaTime(no);

            // bestes Tor
            if (deltaTime <= 0)
            {
                ScreenMessageManager.PutMessage(timeS + "   " + controller.GetFormatedDeltaTime(deltaTime), Color.black, Color.green);
            }
            else
            {
                // A plus sign is added for slower splits; a negative value already carries its own
                // minus sign.
                ScreenMessageManager.PutMessage(timeS + "   +" + controller.GetFormatedDeltaTime(deltaTime), Color.white, Color.red);
            }
            AudioManager.PlaySound(controller.checkPointSound, AudioSystem.ClipType.Notifications);
            controller.statsCheckPoints++;
            GenericEventManager.TriggerEvent("CheckPointReached");
        }
    }
    
    /// <summary>
    /// Clears the split list in place; the best splits are kept in a separate copy, so they are not
    /// affected.
    /// </summary>
    public void StartLAPTime()
    {
        currentStartTime = Time.time;
        activeLAP.checkPointTimes.Clear();
        isRunning = true;
        statsStartedLAPs++;
        GenericEventManager.TriggerEvent("LAPStarted");
    }

    public void StopLAPTime()
    {
        float time = Time.time - currentStartTime;
        SaveLAPTime(time);
        
        isRunning = false;
        statsFinishedLAPs++;
        GenericEventManager.TriggerEvent("LAPFinished");
    }

    void SaveLAPTime(float newTime)
    {
        // Strictly less, so a lap that ties the best is not a new best.
        if (newTime < activeLAP.bestLAPTime)
        {
            ScreenMessageManager.PutMessage("NEW BEST: " + GetFormatedTime(newTime), Color.black, Color.green);
            activeLAP.bestLAPTime = newTime;
            // Copied so the best splits stay intact when the live list is cleared at the next lap
            // start.
            activeLAP.bestCheckPointTimes = new List<float>(activeLAP.checkPointTimes);
            
            GenericEventManager.TriggerEvent("NewBestTime");
        }
        else
        {
            ScreenMessageManager.PutMessage("LAP TIME: " + GetFormatedTime(newTime), Color.black, Color.white);
        }
        // new time bzw. Performance Daten schicken
        int trkID = 0;
        // Any track name other than these four is sent as ID 0.
        switch (activeLAP.trackName) {
            case "Easy Track":
                trkID = 1;
                break;
            case "Normal Track":
                trkID = 2;
                break;
            case "Hard Track":
                trkID = 3;
                break;
            case "Insane Track":
                trkID = 4;
                break;
        }
        // Every finished lap is sent, not only a new best.
        SaveToWebservices(trkID, newTime, activeLAP.checkPointTimes);
    }

    bool isSaving = false;
    bool isSavingCheckPoint = false;
    int savedPoints = 0;
    List<float> checkPointTimesToSave;
    /// <summary>
    /// Only one save runs at a time: while isSaving is set, a further lap is dropped rather than
    /// queued, and nothing is sent while the webservice is not ready. The splits are copied because
    /// the live list is cleared when the next lap starts, possibly before the upload reaches them.
    /// </summary>
    void SaveToWebservices(int trackID, float laptime, List<float> checkPointTimes)
    {
        if (isSaving)
        {
            return;
        }

        if (!GALREVIKWebserviceController.instance.StatusReadyCheck())
        {
            return;
        }

        isSaving = true;

        checkPointTimesToSave = new List<float>();
        for (int i = 0; i < checkPointTimes.Count; i++)
        {
            checkPointTimesToSave.Add(checkPointTimes[i]);
        }

        GALREVIKWebserviceController.instance.SaveTrack(trackID, laptime, OnTrackSaved);
    }

    void OnTrackSaved(bool success)
    {
        // Without the lap's row the splits have nothing to belong to, so they are not sent.
        if (!success)
        {
            isSaving = false;
            return;
        }
        StartCoroutine(SaveWayPoints());
    }
    /// <summary>
    /// Sends the splits in index order, waiting frame by frame until each callback clears
    /// isSavingCheckPoint before sending the next. isSaving is released only after the last one,
    /// and the closing message appears whatever savedPoints ends at.
    /// </summary>
    IEnumerator SaveWayPoints()
    {
        savedPoints = 0;
        for (int i = 0; i < checkPointTimesToSave.Count; i++)
        {
            isSavingCheckPoint = true;
            GALREVIKWebserviceController.instance.SaveTrackPoint(i, checkPointTimesToSave[i], OnTrackPointSaved);

            while (isSavingCheckPoint)
            {
                yield return null;
            }
        }
        isSaving = false;

        ScreenMessageManager.PutMessage("LAP time saved.", Color.green, Color.black);
    }
    void OnTrackPointSaved(bool success)
    {
        if (success)
        {
            savedPoints++;
        }
        isSavingCheckPoint = false;
    }

    /// <summary>
    /// Returns 0 when this lap or the best lap has no split for the checkpoint yet, for example on
    /// a track's first lap. A split of 12.5 s against a best of 12.0 s gives 0.5.
    /// </summary>
    public float GetCheckPointDeltaTime(int checkpointno)
    {
        float deltaTime = 0;
        // are stats available
        if (checkpointno <= activeLAP.checkPointTimes.Count && checkpointno <= activeLAP.bestCheckPointTimes.Count)
        {
            deltaTime = activeLAP.checkPointTimes[checkpointno-1] - activeLAP.bestCheckPointTimes[checkpointno-1];
        }

        return deltaTime;
    }

    public string GetCurrentTime()
    {
        if (isRunning)
        {
            return GetFormatedTime(Time.time - currentStartTime);
        }
        else
        {
            return "-";
        }
    }

    public string GetBestTime()
    {
        if (activeLAP != null)
        {
            return GetFormatedTime(activeLAP.bestLAPTime);
        }
        else
        {
            return "-";
        }
    }

    /// <summary>
    /// The % 60 keeps only the seconds part, so a delta of 61.5 shows as 1.50. A negative delta
    /// keeps its sign, because the C# remainder takes the sign of the dividend.
    /// </summary>
    string GetFormatedDeltaTime(float timeValue)
    {
        // remove the minutes
        float seconds = timeValue % 60;
        return seconds.ToString("0.00");
    }

    /// <summary>
    /// 75 s gives seconds 15 and minutes 1, shown as 1:15.00. Seconds are not zero-padded, so 65 s
    /// shows as 1:5.00.
    /// </summary>
    string GetFormatedTime(float timeValue)
    {
        // remove the minutes
        float seconds = timeValue % 60;
        float minutes = (timeValue - seconds) / 60;

        return minutes.ToString() + ":" + seconds.ToString("0.00");
    }
}
