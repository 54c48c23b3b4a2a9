// The start: plays the engine host's part for the game's scripts on the engine stand-in. It starts
// the stats service stand-in, builds the boot and game scenes from the real components, loads the
// first and runs frames while it reads what a player does, one command a line from standard input:
//   <action> [x [y]]               an input action: a press, or a held axis value
//   wait <seconds>                 frames for that much time
//   click <object> <method> [int]  a UI button calling a public method on the named object
//   type <object> <text>           text into the InputField on that object
//   touch <object> [other]         a contact between the drone (or other) and that object
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using AudioSystem;
using ItemOrderSystem;
using StatsService;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Program
{
    const float FrameTime = 0.02f;
    static HashSet<ScreenMessageElement> shownMessages = new HashSet<ScreenMessageElement>();
    static string[] shownEvents = { "LiftOff", "Landed", "DroneCrashed", "Respawned", "LAPStarted", "LAPFinished", "NewBestTime", "OrderCreated", "OrderItemReceived", "NonOrderItemReceived", "OrderCompleted", "Paused", "UnPaused" };
    static string shownMenu;

    public static void Main()
    {
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")))
        {
            // a new player for each run, as the stats server starts empty each run
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "drone-example-" + Guid.NewGuid().ToString("N") + ".txt"));
        }
        using (StatsServer server = StatsServer.Start(0))
        {
            server.Output = line => Console.WriteLine("[stats server] " + line);
            UnityEngine.Random.InitState(7);
            Scenes.Register(server.BaseUri);
            foreach (string name in shownEvents)
            {
                GenericEventManager.StartListening(name, () => Console.WriteLine("[event] " + name));
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            string line;
            while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
            {
                Run(line.Trim());
            }
        }
    }

    public static void Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#"))
        {
            return;
        }
        Console.WriteLine("> " + line);
        switch (words[0])
        {
            case "wait":
                for (int i = 0; i < Math.Round(Number(words[1]) / FrameTime) && !EngineHost.quitRequested; i++)
                {
                    EngineHost.Frame(FrameTime);
                    ShowChanges();
                }
                break;
            case "click":
                Click(GameObject.Find(words[1]), words[2], words.Length > 3 ? new object[] { int.Parse(words[3]) } : new object[0]);
                break;
            case "type":
                GameObject.Find(words[1]).GetComponent<InputField>().text = string.Join(" ", words, 2, words.Length - 2);
                break;
            case "touch":
                EngineHost.Touch(GameObject.Find(words[1]), words.Length > 2 ? GameObject.Find(words[2]) : GameObject.FindGameObjectWithTag("Player"));
                break;
            default:
                if (words.Length == 1)
                {
                    EngineHost.Press(words[0]);
                }
                else
                {
                    EngineHost.SetValue(words[0], new Vector2(Number(words[1]), words.Length > 2 ? Number(words[2]) : 0f));
                }
                break;
        }
    }

    static float Number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    static void Click(GameObject target, string method, object[] arguments)
    {
        foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public);
            if (info != null && info.GetParameters().Length == arguments.Length)
            {
                info.Invoke(behaviour, arguments);
                return;
            }
        }
        Console.WriteLine("No " + method + " on " + target.name);
    }

    static void ShowChanges()
    {
        string menu = null;
        foreach (string name in new[] { "LoadingMenu", "ServiceAgreementMenu", "SetupMenu" })
        {
            if (GameObject.Find(name) != null)
            {
                menu = name;
            }
        }
        if (menu != shownMenu)
        {
            Console.WriteLine("[menu] " + (menu ?? "none"));
            shownMenu = menu;
        }
        foreach (ScreenMessageElement message in UnityEngine.Object.FindObjectsOfType<ScreenMessageElement>())
        {
            if (shownMessages.Add(message))
            {
                Console.WriteLine("[screen] " + message.UIText.text);
            }
        }
    }
}

/// <summary>
/// The two scenes, built in code from the real components as the engine's scene files hold them.
/// </summary>
public static class Scenes
{
    public static void Register(string serviceUri)
    {
        EngineHost.RegisterScene(0, () => BuildBoot(serviceUri));
        EngineHost.RegisterScene(1, BuildGame);
    }

    static GameObject Make(string name, Transform parent = null, string tag = "Untagged", bool rect = false)
    {
        GameObject go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.tag = tag;
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go;
    }

