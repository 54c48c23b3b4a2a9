using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using Xunit;

public class FlightTests : EngineTest
{
    /// <summary>
    /// Compares by the length of the difference vector, so the tolerance bounds the error over all
    /// three axes together rather than per axis; the failure message shows both vectors.
    /// </summary>
    internal static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True((expected - actual).magnitude < tolerance, expected + " != " + actual);
    }

    /// <summary>
    /// Registers one handler per name that appends that name to seen, and chains into the returned
    /// delegate a StopListening call that hands back the same action instance; with no names the
    /// result stays null.
    /// </summary>
    static Action Listen(List<string> seen, params string[] names)
    {
        Action stop = null;
        foreach (string name in names)
        {
            UnityAction action = () => seen.Add(name);
            GenericEventManager.StartListening(name, action);
            stop += () => GenericEventManager.StopListening(name, action);
        }
        return stop;
    }

    [Fact]
    public void DroneClimbsTurnsAndKeepsToTheSpeedLimit()
    {
        // Stored before the objects are built, so the value is already in PlayerPrefs when the
        // settings manager is created.
        PlayerPrefs.SetInt("invertMouse", 1);
        Rigidbody rb = null;
        DroneThruster thruster = null;
        ParticleSystem flame = null;
        Rigidbody box = null;
        Transform rotor = null;
        // Each Add lambda runs right after AddComponent returns, so masses, limits and power
        // levels are in place before the first Frames call.
        EngineHost.Build(() =>
        {
            Add<AudioManager>(Make("Audio"), a => a.mixer = new AudioMixer());
            Add<SettingsManager>(Make("Settings", "SettingsManager"));
            flame = Add<ParticleSystem>(Make("Flame", "AfterBurner"));
            GameObject drone = Make("Drone", "Player");
            rb = Add<Rigidbody>(drone, r => r.mass = 2f);
            Add<DroneController>(drone, c => c.maxRotationLimit = 50f);
            thruster = Add<DroneThruster>(drone, t =>
            {
                t.thrustToAfterburnerRatio = 0.01f;
                t.changeMultiplyer = 500f;
                t.currPowerLevel = 100f;
                t.powerConsumptionFactor = 0.5f;
            });
            rotor = Add<DroneRotorRotation>(Make("Rotor"), r =>
            {
                r.rotationAxis = Vector3.up;
                // The rotor check below expects 22.5 to turn the rotor 90 degrees about the up
                // axis over the four frames, which carries forward (0, 0, 1) onto right (1, 0, 0).
                r.rotationSpeed = 22.5f;
            }).transform;
            box = Add<Rigidbody>(Make("Box"), r => r.velocity = new Vector3(8f, 0f, 0f));
            Add<FrictionJoint3D>(box.gameObject, f => f.Friction = 0.5f);
        });

        EngineHost.SetValue("Thrust", new Vector2(1f, 0f));
        Frames(3);
        EngineHost.SetValue("Thrust", Vector2.zero);
        Frames(1);
        Assert.Equal(0.5f, rb.velocity.y, 4);
        Assert.Equal(10f, flame.main.startSpeed, 4);
        Assert.Equal(0.5f, box.velocity.x, 4);
        Near(Vector3.right, rotor.forward);

        // Both horizontal components exceed the limit here; the expected result holds x and z at
        // -40 and 40 while y moves from 0.5 to 0.7 in the frame.
        rb.velocity = new Vector3(-70f, 0.5f, 45f);
        Frames(1);
        Near(new Vector3(-40f, 0.7f, 40f), rb.velocity);

        // With pushThrust on, half thrust plus boost from rest is expected to give the smaller
        // climb of 0.2 and a flame speed of 0.1 after two frames.
        thruster.pushThrust = true;
        rb.velocity = Vector3.zero;
        EngineHost.SetValue("Thrust", new Vector2(0.5f, 0f));
        EngineHost.SetValue("TrhustBoost", new Vector2(1f, 0f));
        Frames(2);
        Assert.Equal(0.2f, rb.velocity.y, 4);
        Assert.Equal(0.1f, flame.main.startSpeed, 4);

        EngineHost.SetValue("RollPitch", new Vector2(1f, 0.1f));
        EngineHost.SetValue("Yaw", new Vector2(0.5f, 0f));
        Frames(1);
        Near(new Vector3(-0.3f, 2f, -0.5f), rb.angularVelocity);

        // The expected 80 matches the starting 100 minus 40 × powerConsumptionFactor 0.5.
        thruster.DrainPower(40f);
        Assert.Equal(80f, thruster.currPowerLevel);
    }

    [Fact]
    public void EnginePitchAndRotorSpeedFollowTheInputBandAndContactsSoundTheCrash()
    {
        LoadGame();
        GameObject drone = GameObject.Find("Drone");
        AudioSource engine = GameObject.Find("FlyingSound").GetComponent<AudioSource>();
        DroneRotorRotation rotor = drone.GetComponentInChildren<DroneRotorRotation>();
        // The contact comes before any input, so the crash sound must play even while the drone is
        // at rest.
        EngineHost.Touch(drone, GameObject.Find("Ground"));
        Frames(1);
        Assert.True(GameObject.Find("CrashSound").GetComponent<AudioSource>().isPlaying);

        // Each input band is held for 10 or 20 frames (0.2 or 0.4 s) before reading. Engine pitch
        // is checked within 0.05, but rotor speed must match exactly.
        EngineHost.SetValue("RollPitch", new Vector2(0f, -0.5f));
        Frames(10);
        Assert.Equal((1f, 26.5f), (engine.pitch, rotor.rotationSpeed));
        EngineHost.SetValue("RollPitch", Vector2.zero);
        EngineHost.SetValue("Thrust", new Vector2(1f, 0f));
        Frames(10);
        Assert.Equal(1.2f, engine.pitch, 0.05f);
        Assert.Equal(39.5f, rotor.rotationSpeed);
        EngineHost.SetValue("TrhustBoost", new Vector2(1f, 0f));
        Frames(10);
        Assert.Equal(1.5f, engine.pitch, 0.05f);
        Assert.Equal(46f, rotor.rotationSpeed);
        EngineHost.SetValue("TrhustBoost", Vector2.zero);
        EngineHost.SetValue("Thrust", Vector2.zero);
        Frames(20);
        Assert.Equal(0.8f, engine.pitch, 0.05f);
        Assert.Equal(20f, rotor.rotationSpeed);
    }

    [Fact]
    public void DroneLiftsOffLosesPartsOnHardContactAndCrashesIntoAWreck()
    {
        LoadGame();
        GameObject drone = GameObject.Find("Drone");
        Rigidbody rb = drone.GetComponent<Rigidbody>();
        // A model under the drone holds two props, only the first tagged Player and given a rotor
        // script. A separate arm carries its own collider and DetachOnCrash.
        GameObject model = Make("Model");
        model.transform.SetParent(drone.transform);
        GameObject prop = Make("Prop", "Player");
        prop.transform.SetParent(model.transform);
        Add<DroneRotorRotation>(prop);
        GameObject prop2 = Make("Prop2");
        prop2.transform.SetParent(model.transform);
        GameObject arm = Make("Arm");
        arm.transform.SetParent(drone.transform);
        Add<Collider>(arm);
        Add<DetachOnCrash>(arm);
        Add<DroneDestructor>(drone, d => d.modelRoot = model);
        Add<CheckPointCollider>(drone);
        List<string> seen = new List<string>();
        Action stop = Listen(seen, "LiftOff", "Landed", "Touched", "DroneCrashed");
        try
        {
            EngineHost.SetValue("Thrust", new Vector2(1f, 0f));
            Frames(15);
            EngineHost.SetValue("Thrust", Vector2.zero);
            // Summed contact speed is |4| + |-3| + 0 = 7, under the threshold of ten that the hard
            // hit further down reaches.
            rb.velocity = new Vector3(4f, -3f, 0f);
            EngineHost.Touch(arm, GameObject.Find("Ground"));
            EngineHost.Touch(drone, GameObject.Find("Gate0"));
            Frames(1);
            Assert.Null(arm.transform.parent);
            Assert.Contains("Drone collides with checkpoint!", log);
            Assert.Null(prop.transform.parent);
            Assert.Null(prop2.transform.parent);
            Assert.NotNull(prop2.GetComponent<Rigidbody>());
            // A second contact through the arm, which is already detached, must be handled without
            // any exception being logged.
            EngineHost.Touch(arm, GameObject.Find("Ground"));
            Frames(1);
            Assert.DoesNotContain(log, line => line.StartsWith("Exception:"));
            Assert.Null(prop.GetComponent<DroneRotorRotation>());
            Assert.Equal("Untagged", prop.tag);
            Assert.False(drone.GetComponent<DroneController>().enabled);

            // |8| + |-4| = 12 reaches the crash threshold. The wreck is expected where one 0.02 s
            // frame of this velocity carries the drone, hence crashPoint.
            rb.velocity = new Vector3(8f, -4f, 0f);
            Vector3 crashPoint = drone.transform.position + rb.velocity * 0.02f;
            EngineHost.Touch(drone, GameObject.Find("Ground"));
            Frames(1);
            Assert.Equal(new[] { "LiftOff", "Touched", "DroneCrashed" }, seen);
            // Uses == so that UnityEngine.Object's equality reports the destroyed drone as null,
            // although the C# reference is still set.
            Assert.True(drone == null);
            Near(crashPoint, GameObject.Find("DisabledDrone(Clone)").transform.position, 0.01f);
            Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        }
        finally
        {
            stop();
        }
    }

    [Fact]
    public void RespawnBringsANewDroneOrResetsItWhileHeldAndJumpReplacesPlayerAndRig()
    {
        LoadGame();
        RespawnPositionReset respawn = GameObject.Find("Respawn").GetComponent<RespawnPositionReset>();
        Transform spawn = GameObject.Find("SpawnPoint").transform;
        GameObject.Find("Drone").transform.position = new Vector3(5f, 5f, 5f);
        List<string> seen = new List<string>();
        Action stop = Listen(seen, "Respawned");
        try
        {
            // With a prefab set, one press spawns a new drone at the spawn point, offset by the
            // prefab's own local position.
            EngineHost.Press("Respawn");
            Frames(1);
            GameObject drone = GameObject.FindGameObjectWithTag("Player");
            Assert.Equal("Drone(Clone)", drone.name);
            Near(spawn.position + respawn.playerDronePrefab.transform.localPosition, drone.transform.position);

            // Without a prefab the existing drone is reset instead. Holding Respawn for 60 frames
            // (1.2 s) with a 0.5 s delay is expected to bring the Respawned count since listening
            // began to four and to leave one Player.
            respawn.playerDronePrefab = null;
            respawn.RespawnDelay = 0.5f;
            drone.GetComponent<Rigidbody>().velocity = new Vector3(0f, 3f, 0f);
            EngineHost.SetValue("Respawn", new Vector2(1f, 0f));
            Frames(60);
            EngineHost.SetValue("Respawn", Vector2.zero);
            Frames(30);
            Assert.Equal(4, seen.Count);
            Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
            // The drone that was held is the same object, moved back to the spawn point with its
            // upward velocity cleared.
            Near(spawn.position, drone.transform.position);
            Near(Vector3.zero, drone.GetComponent<Rigidbody>().velocity);
        }
        finally
        {
            stop();
        }

        // Templates for the jump respawn, marked as prefabs for the manager to clone. Afterwards
        // the single Player and single CamRig must both be clones.
        GameObject pilot = Make("Pilot", "Player");
        GameObject rig = Make("Rig", "CamRig");
        EngineHost.MarkPrefab(pilot);
        EngineHost.MarkPrefab(rig);
        Add<RespawnManager>(Make("Respawner"), m =>
        {
            m.playerPrefab = pilot;
            m.camRigPrefab = rig;
            m.respawnLocation = spawn;
        });
        EngineHost.SetValue("Jump", new Vector2(1f, 0f));
        Frames(1);
        EngineHost.SetValue("Jump", Vector2.zero);
        Frames(1);
        Assert.Equal("Pilot(Clone)", Assert.Single(GameObject.FindGameObjectsWithTag("Player")).name);
        Assert.Equal("Rig(Clone)", Assert.Single(GameObject.FindGameObjectsWithTag("CamRig")).name);
    }

    [Fact]
    public void LiftOffAndLandedFireOncePerChangeAndACrashNeedsSummedSpeedOfTen()
    {
        LoadGame();
        GameObject drone = GameObject.Find("Drone");
        Rigidbody rb = drone.GetComponent<Rigidbody>();
        GameObject ground = GameObject.Find("Ground");
        List<string> seen = new List<string>();
        Action stop = Listen(seen, "LiftOff", "Landed", "Touched", "DroneCrashed");
        try
        {
            // Twenty frames pass between steps, so an event raised every frame would show up many
            // times; the expected list has each change once.
            Frames(20);
            rb.velocity = new Vector3(0f, 1f, 0f);
            Frames(20);
            EngineHost.Touch(drone, ground);
            Frames(20);
            rb.velocity = Vector3.zero;
            Frames(20);
            // |3| + |3| + |3.9| = 9.9 is only a touch, while the next contact at |4| + |3| + |-3|
            // = 10 crashes, so the threshold of ten is inclusive.
            rb.velocity = new Vector3(3f, 3f, 3.9f);
            EngineHost.Touch(drone, ground);
            Frames(20);
            rb.velocity = new Vector3(4f, 3f, -3f);
            EngineHost.Touch(drone, ground);
            Frames(1);
            // The sequence follows the steps in order. Resting gives Landed, rising gives LiftOff,
            // the slow contact gives Touched, stopping gives Landed, the 9.9 contact gives Touched
            // then LiftOff, and the 10 contact gives DroneCrashed.
            Assert.Equal(new[] { "Landed", "LiftOff", "Touched", "Landed", "Touched", "LiftOff", "DroneCrashed" }, seen);
        }
        finally
        {
            stop();
        }
    }

    [Fact]
    public void RespawnUsesTheObjectiveSpawnElseTheDefault()
    {
        LoadGame();
        RespawnPositionReset respawn = GameObject.Find("Respawn").GetComponent<RespawnPositionReset>();
        respawn.playerDronePrefab = null;
        Func<Vector3> respawnAt = () =>
        {
            EngineHost.Press("Respawn");
            Frames(1);
            return respawn.playerDrone.transform.position;
        };
        // NewOrder is expected to activate an objective whose spawn lies at (30, 0, 0). Turning
        // spawnByObjective off, or activating the objective "Bare" registered with null as its
        // last argument, falls back to (0, 1, 0).
        EngineHost.Press("NewOrder");
        Frames(1);
        Near(new Vector3(30f, 0f, 0f), respawnAt());
        respawn.spawnByObjective = false;
        Near(new Vector3(0f, 1f, 0f), respawnAt());
        respawn.spawnByObjective = true;
        ObjectiveManager.RegisterObjective("Bare", Make("BareRoot"), null);
        ObjectiveManager.SetActiveObjective("Bare");
        // The drone is moved away first, because the previous respawn already left it at (0, 1, 0)
        // and the check would pass without any move.
        respawn.playerDrone.transform.position = Vector3.zero;
        Near(new Vector3(0f, 1f, 0f), respawnAt());
    }
}
