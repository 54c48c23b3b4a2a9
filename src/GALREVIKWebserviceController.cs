/*
 * Runs the pre-game flow. Each frame until it completes, PreGameSetup reads the web-service
 * status, the saved agreement and the saved player ID, and switches among the loading, agreement
 * and setup menus. Once the service is online and the agreement is accepted, one of two things
 * happens: UpdateSetup creates a new player from the setup inputs, or a known player's profile is
 * fetched once. Either path sets profileReceived, which starts an asynchronous load of
 * loadSceneID; when that load is done, the scene is made active and the loop stops. The Save
 * methods copy game results into the handler's shared request records before posting them, and
 * QuitGame saves what it can before quitting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using LanriVik;

public class GALREVIKWebserviceController : MonoBehaviour
{

    /// <summary>
    /// Cached result of the instance lookup; it stays null until instance is first read.
    /// </summary>
    private static GALREVIKWebserviceController h2fservice;

    public GameObject ServiceAgreementMenu;
    public GameObject SetupMenu;
    public GameObject LoadingMenu;

    public InputField playerNameInput;
    public InputField playerCountryCodeInput;

    private WebServiceHandler wsHandler;

    /// <summary>
    /// Build index, used both for the asynchronous load and for finding the loaded scene to
    /// activate.
    /// </summary>
    public int loadSceneID;

    private bool sceneLoaded;
    private bool isLoading;
    private bool completed;
    private bool profileRequested;
    private bool profileReceived;

    public bool resetPrefsOnStart;

    /// <summary>
    /// On first use it searches the scene and caches the result. With no controller active it logs
    /// an error and returns null, and the search runs again on the next read.
    /// </summary>
    public static GALREVIKWebserviceController instance
    {
        get
        {
            if (!h2fservice)
            {
                h2fservice = FindObjectOfType(typeof(GALREVIKWebserviceController)) as GALREVIKWebserviceController;

                if (!h2fservice)
                {
                    Debug.LogError("There needs to be one active GALREVIKWebserviceController script on a GameObject in your scene.");
                }
            }
    
            return h2fservice;
        }
    }


    // Start is called before the first frame update
    void Start()
    {
        // Reading instance runs the handler's Init while its status is still NONE, so the
        // service-state request is already out before the first PreGameSetup.
        wsHandler = WebServiceHandler.instance;
        // Clearing runs before the first PreGameSetup, so with resetPrefsOnStart set the agreement
        // and setup menus come up again in this run.
        if (resetPrefsOnStart) ClearPrefs();
        LoadingMenu.SetActive(false);
        ServiceAgreementMenu.SetActive(false);
        SetupMenu.SetActive(false);

        PreGameSetup();


    }

    // Update is called once per frame
    void Update()
    {
        // After the target scene has been made active, the per-frame checks stop for good.
        if (completed) return;
        PreGameSetup();
    }

    public void QuitGame()
    {

        bool willQuit = false;

        // Saving happens only while online. Otherwise, or when the scene has no
        // SessionStatsManager, the game quits at once.
        if (wsHandler.GetStatus() == WSState.ONLINE)
        {
            OrderZone orderZone = FindObjectOfType<OrderZone>();
            if (orderZone != null)
            {
                orderZone.SaveOrder();
            }

            SessionStatsManager ssm = FindObjectOfType<SessionStatsManager>();
            if (ssm != null)
            {
                // QuitNow is passed as the callback, so quitting is left to the session save
                // instead of happening here.
                ssm.SaveSession(QuitNow);
                willQuit = true;
            }
        }

        if (!willQuit) QuitNow(true);
    }

    void QuitNow(bool success)
    {
        // Opens the link from the last service-state reply, or the fallback link that a failed
        // reply sets, and then quits; the success flag is not read.
        Application.OpenURL(wsHandler.serviceStateData.link);
        Application.Quit();
    }

    void ClearPrefs()
    {
        PlayerPrefs.DeleteKey("Agreement");
        PlayerPrefs.DeleteKey("PlayerID");
        PlayerPrefs.Save();
    }

    public bool StatusReadyCheck()
    {
        if (wsHandler.GetStatus() == WSState.ONLINE) return true;

        return false;
    }
    
    public void PreGameSetup()
    {
        // While the service-state request is pending, only the loading menu shows. OFFLINE and
        // ERROR match neither status branch and leave the menus as they were, so nothing moves on
        // unless profileReceived is already set.
        if (wsHandler.GetStatus() == WSState.INIT || wsHandler.GetStatus() == WSState.NONE)
        {
            LoadingMenu.SetActive(true);
            ServiceAgreementMenu.SetActive(false);
            SetupMenu.SetActive(false);
            return;
        }

        if (wsHandler.GetStatus() == WSState.ONLINE)
        {
            // The agreement is checked before the player, so setup is not shown until
            // AcceptAgreement has stored 1.
            if (!AgreementCheck())
            {
                LoadingMenu.SetActive(false);
                ServiceAgreementMenu.SetActive(true);
                SetupMenu.SetActive(false);
                return;
            }

            if (!PlayerExists())
            {
                LoadingMenu.SetActive(false);
                ServiceAgreementMenu.SetActive(false);
                SetupMenu.SetActive(true);
                return;
            }
            // GetPlayerProfile sends its request only on its first call, so running this branch
            // every frame while waiting sends nothing more; loading stays visible until the reply
            // sets profileReceived.
            GetPlayerProfile();
            LoadingMenu.SetActive(true);
            ServiceAgreementMenu.SetActive(false);
            SetupMenu.SetActive(false);
        }

        // isLoading is also set inside the coroutine, and the coroutine checks it again, so one
        // load starts even when this runs on several frames; once loaded, sceneLoaded stops it.
        if(profileReceived && !isLoading && !sceneLoaded)
        {
            LoadingMenu.SetActive(true);
            ServiceAgreementMenu.SetActive(false);
            SetupMenu.SetActive(false);
            PreLoadLevel(loadSceneID);
            return;
        }

        // Reached on a frame after the coroutine sets sceneLoaded; completed is set first so that
        // Update stops calling this method.
        if (profileReceived && sceneLoaded)
        {
            LoadingMenu.SetActive(false);
            ServiceAgreementMenu.SetActive(false);
            SetupMenu.SetActive(false);
            completed = true;
            StartScene(loadSceneID);
            return;
        }
    }

    /// <summary>
    /// Fills the handler's shared session record and posts it, with the player ID read from
    /// PlayerPrefs (0 if none is stored). While the handler is not ONLINE it returns without
    /// posting, and callback is not called.
    /// </summary>
    public void SaveSession(float duration, float airtime, int crashes, WSResultCallback callback)
    {
        wsHandler.sessionData.playerID = PlayerPrefs.GetInt("PlayerID");
        wsHandler.sessionData.duration = duration;
        wsHandler.sessionData.airtime = airtime;
        wsHandler.sessionData.crashes = crashes;
        wsHandler.SaveSession(callback);
    }

    public void SaveTrack(int trackID, float laptime, WSResultCallback callback)
    {
        wsHandler.trackLAPData.player_id = PlayerPrefs.GetInt("PlayerID");
        wsHandler.trackLAPData.track_id = trackID;
        wsHandler.trackLAPData.lap_time = laptime;
        wsHandler.SaveTrackLAP(callback);
    }

    public void SaveTrackPoint(int checkpoint_no, float checkpoint_time, WSResultCallback callback)
    {
        // The lap ID comes from the reply to the last SaveTrack, so a checkpoint has to be saved
        // after that reply arrives; before then id is still 0 or the previous lap's.
        wsHandler.trackLAPPointData.tracklap_id = wsHandler.trackLAPData.id;
        wsHandler.trackLAPPointData.checkpoint_no = checkpoint_no;
        wsHandler.trackLAPPointData.checkpoint_time = checkpoint_time;
        wsHandler.SaveTrackLAPPoint(callback);
    }

    public void SaveOrder(bool orderCompleted, int itemsCompleted, WSResultCallback callback)
    {
        wsHandler.orderJobEntryData.orderjob_id = 1; //only has one orderjob with ID 1
        wsHandler.orderJobEntryData.player_id = PlayerPrefs.GetInt("PlayerID");
        // The service takes completion as an int: 1 for a finished order, 0 otherwise.
        if (orderCompleted)
        {
            wsHandler.orderJobEntryData.completed = 1;
        }
        else
        {
            wsHandler.orderJobEntryData.completed = 0;
        }
        wsHandler.orderJobEntryData.items_completed = itemsCompleted;
        wsHandler.SaveOrderJobEntry(callback);
    }

    public void AcceptAgreement()
    {
        PlayerPrefs.SetInt("Agreement", 1);
        PlayerPrefs.Save();
    }

    bool AgreementCheck()
    {
        // A missing key reads as 0, so the agreement counts only once AcceptAgreement has stored
        // 1.
        if (PlayerPrefs.GetInt("Agreement") == 1) return true;

        return false;
    }

    public void UpdateSetup()
    {
        // The player is first created with placeholder values, and OnPlayerCreated then sends the
        // entered name and country code as an update. Those inputs are therefore read only when
        // the create reply returns.
        wsHandler.CreatePlayer("Temp", "XXX", OnPlayerCreated);
        LoadingMenu.SetActive(true);
        ServiceAgreementMenu.SetActive(false);
        SetupMenu.SetActive(false);
    }

    void OnPlayerCreated(bool success)
    {
        if (success)
        {
            // By now the create reply has filled playerData.id, and the handler's listener has
            // stored it as PlayerID, so this update targets the new record.
            wsHandler.playerData.nickname = playerNameInput.text;
            wsHandler.playerData.country_code = playerCountryCodeInput.text;
            wsHandler.UpdatePlayer(OnSetupWSUpdate);
        }
        else {
            Debug.LogError("Failed to create player");
            LoadingMenu.SetActive(false);
            ServiceAgreementMenu.SetActive(false);
            SetupMenu.SetActive(false);
            // Routing the failure through OnSetupWSUpdate sets the handler to ERROR, which keeps
            // PreGameSetup out of its online branch from then on.
            OnSetupWSUpdate(false);
        }
    }

    void GetPlayerProfile()
    {
        // profileRequested is never reset, so a failed fetch is not retried in this run.
        if (!profileRequested)
        {
            profileRequested = true;
            wsHandler.GetPlayer(PlayerPrefs.GetInt("PlayerID"), OnPlayerProfileReceived);
        }
    }

    void OnPlayerProfileReceived(bool success)
    {
        if (success)
        {
            profileReceived = true;
        }
        else {
            Debug.LogError("Failed to receive player data");
            LoadingMenu.SetActive(false);
            ServiceAgreementMenu.SetActive(false);
            SetupMenu.SetActive(false);
            OnSetupWSUpdate(false);
        }
    }

    /// <summary>
    /// Shared end point for setup and profile results. On success it also sets profileReceived, so
    /// a newly created player goes straight to loading without a profile fetch.
    /// </summary>
    void OnSetupWSUpdate(bool success)
    {
        if (!success)
        {
            Debug.LogError("Player Webservices is put to ERROR");
            wsHandler.SetStatus(WSState.ERROR);
        }
        else {
            profileReceived = true;
            wsHandler.SetStatus(WSState.ONLINE);
        }
        
    }

    bool PlayerExists()
    {
        // PlayerPrefs.GetInt gives 0 when no ID is stored, so 0 means no player.
        if (PlayerPrefs.GetInt("PlayerID") == 0) return false;

        return true;
    }

    private void PreLoadLevel(int sceneIndex)
    {
        StartCoroutine(LoadScene(sceneIndex));
    }

    /// <summary>
    /// Runs on the controller, whose object is kept by DontDestroyOnLoad, so the flags below are
    /// set after the load has replaced the scene.
    /// </summary>
    private IEnumerator LoadScene(int sceneIndex)
    {
        if (isLoading) yield break;
        isLoading = true;
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneIndex);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        sceneLoaded = true;
        isLoading = false;
    }

    private void StartScene(int sceneIndex)
    {
        // Looks the scene up by build index; this finds it only after the load has finished, which
        // the sceneLoaded check before this call ensures.
        SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(sceneIndex));
    }
}
