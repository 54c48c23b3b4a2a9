/*
 * Talks to the web services over HTTP POST and keeps one record object per service. Init, run from
 * instance or Start, sets the status to INIT, sends the service-state request and creates fresh
 * records. Each public request method fills its record's form fields, stores the caller's callback
 * on that record and starts runPOST. runPOST posts to the base URL plus the service name and hands
 * the reply text to the record's ParseResult. ParseResult raises named events that this component
 * listens to while enabled, which set the status to ONLINE or OFFLINE and save the player ID, and
 * then it calls back. Save requests are dropped unless the status is ONLINE, while player requests
 * are always sent.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;

public class WebServiceHandler : MonoBehaviour {

    private static WebServiceHandler serviceHandler;
    public String baseWebServiceURI = "https://www.examplestudio.example/ws/"; //API base URL

    /// <summary>
    /// Shape of the parser that each request routes its reply to.
    /// </summary>
    delegate void ResultCallback(String result);
    /// <summary>
    /// Overwritten by every request, but each coroutine keeps its own argument, so a later request
    /// does not redirect an earlier reply.
    /// </summary>
    private ResultCallback myCallBack;

    /// <summary>
    /// One record per service, replaced by Init. Requests of the same kind share a record, so a
    /// second call before the first reply replaces the callback, and both replies reach the later
    /// one.
    /// </summary>
    public LanriVik.wsServiceState serviceStateData;
    public LanriVik.wsDataPlayer playerData;
    public LanriVik.wsSession sessionData;
    public LanriVik.wsTrackLAP trackLAPData;
    public LanriVik.wsTrackLAPPoint trackLAPPointData;
    public LanriVik.wsOrderJobEntry orderJobEntryData;

    /// <summary>
    /// Starts at NONE; instance and Start use it to tell whether Init has already run.
    /// </summary>
    LanriVik.WSState status = LanriVik.WSState.NONE;

    public static WebServiceHandler instance
    {
        get
        {
            if (!serviceHandler)
            {
                serviceHandler = FindObjectOfType(typeof(WebServiceHandler)) as WebServiceHandler;

                if (!serviceHandler)
                {
                    Debug.LogError("There needs to be one active WebServiceHandler script on a GameObject in your scene.");
                }
                else if (serviceHandler.status == LanriVik.WSState.NONE)
                {
                    // Init runs here when instance is used before Start; the check in Start then
                    // sees INIT and skips a second service-state request, and a handler whose Start
                    // has already run it keeps its status and data.
                    serviceHandler.Init();
                }
            }

            return serviceHandler;
        }
    }

    void Start()
    {
        if (status != LanriVik.WSState.INIT)
        {
            Init();
        }
    }

    /// <summary>
    /// Calling Init again resets every record and sets the status back to INIT, dropping data from
    /// earlier replies.
    /// </summary>
    void Init()
    {
        InitServiceState();
        InitPlayer();
        InitSession();
        InitTrackLAP();
        InitTrackLAPPoint();
        InitOrderJobEntry();
    }

    void OnEnable()
    {
        // Listeners are attached only while enabled. A reply that arrives while disabled still
        // calls back, but the status and PlayerID are not updated.
        GenericEventManager.StartListening("WSUpdateServiceState", OnWSUpdateServiceState);
        GenericEventManager.StartListening("WSUpdateServiceStateFailed", OnWSUpdateServiceStateFailed);
        GenericEventManager.StartListening("WSUpdatePlayer", OnPlayerUpdate);
        GenericEventManager.StartListening("WSUpdatePlayerFailed", OnPlayerUpdateFailed);
        GenericEventManager.StartListening("WSUpdateSession", OnWSUpdateSession);
        GenericEventManager.StartListening("WSUpdateSessionFailed", OnWSUpdateSessionFailed);
        GenericEventManager.StartListening("WSUpdateTrackLAP", OnWSUpdateTrackLAP);
        GenericEventManager.StartListening("WSUpdateTrackLAPFailed", OnWSUpdateTrackLAPFailed);
        GenericEventManager.StartListening("WSUpdateTrackLAPPoint", OnWSUpdateTrackLAPPoint);
        GenericEventManager.StartListening("WSUpdateTrackLAPPointFailed", OnWSUpdateTrackLAPPointFailed);
        GenericEventManager.StartListening("WSUpdateOrderJobEntry", OnWSUpdateOrderJobEntry);
        GenericEventManager.StartListening("WSUpdateOrderJobEntryFailed", OnWSUpdateOrderJobEntryFailed);

    }

    void OnDisable()
    {
        GenericEventManager.StopListening("WSUpdateServiceState", OnWSUpdateServiceState);
        GenericEventManager.StopListening("WSUpdateServiceStateFailed", OnWSUpdateServiceStateFailed);
        GenericEventManager.StopListening("WSUpdatePlayer", OnPlayerUpdate);
        GenericEventManager.StopListening("WSUpdatePlayerFailed", OnPlayerUpdateFailed);
        GenericEventManager.StopListening("WSUpdateSession", OnWSUpdateSession);
        GenericEventManager.StopListening("WSUpdateSessionFailed", OnWSUpdateSessionFailed);
        GenericEventManager.StopListening("WSUpdateTrackLAP", OnWSUpdateTrackLAP);
        GenericEventManager.StopListening("WSUpdateTrackLAPFailed", OnWSUpdateTrackLAPFailed);
        GenericEventManager.StopListening("WSUpdateTrackLAPPoint", OnWSUpdateTrackLAPPoint);
        GenericEventManager.StopListening("WSUpdateTrackLAPPointFailed", OnWSUpdateTrackLAPPointFailed);
        GenericEventManager.StopListening("WSUpdateOrderJobEntry", OnWSUpdateOrderJobEntry);
        GenericEventManager.StopListening("WSUpdateOrderJobEntryFailed", OnWSUpdateOrderJobEntryFailed);
    }

    public LanriVik.WSState GetStatus()
    {
        return this.status;
    }

    public void SetStatus(LanriVik.WSState newStatus)
    {
        this.status = newStatus;
    }

    void InitServiceState()
    {
        // INIT keeps the controller on its loading menu until a reply event changes the status.
        this.status = LanriVik.WSState.INIT;
        this.serviceStateData = new LanriVik.wsServiceState();
        this.serviceStateData.appid = 1; //change for every app project
        GetState();
    }

    void GetState()
    {
        Dictionary<string, string> keyValues = this.serviceStateData.GetSelectKeyValues();
        // No callback is set on the state record here, so only the events report the outcome.
        myCallBack = new ResultCallback(serviceStateData.ParseResult);
        StartCoroutine(runPOST("service_state", keyValues, myCallBack));
    }

    void OnWSUpdateServiceState()
    {
        this.status = LanriVik.WSState.ONLINE;
    }

    void OnWSUpdateServiceStateFailed()
    {
        this.status = LanriVik.WSState.OFFLINE;
    }

    public void InitPlayer()
    {
        this.playerData = new LanriVik.wsDataPlayer();
    }

    public void GetPlayer(int id, LanriVik.WSResultCallback callBack)
    {
        // The id is set before the key values are built, so the requested id is the one that gets
        // sent.
        this.playerData.id = id;
        Dictionary<string, string> keyValues = this.playerData.GetSelectKeyValues();
        myCallBack = new ResultCallback(playerData.ParseResult);
        this.playerData.callback = callBack;
        StartCoroutine(runPOST("service_player_get", keyValues, myCallBack));
    }

    public void UpdatePlayer(LanriVik.WSResultCallback callBack)
    {
        Dictionary<string, string> keyValues = this.playerData.GetUpdateKeyValues();
        myCallBack = new ResultCallback(playerData.ParseResult);
        this.playerData.callback = callBack;
        StartCoroutine(runPOST("service_player_update", keyValues, myCallBack));
    }

    public void CreatePlayer(string nickname, string country_code, LanriVik.WSResultCallback callBack)
    {
        // country_code is stored on the record but not sent by the create request; it stays there
        // for a later update.
        this.playerData.nickname = nickname;
        this.playerData.country_code = country_code;
        Dictionary<string, string> keyValues = this.playerData.GetCreateKeyValues();
        myCallBack = new ResultCallback(playerData.ParseResult);
        this.playerData.callback = callBack;
        StartCoroutine(runPOST("service_player_insert", keyValues, myCallBack));
    }

    void OnPlayerUpdate()
    {
        // Runs on every successful player reply, whether from get, create or update, so the saved
        // PlayerID follows the last record returned; a reply without an id stores 0.
        PlayerPrefs.SetInt("PlayerID", this.playerData.id);
        PlayerPrefs.Save();
    }

    void OnPlayerUpdateFailed()
    {
        Debug.LogError("Could not create player at examplestudio services. Stats will not be recorded and other issues might occur.");
    }

    void InitSession()
    {
        this.sessionData = new LanriVik.wsSession();
    }
    public void SaveSession(LanriVik.WSResultCallback callBack)
    {
        // Save requests return silently when not ONLINE, and the callback is not called in that
        // case.
        if (status != LanriVik.WSState.ONLINE)
        {
            return;
        }

        Dictionary<string, string> keyValues = this.sessionData.GetCreateKeyValues();
        myCallBack = new ResultCallback(sessionData.ParseResult);
        this.sessionData.callback = callBack;
        StartCoroutine(runPOST("service_session_insert", keyValues, myCallBack));
    }

    void OnWSUpdateSession()
    {
        Debug.Log("Stats saved. Ready to leave..");
    }

    void OnWSUpdateSessionFailed()
    {
        Debug.Log("Failed to save stats. leaving anyway...");
    }


    void InitTrackLAP()
    {
        this.trackLAPData = new LanriVik.wsTrackLAP();
    }

    public void SaveTrackLAP(LanriVik.WSResultCallback callBack)
    {
        if (status != LanriVik.WSState.ONLINE)
        {
            return;
        }

        Dictionary<string, string> keyValues = this.trackLAPData.GetCreateKeyValues();
        myCallBack = new ResultCallback(trackLAPData.ParseResult);
        this.trackLAPData.callback = callBack;
        StartCoroutine(runPOST("service_track_lap_insert", keyValues, myCallBack));
    }

    void OnWSUpdateTrackLAP()
    {
    }

    void OnWSUpdateTrackLAPFailed()
    {
    }

    void InitTrackLAPPoint()
    {
        this.trackLAPPointData = new LanriVik.wsTrackLAPPoint();
    }

    public void SaveTrackLAPPoint(LanriVik.WSResultCallback callBack)
    {
        if (status != LanriVik.WSState.ONLINE)
        {
            return;
        }

        Dictionary<string, string> keyValues = this.trackLAPPointData.GetCreateKeyValues();
        myCallBack = new ResultCallback(trackLAPPointData.ParseResult);
        this.trackLAPPointData.callback = callBack;
        StartCoroutine(runPOST("service_track_lappoint_insert", keyValues, myCallBack));
    }

    void OnWSUpdateTrackLAPPoint()
    {
    }

    void OnWSUpdateTrackLAPPointFailed()
    {
    }

    void InitOrderJobEntry()
    {
        this.orderJobEntryData = new LanriVik.wsOrderJobEntry();
    }

    public void SaveOrderJobEntry(LanriVik.WSResultCallback callBack)
    {
        if (status != LanriVik.WSState.ONLINE)
        {
            return;
        }

        Dictionary<string, string> keyValues = this.orderJobEntryData.GetCreateKeyValues();
        myCallBack = new ResultCallback(orderJobEntryData.ParseResult);
        this.orderJobEntryData.callback = callBack;
        StartCoroutine(runPOST("service_orderjob_entry_insert", keyValues, myCallBack));
    }

    void OnWSUpdateOrderJobEntry()
    {
    }

    void OnWSUpdateOrderJobEntryFailed()
    {
    }

    IEnumerator runPOST(String servicename, Dictionary<string, string> keyValues, ResultCallback Callback)
    {
        // For example, service_state becomes baseWebServiceURI followed by service_state.php, so
        // the base has to end with a slash.
        String fullURL = baseWebServiceURI + servicename + ".php";

        WWWForm form = new WWWForm();
        // Each pair becomes one field of a form-encoded POST body.
        foreach (KeyValuePair<string, string> item in keyValues)
        {
            form.AddField(item.Key, item.Value);
        }

        // The using block disposes of the request after the parser has run.
        using (UnityWebRequest www = UnityWebRequest.Post(fullURL, form))
        {
            // A buffer handler keeps the whole reply in memory so its text can be read once the
            // request completes.
            www.downloadHandler = new DownloadHandlerBuffer();
            yield return www.SendWebRequest();

            // On a network or HTTP error the parser gets an empty reply, so its failure branch runs
            // and the caller's callback gets a failure result.
            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                Callback("");
            }
            else
            {
                Callback(www.downloadHandler.text);
            }
        }
    }
}
