using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StatsService;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a fresh run of the engine stand-in with its own PlayerPrefs file; the engine's
/// output (Debug lines, opened addresses, the quit) is kept in log, the server's rows in rows.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly List<string> log = new List<string>();
    protected readonly List<string> rows = new List<string>();
    protected StatsServer server;
    readonly string prefsFile = Path.Combine(Path.GetTempPath(), "drone-test-" + Guid.NewGuid().ToString("N") + ".txt");
    readonly CultureInfo culture = CultureInfo.CurrentCulture;

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefsFile);
        EngineHost.Reset();
        EngineHost.Output = line => { lock (log) log.Add(line); };
        UnityEngine.Random.InitState(1);
    }

    public void Dispose()
    {
        EngineHost.Reset();
        EngineHost.Output = Console.WriteLine;
        CultureInfo.CurrentCulture = culture;
        if (server != null)
        {
            server.Dispose();
        }
        File.Delete(prefsFile);
    }

    protected static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            EngineHost.Frame(0.02f);
        }
    }

    protected static GameObject Make(string name, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        return go;
    }

    /// <summary>
    /// The rest of the test runs on a locale that writes decimals with a comma, as German does.
    /// </summary>
    protected static void CommaDecimals()
    {
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
    }

    protected static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T component = go.AddComponent<T>();
        if (set != null)
        {
            set(component);
        }
        return component;
    }

    /// <summary>
    /// The texts of the on-screen messages now showing, oldest first.
    /// </summary>
    protected static List<string> Messages()
    {
        List<string> texts = new List<string>();
        foreach (ScreenMessageElement message in UnityEngine.Object.FindObjectsOfType<ScreenMessageElement>())
        {
            texts.Add(message.UIText.text);
        }
        return texts;
    }

    protected void StartServer()
    {
        server = StatsServer.Start(0);
        server.Output = line => { lock (rows) rows.Add(line); };
    }

    /// <summary>
    /// The example's scenes with the service at serviceUri, loading the boot scene.
    /// </summary>
    protected static void Boot(string serviceUri)
    {
        Scenes.Register(serviceUri);
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// The game scene alone, with no service behind it.
    /// </summary>
    protected static void LoadGame()
    {
        Scenes.Register("http://127.0.0.1:9/");
        SceneManager.LoadScene(1);
        Frames(1);
    }

    /// <summary>
    /// A new player's start-up against the stats server: consent, setup, then the level.
    /// </summary>
    protected void PlayToLevel(string nickname = "Maverick", string country = "DE")
    {
        StartServer();
        Boot(server.BaseUri);
        Frames(5);
        GALREVIKWebserviceController controller = GameObject.Find("WebServices").GetComponent<GALREVIKWebserviceController>();
        controller.AcceptAgreement();
        Frames(5);
        GameObject.Find("PlayerName").GetComponent<InputField>().text = nickname;
        GameObject.Find("CountryCode").GetComponent<InputField>().text = country;
        controller.UpdateSetup();
        Frames(20);
    }
}
