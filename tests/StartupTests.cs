/*
 * Drives the game from the boot scene through the web service handler. Each test checks which menu
 * is showing (loading, consent, setup or none), the rows the server stored, the log lines, and how
 * often the game scene was built. Menu reads the controller's three menu objects, BootCounted
 * counts builds of scene 1, and NothingThrew checks that no log line starts with an exception.
 * FixedReplies provides a listener that answers every request with one fixed body, which drives
 * the handler into its offline path.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LanriVik;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Jobs 1 and 2: the online start-up and the quit with upload, from the boot scene against the
/// stats server stand-in, plus what the flow does when the service fails or is offline.
/// </summary>
public class StartupTests : EngineTest
{
    /// <summary>
    /// xUnit creates a new test-class instance for each test, so this count starts at zero in every
    /// test.
    /// </summary>
    int levelBuilds;

    /// <summary>
    /// Boots the example's scenes with the game scene's builder counted.
    /// </summary>
    void BootCounted(string serviceUri)
    {
        Boot(serviceUri);
        // Wraps Scenes.BuildGame so tests can assert that the level was built exactly once, or not
        // at all.
        EngineHost.RegisterScene(1, () => { levelBuilds++; Scenes.BuildGame(); });
    }

    static GALREVIKWebserviceController Controller()
    {
        return GameObject.Find("WebServices").GetComponent<GALREVIKWebserviceController>();
    }

    static string Menu()
    {
        GALREVIKWebserviceController c = Controller();
        // Loading is checked first, so it wins if several menus are active. "none" means all three
        // are hidden.
        return c.LoadingMenu.activeSelf ? "loading" : c.ServiceAgreementMenu.activeSelf ? "consent" : c.SetupMenu.activeSelf ? "setup" : "none";
    }

    void NothingThrew()
    {
        Assert.DoesNotContain(log, line => line.StartsWith("Exception:"));
    }

    [Fact]
    public void NewPlayerGoesThroughConsentAndSetupToTheLevelOnce()
    {
        StartServer();
        BootCounted(server.BaseUri);
        Frames(1);
        Assert.Equal("loading", Menu());
        Frames(50);
        Assert.Equal("consent", Menu());
        Controller().AcceptAgreement();
        Frames(50);
        Assert.Equal("setup", Menu());
        // No rows are written before the setup form is submitted.
        Assert.Empty(rows);
        GameObject.Find("PlayerName").GetComponent<InputField>().text = "Maverick";
        GameObject.Find("CountryCode").GetComponent<InputField>().text = "DE";
        Controller().UpdateSetup();
        Assert.Equal("loading", Menu());
        Frames(100);
        Assert.Equal("none", Menu());
        Assert.Equal(1, levelBuilds);
        Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
        // Submitting setup inserts a player with a placeholder nickname and then updates the same
        // id with the entered values.
        Assert.Equal(new[]
        {
            "service_player_insert: {\"id\":1,\"nickname\":\"Temp\",\"country_code\":\"\",\"steamID\":\"\",\"hidden\":0}",
            "service_player_update: {\"id\":1,\"nickname\":\"Maverick\",\"country_code\":\"DE\",\"steamID\":\"\",\"hidden\":0}",
        }, rows);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerID"));
        NothingThrew();
    }

    [Fact]
    public void ReturningPlayerSkipsConsentAndSetupAndGetsTheProfile()
    {
        PlayToLevel("Maverick", "DE");
        // The server, its rows and PlayerPrefs survive the reset, so the second boot finds a
        // stored PlayerID of 1.
        EngineHost.Reset();
        BootCounted(server.BaseUri);
        HashSet<string> shown = new HashSet<string>();
        for (int i = 0; i < 100; i++)
        {
            Frames(1);
            shown.Add(Menu());
        }
        Assert.Equal(new HashSet<string> { "loading", "none" }, shown);
        Assert.Equal(1, levelBuilds);
        // The returning player adds no rows. The two rows are the ones from the first run.
        Assert.Equal(2, rows.Count);
        Assert.Equal("Maverick", WebServiceHandler.instance.playerData.nickname);
        Assert.Equal("DE", WebServiceHandler.instance.playerData.country_code);
        Assert.Equal(1, PlayerPrefs.GetInt("PlayerID"));
        NothingThrew();
    }

    [Fact]
    public void UnknownPlayerIdPutsTheServiceInError()
    {
        StartServer();
        PlayerPrefs.SetInt("Agreement", 1);
        // Consent is already given, but id 7 does not exist on the new server, so loading the
        // player fails.
        PlayerPrefs.SetInt("PlayerID", 7);
        BootCounted(server.BaseUri);
        Frames(50);
        Assert.Equal("none", Menu());
        Assert.Equal(WSState.ERROR, WebServiceHandler.instance.GetStatus());
        Assert.Contains("Error: Failed to receive player data", log);
        // In the error state no menu is shown and the level is not built.
        Assert.Equal(0, levelBuilds);
        NothingThrew();
    }

    [Theory]
    [InlineData(true, "HTTP/1.1 404 Not Found")]
    [InlineData(false, "Cannot connect to destination host")]
    public void FailingOrUnreachableServiceGoesOfflineAndQuitsToTheFallbackLink(bool reachable, string error)
    {
        StartServer();
        string uri = server.BaseUri;
        // Two failures: an existing server with a wrong path (404), or a closed server (no
        // connection). Both leave the service offline.
        if (reachable)
        {
            uri += "missing/";
        }
        else
        {
            server.Dispose();
        }
        BootCounted(uri);
        Frames(50);
        Assert.Equal("loading", Menu());
        Assert.Equal(WSState.OFFLINE, WebServiceHandler.instance.GetStatus());
        Assert.Contains(error, log);
        Assert.Equal(0, levelBuilds);
        Controller().QuitGame();
        // Offline, quitting opens the fallback link and quits at once.
        Assert.Equal(new[] { "OpenURL: https://www.examplestudio.example/", "Quit" }, log.GetRange(log.Count - 2, 2));
        NothingThrew();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void QuitUploadsTheOrderWithItemsAndTheSessionThenOpensTheLink(bool delivered)
    {
        CommaDecimals();
        PlayToLevel();
        EngineHost.Press("NewOrder");
        // Five seconds is 250 frames, which falls in the window where the spawners make their
        // first drop (after frame 240, by frame 260), so an item of the order's type exists.
        EngineHost.Run(5f);
        OrderZone zone = UnityEngine.Object.FindObjectOfType<OrderZone>();
        if (delivered)
        {
            EngineHost.Touch(zone.gameObject, GameObject.Find("Item" + zone.order.orderLines[0].itemType + "(Clone)"));
            Frames(2);
        }
        Assert.Equal(delivered ? 1 : 0, zone.order.GetCompletedItemsCount());
        // The two rows are the player insert and update written during start-up.
        Assert.Equal(2, rows.Count);
        EngineHost.Press("Pause");
        Frames(2);
        GameObject.Find("EscapeMenu").GetComponent<UIEscapeMenuHandler>().QuitGame();
        // Quitting while online does not quit at once. The uploads run first, over the next
        // frames.
        Assert.False(EngineHost.quitRequested);
        Frames(3);
        Assert.True(EngineHost.quitRequested);
        // The quit adds the session and the order job, plus one order entry when an item was
        // delivered.
        Assert.Equal(delivered ? 4 : 3, rows.Count);
        Assert.Equal(delivered, rows.Exists(r => r.StartsWith("service_orderjob_entry_insert: {\"id\":1,\"orderjob_id\":1,\"player_id\":1,") && r.EndsWith("\"items_completed\":1}")));
        Assert.Contains(rows, r => r.StartsWith("service_session_insert: {\"id\":1,") && r.Contains("\"playerID\":1,"));
        int saved = log.IndexOf("Stats saved. Ready to leave..");
        Assert.True(saved >= 0);
        // After the save message only two lines follow: the online link, which here is the
        // server's base address, and Quit.
        Assert.Equal(new[] { "OpenURL: " + server.BaseUri, "Quit" }, log.GetRange(saved + 1, log.Count - saved - 1));
        NothingThrew();
    }

    [Fact]
    public void QuitAfterTheServiceWentAwayOpensTheLinkAndQuits()
    {
        PlayToLevel();
        server.Dispose();
        GameObject.Find("EscapeMenu").GetComponent<UIEscapeMenuHandler>().QuitGame();
        Frames(3);
        Assert.True(EngineHost.quitRequested);
        // When the upload fails, the quit still goes ahead within three frames and logs that it is
        // leaving anyway.
        Assert.Contains("Failed to save stats. leaving anyway...", log);
        Assert.Equal(new[] { "OpenURL: " + server.BaseUri, "Quit" }, log.GetRange(log.Count - 2, 2));
        NothingThrew();
    }

    [Theory]
    [InlineData("")]
    [InlineData("<html><body>502 Bad Gateway</body></html>")]
    public void OfflineQuitsAtOnceWithoutUploads(string reply)
    {
        List<string> hits = new List<string>();
        string uri;
        HttpListener service = FixedReplies(reply, hits, out uri);
        string linkOnFailure = null;
        // Reads the fallback link at the moment the state request fails, to show it is already set
        // when the event fires.
        UnityAction onFailure = () => linkOnFailure = WebServiceHandler.instance.serviceStateData.link;
        GenericEventManager.StartListening("WSUpdateServiceStateFailed", onFailure);
        try
        {
            BootCounted(uri);
            Frames(10);
            Assert.Equal(WSState.OFFLINE, WebServiceHandler.instance.GetStatus());
            Assert.Equal("https://www.examplestudio.example/", linkOnFailure);
            Assert.Equal("loading", Menu());
            Assert.Equal(0, levelBuilds);
            // the level opened anyway, with the service object kept
            SceneManager.LoadScene(1);
            Frames(5);
            GameObject.Find("EscapeMenu").GetComponent<UIEscapeMenuHandler>().QuitGame();
            // Offline, the escape menu quits at once, with no frames in between.
            Assert.True(EngineHost.quitRequested);
            Assert.Equal(new[] { "OpenURL: https://www.examplestudio.example/", "Quit" }, log.GetRange(log.Count - 2, 2));
            Frames(5);
            // hits is written by the listener thread, so it is read under the same lock.
            lock (hits)
            {
                // Even after more frames, the only request ever made was the service state
                // request, so no uploads were attempted.
                Assert.Equal(new[] { "/service_state.php" }, hits);
            }
            NothingThrew();
        }
        finally
        {
            // Unsubscribes and closes the listener even when an assertion fails, so nothing
            // carries over into later tests.
            GenericEventManager.StopListening("WSUpdateServiceStateFailed", onFailure);
            service.Close();
        }
    }

    [Fact]
    public void AHandlerStartedBeforeItsFirstUseKeepsItsStatusAndData()
    {
        StartServer();
        // A handler added directly to a new object, before anything else has used the instance.
        WebServiceHandler handler = Add<WebServiceHandler>(Make("Services"), h => h.baseWebServiceURI = server.BaseUri);
        Frames(10);
        Assert.Equal(WSState.ONLINE, handler.GetStatus());
        wsDataPlayer player = handler.playerData;
        Assert.Same(handler, WebServiceHandler.instance);
        Assert.Equal(WSState.ONLINE, handler.GetStatus());
        // Reading WebServiceHandler.instance afterwards returns this same handler and does not
        // reset its status or player data.
        Assert.Same(player, handler.playerData);
    }

    /// <summary>
    /// A service on a free loopback port that answers every request with the same 200 reply.
    /// </summary>
    static HttpListener FixedReplies(string reply, List<string> hits, out string uri)
    {
        // Port 0 makes the system choose a free port. The port is read, then released so
        // HttpListener can bind to it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        uri = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(uri);
        listener.Start();
        new Thread(() =>
        {
            try
            {
                // Serves requests until the listener is closed. GetContext then throws, and the
                // empty catch ends the thread.
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    lock (hits) hits.Add(context.Request.Url.AbsolutePath);
                    // Closes the response with the fixed body and the default 200 status.
                    context.Response.Close(System.Text.Encoding.UTF8.GetBytes(reply), false);
                }
            }
            catch (Exception)
            {
            }
        }) { IsBackground = true }.Start();
        // The thread is a background thread, so it does not keep the process alive. Closing the
        // returned listener stops it.
        return listener;
    }
}