    static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T component = go.AddComponent<T>();
        if (set != null)
        {
            set(component);
        }
        return component;
    }

    static AudioClip Clip(string name, float seconds)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    static Collider Trigger(GameObject go)
    {
        return Add<Collider>(go, c => c.isTrigger = true);
    }

    /// <summary>
    /// 0, boot: the web-service object with its menus, kept for the level.
    /// </summary>
    public static void BuildBoot(string serviceUri)
    {
        Console.WriteLine("[scene] 0, boot");
        GameObject services = Make("WebServices");
        GameObject loading = Make("LoadingMenu", services.transform);
        GameObject agreement = Make("ServiceAgreementMenu", services.transform);
        GameObject setup = Make("SetupMenu", services.transform);
        Add<GALREVIKWebserviceController>(services, c =>
        {
            c.loadSceneID = 1;
            c.LoadingMenu = loading;
            c.ServiceAgreementMenu = agreement;
            c.SetupMenu = setup;
            c.playerNameInput = Add<InputField>(Make("PlayerName", setup.transform));
            c.playerCountryCodeInput = Add<InputField>(Make("CountryCode", setup.transform));
        });
        Add<WebServiceHandler>(services, h => h.baseWebServiceURI = serviceUri);
        Add<DontDestroyOnLoad>(services);
    }

    /// <summary>
    /// 1, game: drone, cameras, managers, a race track, the delivery zone and the menus.
    /// </summary>
    public static void BuildGame()
    {
        Console.WriteLine("[scene] 1, game");
        GameObject drone = MakeDrone();
        GameObject dronePrefab = MakeDrone();
        EngineHost.MarkPrefab(dronePrefab);

        GameObject rig = Make("CamRig", null, "CamRig");
        foreach (string cameraTag in new[] { "Cam3rdPerson", "Cam1stPerson" })
        {
            GameObject cam = Make(cameraTag, rig.transform, cameraTag);
            Add<Camera>(cam);
            Add<AudioListener>(cam);
        }
        Add<MainCameraSwaper>(rig, s => s.cameraTags = new List<string> { "Cam3rdPerson", "Cam1stPerson" });

        BuildManagers();

        // The start gate stays; the rest of the track shows while it is the objective.
        GameObject track = Make("EasyTrack");
        Transform trackSpawn = Make("TrackSpawn", track.transform).transform;
        for (int no = 0; no <= 2; no++)
        {
            GameObject gate = Make("Gate" + no, no == 0 ? null : track.transform, "CheckPoint");
            gate.transform.position = new Vector3(0f, 5f, 20f * (no + 1));
            Trigger(gate);
            int gateNo = no;
            Add<CheckPointTrigger>(gate, g =>
            {
                g.CheckPointNr = gateNo;
                g.gateName = "Easy Track";
                g.lastGateNo = 2;
                g.trackRoot = track;
                g.spawnLocation = trackSpawn;
                g.UIGateName = Add<Text>(Make("Name", gate.transform));
                g.UILeftSide = Add<Text>(Make("Left", gate.transform));
                g.UIRightSide = Add<Text>(Make("Right", gate.transform));
            });
        }

        GameObject zone = Make("OrderZone");
        zone.transform.position = new Vector3(30f, 0f, 0f);
        Trigger(zone);
        GameObject zoneMarker = Make("DeliveryMarker");
        Add<OrderZone>(zone, z =>
        {
            z.objectiveName = "Delivery";
            z.objectiveRoot = zoneMarker;
            z.objectiveSpawn = Make("DeliverySpawn", zone.transform).transform;
        });
        foreach (OrderItemType type in Enum.GetValues(typeof(OrderItemType)))
        {
            GameObject item = Make("Item" + type, null, "Grabable");
            Add<Collider>(item);
            Add<Rigidbody>(item);
            Add<OrderItem>(item, i => i.type = type);
            EngineHost.MarkPrefab(item);
            GameObject spawner = Make("Spawner" + type);
            GameObject location = Make("Location" + type, spawner.transform);
            Trigger(location);
            Add<ItemSpawner>(spawner, s =>
            {
                s.itemPrefab = item;
                s.spawnLocations = new List<SpawnLocation> { Add<SpawnLocation>(location) };
                s.autoSpawn = true;
                s.spawnInterval = 5f;
            });
        }

        GameObject spawnPoint = Make("SpawnPoint");
        spawnPoint.transform.position = new Vector3(0f, 1f, 0f);
        Add<RespawnPositionReset>(Make("Respawn"), r =>
        {
            r.respawnLocation = spawnPoint.transform;
            r.playerDrone = drone;
            r.playerDronePrefab = dronePrefab;
        });

        Add<Collider>(Make("Ground"));

        GameObject escapePanel = Make("EscapePanel", null, "Untagged", true);
        Add<UIEscapeMenuHandler>(Make("EscapeMenu"), m =>
        {
            m.statusPanel = escapePanel.GetComponent<RectTransform>();
            m.activePosition = new Vector3(0f, 0f, 0f);
            m.inactivePosition = new Vector3(0f, 900f, 0f);
            m.moveSpeed = 0.2f;
            m.objectsDisabledOnPause = new List<GameObject> { rig };
        });
    }

    static void BuildManagers()
    {
        GameObject audio = Make("AudioManager");
        Add<AudioManager>(audio, a =>
        {
            a.mixer = new AudioMixer("VolMaster", "VolUI", "VolDialog", "VolEffects", "VolNotify", "VolMusic", "VolEngine");
            a.mixerGroupMaster = new AudioMixerGroup { name = "Master" };
            a.mixerGroupUI = new AudioMixerGroup { name = "UI" };
            a.mixerGroupDialog = new AudioMixerGroup { name = "Dialog" };
            a.mixerGroupEffects = new AudioMixerGroup { name = "Effects" };
            a.mixerGroupNotifications = new AudioMixerGroup { name = "Notifications" };
            a.mixerGroupMusic = new AudioMixerGroup { name = "Music" };
            a.mixerGroupDrone = new AudioMixerGroup { name = "Drone" };
        });

        GameObject canvas = Make("Canvas", null, "Untagged", true);
        GameObject message = Make("Message", null, "Untagged", true);
        Add<ScreenMessageElement>(message, m =>
        {
            m.UIText = Add<Text>(Make("Text", message.transform));
            m.UIBackgroundImage = Add<Image>(message);
        });
        EngineHost.MarkPrefab(message);
        Add<ScreenMessageManager>(Make("ScreenMessages"), s =>
        {
            s.msgPrefab = message;
            s.rootTransform = canvas.transform;
            s.deltaY = 30f;
            s.defaultTextColor = Color.white;
            s.defaultBGColor = Color.black;
        });

        Add<SettingsManager>(Make("SettingsManager", null, "SettingsManager"));
        Add<ObjectiveManager>(Make("ObjectiveManager"));
        Add<LAPTimeController>(Make("LAPTimeController"), l => l.checkPointSound = Clip("checkpoint", 0.5f));
        Add<SessionStatsManager>(Make("SessionStats", null, "SessionStatsManager"), s =>
        {
            s.payPerCrash = 50;
            s.audioNewOrder = Clip("new order", 1f);
            s.audioOrderComplete = Clip("order complete", 1f);
            s.audioItemDelivered = Clip("item", 0.5f);
            s.audioWrongItem = Clip("wrong item", 0.5f);
            s.audioShiftOver = Clip("shift over", 2f);
        });
        Add<DebrisCleaner>(Make("DebrisCleaner"));
    }

    /// <summary>
    /// The drone with its rotors, sounds and crash prefabs.
    /// </summary>
    static GameObject MakeDrone()
    {
        GameObject drone = Make("Drone", null, "Player");
        drone.transform.position = new Vector3(0f, 1f, 0f);
        Add<Rigidbody>(drone);
        Add<Collider>(drone);
        Add<DroneController>(drone, c => c.maxRotationLimit = 50f);
        Add<DroneThruster>(drone, t => t.thrustToAfterburnerRatio = 0.01f);
        AudioSource flying = Add<AudioSource>(Make("FlyingSound", drone.transform), s =>
        {
            s.clip = Clip("rotors", 2f);
            s.loop = true;
        });
        AudioSource crash = Add<AudioSource>(Make("CrashSound", drone.transform), s => s.clip = Clip("crash", 1f));
        for (int i = 0; i < 4; i++)
        {
            Add<DroneRotorRotation>(Make("Rotor" + i, drone.transform), r => r.rotationAxis = Vector3.up);
        }
        Add<DroneAudioController>(drone, a =>
        {
            a.DroneFlying = flying;
            a.DroneCrash = crash;
        });

        GameObject explosion = Make("Explosion");
        Add<DestroyByTime>(explosion, d => d.TimeToLife = 2f);
        EngineHost.MarkPrefab(explosion);
        GameObject wreck = Make("DisabledDrone", null, "Debris");
        Add<Rigidbody>(wreck);
        EngineHost.MarkPrefab(wreck);
        Add<DroneDestroyOnContact>(drone, d =>
        {
            d.explosionPrefab = explosion;
            d.disabledDronePrefab = wreck;
        });
        return drone;
    }
}
